// Stand-in for UnityEngine's Rect, Bounds, Ray and Plane: plain geometry values.
namespace UnityEngine
{
	/// <summary>
	/// This stub is empty; Unity's Rect carries x, y, width and height.
	/// </summary>
	public struct Rect
	{
	}

	public struct Bounds
	{
		public Vector3 center, extents;

		public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }

		public void Expand(Vector3 amount) { extents += amount * 0.5f; }
	}

	public struct Ray
	{
		public Vector3 origin;
		public Vector3 direction { get; private set; }

		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }

		public Vector3 GetPoint(float distance) { return origin + direction * distance; }
	}

	public struct Plane
	{
	}
}
