// Stand-in for UnityEngine's physics: Rigidbody keeps its state (velocity, forces added to it, no integration),
// colliders answer plain ray tests (box, sphere, mesh by its mesh bounds), Physics.Raycast finds the nearest hit,
// Collision/ContactPoint carry contacts that the host plays by SendMessage("OnCollisionEnter", collision).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2 }
	public enum RigidbodyInterpolation { None, Interpolate }
	public enum CollisionDetectionMode { Discrete }

	public struct LayerMask
	{
		static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "", "", "", "GUI", "Plates", "Chain", "Dynamic", "Balls" };
		public static int NameToLayer(string layerName) { return Array.IndexOf(names, layerName); }
	}

	public struct RaycastHit
	{
		public Vector3 point, normal;
		public float distance;
		public Collider collider;
		public Rigidbody rigidbody { get { return collider == null ? null : collider.attachedRigidbody; } }
		public Transform transform { get { return rigidbody != null ? rigidbody.transform : collider == null ? null : collider.transform; } }
	}

	public struct ContactPoint
	{
		public Vector3 point, normal;
		public Collider otherCollider;
	}

	public class Collision
	{
		public GameObject gameObject;
		public Collider collider;
		public Rigidbody rigidbody;
		public Transform transform;
		public Vector3 relativeVelocity, impactForceSum;
		public ContactPoint[] contacts = new ContactPoint[0];
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~(1 << 2);

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			hitInfo = default(RaycastHit);
			bool found = false;
			foreach (Collider c in Object.FindObjectsOfType(typeof(Collider)))
				if ((layerMask & (1 << c.gameObject.layer)) != 0 && c.Raycast(ray, out RaycastHit h, distance) && (!found || h.distance < hitInfo.distance))
				{
					hitInfo = h;
					found = true;
				}
			return found;
		}
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity, angularVelocity;
		public bool isKinematic, detectCollisions = true;
		public float mass = 1f, drag, angularDrag = 0.05f;
		public RigidbodyInterpolation interpolation;
		public CollisionDetectionMode collisionDetectionMode;

		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
		/// <summary>
		/// Sets the transform at once; Unity applies MovePosition on the next physics step and
		/// interpolates toward it.
		/// </summary>
		public void MovePosition(Vector3 position) { transform.position = position; }
		public void MoveRotation(Quaternion rot) { transform.rotation = rot; }

		Vector3 Change(Vector3 force, ForceMode mode)
		{
			if (isKinematic) return Vector3.zero;
			switch (mode)
			{
				// Force mode adds force * fixedDeltaTime / mass straight to velocity. Unity
				// accumulates forces and applies them in the next physics step, so velocity read
				// right after AddForce changes here but not in Unity.
				case ForceMode.Force: return force * (Time.fixedDeltaTime / mass);
				case ForceMode.Impulse: return force / mass;
				default: return force;
			}
		}
		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) { velocity += Change(force, mode); }
		/// <summary>
		/// The position argument is ignored and only linear velocity changes; Unity also adds the
		/// torque of the force about the centre of mass.
		/// </summary>
		public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force) { velocity += Change(force, mode); }
		/// <summary>
		/// Torque is divided by mass as if it were a force; Unity scales it by the inertia tensor.
		/// </summary>
		public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) { angularVelocity += Change(torque, mode); }
		/// <summary>
		/// upwardsModifier is ignored here; Unity lowers the explosion point by it so that bodies
		/// are thrown upward.
		/// </summary>
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f)
		{
			Vector3 away = position - explosionPosition;
			float falloff = explosionRadius > 0f ? 1f - away.magnitude / explosionRadius : 1f;
			if (falloff > 0f) AddForce(away.normalized * explosionForce * falloff, ForceMode.Force);
		}
	}

	public class SpringJoint : Component
	{
		public Rigidbody connectedBody;
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;

		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
					if (t.GetComponent<Rigidbody>() is Rigidbody rb) return rb;
				return null;
			}
		}

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
		{
			hitInfo = default(RaycastHit);
			if (!enabled || !gameObject.activeInHierarchy || !Hit(ray, ref hitInfo) || hitInfo.distance > distance) return false;
			hitInfo.collider = this;
			return true;
		}

		internal virtual bool Hit(Ray ray, ref RaycastHit hit) { return false; }

		// slab test of a local axis-aligned box, worked in the collider's local space
		internal bool HitBox(Ray ray, Vector3 min, Vector3 max, ref RaycastHit hit)
		{
			Vector3 o = transform.InverseTransformPoint(ray.origin);
			Vector3 d = transform.InverseTransformPoint(ray.origin + ray.direction) - o;
			float near = 0f, far = float.MaxValue;
			Vector3 n = Vector3.zero;
			for (int axis = 0; axis < 3; axis++)
			{
				float oa = Get(o, axis), da = Get(d, axis), lo = Get(min, axis), hi = Get(max, axis);
				if (Math.Abs(da) < 1e-9f)
				{
					if (oa < lo || oa > hi) return false;
					continue;
				}
				float t1 = (lo - oa) / da, t2 = (hi - oa) / da;
				float sign = -1f;
				if (t1 > t2) { float s = t1; t1 = t2; t2 = s; sign = 1f; }
				if (t1 > near) { near = t1; n = Vector3.zero; Set(ref n, axis, sign); }
				far = Math.Min(far, t2);
				if (near > far) return false;
			}
			if (n == Vector3.zero) return false;
			hit.distance = near;
			hit.point = ray.GetPoint(near);
			hit.normal = transform.TransformDirection(n).normalized;
			return true;
		}
		static float Get(Vector3 v, int axis) { return axis == 0 ? v.x : axis == 1 ? v.y : v.z; }
		static void Set(ref Vector3 v, int axis, float value) { if (axis == 0) v.x = value; else if (axis == 1) v.y = value; else v.z = value; }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center, size = Vector3.one;
		public Vector3 extents { get { return size * 0.5f; } set { size = value * 2f; } }
		internal override bool Hit(Ray ray, ref RaycastHit hit) { return HitBox(ray, center - size * 0.5f, center + size * 0.5f, ref hit); }
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		internal override bool Hit(Ray ray, ref RaycastHit hit)
		{
			Vector3 s = transform.lossyScale, c = transform.TransformPoint(center);
			float r = radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
			Vector3 oc = ray.origin - c;
			float b = Vector3.Dot(oc, ray.direction), disc = b * b - (oc.sqrMagnitude - r * r);
			if (disc < 0f) return false;
			float t = -b - (float)Math.Sqrt(disc);
			if (t < 0f) return false;
			hit.distance = t;
			hit.point = ray.GetPoint(t);
			hit.normal = (hit.point - c).normalized;
			return true;
		}
	}

	public class MeshCollider : Collider
	{
		public Mesh sharedMesh;
		internal override bool Hit(Ray ray, ref RaycastHit hit)
		{
			Mesh mesh = sharedMesh ?? GetComponent<MeshFilter>()?.sharedMesh;
			Vector3 min, max;
			// Tests the ray against the axis-aligned box around the mesh vertices; Unity tests the
			// mesh triangles, so this stub can report hits in the empty corners of the box.
			return mesh != null && MeshBounds(mesh, out min, out max) && HitBox(ray, min, max, ref hit);
		}
		internal static bool MeshBounds(Mesh mesh, out Vector3 min, out Vector3 max)
		{
			Vector3[] v = mesh.vertices;
			min = max = v.Length > 0 ? v[0] : Vector3.zero;
			foreach (Vector3 p in v)
			{
				min = new Vector3(Math.Min(min.x, p.x), Math.Min(min.y, p.y), Math.Min(min.z, p.z));
				max = new Vector3(Math.Max(max.x, p.x), Math.Max(max.y, p.y), Math.Max(max.z, p.z));
			}
			return v.Length > 0;
		}
	}
}
