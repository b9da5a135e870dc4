/*
 * Plays one-shot clips at the main camera's position only while the player's sounds setting is on,
 * and hands clip lookups by name to the injected loader.
 */
using UnityEngine;
using Zenject;
using System;
using UniRx;

public class AudioService {

    [Inject]
    private BaseData player;

    [Inject]
    private AudioLoader loader;

    public AudioService() { }

    public void Play(AudioClip clip) {
        if(clip != null && player.SoundsOn.Value) AudioSource.PlayClipAtPoint(clip, Camera.main.transform.position);
    }

    public IObservable<AudioClip> Clip(string name) {
        return loader.Load(name);
    }
}
