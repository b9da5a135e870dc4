// Stand-in for Unity's asset types (not the real engine): TextAsset, Texture2D, Sprite, AudioClip, AssetBundle.
using System;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		internal TextAsset(string text) { this.text = text; }
		public string text { get; private set; }
	}

	// Holds no pixels: EncodeToPNG writes only a PNG's signature and header size, which LoadImage reads back.
	public class Texture2D : Object
	{
		public int width { get; private set; }
		public int height { get; private set; }

		public Texture2D(int width, int height) { this.width = width; this.height = height; }

		public bool LoadImage(byte[] data)
		{
			if (data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
			width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
			height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
			return true;
		}

		public byte[] EncodeToPNG()
		{
			return new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R',
				(byte)(width >> 24), (byte)(width >> 16), (byte)(width >> 8), (byte)width, (byte)(height >> 24), (byte)(height >> 16), (byte)(height >> 8), (byte)height };
		}
	}

	public class Sprite : Object
	{
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite(); }
	}

	public class AudioClip : Object
	{
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) { return new AudioClip { name = name }; }
	}

	// A stand-in bundle file is UTF-8 text, one asset name per line.
	public class AssetBundle : Object
	{
		readonly string[] m_Names;
		AssetBundle(string[] names) { m_Names = names; }

		public static AssetBundle LoadFromMemory(byte[] binary)
		{
			return new AssetBundle(Encoding.UTF8.GetString(binary).Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0).ToArray());
		}

		public bool Contains(string name) { return m_Names.Contains(name, StringComparer.OrdinalIgnoreCase); }

		public void Unload(bool unloadAllLoadedObjects) { Object.DestroyImmediate(this); }
	}
}
