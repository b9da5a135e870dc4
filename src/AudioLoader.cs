/*
 * Loads an audio clip by its name, delivered through an observable.
 */
using System;
using UnityEngine;

public interface AudioLoader {
	IObservable<AudioClip> Load(string name);
}
