// Stand-in for UnityEngine's Object: base of every engine object and asset, with Unity's "destroyed == null"
// semantics and the static Destroy/Instantiate/DontDestroyOnLoad/FindObjectOfType entry points (work done by Host).
using System;

namespace UnityEngine
{
	public class Object
	{
		static int lastId;
		int id = ++lastId;
		internal bool destroyed, doomed;

		public virtual string name { get; set; }

		internal Object CloneAsset()
		{
			Object copy = (Object)MemberwiseClone();
			copy.id = ++lastId;
			return copy;
		}

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }
		public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }
		public override int GetHashCode() { return id; }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }

		public static void Destroy(Object obj) { Host.Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { Host.Destroy(obj, t); }
		public static void DestroyImmediate(Object obj) { Host.DestroyNow(obj); }
		public static void DontDestroyOnLoad(Object target) { Host.KeepOnLoad(target); }
		public static Object Instantiate(Object original) { return Host.Instantiate(original, null, Quaternion.identity); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Host.Instantiate(original, position, rotation); }
		public static Object FindObjectOfType(Type type) { return Host.FindObjects(type) is Object[] a && a.Length > 0 ? a[0] : null; }
		public static Object[] FindObjectsOfType(Type type) { return Host.FindObjects(type); }
	}
}
