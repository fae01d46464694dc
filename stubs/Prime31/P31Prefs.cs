// Stand-in for the Prime31 iCloud key-value store plugin (P31Prefs, iCloudManager): a small working
// replacement kept in a JSON file. Every set/remove writes through to the file; synchronize() takes
// in the keys another process changed there since this run last read or wrote them and raises
// iCloudManager.keyValueStoreDidChangeEvent with those keys, so two runs sharing a file act as two
// devices.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

public static class P31Prefs
{
	static string path = Environment.GetEnvironmentVariable("ICLOUD_STORE") ?? "iCloudStore.json";
	static Dictionary<string, string> values, snapshot;

	// Setting the path drops this run's view; the file is read again on next use.
	public static string filePath {
		get { return path; }
		set { path = value; values = snapshot = null; }
	}

	static Dictionary<string, string> Read()
	{
		return File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();
	}

	static void Load()
	{
		if (values == null) {
			snapshot = Read();
			values = new Dictionary<string, string>(snapshot);
		}
	}

	static void Write(string key, string value)
	{
		Load();
		Dictionary<string, string> file = Read();
		if (value == null) {
			values.Remove(key);
			snapshot.Remove(key);
			file.Remove(key);
		} else {
			values[key] = snapshot[key] = file[key] = value;
		}
		File.WriteAllText(path, JsonSerializer.Serialize(file));
	}

	public static string getString(string key)
	{
		Load();
		string value;
		return values.TryGetValue(key, out value) ? value : string.Empty;
	}

	public static void setString(string key, string value)
	{
		Write(key, value);
	}

	public static void removeObjectForKey(string key)
	{
		Write(key, null);
	}

	public static bool synchronize()
	{
		Load();
		Dictionary<string, string> file = Read();
		ArrayList changed = new ArrayList();
		foreach (string key in file.Keys.Union(snapshot.Keys)) {
			string now, seen;
			file.TryGetValue(key, out now);
			snapshot.TryGetValue(key, out seen);
			if (now == seen)
				continue;
			changed.Add(key);
			if (now == null)
				values.Remove(key);
			else
				values[key] = now;
		}
		snapshot = file;
		if (changed.Count > 0 && iCloudManager.keyValueStoreDidChangeEvent != null)
			iCloudManager.keyValueStoreDidChangeEvent(changed);
		return true;
	}
}

public static class iCloudManager
{
	public static Action<ArrayList> keyValueStoreDidChangeEvent;
}
