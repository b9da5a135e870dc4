/*
 * Short-lived indicator. Init places the indicator runner's image for the character id under
 * m_characterImage and plays an emote. It destroys itself after 1.2 seconds, or on the frame after
 * the animation-end event if that comes first.
 */
using UnityEngine;
using System;
using UniRx;
using Zenject;
using GameAnalyticsSDK;
using Vexe.Runtime.Extensions;

public class CharacterIndicatorManager : MonoBehaviour
{
    [Inject]
    private CharacterIndicatorRunner IndicatorRunner;
    [Inject]
    private PlayerData playerData;

    [SerializeField]
    private Transform m_characterImage;

    public void Init(int id)
    {
        var df = IndicatorRunner.GetOrCreateCharaterImage(id);
        df.transform.SetParent(m_characterImage, false);

        // The state is found by matching data.id. Gender.man plays the male emote and every other
        // gender plays the female one.
        var soundEvent = playerData.CharacterStates
            .Find(s => s.data.id == id)
            .data.gender == Gender.man ? "vip_male_emote" : "vip_female_emote";
        AudioController.Instance.QueueEvent(new AudioEvent(soundEvent, AUDIOEVENTACTION.Play));

        Observable.Timer(TimeSpan.FromSeconds(1.2))
            .Subscribe(_ => this.gameObject.DestroyAndNotify())
            .AddTo(this);
    }

    public void OnAnimationEnd()
    {
        // Destruction waits one frame so that it does not happen inside the animation event
        // callback.
        Observable.NextFrame()
            .Subscribe(_ => this.gameObject.DestroyAndNotify())
            .AddTo(this);
    }
}
