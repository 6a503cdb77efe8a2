// Stand-in for the Unity engine (UnityEngine): plain, runs the project's code on a desktop; draws nothing.
// PlayerPrefs: kept in the file PlayerPrefs.txt in the data folder, written on Save and on quit.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, object> values;

		static string FilePath
		{
			get { return Path.Combine(EngineHost.dataPath, "PlayerPrefs.txt"); }
		}

		static Dictionary<string, object> Values
		{
			get
			{
				if (values == null)
				{
					Load();
				}
				return values;
			}
		}

		// One line a key: kind (s, i or f), the escaped key and the escaped value, tab-separated.
		internal static void Load()
		{
			values = new Dictionary<string, object>();
			if (!File.Exists(FilePath))
			{
				return;
			}
			foreach (string line in File.ReadAllLines(FilePath))
			{
				string[] parts = line.Split('\t');
				if (parts.Length != 3)
				{
					continue;
				}
				string key = Uri.UnescapeDataString(parts[1]);
				string value = Uri.UnescapeDataString(parts[2]);
				if (parts[0] == "i")
				{
					values[key] = int.Parse(value, CultureInfo.InvariantCulture);
				}
				else if (parts[0] == "f")
				{
					values[key] = float.Parse(value, CultureInfo.InvariantCulture);
				}
				else
				{
					values[key] = value;
				}
			}
		}

		public static void Save()
		{
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, object> pair in Values)
			{
				string kind = pair.Value is int ? "i" : pair.Value is float ? "f" : "s";
				string value = Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
				lines.Add(kind + "\t" + Uri.EscapeDataString(pair.Key) + "\t" + Uri.EscapeDataString(value));
			}
			Directory.CreateDirectory(EngineHost.dataPath);
			File.WriteAllLines(FilePath, lines);
		}

		public static bool HasKey(string key)
		{
			return Values.ContainsKey(key);
		}

		public static void DeleteKey(string key)
		{
			Values.Remove(key);
		}

		public static string GetString(string key)
		{
			return Values.TryGetValue(key, out object v) && v is string s ? s : string.Empty;
		}

		public static void SetString(string key, string value)
		{
			Values[key] = value ?? string.Empty;
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			return Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			Values[key] = value;
		}

		public static float GetFloat(string key, float defaultValue = 0f)
		{
			return Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
		}

		public static void SetFloat(string key, float value)
		{
			Values[key] = value;
		}
	}
}
