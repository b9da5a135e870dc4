// Stand-in for Unity's WWW (not the real engine): a result holder; the UniRx stand-in's ObservableWWW does the HTTP and
// builds it with the answer.
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class WWW
	{
		internal WWW(string url, byte[] bytes, string error) { this.url = url; this.bytes = bytes; this.error = error; }

		public string url { get; private set; }
		public byte[] bytes { get; private set; }
		public string error { get; private set; }
		public string text { get { return Encoding.UTF8.GetString(bytes); } }
	}

	public static class WWWAudioExtensions
	{
		// A clip named after the file; no sound is decoded.
		public static AudioClip GetAudioClip(this WWW www) { return new AudioClip { name = Path.GetFileNameWithoutExtension(www.url) }; }
	}
}
