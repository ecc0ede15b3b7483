// Stand-in for the Unity engine (UnityEngine rendering): materials, shaders, textures, meshes, renderers, lights and Graphics keep what is set on them; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
	/// <summary>
	/// Records material, texture, mesh, renderer and settings values so game code can set and read
	/// them back, while rendering calls return fixed results or do nothing. Shader property IDs
	/// come from one shared name table that Material uses to map integer IDs back to names.
	/// </summary>
	public enum RenderQueue { Background = 1000, Geometry = 2000, AlphaTest = 2450, GeometryLast = 2500, Transparent = 3000, Overlay = 4000 }
	public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
	[Flags] public enum CopyTextureSupport { None = 0, Basic = 1, Copy3D = 2, DifferentTypes = 4, TextureToRT = 8, RTToTexture = 16 }
	public enum BlendMode { Zero, One, DstColor, SrcColor, OneMinusDstColor, SrcAlpha, OneMinusSrcColor, DstAlpha, OneMinusDstAlpha, SrcAlphaSaturate, OneMinusSrcAlpha }
}

namespace UnityEngine
{
	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, R16 = 9, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, BGRA32 = 14, RGBAHalf = 17, RGBAFloat = 20, ETC_RGB4 = 34, ETC2_RGBA8 = 47 }
	public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Shadowmap = 3, RGB565 = 4, ARGB4444 = 5, ARGB1555 = 6, Default = 7, DefaultHDR = 9, ARGBFloat = 11, RGFloat = 12, RFloat = 14, R8 = 16 }
	public enum RenderTextureReadWrite { Default, Linear, sRGB }
	public enum FilterMode { Point, Bilinear, Trilinear }
	public enum TextureWrapMode { Repeat, Clamp, Mirror, MirrorOnce }
	public enum LightType { Spot, Directional, Point, Area }
	public enum LightShadows { None, Hard, Soft }

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> s_found = new Dictionary<string, Shader>();
		static readonly Dictionary<string, int> s_ids = new Dictionary<string, int>();
		static readonly Dictionary<int, float> s_globalFloats = new Dictionary<int, float>();
		static readonly Dictionary<int, Color> s_globalColors = new Dictionary<int, Color>();
		public static int globalMaximumLOD { get; set; } = int.MaxValue;
		public int maximumLOD { get; set; } = int.MaxValue;
		public bool isSupported => true;
		public int renderQueue { get; set; } = 2000;
		// Every shader name is known: the game asks only for its own shaders.
		public static Shader Find(string name)
		{
			if (name == null) return null;
			lock (s_found)
			{
				if (!s_found.TryGetValue(name, out Shader s) || s == null) { s = new Shader { name = name }; s_found[name] = s; }
				return s;
			}
		}
		public static int PropertyToID(string name) { lock (s_ids) { if (!s_ids.TryGetValue(name, out int id)) { id = s_ids.Count + 1; s_ids[name] = id; } return id; } }
		internal static string IDToName(int id) { lock (s_ids) { foreach (var kv in s_ids) if (kv.Value == id) return kv.Key; } return "#" + id; }
		public static void SetGlobalFloat(string name, float v) { s_globalFloats[PropertyToID(name)] = v; }
		public static void SetGlobalFloat(int id, float v) { s_globalFloats[id] = v; }
		public static float GetGlobalFloat(string name) => s_globalFloats.TryGetValue(PropertyToID(name), out float v) ? v : 0f;
		public static void SetGlobalColor(string name, Color v) { s_globalColors[PropertyToID(name)] = v; }
		public static Color GetGlobalColor(string name) => s_globalColors.TryGetValue(PropertyToID(name), out Color v) ? v : default(Color);
		/// <summary>
		/// Global keywords are not stored in this stub, whereas Unity's Shader.EnableKeyword and
		/// DisableKeyword change the global keyword state.
		/// </summary>
		public static void EnableKeyword(string k) { }
		public static void DisableKeyword(string k) { }
	}

	public class Material : Object
	{
		readonly Dictionary<string, float> m_floats = new Dictionary<string, float>();
		readonly Dictionary<string, Color> m_colors = new Dictionary<string, Color>();
		readonly Dictionary<string, Vector4> m_vectors = new Dictionary<string, Vector4>();
		readonly Dictionary<string, Texture> m_textures = new Dictionary<string, Texture>();
		readonly Dictionary<string, Vector2> m_offsets = new Dictionary<string, Vector2>();
		readonly Dictionary<string, Vector2> m_scales = new Dictionary<string, Vector2>();
		readonly Dictionary<string, Matrix4x4> m_matrices = new Dictionary<string, Matrix4x4>();
		readonly HashSet<string> m_keywords = new HashSet<string>();
		int m_renderQueue = -1;
		public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
		public Material(Material source)
		{
			if (source == null) return;
			shader = source.shader; name = source.name; m_renderQueue = source.m_renderQueue;
			foreach (var kv in source.m_floats) m_floats[kv.Key] = kv.Value;
			foreach (var kv in source.m_colors) m_colors[kv.Key] = kv.Value;
			foreach (var kv in source.m_vectors) m_vectors[kv.Key] = kv.Value;
			foreach (var kv in source.m_textures) m_textures[kv.Key] = kv.Value;
			foreach (var kv in source.m_offsets) m_offsets[kv.Key] = kv.Value;
			foreach (var kv in source.m_scales) m_scales[kv.Key] = kv.Value;
			foreach (var kv in source.m_matrices) m_matrices[kv.Key] = kv.Value;
			foreach (var k in source.m_keywords) m_keywords.Add(k);
		}
		public Material(string contents) : this(Shader.Find(contents)) { }
		public Shader shader { get; set; }
		public int renderQueue { get { return m_renderQueue >= 0 ? m_renderQueue : (shader != null ? shader.renderQueue : 2000); } set { m_renderQueue = value; } }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
		public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }
		/// <summary>
		/// Always one pass here, unlike Unity, where the count comes from the shader.
		/// </summary>
		public int passCount => 1;
		public string[] shaderKeywords { get { var a = new string[m_keywords.Count]; m_keywords.CopyTo(a); return a; } set { m_keywords.Clear(); if (value != null) foreach (var k in value) m_keywords.Add(k); } }
		static string N(int id) => Shader.IDToName(id);
		/// <summary>
		/// Only properties set on this material count here, unlike Unity, where HasProperty checks
		/// the properties the shader declares.
		/// </summary>
		public bool HasProperty(string name) => m_floats.ContainsKey(name) || m_colors.ContainsKey(name) || m_vectors.ContainsKey(name) || m_textures.ContainsKey(name) || m_matrices.ContainsKey(name);
		public bool HasProperty(int id) => HasProperty(N(id));
		public void SetFloat(string name, float v) { m_floats[name] = v; }
		public void SetFloat(int id, float v) { m_floats[N(id)] = v; }
		public float GetFloat(string name) => m_floats.TryGetValue(name, out float v) ? v : 0f;
		public float GetFloat(int id) => GetFloat(N(id));
		public void SetInt(string name, int v) { m_floats[name] = v; }
		public void SetInt(int id, int v) { m_floats[N(id)] = v; }
		public int GetInt(string name) => (int)GetFloat(name);
		public int GetInt(int id) => (int)GetFloat(id);
		public void SetColor(string name, Color v) { m_colors[name] = v; }
		public void SetColor(int id, Color v) { m_colors[N(id)] = v; }
		public Color GetColor(string name) => m_colors.TryGetValue(name, out Color v) ? v : (m_vectors.TryGetValue(name, out Vector4 w) ? (Color)w : default(Color));
		public Color GetColor(int id) => GetColor(N(id));
		public void SetVector(string name, Vector4 v) { m_vectors[name] = v; }
		public void SetVector(int id, Vector4 v) { m_vectors[N(id)] = v; }
		public Vector4 GetVector(string name) => m_vectors.TryGetValue(name, out Vector4 v) ? v : (m_colors.TryGetValue(name, out Color c) ? (Vector4)c : Vector4.zero);
		public Vector4 GetVector(int id) => GetVector(N(id));
		public void SetMatrix(string name, Matrix4x4 v) { m_matrices[name] = v; }
		public Matrix4x4 GetMatrix(string name) => m_matrices.TryGetValue(name, out Matrix4x4 v) ? v : Matrix4x4.identity;
		public void SetTexture(string name, Texture v) { m_textures[name] = v; }
		public void SetTexture(int id, Texture v) { m_textures[N(id)] = v; }
		public Texture GetTexture(string name) => m_textures.TryGetValue(name, out Texture v) ? v : null;
		public Texture GetTexture(int id) => GetTexture(N(id));
		public void SetTextureOffset(string name, Vector2 v) { m_offsets[name] = v; }
		public Vector2 GetTextureOffset(string name) => m_offsets.TryGetValue(name, out Vector2 v) ? v : Vector2.zero;
		public void SetTextureScale(string name, Vector2 v) { m_scales[name] = v; }
		public Vector2 GetTextureScale(string name) => m_scales.TryGetValue(name, out Vector2 v) ? v : Vector2.one;
		public void EnableKeyword(string k) { m_keywords.Add(k); }
		public void DisableKeyword(string k) { m_keywords.Remove(k); }
		public bool IsKeywordEnabled(string k) => m_keywords.Contains(k);
		/// <summary>
		/// Only floats, colors, vectors and textures are copied in this stub, so texture offsets,
		/// scales, matrices and keywords stay as they were. Unity's CopyPropertiesFromMaterial
		/// copies all properties.
		/// </summary>
		public void CopyPropertiesFromMaterial(Material m) { var c = new Material(m); foreach (var kv in c.m_floats) m_floats[kv.Key] = kv.Value; foreach (var kv in c.m_colors) m_colors[kv.Key] = kv.Value; foreach (var kv in c.m_vectors) m_vectors[kv.Key] = kv.Value; foreach (var kv in c.m_textures) m_textures[kv.Key] = kv.Value; }
		public bool SetPass(int pass) => true;
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
		public TextureWrapMode wrapMode { get; set; }
		public int anisoLevel { get; set; } = 1;
		public float mipMapBias { get; set; }
		public Vector2 texelSize => new Vector2(width > 0 ? 1f / width : 0f, height > 0 ? 1f / height : 0f);
		public IntPtr GetNativeTexturePtr() => IntPtr.Zero;
	}

	public class Texture2D : Texture
	{
		Color[] m_pixels;
		public TextureFormat format { get; private set; }
		public bool mipmap { get; private set; }
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) { this.width = width; this.height = height; this.format = format; this.mipmap = mipmap; m_pixels = new Color[Math.Max(0, width * height)]; }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear) : this(width, height, format, mipmap) { }
		/// <summary>
		/// Each access builds a new 4x4 texture in this stub, unlike Unity, which returns one
		/// shared built-in texture.
		/// </summary>
		public static Texture2D whiteTexture { get { var t = new Texture2D(4, 4); for (int i = 0; i < t.m_pixels.Length; i++) t.m_pixels[i] = Color.white; return t; } }
		public static Texture2D blackTexture { get { var t = new Texture2D(4, 4); for (int i = 0; i < t.m_pixels.Length; i++) t.m_pixels[i] = Color.black; return t; } }
		/// <summary>
		/// Out-of-range coordinates are always clamped to the edge here. Unity applies the
		/// texture's wrap mode instead.
		/// </summary>
		public Color GetPixel(int x, int y) => m_pixels.Length == 0 ? default(Color) : m_pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];
		public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) m_pixels[y * width + x] = c; }
		public Color[] GetPixels() => (Color[])m_pixels.Clone();
		/// <summary>
		/// An array of the wrong length is copied only partly here. Unity rejects an array smaller
		/// than the texture.
		/// </summary>
		public void SetPixels(Color[] colors) { if (colors != null) Array.Copy(colors, m_pixels, Math.Min(colors.Length, m_pixels.Length)); }
		public Color32[] GetPixels32() { var r = new Color32[m_pixels.Length]; for (int i = 0; i < r.Length; i++) r[i] = m_pixels[i]; return r; }
		public void SetPixels32(Color32[] colors) { if (colors != null) for (int i = 0; i < Math.Min(colors.Length, m_pixels.Length); i++) m_pixels[i] = colors[i]; }
		// Reads from the active render target; with nothing drawn, the pixels read are clear black.
		public void ReadPixels(Rect source, int destX, int destY) { ReadPixels(source, destX, destY, true); }
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
		{
			for (int y = 0; y < (int)source.height; y++) for (int x = 0; x < (int)source.width; x++) SetPixel(destX + x, destY + y, new Color(0f, 0f, 0f, 1f));
		}
		public void Apply() { }
		public void Apply(bool updateMipmaps) { }
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
		public bool Resize(int w, int h) { width = w; height = h; m_pixels = new Color[Math.Max(0, w * h)]; return true; }
		/// <summary>
		/// Always an empty array in this stub, unlike Unity, which returns the encoded image bytes.
		/// </summary>
		public byte[] EncodeToPNG() => new byte[0];
		public byte[] EncodeToJPG() => new byte[0];
		public byte[] EncodeToJPG(int quality) => new byte[0];
		public bool LoadImage(byte[] data) => LoadImage(data, false);
		// Reads the size from a PNG header; the pixels themselves are not decoded.
		public bool LoadImage(byte[] data, bool markNonReadable)
		{
			if (data == null || data.Length < 24) return false;
			if (data[0] == 0x89 && data[1] == (byte)'P' && data[2] == (byte)'N' && data[3] == (byte)'G')
			{
				int w = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19], h = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
				Resize(w, h); return true;
			}
			// A JPEG is accepted with a fixed 8x8 size here. Unity decodes the real size and
			// pixels.
			if (data[0] == 0xFF && data[1] == 0xD8) { Resize(8, 8); return true; }
			return false;
		}
	}

	public class RenderTexture : Texture
	{
		static readonly List<RenderTexture> s_pool = new List<RenderTexture>();
		public int depth { get; set; }
		public RenderTextureFormat format { get; set; }
		public int antiAliasing { get; set; } = 1;
		public bool useMipMap { get; set; }
		public bool autoGenerateMips { get; set; } = true;
		public bool IsCreated() => m_created;
		bool m_created;
		public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format) { this.width = width; this.height = height; this.depth = depth; this.format = format; }
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite) : this(width, height, depth, format) { }
		public static RenderTexture active { get; set; }
		public bool Create() { m_created = true; return true; }
		public void Release() { m_created = false; }
		public void DiscardContents() { }
		public void MarkRestoreExpected() { }
		public static RenderTexture GetTemporary(int width, int height) => GetTemporary(width, height, 0);
		public static RenderTexture GetTemporary(int width, int height, int depthBuffer) => GetTemporary(width, height, depthBuffer, RenderTextureFormat.Default);
		public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format)
		{
			lock (s_pool)
			{
				for (int i = 0; i < s_pool.Count; i++)
				{
					RenderTexture t = s_pool[i];
					if (t.width == width && t.height == height && t.depth == depthBuffer && t.format == format) { s_pool.RemoveAt(i); return t; }
				}
			}
			return new RenderTexture(width, height, depthBuffer, format);
		}
		public static void ReleaseTemporary(RenderTexture temp) { if (temp == null) return; lock (s_pool) { if (!s_pool.Contains(temp)) s_pool.Add(temp); } }
	}

	public struct BoneWeight
	{
		public float weight0 { get; set; }
		public float weight1 { get; set; }
		public float weight2 { get; set; }
		public float weight3 { get; set; }
		public int boneIndex0 { get; set; }
		public int boneIndex1 { get; set; }
		public int boneIndex2 { get; set; }
		public int boneIndex3 { get; set; }
	}

	public class Mesh : Object
	{
		Vector3[] m_vertices = new Vector3[0];
		public Mesh() { }
		public Vector3[] vertices { get { return (Vector3[])m_vertices.Clone(); } set { m_vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone(); } }
		public int vertexCount => m_vertices.Length;
		public Vector3[] normals { get; set; } = new Vector3[0];
		public Vector4[] tangents { get; set; } = new Vector4[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public Vector2[] uv2 { get; set; } = new Vector2[0];
		public Color[] colors { get; set; } = new Color[0];
		public Color32[] colors32 { get; set; } = new Color32[0];
		public int[] triangles { get; set; } = new int[0];
		public BoneWeight[] boneWeights { get; set; } = new BoneWeight[0];
		public Matrix4x4[] bindposes { get; set; } = new Matrix4x4[0];
		public int subMeshCount { get; set; } = 1;
		public Bounds bounds { get; set; }
		public bool isReadable => true;
		public void RecalculateBounds()
		{
			if (m_vertices.Length == 0) { bounds = new Bounds(); return; }
			Bounds b = new Bounds(m_vertices[0], Vector3.zero);
			foreach (var v in m_vertices) b.Encapsulate(v);
			bounds = b;
		}
		/// <summary>
		/// Normals are all zero in this stub, unlike Unity, which computes them from the triangles.
		/// </summary>
		public void RecalculateNormals() { normals = new Vector3[m_vertices.Length]; }
		/// <summary>
		/// Tangents, uv2, colors32, bindposes and the submesh count survive Clear here. Unity's
		/// Mesh.Clear removes all vertex data.
		/// </summary>
		public void Clear() { m_vertices = new Vector3[0]; triangles = new int[0]; uv = new Vector2[0]; normals = new Vector3[0]; colors = new Color[0]; boneWeights = new BoneWeight[0]; }
		/// <summary>
		/// The submesh index is ignored here, so every submesh shares one triangle list. In Unity
		/// each submesh keeps its own list.
		/// </summary>
		public void SetTriangles(int[] tris, int submesh) { triangles = tris; }
		public int[] GetTriangles(int submesh) => triangles;
		public void MarkDynamic() { }
	}

	public class Renderer : Component
	{
		Material[] m_shared = new Material[0];
		bool m_instanced;
		public bool enabled { get; set; } = true;
		public bool isVisible => enabled && gameObject != null && gameObject.activeInHierarchy;
		public Material sharedMaterial { get { return m_shared.Length > 0 ? m_shared[0] : null; } set { if (m_shared.Length == 0) m_shared = new Material[1]; m_shared[0] = value; m_instanced = false; } }
		public Material[] sharedMaterials { get { return (Material[])m_shared.Clone(); } set { m_shared = value == null ? new Material[0] : (Material[])value.Clone(); m_instanced = false; } }
		// As in Unity, reading material(s) gives this renderer its own copies.
		public Material material
		{
			get { Instance(); return m_shared.Length > 0 ? m_shared[0] : null; }
			set { sharedMaterial = value; m_instanced = true; }
		}
		public Material[] materials
		{
			get { Instance(); return (Material[])m_shared.Clone(); }
			set { sharedMaterials = value; m_instanced = true; }
		}
		void Instance()
		{
			if (m_instanced) return;
			m_instanced = true;
			for (int i = 0; i < m_shared.Length; i++)
				if (m_shared[i] != null) m_shared[i] = new Material(m_shared[i]) { name = m_shared[i].name + " (Instance)" };
		}
		/// <summary>
		/// This is a zero-size box at the transform's position, unlike Unity, where the bounds
		/// enclose the rendered geometry.
		/// </summary>
		public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
		public int sortingOrder { get; set; }
		public string sortingLayerName { get; set; } = "Default";
		public int sortingLayerID { get; set; }
		public bool receiveShadows { get; set; } = true;
		public UnityEngine.Rendering.ShadowCastingMode shadowCastingMode { get; set; } = UnityEngine.Rendering.ShadowCastingMode.On;
		public bool castShadows { get { return shadowCastingMode != UnityEngine.Rendering.ShadowCastingMode.Off; } set { shadowCastingMode = value ? UnityEngine.Rendering.ShadowCastingMode.On : UnityEngine.Rendering.ShadowCastingMode.Off; } }
		public int lightmapIndex { get; set; } = -1;
	}

	public class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh { get; set; }
		public Transform[] bones { get; set; } = new Transform[0];
		public Transform rootBone { get; set; }
		public Bounds localBounds { get; set; }
		public bool updateWhenOffscreen { get; set; }
		/// <summary>
		/// This copies only the unposed vertices and triangles. Unity bakes the current skinned
		/// pose.
		/// </summary>
		public void BakeMesh(Mesh mesh) { if (mesh != null && sharedMesh != null) { mesh.vertices = sharedMesh.vertices; mesh.triangles = sharedMesh.triangles; } }
	}

	public class MeshFilter : Component
	{
		Mesh m_shared;
		public Mesh sharedMesh { get { return m_shared; } set { m_shared = value; } }
		/// <summary>
		/// The shared mesh itself is returned here. Unity gives this filter its own copy on first
		/// read.
		/// </summary>
		public Mesh mesh { get { return m_shared; } set { m_shared = value; } }
	}

	public class LineRenderer : Renderer
	{
		Vector3[] m_positions = new Vector3[2];
		public int positionCount { get { return m_positions.Length; } set { Array.Resize(ref m_positions, Math.Max(0, value)); } }
		public int numPositions { get { return positionCount; } set { positionCount = value; } }
		public bool useWorldSpace { get; set; } = true;
		public float startWidth { get; set; } = 1f;
		public float endWidth { get; set; } = 1f;
		public float widthMultiplier { get; set; } = 1f;
		public Color startColor { get; set; } = Color.white;
		public Color endColor { get; set; } = Color.white;
		public bool loop { get; set; }
		public void SetPosition(int index, Vector3 p) { if (index >= 0 && index < m_positions.Length) m_positions[index] = p; }
		public Vector3 GetPosition(int index) => index >= 0 && index < m_positions.Length ? m_positions[index] : Vector3.zero;
		public void SetPositions(Vector3[] ps) { if (ps != null) for (int i = 0; i < Math.Min(ps.Length, m_positions.Length); i++) m_positions[i] = ps[i]; }
		public int GetPositions(Vector3[] ps) { int n = ps == null ? 0 : Math.Min(ps.Length, m_positions.Length); for (int i = 0; i < n; i++) ps[i] = m_positions[i]; return n; }
		public void SetVertexCount(int count) { positionCount = count; }
		public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
		public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
	}

	public class TrailRenderer : Renderer
	{
		public float time { get; set; } = 5f;
		public float startWidth { get; set; } = 1f;
		public float endWidth { get; set; } = 1f;
		public bool emitting { get; set; } = true;
		public void Clear() { }
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; set; }
		public Rect rect { get; set; }
		public Vector2 pivot { get; set; }
		public float pixelsPerUnit { get; set; } = 100f;
		/// <summary>
		/// The box is always centred at zero here, ignoring pivot. In Unity the pivot shifts the
		/// bounds.
		/// </summary>
		public Bounds bounds => new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f));
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture != null ? texture.name : "" };
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) => new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit, name = texture != null ? texture.name : "" };
	}


	public class Font : Object
	{
		public Font() { }
		public Font(string name) { this.name = name; }
		public Material material { get; set; }
		public int fontSize { get; set; } = 16;
		public bool dynamic => true;
		public int lineHeight => fontSize + fontSize / 4;
		public int ascent => fontSize;
		public string[] fontNames { get; set; } = new string[0];
		public static Font CreateDynamicFontFromOSFont(string fontname, int size) => new Font(fontname) { fontSize = size };
	}

	public class Light : Behaviour
	{
		public LightType type { get; set; } = LightType.Point;
		public Color color { get; set; } = Color.white;
		public float intensity { get; set; } = 1f;
		public float range { get; set; } = 10f;
		public float spotAngle { get; set; } = 30f;
		public LightShadows shadows { get; set; }
		public int cullingMask { get; set; } = -1;
	}

	public class Skybox : Behaviour
	{
		public Material material { get; set; }
	}

	public static class RenderSettings
	{
		public static Material skybox { get; set; }
		public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f);
		public static bool fog { get; set; }
		public static Color fogColor { get; set; } = Color.gray;
		public static float fogDensity { get; set; } = 0.01f;
		public static float fogStartDistance { get; set; }
		public static float fogEndDistance { get; set; } = 300f;
	}

	public static class QualitySettings
	{
		public static readonly string[] names = { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };
		static int s_level = 3;
		public static int antiAliasing { get; set; }
		public static int vSyncCount { get; set; } = 1;
		public static int pixelLightCount { get; set; } = 1;
		public static float shadowDistance { get; set; } = 40f;
		public static int masterTextureLimit { get; set; }
		public static int GetQualityLevel() => s_level;
		public static void SetQualityLevel(int index) { SetQualityLevel(index, true); }
		public static void SetQualityLevel(int index, bool applyExpensiveChanges) { s_level = Mathf.Clamp(index, 0, names.Length - 1); }
	}

	// No-ops: nothing is drawn.
	public static class Graphics
	{
		public static void Blit(Texture source, RenderTexture dest) { }
		public static void Blit(Texture source, RenderTexture dest, Material mat) { }
		public static void Blit(Texture source, RenderTexture dest, Material mat, int pass) { }
		public static void Blit(Texture source, Material mat, int pass = -1) { }
		public static void BlitMultiTap(Texture source, RenderTexture dest, Material mat, params Vector2[] offsets) { }
		public static void CopyTexture(Texture src, Texture dst) { }
		public static void CopyTexture(Texture src, int srcElement, int srcMip, Texture dst, int dstElement, int dstMip) { }
		public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer) { }
		public static void DrawTexture(Rect screenRect, Texture texture) { }
	}

}
