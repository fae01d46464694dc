using UnityEngine;

/// <summary>
/// Builds a size.x by size.y quad in its local XY plane, facing -z, on its MeshFilter.
/// </summary>
[RequireComponent(typeof(MeshFilter))]
public class CustomPlane : MonoBehaviour
{
	public Vector2 size = Vector2.one;

	Mesh mesh;

	public void CreatePlane()
	{
		Cleanup();
		float x = size.x / 2f, y = size.y / 2f;
		mesh = new Mesh();
		mesh.vertices = new Vector3[] { new Vector3(-x, -y, 0f), new Vector3(x, -y, 0f), new Vector3(-x, y, 0f), new Vector3(x, y, 0f) };
		mesh.uv = new Vector2[] { new Vector2(0f, 0f), new Vector2(1f, 0f), new Vector2(0f, 1f), new Vector2(1f, 1f) };
		mesh.triangles = new int[] { 0, 2, 1, 2, 3, 1 };
		mesh.RecalculateNormals();
		GetComponent<MeshFilter>().sharedMesh = mesh;
	}

	public void Cleanup()
	{
		if (mesh)
			Destroy(mesh);
		mesh = null;
	}
}
