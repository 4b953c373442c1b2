// Stand-in for Unity's assets and built-in components (UnityEngine is absent): blank placeholders for missing
// art (textures, movies, meshes, animations of no length), audio that plays by the clock, renderers nothing draws.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }
	public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

	public partial class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public partial class Texture2D : Texture
	{
		Color[] pixels;
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) Pixels()[y * width + x] = c; }
		public void SetPixels(Color[] colors) { Array.Copy(colors, Pixels(), Math.Min(colors.Length, width * height)); }
		Color[] Pixels() { return pixels ?? (pixels = new Color[width * height]); }
		/// <summary>
		/// Apply does nothing in this stub, unlike Unity, which uploads the changed pixels to the
		/// graphics card.
		/// </summary>
		public void Apply() { }
		public void Apply(bool updateMipmaps) { }
	}

	public partial class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
		public void Release() { }
	}

	// Blank movie: no frames and no length, so it stops as soon as it is played.
	public partial class MovieTexture : Texture
	{
		public bool isPlaying { get { return false; } }
		public bool loop;
		public void Play() { }
		public void Stop() { }
		public void Pause() { }
	}

	public partial class Shader : Object
	{
		/// <summary>
		/// Any name gives a new shader in this stub, unlike Unity, which returns null when no
		/// shader has that name.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public partial class Material : Object
	{
		readonly Dictionary<string, object> props = new Dictionary<string, object>();
		public Shader shader;
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) { shader = source.shader; name = source.name; foreach (var p in source.props) props[p.Key] = p.Value; }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
		public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }
		T Get<T>(string key, T def) { object v; return props.TryGetValue(key, out v) && v is T ? (T)v : def; }
		public void SetColor(string n, Color c) { props[n] = c; }
		public Color GetColor(string n) { return Get(n, Color.white); }
		public void SetTexture(string n, Texture t) { props[n] = t; }
		public Texture GetTexture(string n) { return Get<Texture>(n, null); }
		public void SetTextureOffset(string n, Vector2 o) { props[n + "_ST.offset"] = o; }
		public Vector2 GetTextureOffset(string n) { return Get(n + "_ST.offset", Vector2.zero); }
		public void SetTextureScale(string n, Vector2 s) { props[n + "_ST.scale"] = s; }
		public Vector2 GetTextureScale(string n) { return Get(n + "_ST.scale", Vector2.one); }
	}

	public partial class GUIText : Behaviour { public string text = ""; }

	public partial class TextAsset : Object
	{
		internal string content; internal byte[] data;
		public string text { get { return content; } }
		public byte[] bytes { get { return data; } }
		public override string ToString() { return content; }
	}

	public partial class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0], normals = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public Color[] colors = new Color[0];
		public int[] triangles = new int[0];
		public Bounds bounds;
		public int vertexCount { get { return vertices.Length; } }
		public void RecalculateBounds()
		{
			if (vertices.Length == 0) { bounds = new Bounds(); return; }
			Vector3 mn = vertices[0], mx = vertices[0];
			foreach (Vector3 v in vertices) { mn = Vector3.Min(mn, v); mx = Vector3.Max(mx, v); }
			bounds = new Bounds((mn + mx) * 0.5f, mx - mn);
		}
		internal Mesh Copy() { Mesh m = (Mesh)MemberwiseClone(); m.name = name; m.vertices = (Vector3[])vertices.Clone(); m.normals = (Vector3[])normals.Clone(); m.uv = (Vector2[])uv.Clone(); m.triangles = (int[])triangles.Clone(); m.colors = (Color[])colors.Clone(); return m; }
	}

	public partial class MeshFilter : Component
	{
		Mesh shared; bool own;
		public Mesh sharedMesh { get { return shared; } set { shared = value; own = false; } }
		public Mesh mesh
		{
			get { if (!own && shared != null) { shared = shared.Copy(); own = true; } return shared; }
			set { shared = value; own = true; }
		}
	}

	public partial class Renderer : Component
	{
		bool isEnabled = true;
		Material[] mats = new Material[0];
		bool own;
		public bool enabled { get { return isEnabled; } set { isEnabled = value; } }
		public Material sharedMaterial { get { return mats.Length > 0 ? mats[0] : null; } set { mats = new[] { value }; own = false; } }
		public Material[] sharedMaterials { get { return mats; } set { mats = value; own = false; } }
		public Material material
		{
			get { if (mats.Length == 0) mats = new[] { new Material((Shader)null) }; Own(); return mats[0]; }
			set { mats = new[] { value }; own = true; }
		}
		public Material[] materials { get { Own(); return mats; } set { mats = value; own = true; } }
		void Own() { if (!own) { mats = mats.Select(m => m == null ? null : new Material(m) { name = m.name + " (Instance)" }).ToArray(); own = true; } }
	}
	public partial class MeshRenderer : Renderer { }
	public partial class ParticleRenderer : Renderer { }
	public partial class LineRenderer : Renderer
	{
		Vector3[] points = new Vector3[0];
		public void SetVertexCount(int count) { Array.Resize(ref points, count); }
		public void SetPosition(int index, Vector3 position) { points[index] = position; }
	}

	public partial class Camera : Behaviour
	{
		public float depth, fieldOfView = 60f, nearClipPlane = 0.3f, farClipPlane = 1000f;
		public int cullingMask = -1;
		public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public RenderTexture targetTexture;
		public Rect rect = new Rect(0, 0, 1, 1);
		/// <summary>
		/// Render draws nothing in this stub, unlike Unity, which renders the camera's view, into
		/// targetTexture when one is set.
		/// </summary>
		public void Render() { }
		public static Camera main { get { return GameObject.FindGameObjectsWithTag("MainCamera").Select(g => g.camera).FirstOrDefault(c => c != null); } }
	}

	public partial class Light : Behaviour
	{
		public Color color = Color.white;
	}

	public partial class Rigidbody : Component { public Vector3 velocity; }

	public static partial class Physics
	{
		// Nothing here has colliders with shapes, so no ray hits anything.
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance) { hitInfo = new RaycastHit(); return false; }
	}

	public static partial class Gizmos
	{
		public static Color color;
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
	}

	public partial struct Particle
	{
		public Vector3 position, velocity;
		public float energy, startEnergy, size, rotation, angularVelocity;
		public Color color;
	}

	public partial class ParticleEmitter : Component
	{
		Particle[] list = new Particle[0];
		public bool emit = true, enabled = true, useWorldSpace;
		public float minSize = 0.1f, maxSize = 0.1f, minEnergy = 3f, maxEnergy = 3f, minEmission = 50f, maxEmission = 50f;
		public Vector3 localVelocity, worldVelocity, rndVelocity;
		public Particle[] particles { get { return (Particle[])list.Clone(); } set { list = (Particle[])value.Clone(); } }
		public void Emit() { Emit((int)Random.Range(minEmission, maxEmission)); }
		public void Emit(int count)
		{
			Particle[] add = new Particle[count];
			for (int i = 0; i < count; i++)
			{
				float e = Random.Range(minEnergy, maxEnergy);
				add[i] = new Particle { position = useWorldSpace ? transform.position : Vector3.zero, velocity = localVelocity + worldVelocity, energy = e, startEnergy = e, size = Random.Range(minSize, maxSize), color = Color.white };
			}
			list = list.Concat(add).ToArray();
		}
		public void Emit(Vector3 pos, Vector3 velocity, float size, float energy, Color color)
		{
			list = list.Concat(new[] { new Particle { position = pos, velocity = velocity, size = size, energy = energy, startEnergy = energy, color = color } }).ToArray();
		}
		internal override void Frame(float dt)
		{
			if (list.Length == 0) return;
			for (int i = 0; i < list.Length; i++) { list[i].energy -= dt; list[i].position += list[i].velocity * dt; }
			list = list.Where(p => p.energy > 0).ToArray();
		}
	}

	public partial class ParticleAnimator : Component
	{
		public Color[] colorAnimation = new Color[5];
	}

	public partial class AnimationClip : Object
	{
		public float length { get { return 0f; } }
		public WrapMode wrapMode;
	}

	// An animation state of a blank clip: no length, so playing it ends at once.
	public partial class AnimationState
	{
		public string name;
		public AnimationClip clip;
		public float time, speed = 1f, weight, normalizedTime;
		public bool enabled;
		public WrapMode wrapMode;
		public float length { get { return 0f; } }
	}

	public partial class Animation : Behaviour, System.Collections.IEnumerable
	{
		readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		public AnimationClip clip;
		public bool playAutomatically = true;
		public WrapMode wrapMode;
		public AnimationState this[string name]
		{
			// An unknown name creates a new state with an empty clip in this stub, unlike Unity,
			// which returns null for a name with no clip.
			get { AnimationState s; if (!states.TryGetValue(name, out s)) states[name] = s = new AnimationState { name = name, clip = new AnimationClip { name = name } }; return s; }
		}
		public void AddClip(AnimationClip clip, string newName) { this[newName].clip = clip; }
		/// <summary>
		/// isPlaying and IsPlaying are always false, and Play reports success for any name in this
		/// stub, unlike Unity, where a played clip runs for its length and Play returns false when
		/// the name cannot be played.
		/// </summary>
		public bool isPlaying { get { return false; } }
		public bool IsPlaying(string name) { return false; }
		public bool Play() { return true; }
		public bool Play(string animation) { this[animation].time = 0; return true; }
		public void Stop() { }
		public void Stop(string name) { }
		public System.Collections.IEnumerator GetEnumerator() { return states.Values.ToList().GetEnumerator(); }
	}

	public partial class AudioClip : Object
	{
		internal float seconds;
		internal int freq = 44100, chans = 2;
		public float length { get { return seconds; } }
		public int samples { get { return (int)(seconds * freq); } }
		public int frequency { get { return freq; } }
		public int channels { get { return chans; } }
		/// <summary>
		/// Always true in this stub, unlike Unity, where a clip still streaming or decoding reports
		/// false until its data is ready.
		/// </summary>
		public bool isReadyToPlay { get { return true; } }
	}

	// Plays by the clock: time advances with the frames' (scaled) time while playing and stops at the clip's end.
	public partial class AudioSource : Behaviour
	{
		float position;
		bool playing, paused;
		public AudioClip clip;
		public float volume = 1f, pitch = 1f, minDistance = 1f, maxDistance = 500f, panLevel = 1f, priority;
		public bool loop, mute, playOnAwake = true, ignoreListenerVolume, bypassEffects;
		public bool isPlaying { get { return playing && !paused; } }
		public float time { get { return position; } set { position = clip == null ? 0 : Mathf.Clamp(value, 0, clip.length); } }
		public void Play() { if (clip == null) return; if (!playing || !paused) position = 0; playing = true; paused = false; }
		public void Stop() { playing = paused = false; position = 0; }
		public void Pause() { if (playing) paused = true; }
		internal void AutoPlay() { if (playOnAwake && clip != null) Play(); }
		internal override void Frame(float dt)
		{
			if (!playing || paused || clip == null || !enabled) return;
			position += dt * pitch;
			if (position < clip.length) return;
			if (loop && clip.length > 0) position %= clip.length;
			else Stop();
		}
	}

}
