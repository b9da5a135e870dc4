/*
 * Serves clips from a name-to-clip array filled in the inspector, and turns that array into a
 * lookup dictionary on the first Load call.
 */
using UnityEngine;
using System.Collections.Generic;
using Zenject;
using UniRx;
using System;
using System.Linq;

[Serializable]
public class DefaultAudioLoader : AudioLoader
{
    public NamedClip[] Clips = new NamedClip[0];

    private Dictionary<string, AudioClip> _clips;

    public IObservable<AudioClip> Load(string name)
    {
        if (_clips == null)
        {
            // The dictionary is built once, so entries added to Clips after the first Load are
            // never seen.
            _clips = Clips.ToDictionary(nc => nc.name, nc => nc.clip);
        }
        if (!_clips.ContainsKey(name))
        {
            Debuggable.debug(this, "Audioclip not defined for key: " + name);
        }
        return Observable.Return(_clips[name]);
    }
}
