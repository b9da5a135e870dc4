/*
 * Loads override clips from an OverrideAudio folder next to the application's data folder, falling
 * back to the injected default loader. Init starts loading every default clip name and stores the
 * results. Until a name is stored, each Load reads the file again.
 */
using UnityEngine;
using Zenject;
using UniRx;
using System;
using System.Linq;
using System.Collections.Generic;

public class FileAudioLoader : AudioLoader
{
    [Inject]
    public DefaultAudioLoader defaultLoader;

    private Dictionary<string, AudioClip> _clips = new Dictionary<string, AudioClip>();

    public IObservable<AudioClip> Load(string name)
    {
        if (!_clips.ContainsKey(name))
        {
            return LoadFromFile(name).Select(nc => nc.clip);
        }
        return Observable.Return(_clips[name]);
    }
    
    private string BaseUrl(string name)
    {
        return "file://" + Application.dataPath.Substring(0, Application.dataPath.LastIndexOf("/"))
              + "/OverrideAudio/" + name;
    }

    public IObservable<NamedClip> LoadFromFile(string name)
    {
        string baseUrl = BaseUrl(name);
        string oggUrl = baseUrl + ".ogg";
        string wavUrl = baseUrl + ".wav";
        // The .wav URL is requested only if the .ogg request errors.
        var download = ObservableWWW.GetWWW(oggUrl)
            .Catch((Exception _) => ObservableWWW.GetWWW(wavUrl))
            .Do((www) => Debuggable.debug(this, "Loaded: " + www.url));

        // Any error from both downloads or from decoding is replaced by the default loader's clip
        // for the same name.
        return download.Select(WWWAudioExtensions.GetAudioClip)
            .Catch((Exception e) => defaultLoader.Load(name))
            .Select(c => new NamedClip { name = name, clip = c });
    }

    /// <summary>
    /// The stored clips appear only after every file load has finished.
    /// </summary>
    [Inject]
    void Init()
    {
        //Attempt to load defaults  from file
        defaultLoader.Clips.Select(nc => LoadFromFile(nc.name)).WhenAll()
            .Do(clips =>
                Debuggable.debug(this, "All Audio loaded:\n" + clips.Aggregate(string.Empty, (a, c) => a + BaseUrl(c.name) + "\n")))
            .Subscribe(ncs =>
             ncs.ToList().ForEach(nc => _clips[nc.name] = nc.clip));
    }

}
