/*
 * Pairs an audio clip with a name; Serializable so Unity can show lists of these in the inspector.
 */
using System;
using UnityEngine;

[Serializable]
public class NamedClip {
	public string name;
	public AudioClip clip;
}
