/*
 * Singleton holding bloom and background-camera settings. Each frame it runs the camera control's
 * blur update.
 */
using UnityEngine;

public class RenderLayers : MonoBehaviour
{
	public static RenderLayers instance;

	public bool renderBloom = true;
	public Camera backgroundCamera;

	void Awake()
	{
		instance = this;
	}

	void Update()
	{
		if (CameraControl.instance)
			CameraControl.instance.UpdateBlur();
	}
}
