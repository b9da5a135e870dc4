/*
 * Looks up a clip by name after injection and plays it through AudioService, which does nothing
 * while the clip has not yet arrived.
 */
using UnityEngine;
using UniRx;
using Zenject;

public class DynamicClip : MonoBehaviour, Playable
{
    [Inject] private AudioService service;
    public string name;
    AudioClip clip;

    [Inject]
    void Init() {
        service.Clip(name).Subscribe(c => clip = c).AddTo(this);
    }

    public void Play() {
        service.Play(clip);
    }
}
