// Stand-in for Unity's WWW (not the real engine): a result holder; the UniRx stand-in's ObservableWWW does the HTTP and
// builds it with the answer.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		public WWW(string url, byte[] bytes = null, string error = null) { this.url = url; this.bytes = bytes; this.error = error; }

		public string url { get; private set; }
		public byte[] bytes { get; private set; }
		public string error { get; private set; }
		public string text { get { return bytes == null ? "" : Encoding.UTF8.GetString(bytes); } }
		public void Dispose() { }
	}

	public static class WWWAudioExtensions
	{
		public static AudioClip GetAudioClip(this WWW www)
		{
			return AudioClip.Create(Path.GetFileNameWithoutExtension(www.url), 44100, 1, 44100, false);
		}
	}
}
