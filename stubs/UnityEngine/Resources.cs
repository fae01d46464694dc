// Stand-in for UnityEngine's Resources: Load(path) finds "path.*" under Resources.rootPath (default: the
// "Resources" folder next to the program); .txt/.json/.xml/.csv give a TextAsset, .png/.jpg a Texture2D.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		public static string rootPath = Path.Combine(AppContext.BaseDirectory, "Resources");

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static Object Load(string path, Type systemTypeInstance)
		{
			string dir = Path.Combine(rootPath, Path.GetDirectoryName(path) ?? "");
			if (!Directory.Exists(dir))
				return null;
			foreach (string file in Directory.GetFiles(dir, Path.GetFileName(path) + ".*"))
			{
				if (Path.GetFileNameWithoutExtension(file) != Path.GetFileName(path))
					continue;
				Object asset = null;
				// Only these extensions become assets, so any other file gives null. Unity can
				// also load prefabs, audio, materials and other asset types.
				switch (Path.GetExtension(file).ToLowerInvariant())
				{
					case ".txt": case ".json": case ".xml": case ".csv":
						asset = new TextAsset(File.ReadAllText(file));
						break;
					case ".png": case ".jpg":
						Texture2D tex = new Texture2D(2, 2);
						tex.LoadImage(File.ReadAllBytes(file));
						asset = tex;
						break;
				}
				if (asset != null && systemTypeInstance.IsInstanceOfType(asset))
				{
					asset.name = Path.GetFileNameWithoutExtension(file);
					return asset;
				}
			}
			return null;
		}
	}
}
