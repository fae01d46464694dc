// Stand-in for the Unity player loop (no Unity counterpart): keeps every GameObject, loads registered scenes, plays
// frames (Awake/OnEnable/Start/FixedUpdate/Update/LateUpdate/camera callbacks/OnDisable/OnDestroy), runs Invokes and
// coroutines, sends messages by name, copies objects for Instantiate and destroys them at the end of the frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Host
	{
		public static float frameTime = 1f / 30f;
		public static List<string> log = new List<string>();

		internal class Invocation { public string method; public float time; }
		class Load { public int index; public bool additive; public AsyncOperation op = new AsyncOperation(); }

		static List<GameObject> objects = new List<GameObject>();
		static List<GameObject> building;
		static List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
		static List<KeyValuePair<Object, float>> doomed = new List<KeyValuePair<Object, float>>();
		static List<Load> loads = new List<Load>();
		static HashSet<Object> dying = new HashSet<Object>();
		static bool inFrame, inLoad;
		static RenderTexture screenSrc, screenDst;

		public static void Reset()
		{
			// As at quit: live objects get OnDisable/OnDestroy (handlers unsubscribe), then everything is dropped.
			foreach (GameObject go in objects.ToArray())
				if (!go.destroyed && go.transform.parent == null) DestroyNow(go);
			foreach (GameObject go in objects)
			{
				go.destroyed = true;
				foreach (Component c in go.components)
				{
					c.destroyed = true;
					if (c is MonoBehaviour mb) { mb.coroutines.Clear(); mb.invokes.Clear(); }
				}
			}
			objects.Clear();
			scenes.Clear();
			doomed.Clear();
			loads.Clear();
			dying.Clear();
			log.Clear();
			building = null;
			inFrame = inLoad = false;
			Application.loadedLevelName = "";
			Time.Reset();
			Input.Reset();
		}

		public static void RegisterScene(string name, Action build) { scenes.Add(new KeyValuePair<string, Action>(name, build)); }
		public static void LoadScene(string name) { RequestLoad(name, false); }

		public static GameObject Prefab(string name)
		{
			GameObject go = new GameObject(name);
			go.prefabRoot = true;
			return go;
		}

		public static void Pause(bool paused)
		{
			foreach (MonoBehaviour mb in Behaviours())
				if (mb.awoken) Send(mb, "OnApplicationPause", paused);
		}

		public static void Run(float seconds)
		{
			float end = Time.realtimeSinceStartup + seconds - frameTime * 0.01f;
			while (Time.realtimeSinceStartup < end) Step();
		}

		public static void Step(int frames = 1)
		{
			for (int i = 0; i < frames; i++)
			{
				inFrame = true;
				Time.Advance(frameTime);
				Input.NextFrame();
				StartAll();
				Time.inFixed = true;
				while (Time.fixedDeltaTime > 0f && Time.fixedTime + Time.fixedDeltaTime <= Time.time)
				{
					Time.fixedTime += Time.fixedDeltaTime;
					Each("FixedUpdate");
				}
				Time.inFixed = false;
				StartAll();
				Each("Update");
				RunInvokes();
				RunCoroutines(false);
				Each("LateUpdate");
				Render();
				RunCoroutines(true);
				// This stub removes destroyed objects only here, after rendering and the
				// end-of-frame coroutines. Unity removes them after the Update loop and before
				// rendering. As a result, a camera destroyed during this frame still gets its
				// render callbacks here.
				foreach (KeyValuePair<Object, float> d in doomed.ToArray())
					if (d.Value <= Time.time) { doomed.Remove(d); DestroyNow(d.Key); }
				inFrame = false;
				RunLoads();
			}
		}

		// ---- objects ----

		internal static void Register(GameObject go)
		{
			objects.Add(go);
			if (building != null) { go.loading = true; building.Add(go); }
		}

		internal static List<GameObject> Live() { return objects.FindAll(g => !g.destroyed && !g.IsPrefab); }

		// root and its descendants, depth first in hierarchy order
		internal static List<GameObject> Tree(GameObject root, List<GameObject> list = null)
		{
			list = list ?? new List<GameObject>();
			list.Add(root);
			foreach (Transform child in root.transform.children) Tree(child.gameObject, list);
			return list;
		}

		static List<MonoBehaviour> Behaviours()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in objects)
				if (!go.destroyed)
					foreach (Component c in go.components)
						if (c is MonoBehaviour mb) list.Add(mb);
			return list;
		}

		internal static Object[] FindObjects(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in Live())
				if (go.activeInHierarchy)
				{
					if (type.IsInstanceOfType(go)) found.Add(go);
					foreach (Component c in go.components)
						if (type.IsInstanceOfType(c) && !c.destroyed) found.Add(c);
				}
			return found.ToArray();
		}

		internal static void KeepOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject.keep = true;
		}

		// ---- lifecycle ----

		static bool Running(MonoBehaviour mb)
		{
			return !mb.destroyed && !mb.gameObject.loading && mb.gameObject.activeInHierarchy && !mb.gameObject.IsPrefab;
		}

		internal static void Refresh(GameObject root)
		{
			foreach (GameObject go in Tree(root))
				foreach (Component c in go.components.ToArray())
					if (c is MonoBehaviour mb) RefreshBehaviour(mb);
		}

		internal static void RefreshBehaviour(MonoBehaviour mb)
		{
			if (mb.destroyed || mb.gameObject.loading || dying.Contains(mb)) return;
			bool awaking = Running(mb) && !mb.awoken;
			if (awaking)
			{
				mb.awoken = true;
				Send(mb, "Awake");
			}
			bool on = Running(mb) && mb.enabled;
			if (on != mb.isOn)
			{
				mb.isOn = on;
				Send(mb, on ? "OnEnable" : "OnDisable");
			}
			if (awaking && !mb.destroyed)
				Send(mb, "OnApplicationPause", false);
			if (!Running(mb)) mb.coroutines.Clear();
		}

		static bool Doomed(MonoBehaviour mb) { return mb.doomed || mb.gameObject.doomed; }

		static void StartAll()
		{
			foreach (MonoBehaviour mb in Behaviours())
				if (mb.isOn && !mb.started && !Doomed(mb))
				{
					mb.started = true;
					Send(mb, "Start");
				}
		}

		static void Each(string method)
		{
			foreach (MonoBehaviour mb in Behaviours())
				if (mb.isOn && mb.started && !Doomed(mb)) Send(mb, method);
		}

		static void Render()
		{
			List<Camera> cameras = new List<Camera>();
			foreach (GameObject go in Live())
				if (go.activeInHierarchy && go.GetComponent<Camera>() is Camera cam && cam.enabled) cameras.Add(cam);
			foreach (Camera cam in cameras.OrderBy(c => c.depth)) RenderCamera(cam);
		}

		internal static void RenderCamera(Camera cam)
		{
			List<MonoBehaviour> scripts = new List<MonoBehaviour>(cam.GetComponents<MonoBehaviour>());
			scripts.RemoveAll(mb => !mb.isOn);
			foreach (MonoBehaviour mb in scripts) Send(mb, "OnPreRender");
			if (scripts.Exists(mb => Method(mb.GetType(), "OnRenderImage", 2) != null))
			{
				if (screenSrc == null)
				{
					screenSrc = new RenderTexture(Screen.width, Screen.height, 24, RenderTextureFormat.Default);
					screenDst = new RenderTexture(Screen.width, Screen.height, 24, RenderTextureFormat.Default);
				}
				// This stub gives every image-effect script the same source and destination, and
				// nothing is passed from one to the next. Unity chains the effects in component
				// order, so one script's destination becomes the next script's source.
				foreach (MonoBehaviour mb in scripts) Send(mb, "OnRenderImage", screenSrc, cam.targetTexture ?? screenDst);
			}
			foreach (MonoBehaviour mb in scripts) Send(mb, "OnPostRender");
		}

		// ---- calls by name ----

		static Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

		internal static MethodInfo Method(Type type, string name, int args)
		{
			var key = (type, name, args);
			if (methods.TryGetValue(key, out MethodInfo found)) return found;
			for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				MethodInfo[] all = Array.FindAll(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic
					| BindingFlags.DeclaredOnly), m => m.Name == name && !m.IsGenericMethod);
				found = Array.Find(all, m => m.GetParameters().Length == args) ?? Array.Find(all, m => m.GetParameters().Length <= 1);
			}
			return methods[key] = found;
		}

		internal static object Call(MonoBehaviour mb, string name, object[] args)
		{
			MethodInfo m = Method(mb.GetType(), name, args.Length);
			if (m == null) return null;
			ParameterInfo[] ps = m.GetParameters();
			object[] values = new object[ps.Length];
			for (int i = 0; i < ps.Length; i++)
				values[i] = i < args.Length ? args[i] : ps[i].ParameterType.IsValueType ? Activator.CreateInstance(ps[i].ParameterType) : null;
			try
			{
				return m.Invoke(mb, values);
			}
			catch (Exception e)
			{
				Report(mb.GetType().Name + "." + name, e.InnerException ?? e);
				return null;
			}
		}

		static void Send(MonoBehaviour mb, string name, params object[] args)
		{
			if (Method(mb.GetType(), name, args.Length) == null) return;
			if (Call(mb, name, args) is IEnumerator routine) StartCoroutine(mb, routine);
		}

		internal static void Message(List<GameObject> targets, string name, object value, SendMessageOptions options)
		{
			object[] args = value == null ? new object[0] : new[] { value };
			bool received = false;
			foreach (GameObject go in targets)
				foreach (Component c in go.components.ToArray())
					if (c is MonoBehaviour mb && !mb.destroyed && Method(mb.GetType(), name, args.Length) != null)
					{
						received = true;
						Send(mb, name, args);
					}
			if (!received && options == SendMessageOptions.RequireReceiver && targets.Count > 0)
				Print("SendMessage " + name + " has no receiver on " + targets[0].name);
		}

		static void Report(string where, Exception e)
		{
			Print("Exception in " + where + ": " + e);
		}

		internal static void Print(string line)
		{
			log.Add(line);
			Console.WriteLine(line);
		}

		// ---- invokes and coroutines ----

		static void RunInvokes()
		{
			foreach (MonoBehaviour mb in Behaviours())
				foreach (Invocation inv in mb.invokes.ToArray())
				{
					if (!mb.invokes.Contains(inv) || Time.time < inv.time) continue;
					mb.invokes.Remove(inv);
					Send(mb, inv.method);
				}
		}

		internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
		{
			if (routine == null) return null;
			if (!Running(mb) && !mb.gameObject.loading)
			{
				Print("Coroutine couldn't be started because " + mb.name + " is inactive");
				return null;
			}
			Coroutine co = new Coroutine { owner = mb };
			co.stack.Push(routine);
			mb.coroutines.Add(co);
			Advance(co);
			return co;
		}

		static void Advance(Coroutine co)
		{
			while (co.owner.coroutines.Contains(co))
			{
				IEnumerator top = co.stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Report(co.owner.GetType().Name + " coroutine", e);
					more = false;
					co.stack.Clear();
				}
				if (!more)
				{
					if (co.stack.Count > 0) co.stack.Pop();
					if (co.stack.Count > 0) continue;
					co.done = true;
					co.owner.coroutines.Remove(co);
					return;
				}
				if (top.Current is IEnumerator nested)
				{
					co.stack.Push(nested);
					continue;
				}
				co.wait = top.Current;
				co.frame = Time.frameCount;
				if (co.wait is WaitForSeconds w) co.until = Time.time + w.seconds;
				return;
			}
		}

		static bool Ready(Coroutine co, bool endOfFrame)
		{
			if (co.wait is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame || co.frame >= Time.frameCount) return false;
			if (co.wait is WaitForSeconds) return Time.time >= co.until;
			if (co.wait is AsyncOperation op) return op.isDone;
			if (co.wait is Coroutine other) return other.done;
			return true;
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (MonoBehaviour mb in Behaviours())
				foreach (Coroutine co in mb.coroutines.ToArray())
					if (mb.coroutines.Contains(co) && Ready(co, endOfFrame)) Advance(co);
		}

		// ---- scenes ----

		internal static AsyncOperation RequestLoad(object level, bool additive)
		{
			int index = level is int i ? i : scenes.FindIndex(s => s.Key == (string)level);
			if (index < 0 || index >= scenes.Count)
			{
				Print("Level '" + level + "' couldn't be loaded because it has not been registered");
				return new AsyncOperation { isDone = true };
			}
			Load load = new Load { index = index, additive = additive };
			loads.Add(load);
			if (!inFrame) RunLoads();
			return load.op;
		}

		static void RunLoads()
		{
			if (inLoad) return;
			inLoad = true;
			try
			{
				while (loads.Count > 0)
				{
					Load load = loads[0];
					loads.RemoveAt(0);
					if (!load.additive)
					{
						foreach (GameObject go in objects.ToArray())
							if (!go.destroyed && go.transform.parent == null && !go.keep && !go.prefabRoot) DestroyNow(go);
						Application.loadedLevelName = scenes[load.index].Key;
					}
					building = new List<GameObject>();
					List<GameObject> made = building;
					try
					{
						scenes[load.index].Value();
					}
					catch (Exception e)
					{
						Report("scene " + scenes[load.index].Key, e);
					}
					building = null;
					foreach (GameObject go in made) go.loading = false;
					foreach (GameObject go in made)
						if (!go.destroyed)
							foreach (Component c in go.components.ToArray())
								if (c is MonoBehaviour mb) RefreshBehaviour(mb);
					load.op.isDone = true;
				}
			}
			finally
			{
				inLoad = false;
			}
		}

		// ---- destroy ----

		internal static void Destroy(Object obj, float t)
		{
			if (obj == null) return;
			if (t <= 0f)
			{
				obj.doomed = true;
				if (obj is GameObject go) foreach (GameObject g in Tree(go)) g.doomed = true;
			}
			doomed.Add(new KeyValuePair<Object, float>(obj, t <= 0f ? float.MinValue : Time.time + t));
		}

		internal static void DestroyNow(Object obj)
		{
			if (ReferenceEquals(obj, null) || obj.destroyed || obj is Transform || !dying.Add(obj)) return;
			List<GameObject> tree = obj is GameObject root ? Tree(root) : new List<GameObject>();
			List<Component> parts = obj is Component part ? new List<Component> { part } : new List<Component>();
			foreach (GameObject go in tree)
			{
				go.doomed = true;
				parts.AddRange(go.components);
			}
			foreach (Component c in parts) dying.Add(c);
			foreach (Component c in parts)
				if (c is MonoBehaviour mb && mb.isOn)
				{
					mb.isOn = false;
					Send(mb, "OnDisable");
				}
			foreach (Component c in parts)
				if (c is MonoBehaviour mb && mb.awoken) Send(mb, "OnDestroy");
			foreach (Component c in parts)
			{
				c.destroyed = true;
				if (c is MonoBehaviour mb) { mb.coroutines.Clear(); mb.invokes.Clear(); }
				dying.Remove(c);
			}
			if (obj is Component single) single.gameObject.components.Remove(single);
			if (obj is GameObject top)
			{
				top.transform.Detach();
				foreach (GameObject go in tree) go.destroyed = true;
				objects.RemoveAll(g => g.destroyed);
			}
			obj.destroyed = true;
			dying.Remove(obj);
		}

		// ---- instantiate ----

		internal static Object Instantiate(Object original, Vector3? position, Quaternion rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			if (src == null)
			{
				Object asset = original is Material m ? new Material(m) : original.CloneAsset();
				asset.name = original.name + "(Clone)";
				return asset;
			}
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject copy = CopyTree(src, null, map);
			copy.name = src.name + "(Clone)";
			copy.transform.position = position ?? src.transform.position;
			copy.transform.rotation = position.HasValue ? rotation : src.transform.rotation;
			copy.transform.localScale = src.transform.localScale;
			foreach (object made in new List<object>(map.Values))
				if (made is Component c) RemapFields(c, c.GetType(), map);
			Refresh(copy);
			return (Object)map[original];
		}

		static GameObject CopyTree(GameObject src, Transform parent, Dictionary<object, object> map)
		{
			GameObject go = new GameObject(src);
			map[src] = go;
			foreach (Component c in src.components)
			{
				if (c.destroyed) continue;
				Component k = (Component)c.CloneAsset();
				k.gameObject = go;
				k.doomed = false;
				k.OnCloned();
				go.components.Add(k);
				map[c] = k;
			}
			if (parent != null) go.transform.Attach(parent);
			foreach (Transform child in src.transform.children) CopyTree(child.gameObject, go.transform, map);
			return go;
		}

		static readonly Type[] engineBases = { typeof(Transform), typeof(MonoBehaviour), typeof(Behaviour), typeof(Component), typeof(Object), typeof(object) };
		static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

		static void RemapFields(object target, Type type, Dictionary<object, object> map)
		{
			for (Type t = type; t != null && Array.IndexOf(engineBases, t) < 0; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.FieldType.IsPrimitive && !f.FieldType.IsEnum && f.FieldType != typeof(string))
						f.SetValue(target, Remap(f.GetValue(target), map));
		}

		static object Remap(object v, Dictionary<object, object> map)
		{
			if (v == null || v is string || v is Type) return v;
			Type t = v.GetType();
			if (t.IsValueType) return v;
			if (map.TryGetValue(v, out object copy)) return copy;
			if (v is Object) return v;
			if (v is Delegate d)
			{
				Delegate[] calls = d.GetInvocationList();
				for (int i = 0; i < calls.Length; i++)
					if (calls[i].Target != null && map.TryGetValue(calls[i].Target, out object to))
						calls[i] = Delegate.CreateDelegate(calls[i].GetType(), to, calls[i].Method);
				return Delegate.Combine(calls);
			}
			if (v is Array a && a.Rank == 1)
			{
				Array b = (Array)a.Clone();
				map[v] = b;
				if (!t.GetElementType().IsValueType)
					for (int i = 0; i < b.Length; i++) b.SetValue(Remap(a.GetValue(i), map), i);
				return b;
			}
			if (v is IList list && t.GetConstructor(Type.EmptyTypes) != null)
			{
				IList n = (IList)Activator.CreateInstance(t);
				map[v] = n;
				foreach (object x in list) n.Add(Remap(x, map));
				return n;
			}
			if (v is IDictionary dict && t.GetConstructor(Type.EmptyTypes) != null)
			{
				IDictionary n = (IDictionary)Activator.CreateInstance(t);
				map[v] = n;
				foreach (DictionaryEntry e in dict) n[Remap(e.Key, map)] = Remap(e.Value, map);
				return n;
			}
			if (t.IsSerializable && t.Assembly != typeof(object).Assembly)
			{
				object c = memberwiseClone.Invoke(v, null);
				map[v] = c;
				RemapFields(c, t, map);
				return c;
			}
			return v;
		}
	}
}
