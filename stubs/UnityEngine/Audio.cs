// Stand-in for Unity's AudioSource and AudioListener (not the real engine): no sound; state and plays are recorded.
using System.Collections.Generic;

namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool playOnAwake = true;
		public bool mute;
		public float volume = 1f;
		public bool isPlaying { get; private set; }

		// Stand-in: every clip passed to PlayClipAtPoint, in order.
		public static readonly List<AudioClip> PlayedAtPoint = new List<AudioClip>();

		public void Play() { isPlaying = clip != null; }
		public void Stop() { isPlaying = false; }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { PlayedAtPoint.Add(clip); }

		void OnEnable() { if (playOnAwake) Play(); }
	}

	public static class AudioListener
	{
		public static bool pause;
	}
}
