/*
 * Opens the "FB" app entry through XPromoPlugin on request.
 */
using UnityEngine;
using UniRx;
using Zenject;

public class XPromoManager : MonoBehaviour {

    [Inject] GameService game;

    public void GotoFBPage() {
        XPromoPlugin.openAppOnDevice("FB");
    }

}
