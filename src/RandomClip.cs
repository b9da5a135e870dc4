/*
 * Loads a list of named clips after injection, and on each Play picks one at random from those
 * that have already arrived.
 */
using UnityEngine;
using Zenject;
using System.Linq;
using UniRx;
using System.Collections.Generic;

public class RandomClip : MonoBehaviour, Playable {

    [Inject] private AudioService service;

    public string[] clips = new string[0];

    private Dictionary<string, AudioClip> loadedClips = new Dictionary<string, AudioClip>();

    public void Play () {
        var count = loadedClips.Count();
        if(count > 0) {
            // The int overload of Range excludes its maximum, so with three loaded clips the index
            // is 0, 1 or 2.
            int index = UnityEngine.Random.Range(0,count);
            var item = loadedClips.ElementAt(index);
            service.Play(item.Value);
        }
	}

    [Inject]
    void Init() {
        // Duplicate names share one dictionary entry, so they are not picked more often.
        clips.ToList().ForEach(name => 
        service.Clip(name).Subscribe(c => 
          loadedClips[name] = c    
        ).AddTo(this));
    }
}
