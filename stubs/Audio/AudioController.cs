// Stand-in for the audio event middleware (AudioController, AudioEvent, AUDIOEVENTACTION): queued events are printed and
// kept in AudioController.Instance.Queued (stand-in only).
using System.Collections.Generic;
using UnityEngine;

public enum AUDIOEVENTACTION { Play, Stop }

public class AudioEvent
{
	public readonly string name;
	public readonly AUDIOEVENTACTION action;
	public readonly float value;
	public readonly bool isValue;
	public readonly GameObject target;

	public AudioEvent(string name, AUDIOEVENTACTION action) { this.name = name; this.action = action; }
	public AudioEvent(string name, AUDIOEVENTACTION action, GameObject target) : this(name, action) { this.target = target; }
	public AudioEvent(string name, float value) { this.name = name; this.value = value; isValue = true; }

	public override string ToString() { return name + " " + (isValue ? "= " + value : action.ToString()) + (target != null ? " on " + target.name : ""); }
}

public class AudioController
{
	public static AudioController Instance { get; } = new AudioController();

	public readonly List<AudioEvent> Queued = new List<AudioEvent>();

	/// <summary>
	/// This stub only logs the event and records it in Queued; no sound is played or stopped.
	/// </summary>
	public void QueueEvent(AudioEvent evt)
	{
		Debug.Log("[Audio] " + evt);
		Queued.Add(evt);
	}
}
