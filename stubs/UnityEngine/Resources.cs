// Stand-in for the Unity engine (UnityEngine): plain, runs the project's code on a desktop; draws nothing.
// Resources: the assets that the start registers, else the text files copied to the output's Resources/.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] _bytes;

		internal TextAsset(byte[] bytes)
		{
			_bytes = bytes;
		}

		public string text
		{
			get { return new UTF8Encoding(false).GetString(_bytes).TrimStart('\uFEFF'); }
		}

		public byte[] bytes
		{
			get { return _bytes; }
		}
	}

	public static class Resources
	{
		static readonly Dictionary<string, TextAsset> files = new Dictionary<string, TextAsset>(StringComparer.OrdinalIgnoreCase);

		static string Root
		{
			get { return Path.Combine(AppContext.BaseDirectory, "Resources"); }
		}

		internal static void ClearCache()
		{
			files.Clear();
		}

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static T Load<T>(string path) where T : Object
		{
			return (T)Load(path, typeof(T));
		}

		// A registered prefab asked for as a component type gives that component of its root.
		public static Object Load(string path, Type systemTypeInstance)
		{
			if (EngineHost.TryGetAsset(path, out Object asset))
			{
				Object found = As(asset, systemTypeInstance);
				if (found != null)
				{
					return found;
				}
			}
			// Any file whose name matches becomes a TextAsset here, images included, unlike Unity,
			// which imports images as Texture2D and gives no TextAsset for them. A path that keeps
			// its extension also finds the file here, while Unity needs the extension left off.
			if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
			{
				string dir = Path.GetDirectoryName(Path.Combine(Root, path));
				string name = Path.GetFileName(path);
				if (Directory.Exists(dir))
				{
					string file = Path.Combine(dir, name);
					if (!File.Exists(file))
					{
						string[] matches = Directory.GetFiles(dir, name + ".*");
						Array.Sort(matches, StringComparer.Ordinal);
						file = matches.Length > 0 ? matches[0] : null;
					}
					if (file != null)
					{
						return FileAsset(file);
					}
				}
			}
			return null;
		}

		public static Object[] LoadAll(string path)
		{
			return LoadAll(path, typeof(Object));
		}

		public static T[] LoadAll<T>(string path) where T : Object
		{
			Object[] all = LoadAll(path, typeof(T));
			T[] result = new T[all.Length];
			Array.Copy(all, result, all.Length);
			return result;
		}

		// Every registered asset at or under path, then the text files in that folder.
		static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			List<Object> found = new List<Object>();
			foreach (Object asset in EngineHost.AssetsUnder(path))
			{
				Object o = As(asset, systemTypeInstance);
				if (o != null)
				{
					found.Add(o);
				}
			}
			string dir = Path.Combine(Root, path);
			if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset)) && Directory.Exists(dir))
			{
				string[] names = Directory.GetFiles(dir, "*", SearchOption.AllDirectories);
				Array.Sort(names, StringComparer.Ordinal);
				foreach (string file in names)
				{
					found.Add(FileAsset(file));
				}
			}
			return found.ToArray();
		}

		static Object As(Object asset, Type type)
		{
			if (type.IsInstanceOfType(asset))
			{
				return asset;
			}
			if (asset is GameObject go && typeof(Component).IsAssignableFrom(type))
			{
				return go.GetComponent(type);
			}
			return null;
		}

		static TextAsset FileAsset(string file)
		{
			if (!files.TryGetValue(file, out TextAsset asset))
			{
				asset = new TextAsset(File.ReadAllBytes(file));
				asset.name = Path.GetFileNameWithoutExtension(file);
				files[file] = asset;
			}
			return asset;
		}
	}
}
