// Stand-in for UnityEngine's assets: Shader, Material, Texture/Texture2D/RenderTexture, Mesh, Font, AudioClip,
// AnimationClip and TextAsset. Nothing is rendered or played; each keeps the values set on it. Values are held
// in immutable collections or replaced arrays so that an Instantiate copy never shares changes with its original.
using System.Collections.Immutable;

namespace UnityEngine
{
	public enum RenderTextureFormat { ARGBHalf = 2, Default = 7 }

	public class Shader : Object
	{
		static ImmutableDictionary<string, Shader> found = ImmutableDictionary<string, Shader>.Empty;

		public static int globalMaximumLOD = int.MaxValue;
		public int maximumLOD = -1;

		/// <summary>
		/// Unity returns null for a shader it cannot find; this stub creates and caches a shader
		/// for any name.
		/// </summary>
		public static Shader Find(string name)
		{
			Shader s;
			if (!found.TryGetValue(name, out s))
				found = found.SetItem(name, s = new Shader { name = name });
			return s;
		}
	}

	public class Material : Object
	{
		ImmutableDictionary<string, object> props = ImmutableDictionary<string, object>.Empty;

		public Shader shader;
		public int renderQueue = -1;

		public Material(Shader shader) { this.shader = shader; name = ""; }
		public Material(Material source)
		{
			shader = source.shader;
			props = source.props;
			renderQueue = source.renderQueue;
			name = source.name;
		}

		T Get<T>(string prop, T fallback)
		{
			object v;
			return props.TryGetValue(prop, out v) && v is T ? (T)v : fallback;
		}
		void Set(string prop, object value) { props = props.SetItem(prop, value); }

		public bool HasProperty(string prop) { return props.ContainsKey(prop); }

		public Color color { get { return Get("_Color", Color.white); } set { SetColor("_Color", value); } }
		public void SetColor(string prop, Color value) { Set(prop, value); }

		public void SetFloat(string prop, float value) { Set(prop, value); }

		public Texture mainTexture { get { return Get<Texture>("_MainTex", null); } set { SetTexture("_MainTex", value); } }
		public void SetTexture(string prop, Texture value) { Set(prop, value); }

		public Vector2 GetTextureOffset(string prop) { return Get(prop + "_ST.offset", Vector2.zero); }
		public void SetTextureOffset(string prop, Vector2 offset) { Set(prop + "_ST.offset", offset); }
		public Vector2 GetTextureScale(string prop) { return Get(prop + "_ST.scale", Vector2.one); }
		public void SetTextureScale(string prop, Vector2 scale) { Set(prop + "_ST.scale", scale); }
	}

	public class Texture : Object
	{
		public int width, height;
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; name = ""; }

		/// <summary>
		/// Unity decodes PNG or JPG data and returns false for data it cannot read. Here only the
		/// width and height are read from a PNG header, and other data returns true whenever it is
		/// non-empty, leaving the size unchanged.
		/// </summary>
		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G')
				return data != null && data.Length > 0;
			width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
			height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
			return true;
		}
	}

	public class RenderTexture : Texture
	{
		public bool useMipMap;

		public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
		{
			this.width = width;
			this.height = height;
			name = "";
		}

		public bool Create() { return true; }
	}

	public class Mesh : Object
	{
		Vector3[] verts = new Vector3[0];
		Vector2[] uvs = new Vector2[0];
		int[] tris = new int[0];

		public Vector3[] vertices { get { return (Vector3[])verts.Clone(); } set { verts = (Vector3[])value.Clone(); } }
		public Vector2[] uv { get { return (Vector2[])uvs.Clone(); } set { uvs = (Vector2[])value.Clone(); } }
		public int[] triangles { get { return (int[])tris.Clone(); } set { tris = (int[])value.Clone(); } }

		/// <summary>
		/// Empty here, while Unity computes vertex normals from the triangles.
		/// </summary>
		public void RecalculateNormals() { }
	}

	public class Font : Object
	{
		public Material material;
		public string requestedCharacters { get; private set; }

		public void RequestCharactersInTexture(string characters) { requestedCharacters = characters; }
	}

	public class AudioClip : Object
	{
		public float length { get; set; }
	}

	public class AnimationClip : Object
	{
		public float length { get; set; }
	}

	public class TextAsset : Object
	{
		public TextAsset(string text) { this.text = text; name = ""; }

		public string text { get; private set; }
	}
}
