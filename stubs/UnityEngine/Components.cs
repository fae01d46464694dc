// Stand-in for UnityEngine's state-holding components (renderers, mesh filter, text, GUI texture/text, audio,
// animation, particles, light): nothing is drawn, played or simulated; each keeps what the game sets and answers it
// back. Playing lasts the clip's length (audio in real time, animation in game time) unless looped.
using System;

namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled = true;
		Material[] shared = new Material[1];
		bool instanced;

		internal override void OnCloned() { instanced = false; }

		public Material sharedMaterial { get { return shared.Length > 0 ? shared[0] : null; } set { shared = new[] { value }; instanced = false; } }
		// as Unity: the first read of .material gives this renderer its own copy of the shared material
		public Material material
		{
			get
			{
				if (!instanced && sharedMaterial != null)
				{
					Material copy = new Material(sharedMaterial);
					copy.name = sharedMaterial.name + " (Instance)";
					shared[0] = copy;
				}
				instanced = true;
				return sharedMaterial;
			}
			set { sharedMaterial = value; instanced = true; }
		}

		public Bounds bounds
		{
			get
			{
				Mesh mesh = GetComponent<MeshFilter>()?.sharedMesh;
				Vector3 min, max;
				if (mesh == null || !MeshCollider.MeshBounds(mesh, out min, out max)) return new Bounds(transform.position, Vector3.zero);
				Vector3 lo = transform.TransformPoint(min), hi = lo;
				for (int i = 1; i < 8; i++)
				{
					Vector3 p = transform.TransformPoint(new Vector3((i & 1) == 0 ? min.x : max.x, (i & 2) == 0 ? min.y : max.y, (i & 4) == 0 ? min.z : max.z));
					lo = new Vector3(Math.Min(lo.x, p.x), Math.Min(lo.y, p.y), Math.Min(lo.z, p.z));
					hi = new Vector3(Math.Max(hi.x, p.x), Math.Max(hi.y, p.y), Math.Max(hi.z, p.z));
				}
				return new Bounds((lo + hi) * 0.5f, hi - lo);
			}
		}
	}

	public class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer
	{
		public Transform[] bones = new Transform[0];
		public Bounds localBounds;
	}

	public class LineRenderer : Renderer
	{
		/// <summary>
		/// Both methods ignore their arguments in this stub; in Unity they set the positions and
		/// the start and end colours the line is drawn with.
		/// </summary>
		public void SetPosition(int index, Vector3 position) { }
		public void SetColors(Color start, Color end) { }
	}

	public class MeshFilter : Component
	{
		Mesh shared;
		bool instanced;

		internal override void OnCloned() { instanced = false; }

		public Mesh sharedMesh { get { return shared; } set { shared = value; instanced = false; } }
		// as Unity: the first read of .mesh gives this filter its own copy of the shared mesh
		public Mesh mesh
		{
			get
			{
				if (!instanced && shared != null)
				{
					string name = shared.name;
					shared = (Mesh)shared.CloneAsset();
					shared.name = name + " Instance";
				}
				instanced = true;
				return shared;
			}
			set { shared = value; instanced = true; }
		}
	}

	public class TextMesh : Component
	{
		public string text = "";
		public Font font;
		public float characterSize = 1f;
	}

	public class GUIText : Behaviour
	{
		public string text = "";
		public Material material;
		public int fontSize;
	}

	public class GUITexture : Behaviour
	{
		public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop, playOnAwake = true;
		public float volume = 1f, pitch = 1f;
		float end = -1f;
		bool paused;

		public bool isPlaying { get { return !paused && end >= 0f && (loop || Time.realtimeSinceStartup < end); } }
		public void Play()
		{
			paused = false;
			if (clip != null) end = Time.realtimeSinceStartup + clip.length;
		}
		public void Stop() { end = -1f; paused = false; }
		public void Pause() { paused = isPlaying; }
		/// <summary>
		/// volumeScale is ignored in this stub. In Unity, it scales the volume of this one shot.
		/// </summary>
		public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
		{
			if (clip != null) end = Math.Max(end, Time.realtimeSinceStartup + clip.length);
		}
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1f)
		{
			GameObject go = new GameObject("One shot audio");
			go.transform.position = position;
			AudioSource source = go.AddComponent<AudioSource>();
			source.clip = clip;
			source.volume = volume;
			source.Play();
			Destroy(go, clip == null ? 0f : clip.length);
		}
	}

	public class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
		public static bool pause { get; set; }
	}

	public class Animation : Behaviour
	{
		public AnimationClip clip;
		string playing;
		float end = -1f;

		public bool isPlaying { get { return playing != null && Time.time < end; } }
		public bool Play() { return clip != null && Play(clip.name); }
		/// <summary>
		/// This stub always returns true and accepts any name; a name other than the clip field's
		/// gives a play that lasts zero seconds. Unity returns false when the animation cannot be
		/// played because it has no clip of that name.
		/// </summary>
		public bool Play(string animation)
		{
			playing = animation;
			end = Time.time + (clip != null && clip.name == animation ? clip.length : 0f);
			return true;
		}
		public void Stop() { playing = null; }
		public void Rewind() { if (playing != null) Play(playing); }
	}

	public class ParticleSystem : Component
	{
		public struct Particle { }
		public bool enableEmission = true;
		/// <summary>
		/// Play, Pause and SetParticles do nothing in this stub, and nothing is emitted or
		/// simulated; in Unity they start the system, pause it and replace its particles.
		/// </summary>
		public void Play() { }
		public void Pause() { }
		public void SetParticles(Particle[] particles, int size) { }
	}

	public class ParticleEmitter : Component
	{
		public bool enabled = true;
	}

	public class Light : Behaviour
	{
		public Color color = Color.white;
		public float intensity = 1f, range = 10f;
	}
}
