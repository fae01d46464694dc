// Stand-in for UnityEngine's Application: scene loading by name or build index (done by Host), paths, reachability;
// OpenURL and Quit are only written to Host.log.
using System;
using System.IO;

namespace UnityEngine
{
	public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		public static string loadedLevelName { get; internal set; } = "";
		public static bool isPlaying { get { return true; } }
		public static string dataPath { get { return Path.Combine(AppContext.BaseDirectory, "Data"); } }
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

		public static void LoadLevel(string name) { Host.RequestLoad(name, false); }
		public static AsyncOperation LoadLevelAsync(string levelName) { return Host.RequestLoad(levelName, false); }
		public static AsyncOperation LoadLevelAsync(int index) { return Host.RequestLoad(index, false); }
		public static AsyncOperation LoadLevelAdditiveAsync(string levelName) { return Host.RequestLoad(levelName, true); }

		public static void OpenURL(string url) { Host.Print("Application.OpenURL: " + url); }
		public static void Quit() { Host.Print("Application.Quit"); }
	}
}
