// Stand-in for UnityEngine's PlayerPrefs: int/string values kept in a JSON file at PlayerPrefs.filePath
// (default: env UNITY_PLAYERPREFS, else PlayerPrefs.json in the current directory), read lazily, written on every
// change so that a later run reads the same values.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		class Store
		{
			public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
			public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
		}

		static string path = Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS") ?? "PlayerPrefs.json";
		static Store store;

		public static string filePath { get { return path; } set { path = value; store = null; } }

		static Store Data
		{
			get
			{
				if (store == null)
					store = File.Exists(path) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(path)) : new Store();
				return store;
			}
		}

		public static void Save() { File.WriteAllText(path, JsonSerializer.Serialize(Data)); }

		static void Put<T>(Dictionary<string, T> into, string key, T value)
		{
			DeleteFrom(key);
			into[key] = value;
			// Writes the file on every change; Unity writes only on Save or on quit.
			Save();
		}

		static void DeleteFrom(string key)
		{
			Data.ints.Remove(key);
			Data.strings.Remove(key);
		}

		public static void SetInt(string key, int value) { Put(Data.ints, key, value); }
		public static void SetString(string key, string value) { Put(Data.strings, key, value); }

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { int v; return Data.ints.TryGetValue(key, out v) ? v : defaultValue; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { string v; return Data.strings.TryGetValue(key, out v) ? v : defaultValue; }

		public static bool HasKey(string key) { return Data.ints.ContainsKey(key) || Data.strings.ContainsKey(key); }

		public static void DeleteKey(string key)
		{
			DeleteFrom(key);
			Save();
		}

		public static void DeleteAll()
		{
			store = new Store();
			Save();
		}
	}
}
