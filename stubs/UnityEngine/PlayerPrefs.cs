// Stand-in for the engine's PlayerPrefs: kept in a JSON file (env PLAYERPREFS_FILE, default playerprefs.json).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, object> prefs;
		static string file;

		static Dictionary<string, object> Prefs
		{
			get
			{
				if (prefs == null)
				{
					file = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? "playerprefs.json";
					prefs = new Dictionary<string, object>();
					if (File.Exists(file))
						foreach (KeyValuePair<string, JsonElement> p in JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(file)))
						{
							int i;
							// A whole-number float is written as a bare number, so after a reload
							// it comes back as an int; GetFloat accepts ints for this.
							if (p.Value.ValueKind == JsonValueKind.String)
								prefs[p.Key] = p.Value.GetString();
							else if (p.Value.TryGetInt32(out i))
								prefs[p.Key] = i;
							else
								prefs[p.Key] = p.Value.GetSingle();
						}
				}
				return prefs;
			}
		}

		public static bool HasKey(string key)
		{
			return Prefs.ContainsKey(key);
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			object v;
			return Prefs.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
		}

		public static float GetFloat(string key, float defaultValue = 0)
		{
			object v;
			if (!Prefs.TryGetValue(key, out v))
				return defaultValue;
			return v is float ? (float)v : v is int ? (int)v : defaultValue;
		}

		public static string GetString(string key, string defaultValue = "")
		{
			object v;
			return Prefs.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			Set(key, value);
		}

		public static void SetFloat(string key, float value)
		{
			Set(key, value);
		}

		public static void SetString(string key, string value)
		{
			Set(key, value ?? "");
		}

		static void Set(string key, object value)
		{
			Prefs[key] = value;
			// Writes the file on every change; Unity keeps changes in memory until Save or a
			// normal quit.
			Save();
		}

		public static void DeleteKey(string key)
		{
			Prefs.Remove(key);
			Save();
		}

		public static void DeleteAll()
		{
			Prefs.Clear();
			Save();
		}

		public static void Save()
		{
			string json = JsonSerializer.Serialize(Prefs);
			File.WriteAllText(file, json);
		}
	}
}
