/*
 * Stores event strings received by its callback method in a reactive property that subscribers
 * observe.
 */
using UniRx;
using UnityEngine;

public class ApplovinBehaviour : MonoBehaviour {

    public ReactiveProperty<string> AppLovinEvents = new ReactiveProperty<string>();

    public void onAppLovinEventReceived(string ev) {
        AppLovinEvents.Value = ev;
    }
}
