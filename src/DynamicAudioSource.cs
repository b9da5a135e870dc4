/*
 * Binds an AudioSource to a named clip fetched through AudioService and mutes it to follow the
 * player's music or sounds setting. Both subscriptions end with the source's GameObject.
 */
using UnityEngine;
using Zenject;
using UniRx;
using System;

public class DynamicAudioSource : MonoBehaviour {

    [Inject] private AudioService service;
    [Inject] private BaseData baseData;

    public bool isMusic;
    public string name;
    public AudioSource source;

    [Inject]
    public void Init() {
        if(source == null) {
            source = gameObject.AddComponent<AudioSource>();
            source.playOnAwake = false;
        }

        // A source created just above has playOnAwake off, so it never starts itself when its clip
        // arrives; only an assigned source marked playOnAwake does.
        service.Clip(name).Subscribe(c => {
            source.clip = c;
            if(source.playOnAwake &&!source.isPlaying) Play();
        }).AddTo(source.gameObject);

        (isMusic ? baseData.MusicOn : baseData.SoundsOn).Subscribe(isOn => {
            source.mute = !isOn;
        }).AddTo(source.gameObject);

    }

    public void Play() {
        if(source.isActiveAndEnabled) source.Play();
    }

    public void Stop(){
        source.Stop();
    }

    /// <summary>
    /// Each frame adds deltaTime times the per-second change to the current volume until duration
    /// elapses, then sets the target exactly; for example, 0.2 to 1.0 over 2 s adds 0.4 per second.
    /// </summary>
    public void fadeTo(float volume, TimeSpan duration) {
        float prevVolume = source.volume;
        float volumeDiff = volume - prevVolume;
        float secs = (float)duration.TotalSeconds;
        Observable.EveryUpdate().Select(_ => Time.deltaTime * volumeDiff / secs)
            .Select(vd => source.volume + vd)
            .TakeUntil(Observable.Return(true).Delay(duration))
            .Concat(Observable.Return(volume)).Subscribe(vd => source.volume = vd).AddTo(this);
    }
}
