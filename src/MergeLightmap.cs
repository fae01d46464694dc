using UnityEngine;

/// <summary>
/// Its camera renders the scene's lightmaps together with the projected shadows.
/// CombineLightmaps renders it at once at the main shadow projector's merge shader LOD.
/// </summary>
[RequireComponent(typeof(Camera))]
public class MergeLightmap : MonoBehaviour
{
	public void EnableCamera(bool enable)
	{
		camera.enabled = enable;
	}

	public void CombineLightmaps()
	{
		Shader.globalMaximumLOD = ShadowProjector.main.lightmapMergeLOD;
		camera.Render();
	}
}
