// Stand-in for Unity's Resources (not the real engine): loads from <program folder>/Resources. "<path>.prefab.json" gives
// a fresh prefab GameObject (see PrefabLoader), "<path>.png" a blank Texture2D or Sprite, "<path>.wav/.ogg/.mp3" an
// AudioClip, any other "<path>.<ext>" a TextAsset; null when nothing is there.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly string[] Audio = { ".wav", ".ogg", ".mp3" };

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

		public static Object Load(string path, Type type)
		{
			var full = Path.Combine(AppContext.BaseDirectory, "Resources", path);
			var dir = Path.GetDirectoryName(full);
			var file = Path.GetFileName(full);
			if (!Directory.Exists(dir)) return null;
			bool any = type == typeof(Object);
			if ((any || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) || type.IsInterface) && File.Exists(full + ".prefab.json"))
			{
				var go = PrefabLoader.Load(full + ".prefab.json", file);
				return any || type == typeof(GameObject) ? go : go.GetComponent(type);
			}
			if ((any || typeof(Texture).IsAssignableFrom(type) || type == typeof(Sprite)) && File.Exists(full + ".png"))
			{
				var tex = new Texture2D(2, 2) { name = file };
				tex.LoadImage(File.ReadAllBytes(full + ".png"));
				return type == typeof(Sprite) ? (Object)Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f)) : tex;
			}
			if ((any || type == typeof(AudioClip)) && Audio.Any(e => File.Exists(full + e)))
				return AudioClip.Create(file, 44100, 1, 44100, false);
			if (any || type == typeof(TextAsset))
			{
				var text = Directory.GetFiles(dir, file + ".*").FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == file && !Audio.Contains(Path.GetExtension(f)) && Path.GetExtension(f) != ".png");
				if (text != null) return new TextAsset(File.ReadAllBytes(text)) { name = file };
			}
			return null;
		}
	}
}
