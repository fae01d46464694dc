using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Loads the listed resources at boot (Loader calls Preload) and keeps them referenced.
/// </summary>
public class Preloader : MonoBehaviour
{
	public static Preloader instance;
	public static bool isFinished;

	public string[] resourcePaths;
	private List<Object> loaded = new List<Object>();

	void Awake()
	{
		instance = this;
		isFinished = false;
	}

	public void Preload()
	{
		foreach (string path in resourcePaths) {
			Object res = Resources.Load(path);
			if (res != null) {
				loaded.Add(res);
			}
		}
		isFinished = true;
	}
}
