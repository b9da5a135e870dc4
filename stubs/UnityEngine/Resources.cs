// Stand-in for Unity's Resources (not the real engine): loads from <program folder>/Resources. "<path>.prefab.json" gives
// a fresh prefab GameObject (see PrefabLoader), any other "<path>.<ext>" a TextAsset; null when nothing is there.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Resources
	{
		public static T Load<T>(string path) where T : Object { return Load(path) as T; }

		public static Object Load(string path)
		{
			var full = Path.Combine(AppContext.BaseDirectory, "Resources", path);
			var dir = Path.GetDirectoryName(full);
			var file = Path.GetFileName(full);
			if (File.Exists(full + ".prefab.json")) return PrefabLoader.Load(full + ".prefab.json", file);
			if (!Directory.Exists(dir)) return null;
			var text = Directory.GetFiles(dir, file + ".*").FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == file);
			return text == null ? null : new TextAsset(File.ReadAllText(text)) { name = file };
		}
	}
}
