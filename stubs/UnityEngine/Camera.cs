// Stand-in for UnityEngine's Camera: view settings kept as state, Camera.main by the MainCamera tag, screen/world
// conversions for perspective and orthographic views; Render() plays its script callbacks (nothing is drawn).
using System;

namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, Color = 2, Depth = 3 }
	public enum RenderingPath { UsePlayerSettings = -1, VertexLit = 0, Forward = 1 }

	public class Camera : Behaviour
	{
		float? aspectSet;
		public float fieldOfView = 60f;
		public bool orthographic;
		public float orthographicSize = 5f;
		public float nearClipPlane = 0.3f;
		public float depth;
		public int cullingMask = -1;
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public Color backgroundColor;
		public RenderingPath renderingPath = RenderingPath.UsePlayerSettings;
		public RenderTexture targetTexture;

		public float fov { get { return fieldOfView; } set { fieldOfView = value; } }
		/// <summary>
		/// This stub ignores the shader and the tag. In Unity, this call makes the camera render
		/// its objects with the replacement shader from then on.
		/// </summary>
		public void SetReplacementShader(Shader shader, string replacementTag) { }
		public float aspect { get { return aspectSet ?? (float)Screen.width / Screen.height; } set { aspectSet = value; } }

		public static Camera main
		{
			get
			{
				foreach (GameObject go in GameObject.FindGameObjectsWithTag("MainCamera"))
					if (go.GetComponent<Camera>() is Camera cam && cam.enabled) return cam;
				return null;
			}
		}
		public static Camera mainCamera { get { return main; } }

		public void Render() { Host.RenderCamera(this); }

		public Ray ScreenPointToRay(Vector3 position)
		{
			float x = 2f * position.x / Screen.width - 1f, y = 2f * position.y / Screen.height - 1f;
			Quaternion r = transform.rotation;
			if (orthographic)
				return new Ray(transform.position + r * new Vector3(x * orthographicSize * aspect, y * orthographicSize, nearClipPlane), r * Vector3.forward);
			float tan = (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			Vector3 dir = r * new Vector3(x * tan * aspect, y * tan, 1f);
			return new Ray(transform.position + dir * nearClipPlane, dir);
		}
	}
}
