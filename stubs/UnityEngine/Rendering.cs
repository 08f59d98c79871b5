// Stand-in of the Unity engine's rendering, audio, GUI and media types: data holders that draw and sound nothing.
// Camera keeps the maths of its viewport and ray conversions.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public class Renderer : Component
	{
		[SerializeField] bool m_Enabled = true;
		[SerializeField] Material[] m_Materials = new Material[0];
		[SerializeField] string m_SortingLayerName = "Default";
		[SerializeField] int m_SortingOrder;
		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		/// <summary>
		/// isVisible here tests the eight corners of bounds against each enabled camera's viewport
		/// and clip range, unlike Unity, which reports whether its own culling rendered the object.
		/// </summary>
		public bool isVisible
		{
			get
			{
				if (!m_Enabled || !gameObject.activeInHierarchy) return false;
				Bounds b = bounds;
				foreach (Camera c in Camera.allCameras)
				{
					Vector3 min = Vector3.one * float.MaxValue, max = -min;
					for (int i = 0; i < 8; i++)
					{
						Vector3 v = c.WorldToViewportPoint(b.center + Vector3.Scale(b.extents, new Vector3((i & 1) * 2 - 1, (i & 2) - 1, (i & 4) / 2 - 1)));
						min = Vector3.Min(min, v); max = Vector3.Max(max, v);
					}
					if (min.x <= 1 && max.x >= 0 && min.y <= 1 && max.y >= 0 && max.z >= c.nearClipPlane && min.z <= c.farClipPlane) return true;
				}
				return false;
			}
		}
		public bool castShadows { get; set; }
		public bool receiveShadows { get; set; }
		public string sortingLayerName { get { return m_SortingLayerName; } set { m_SortingLayerName = value; } }
		public int sortingLayerID { get; set; }
		public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }
		/// <summary>
		/// Bounds are a box at the transform position sized by lossyScale, unlike Unity, which
		/// gives the world-space box of the rendered geometry.
		/// </summary>
		public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
		public Material sharedMaterial
		{
			get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
			set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; }
		}
		public Material[] sharedMaterials { get { return m_Materials; } set { m_Materials = value ?? new Material[0]; } }
		// The first read of material gives this renderer its own copy of the shared one, as the engine does.
		Material m_Instance;
		public Material material
		{
			get
			{
				if (m_Materials.Length == 0) m_Materials = new[] { m_Instance = new Material((Shader)null) };
				else if (m_Materials[0] != null && !ReferenceEquals(m_Materials[0], m_Instance))
					m_Materials[0] = m_Instance = new Material(m_Materials[0]) { name = m_Materials[0].name + " (Instance)" };
				return m_Materials[0];
			}
			set { sharedMaterial = m_Instance = value; }
		}
		/// <summary>
		/// The getter returns the shared array itself, unlike Unity, whose materials getter gives
		/// this renderer its own copy of every material.
		/// </summary>
		public Material[] materials { get { return m_Materials; } set { m_Materials = value ?? new Material[0]; } }
	}
	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { public Mesh sharedMesh { get; set; } }
	public class SpriteRenderer : Renderer
	{
		[SerializeField] Color m_Color = Color.white;
		public Color color { get { return m_Color; } set { m_Color = value; } }
		public Sprite sprite { get; set; }
	}
	public class Sprite : Object { public Rect rect { get; set; } public Texture2D texture { get; set; } public Bounds bounds { get; set; } }
	public class LineRenderer : Renderer
	{
		public List<Vector3> positions = new List<Vector3>();
		public bool useWorldSpace { get; set; } = true;
		public void SetVertexCount(int count)
		{
			while (positions.Count < count) positions.Add(Vector3.zero);
			if (positions.Count > count) positions.RemoveRange(count, positions.Count - count);
		}
		public void SetPosition(int index, Vector3 position) { positions[index] = position; }
		public void SetWidth(float start, float end) { }
		public void SetColors(Color start, Color end) { }
	}
	public class TrailRenderer : Renderer
	{
		public float time { get; set; } = 5f;
		public float startWidth { get; set; } = 1f;
		public float endWidth { get; set; }
		public bool autodestruct { get; set; }
	}

	public sealed class Shader : Object
	{
		/// <summary>
		/// Any non-null name yields a new Shader, unlike Unity, which returns null for a shader it
		/// cannot find.
		/// </summary>
		public static Shader Find(string name) { return name == null ? null : new Shader { name = name }; }
		/// <summary>
		/// IDs come from the string hash, so two names can share one, unlike Unity, which gives
		/// each property name its own ID.
		/// </summary>
		public static int PropertyToID(string name) { return name.GetHashCode(); }
		public bool isSupported { get { return true; } }
	}

	public class Material : Object
	{
		internal readonly Dictionary<string, object> props = new Dictionary<string, object>();
		public Shader shader { get; set; }
		public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
		public Material(Material source)
		{
			if (source == null) return;
			shader = source.shader;
			name = source.name;
			foreach (KeyValuePair<string, object> p in source.props) props[p.Key] = p.Value;
		}
		/// <summary>
		/// The text is taken as a shader name, unlike Unity, which compiles it as shader source.
		/// </summary>
		public Material(string contents) { shader = Shader.Find(contents); }
		public int renderQueue { get; set; } = 2000;
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
		public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }
		T Get<T>(string key, T def) { object v; return props.TryGetValue(key, out v) && v is T ? (T)v : def; }
		public bool HasProperty(string name) { return props.ContainsKey(name); }
		public void SetColor(string name, Color c) { props[name] = c; }
		public Color GetColor(string name) { return Get(name, Color.white); }
		public void SetFloat(string name, float v) { props[name] = v; }
		public float GetFloat(string name) { return Get(name, 0f); }
		public void SetInt(string name, int v) { props[name] = (float)v; }
		public int GetInt(string name) { return (int)Get(name, 0f); }
		public void SetVector(string name, Vector4 v) { props[name] = v; }
		public Vector4 GetVector(string name) { return Get(name, Vector4.zero); }
		public void SetTexture(string name, Texture t) { props[name] = t; }
		public Texture GetTexture(string name) { return Get<Texture>(name, null); }
		public void SetTextureOffset(string name, Vector2 v) { props[name + "_ST_offset"] = v; }
		public Vector2 GetTextureOffset(string name) { return Get(name + "_ST_offset", Vector2.zero); }
		public void SetTextureScale(string name, Vector2 v) { props[name + "_ST_scale"] = v; }
		public Vector2 GetTextureScale(string name) { return Get(name + "_ST_scale", Vector2.one); }
		public void CopyPropertiesFromMaterial(Material m) { foreach (KeyValuePair<string, object> p in m.props) props[p.Key] = p.Value; }
	}

	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12 }
	public enum FilterMode { Point, Bilinear, Trilinear }
	public enum TextureWrapMode { Repeat, Clamp }

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
		public FilterMode filterMode { get; set; }
		public TextureWrapMode wrapMode { get; set; }
		public int anisoLevel { get; set; }
	}

	public class Texture2D : Texture
	{
		Color[] pixels;
		public TextureFormat format { get; private set; }
		public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.width = width; this.height = height; this.format = format;
			pixels = new Color[Math.Max(0, width * height)];
		}
		public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear) : this(width, height, format, mipmap) { }
		/// <summary>
		/// An index outside the array gives Color.clear, and an x past the width reads from the
		/// next row, unlike Unity, which clamps or repeats coordinates by wrap mode.
		/// </summary>
		public Color GetPixel(int x, int y) { int i = y * width + x; return i >= 0 && i < pixels.Length ? pixels[i] : Color.clear; }
		public void SetPixel(int x, int y, Color c) { int i = y * width + x; if (i >= 0 && i < pixels.Length) pixels[i] = c; }
		public Color[] GetPixels() { return (Color[])pixels.Clone(); }
		public Color[] GetPixels(int x, int y, int w, int h)
		{
			Color[] r = new Color[w * h];
			for (int j = 0; j < h; j++) for (int i = 0; i < w; i++) r[j * w + i] = GetPixel(x + i, y + j);
			return r;
		}
		public void SetPixels(Color[] colors) { if (colors.Length == pixels.Length) pixels = (Color[])colors.Clone(); }
		public void SetPixels(int x, int y, int w, int h, Color[] colors)
		{
			for (int j = 0; j < h; j++) for (int i = 0; i < w; i++) SetPixel(x + i, y + j, colors[j * w + i]);
		}
		public void Apply() { }
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable = false) { }
		public bool Resize(int w, int h) { width = w; height = h; pixels = new Color[w * h]; return true; }
		/// <summary>
		/// Any non-empty data counts as success with nothing decoded, so size and pixels stay as
		/// they were, unlike Unity, which decodes the image and resizes the texture.
		/// </summary>
		public bool LoadImage(byte[] data) { return data != null && data.Length > 0; }
		// Shelf packing: each texture on a row, rows stacked; returns the rects in 0..1.
		public Rect[] PackTextures(Texture2D[] textures, int padding, int maximumAtlasSize = 2048, bool makeNoLongerReadable = false)
		{
			Rect[] rects = new Rect[textures.Length];
			int x = 0, y = 0, rowH = 0, w = 0;
			List<int[]> places = new List<int[]>();
			foreach (Texture2D t in textures)
			{
				// A texture wider than maximumAtlasSize still gets a row of its own and the atlas
				// can outgrow the limit, unlike Unity, which scales textures down to fit.
				if (x > 0 && x + t.width > maximumAtlasSize) { x = 0; y += rowH + padding; rowH = 0; }
				places.Add(new[] { x, y });
				x += t.width + padding; rowH = Math.Max(rowH, t.height); w = Math.Max(w, x);
			}
			int h = Math.Max(1, y + rowH);
			w = Math.Max(1, w);
			Resize(w, h);
			for (int i = 0; i < textures.Length; i++)
			{
				Texture2D t = textures[i];
				SetPixels(places[i][0], places[i][1], t.width, t.height, t.GetPixels(0, 0, t.width, t.height));
				rects[i] = new Rect((float)places[i][0] / w, (float)places[i][1] / h, (float)t.width / w, (float)t.height / h);
			}
			return rects;
		}
		/// <summary>
		/// Returns an empty array, unlike Unity, which returns the PNG-encoded image.
		/// </summary>
		public byte[] EncodeToPNG() { return new byte[0]; }
		/// <summary>
		/// Each read gives a new 4x4 texture of Color.clear pixels, unlike Unity's white or black
		/// texture.
		/// </summary>
		public static Texture2D whiteTexture { get { return new Texture2D(4, 4); } }
		public static Texture2D blackTexture { get { return new Texture2D(4, 4); } }
	}

	public class RenderTexture : Texture { public RenderTexture(int w, int h, int depth) { width = w; height = h; } }

	public class MovieTexture : Texture
	{
		bool playing;
		float playStart;
		public AudioClip audioClip { get; set; } = new AudioClip();
		// A movie plays for duration seconds of real time, then stops unless it loops.
		public bool isPlaying { get { return playing && (loop || Time.realtimeSinceStartup - playStart < duration); } }
		public bool isReadyToPlay { get { return true; } }
		public bool loop { get; set; }
		public float duration { get; set; } = 1f;
		public void Play() { playing = true; playStart = Time.realtimeSinceStartup; }
		public void Stop() { playing = false; }
		public void Pause() { playing = false; }
	}

	public sealed class Mesh : Object
	{
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public Vector3[] normals { get; set; } = new Vector3[0];
		public Vector4[] tangents { get; set; } = new Vector4[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public Vector2[] uv2 { get; set; } = new Vector2[0];
		public Color[] colors { get; set; } = new Color[0];
		public Color32[] colors32 { get; set; } = new Color32[0];
		public int[] triangles { get { return submeshes.Count > 0 ? submeshes[0] : new int[0]; } set { submeshes.Clear(); submeshes.Add(value); } }
		readonly List<int[]> submeshes = new List<int[]>();
		public int subMeshCount
		{
			get { return submeshes.Count; }
			set { while (submeshes.Count < value) submeshes.Add(new int[0]); while (submeshes.Count > value) submeshes.RemoveAt(submeshes.Count - 1); }
		}
		public int vertexCount { get { return vertices.Length; } }
		public Bounds bounds { get; set; }
		public void SetTriangles(int[] tris, int submesh) { subMeshCount = Math.Max(subMeshCount, submesh + 1); submeshes[submesh] = tris; }
		public int[] GetTriangles(int submesh) { return submeshes[submesh]; }
		public void Clear() { vertices = new Vector3[0]; normals = new Vector3[0]; tangents = new Vector4[0]; uv = new Vector2[0]; colors = new Color[0]; colors32 = new Color32[0]; submeshes.Clear(); }
		public void RecalculateBounds()
		{
			if (vertices.Length == 0) { bounds = new Bounds(); return; }
			Bounds b = new Bounds(vertices[0], Vector3.zero);
			foreach (Vector3 v in vertices) b.Encapsulate(v);
			bounds = b;
		}
		/// <summary>
		/// Normals are all zero vectors, unlike Unity, which computes them from the triangles.
		/// </summary>
		public void RecalculateNormals() { normals = new Vector3[vertices.Length]; }
		public void MarkDynamic() { }
		public void Optimize() { }
	}

	public class MeshFilter : Component
	{
		[SerializeField] Mesh m_Mesh;
		public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; } }
		/// <summary>
		/// The getter returns the shared mesh itself, unlike Unity, which gives this filter its own
		/// copy on first read.
		/// </summary>
		public Mesh mesh { get { if (m_Mesh == null) m_Mesh = new Mesh(); return m_Mesh; } set { m_Mesh = value; } }
	}

	public enum TransparencySortMode { Default, Perspective, Orthographic }
	public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

	public sealed class Camera : Behaviour
	{
		[SerializeField] float m_FieldOfView = 60f;
		[SerializeField] bool m_Orthographic;
		[SerializeField] float m_OrthographicSize = 5f;
		[SerializeField] float m_Near = 0.3f, m_Far = 1000f;
		[SerializeField] float m_Depth;
		[SerializeField] Rect m_Rect = new Rect(0, 0, 1, 1);
		[SerializeField] int m_CullingMask = -1;
		public float fieldOfView { get { return m_FieldOfView; } set { m_FieldOfView = value; } }
		public bool orthographic { get { return m_Orthographic; } set { m_Orthographic = value; } }
		public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }
		public float nearClipPlane { get { return m_Near; } set { m_Near = value; } }
		public float farClipPlane { get { return m_Far; } set { m_Far = value; } }
		public float depth { get { return m_Depth; } set { m_Depth = value; } }
		public Rect rect { get { return m_Rect; } set { m_Rect = value; } }
		public int cullingMask { get { return m_CullingMask; } set { m_CullingMask = value; } }
		public Color backgroundColor { get; set; }
		public CameraClearFlags clearFlags { get; set; }
		public TransparencySortMode transparencySortMode { get; set; }
		public RenderTexture targetTexture { get; set; }
		/// <summary>
		/// A set aspect is ignored and the value always follows pixel size, unlike Unity, which
		/// keeps a set aspect until ResetAspect.
		/// </summary>
		public float aspect { get { return (float)pixelWidth / pixelHeight; } set { } }
		public Rect pixelRect { get { return new Rect(m_Rect.x * Screen.width, m_Rect.y * Screen.height, pixelWidth, pixelHeight); } }
		public int pixelWidth { get { return Math.Max(1, (int)(m_Rect.width * Screen.width)); } }
		public int pixelHeight { get { return Math.Max(1, (int)(m_Rect.height * Screen.height)); } }

		public static Camera current { get; internal set; }
		public static Camera main
		{
			get
			{
				foreach (Camera c in FindObjectsOfType<Camera>()) if (c.enabled && c.CompareTag("MainCamera")) return c;
				return null;
			}
		}
		public static Camera[] allCameras
		{
			get { return Array.FindAll(FindObjectsOfType<Camera>(), c => c.enabled); }
		}
		public static int allCamerasCount { get { return allCameras.Length; } }

		float HalfHeight(float depth) { return m_Orthographic ? m_OrthographicSize : depth * Mathf.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad); }

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float hh = HalfHeight(local.z), hw = hh * aspect;
			if (hh == 0) return new Vector3(0.5f, 0.5f, local.z);
			return new Vector3(local.x / hw * 0.5f + 0.5f, local.y / hh * 0.5f + 0.5f, local.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 p)
		{
			float hh = HalfHeight(p.z), hw = hh * aspect;
			Vector3 local = new Vector3((p.x - 0.5f) * 2f * hw, (p.y - 0.5f) * 2f * hh, p.z);
			return transform.position + transform.rotation * local;
		}
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			return new Vector3(v.x * pixelWidth + pixelRect.x, v.y * pixelHeight + pixelRect.y, v.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 p) { return ViewportToWorldPoint(ScreenToViewportPoint(p)); }
		public Vector3 ScreenToViewportPoint(Vector3 p) { return new Vector3((p.x - pixelRect.x) / pixelWidth, (p.y - pixelRect.y) / pixelHeight, p.z); }
		public Vector3 ViewportToScreenPoint(Vector3 p) { return new Vector3(p.x * pixelWidth + pixelRect.x, p.y * pixelHeight + pixelRect.y, p.z); }
		public Ray ViewportPointToRay(Vector3 p)
		{
			Vector3 near = ViewportToWorldPoint(new Vector3(p.x, p.y, m_Near));
			Vector3 far = ViewportToWorldPoint(new Vector3(p.x, p.y, m_Near + 1f));
			return new Ray(near, far - near);
		}
		public Ray ScreenPointToRay(Vector3 p) { return ViewportPointToRay(ScreenToViewportPoint(p)); }
		public void Render() { }
		public void ResetAspect() { }
	}

	public enum LightType { Spot, Directional, Point, Area }
	public sealed class Light : Behaviour
	{
		public Color color { get; set; } = Color.white;
		public float intensity { get; set; } = 1f;
		public float range { get; set; } = 10f;
		public LightType type { get; set; } = LightType.Point;
	}

	public sealed class Projector : Behaviour
	{
		public Material material { get; set; }
		public float nearClipPlane { get; set; } = 0.1f;
		public float farClipPlane { get; set; } = 100f;
		public float fieldOfView { get; set; } = 60f;
		public float aspectRatio { get; set; } = 1f;
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 10f;
		public int ignoreLayers { get; set; }
	}

	public static class RenderSettings
	{
		public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f);
		public static bool fog { get; set; }
		public static Color fogColor { get; set; }
		public static float fogDensity { get; set; }
	}

	public sealed class ParticleSystem : Component
	{
		[SerializeField] bool m_PlayOnAwake = true;
		[SerializeField] float m_EmissionRate = 10f;
		bool playing;
		float playStart;
		// a system that doesn't loop stops once it has emitted for its duration and its last particles have lived
		public bool isPlaying
		{
			get
			{
				if (playing && !loop && Time.time - playStart >= duration + startLifetime) playing = false;
				return playing;
			}
		}
		public bool isStopped { get { return !isPlaying; } }
		public bool isPaused { get; private set; }
		public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }
		public float emissionRate { get { return m_EmissionRate; } set { m_EmissionRate = value; } }
		public bool enableEmission { get; set; } = true;
		public bool loop { get; set; } = true;
		public float duration { get; set; } = 5f;
		public float startLifetime { get; set; } = 5f;
		public float startSpeed { get; set; } = 5f;
		public float startSize { get; set; } = 1f;
		public Color startColor { get; set; } = Color.white;
		public float startRotation { get; set; }
		public float startDelay { get; set; }
		public float playbackSpeed { get; set; } = 1f;
		public float gravityModifier { get; set; }
		public float time { get; set; }
		public int particleCount { get; private set; }
		public int maxParticles { get; set; } = 1000;
		public void Play() { Play(true); }
		public void Play(bool withChildren) { if (!isPlaying) playStart = Time.time; playing = true; isPaused = false; }
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren) { playing = false; }
		public void Pause() { Pause(true); }
		public void Pause(bool withChildren) { isPaused = true; playing = false; }
		public void Clear() { Clear(true); }
		public void Clear(bool withChildren) { particleCount = 0; }
		/// <summary>
		/// The count changes only through Emit and Clear, and Simulate does nothing; unlike Unity,
		/// nothing is emitted over time and no particle dies.
		/// </summary>
		public void Emit(int count) { particleCount += count; }
		public bool IsAlive() { return IsAlive(true); }
		public bool IsAlive(bool withChildren) { return isPlaying || particleCount > 0; }
		public void Simulate(float t) { }
	}

	public sealed class AudioClip : Object
	{
		public float length { get; set; } = 1f;
		public int samples { get; set; }
		public int channels { get; set; } = 1;
		public int frequency { get; set; } = 44100;
		public bool isReadyToPlay { get { return true; } }
	}

	public enum AudioRolloffMode { Logarithmic, Linear, Custom }

	public sealed class AudioSource : Behaviour
	{
		[SerializeField] AudioClip m_Clip;
		[SerializeField] float m_Volume = 1f;
		[SerializeField] bool m_Loop;
		[SerializeField] bool m_PlayOnAwake = true;
		[SerializeField] float m_Pitch = 1f;
		bool playing;
		float playStart;
		public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
		public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
		public bool loop { get { return m_Loop; } set { m_Loop = value; } }
		public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }
		public float pitch { get { return m_Pitch; } set { m_Pitch = value; } }
		public bool mute { get; set; }
		public bool ignoreListenerVolume { get; set; }
		public bool ignoreListenerPause { get; set; }
		public bool bypassEffects { get; set; }
		public float spatialBlend { get; set; }
		public float spread { get; set; }
		public float panStereo { get; set; }
		public float pan { get; set; }
		public float minDistance { get; set; } = 1f;
		public float maxDistance { get; set; } = 500f;
		public float dopplerLevel { get; set; } = 1f;
		public int priority { get; set; } = 128;
		public AudioRolloffMode rolloffMode { get; set; }
		/// <summary>
		/// time is real time since Play, neither wrapped on loop nor scaled by pitch, unlike
		/// Unity's playback position in the clip.
		/// </summary>
		public float time { get { return playing ? Time.realtimeSinceStartup - playStart : 0f; } set { playStart = Time.realtimeSinceStartup - value; } }
		public bool isPlaying
		{
			get
			{
				if (playing && !m_Loop && m_Clip != null && Time.realtimeSinceStartup - playStart >= m_Clip.length) playing = false;
				return playing;
			}
		}
		public AudioClip lastOneShot { get; private set; }
		public void Play() { playing = true; playStart = Time.realtimeSinceStartup; }
		/// <summary>
		/// Both delayed forms start at once and ignore the delay, unlike Unity.
		/// </summary>
		public void Play(ulong delay) { Play(); }
		public void PlayDelayed(float delay) { Play(); }
		public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
		public void PlayOneShot(AudioClip clip, float volumeScale) { lastOneShot = clip; }
		public void Stop() { playing = false; }
		public void Pause() { playing = false; }
		/// <summary>
		/// Nothing plays, unlike Unity, which creates a temporary AudioSource at the point.
		/// </summary>
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }
	}

	public sealed class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
		public static bool pause { get; set; }
	}

	public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8 }
	public sealed class Animation : Behaviour, System.Collections.IEnumerable
	{
		public bool isPlaying { get; private set; }
		public WrapMode wrapMode { get; set; }
		public bool Play() { isPlaying = true; return true; }
		/// <summary>
		/// Returns true for any name, and IsPlaying ignores its name, unlike Unity, which returns
		/// false when the clip is missing.
		/// </summary>
		public bool Play(string animation) { isPlaying = true; return true; }
		public void CrossFade(string animation) { isPlaying = true; }
		public void Stop() { isPlaying = false; }
		public bool IsPlaying(string name) { return isPlaying; }
		public System.Collections.IEnumerator GetEnumerator() { return new object[0].GetEnumerator(); }
	}

	public sealed class WWW : IDisposable
	{
		public WWW(string url)
		{
			this.url = url;
			string path = url.StartsWith("file://") ? url.Substring(7) : url;
			if (File.Exists(path)) { bytes = File.ReadAllBytes(path); text = System.Text.Encoding.UTF8.GetString(bytes); }
			else error = "Couldn't open file " + path;
			if (error == null && (path.EndsWith(".ogv") || path.EndsWith(".mp4"))) movie = new MovieTexture { name = Path.GetFileNameWithoutExtension(path) };
		}
		public string url { get; private set; }
		public bool isDone { get { return true; } }
		public float progress { get { return 1f; } }
		public string error { get; private set; }
		public string text { get; private set; } = "";
		public byte[] bytes { get; private set; } = new byte[0];
		public MovieTexture movie { get; private set; }
		public Texture2D texture { get { return new Texture2D(1, 1); } }
		public AudioClip audioClip { get { return new AudioClip(); } }
		public void Dispose() { }
	}

	public static class Gizmos
	{
		public static Color color { get; set; }
		public static Matrix4x4 matrix { get; set; }
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawRay(Vector3 from, Vector3 direction) { }
		public static void DrawRay(Ray r) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
		public static void DrawCube(Vector3 center, Vector3 size) { }
		public static void DrawIcon(Vector3 center, string name) { }
		public static void DrawIcon(Vector3 center, string name, bool allowScaling) { }
	}

	public struct Matrix4x4
	{
		/// <summary>
		/// identity and TRS both return a default struct holding no elements, and TRS ignores its
		/// arguments, unlike Unity, which builds the matrices.
		/// </summary>
		public static Matrix4x4 identity { get { return new Matrix4x4(); } }
		public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s) { return new Matrix4x4(); }
	}

	public enum EventType { MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, KeyDown = 4, KeyUp = 5, ScrollWheel = 6, Repaint = 7, Layout = 8, Used = 12, Ignore = 11 }
	public sealed class Event
	{
		public EventType type { get; set; }
		public KeyCode keyCode { get; set; }
		/// <summary>
		/// Only key codes A through Z give a character, cast from the key code, and other keys give
		/// '\0', unlike Unity, which gives the typed character on key-down events.
		/// </summary>
		public char character { get { return keyCode >= KeyCode.A && keyCode <= KeyCode.Z ? (char)keyCode : '\0'; } }
		public Vector2 mousePosition { get; set; }
		public int button { get; set; }
		public bool shift { get; set; }
		public bool control { get; set; }
		public bool alt { get; set; }
		public bool isKey { get { return type == EventType.KeyDown || type == EventType.KeyUp; } }
		public bool isMouse { get { return type == EventType.MouseDown || type == EventType.MouseUp || type == EventType.MouseDrag; } }
		public static Event current { get; internal set; }
		public void Use() { type = EventType.Used; }
	}

	public class GUIContent
	{
		public string text = ""; public Texture image; public string tooltip = "";
		public GUIContent() { }
		public GUIContent(string text) { this.text = text; }
		public GUIContent(Texture image) { this.image = image; }
		public static GUIContent none { get { return new GUIContent(); } }
	}
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
	public class GUIStyleState { public Color textColor; public Texture2D background; }
	public class GUIStyle
	{
		public GUIStyle() { }
		/// <summary>
		/// Copies nothing from other, unlike Unity, which copies that style's settings.
		/// </summary>
		public GUIStyle(GUIStyle other) { }
		public int fontSize; public FontStyle fontStyle; public TextAnchor alignment; public bool wordWrap; public bool richText;
		public GUIStyleState normal = new GUIStyleState(), hover = new GUIStyleState(), active = new GUIStyleState();
		public static GUIStyle none { get { return new GUIStyle(); } }
	}
	public sealed class GUISkin : Object
	{
		public GUIStyle label = new GUIStyle(), button = new GUIStyle(), box = new GUIStyle(), textField = new GUIStyle(), window = new GUIStyle();
	}
	public sealed class GUILayoutOption { }

	public static class GUI
	{
		public static Color color { get; set; } = Color.white;
		public static Color backgroundColor { get; set; } = Color.white;
		public static Color contentColor { get; set; } = Color.white;
		public static bool enabled { get; set; } = true;
		public static int depth { get; set; }
		public static GUISkin skin { get; set; } = new GUISkin();
		public static Matrix4x4 matrix { get; set; }
		public delegate void WindowFunction(int id);
		public static void Label(Rect position, string text) { }
		public static void Label(Rect position, string text, GUIStyle style) { }
		public static void Label(Rect position, GUIContent content) { }
		public static void Label(Rect position, Texture image) { }
		public static void Box(Rect position, string text) { }
		public static void Box(Rect position, string text, GUIStyle style) { }
		public static void Box(Rect position, GUIContent content) { }
		/// <summary>
		/// Buttons never report a click and controls hand back their input unchanged, unlike Unity.
		/// </summary>
		public static bool Button(Rect position, string text) { return false; }
		public static bool Button(Rect position, string text, GUIStyle style) { return false; }
		public static bool Button(Rect position, Texture image) { return false; }
		public static bool Toggle(Rect position, bool value, string text) { return value; }
		public static string TextField(Rect position, string text) { return text; }
		public static float HorizontalSlider(Rect position, float value, float left, float right) { return value; }
		public static void DrawTexture(Rect position, Texture image) { }
		public static void DrawTexture(Rect position, Texture image, ScaleMode mode) { }
		public static Rect Window(int id, Rect clientRect, WindowFunction func, string text) { func(id); return clientRect; }
		public static void DragWindow() { }
		public static void DragWindow(Rect position) { }
		public static void BeginGroup(Rect position) { }
		public static void EndGroup() { }
	}
	public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }

	public static class GUILayout
	{
		public static void Label(string text, params GUILayoutOption[] options) { }
		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { }
		public static void Box(string text, params GUILayoutOption[] options) { }
		public static bool Button(string text, params GUILayoutOption[] options) { return false; }
		public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return value; }
		public static string TextField(string text, params GUILayoutOption[] options) { return text; }
		public static float HorizontalSlider(float value, float left, float right, params GUILayoutOption[] options) { return value; }
		public static void BeginVertical(params GUILayoutOption[] options) { }
		public static void BeginVertical(string text, GUIStyle style, params GUILayoutOption[] options) { }
		public static void EndVertical() { }
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static void BeginArea(Rect screenRect) { }
		public static void EndArea() { }
		public static void Space(float pixels) { }
		public static void FlexibleSpace() { }
		public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, params GUILayoutOption[] options) { func(id); return screenRect; }
		public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
		public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }
		public static GUILayoutOption MinWidth(float width) { return new GUILayoutOption(); }
		public static GUILayoutOption ExpandWidth(bool expand) { return new GUILayoutOption(); }
	}
}
