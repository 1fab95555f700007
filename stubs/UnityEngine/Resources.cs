// Stand-in for the engine's assets: TextAsset, Sprite, AudioClip and Resources.Load over the Resources folder.
using System;
using System.IO;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		public string text { get; private set; }

		internal TextAsset(string text)
		{
			this.text = text;
		}

		public override string ToString()
		{
			return text;
		}
	}

	public class Sprite : Object
	{
	}

	public class AudioClip : Object
	{
	}

	public static class Resources
	{
		public static Object Load(string path)
		{
			return Load<Object>(path);
		}

		// A TextAsset for Resources/<path>.json or .txt, else a blank placeholder that is not in the scene.
		public static T Load<T>(string path) where T : Object
		{
			TextAsset text = Text(path);
			if (text != null && typeof(T).IsAssignableFrom(typeof(TextAsset)))
				return (T)(Object)text;
			string name = Path.GetFileName(path);
			if (typeof(T).IsAssignableFrom(typeof(GameObject)))
				return (T)(Object)new GameObject(name, null, true);
			if (typeof(Component).IsAssignableFrom(typeof(T)))
				return new GameObject(name, null, true).GetComponent<T>();
			T asset = typeof(T) == typeof(TextAsset) ? (T)(Object)new TextAsset("") : (T)Activator.CreateInstance(typeof(T), true);
			asset.name = name;
			return asset;
		}

		internal static TextAsset Text(string path)
		{
			foreach (string ext in new[] { ".json", ".txt" })
			{
				string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ext);
				if (File.Exists(file))
					return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
			}
			return null;
		}
	}
}
