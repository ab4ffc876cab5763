// Stand-in for the Unity engine's renderers, Material, Shader, Light, LODGroup, Graphics and RenderSettings (state only, no drawing).
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class Renderer : Component
	{
		// Which materials are a renderer's own instance; kept outside the component so a cloned renderer owns none.
		static readonly ConditionalWeakTable<Material, Renderer> Owners = new ConditionalWeakTable<Material, Renderer>();

		Material[] _shared = new Material[0];

		public bool enabled { get; set; } = true;

		/// <summary>
		/// Only the enabled flag and the object's active state count here, while Unity's isVisible
		/// is true only while some camera renders this renderer.
		/// </summary>
		public bool isVisible { get { return enabled && gameObject != null && gameObject.activeInHierarchy; } }
		// In the main camera's view at the last frame's end (Engine.Visibility).
		internal bool seen;

		public Material sharedMaterial
		{
			get { return _shared.Length > 0 ? _shared[0] : null; }
			set {
				var m = _shared.Length > 0 ? (Material[])_shared.Clone() : new Material[1];
				m[0] = value;
				_shared = m;
			}
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])_shared.Clone(); }
			set { _shared = value == null ? new Material[0] : (Material[])value.Clone(); }
		}

		// Reading material(s) gives this renderer its own copies, like Unity.
		public Material material
		{
			get {
				if (_shared.Length == 0) {
					_shared = new Material[1];
				}
				return Instance(0, true);
			}
			set {
				sharedMaterial = value;
				Own(value);
			}
		}

		public Material[] materials
		{
			get {
				for (int i = 0; i < _shared.Length; i++) {
					Instance(i, false);
				}
				return sharedMaterials;
			}
			set {
				sharedMaterials = value;
				foreach (var m in _shared) {
					Own(m);
				}
			}
		}

		Material Instance(int i, bool createMissing)
		{
			Material m = _shared[i];
			Renderer owner;
			if (m == null && !createMissing || m != null && Owners.TryGetValue(m, out owner) && ReferenceEquals(owner, this)) {
				return m;
			}
			var copy = m == null ? new Material(Shader.Find("Standard")) : new Material(m) { name = m.name + " (Instance)" };
			var all = (Material[])_shared.Clone();
			all[i] = copy;
			_shared = all;
			Own(copy);
			return copy;
		}

		void Own(Material m)
		{
			if (m != null) {
				Owners.AddOrUpdate(m, this);
			}
		}

		// World box of the MeshFilter's mesh; a point at the object's position without one.
		public Bounds bounds
		{
			get {
				var filter = GetComponent<MeshFilter>();
				if (filter != null && filter.sharedMesh != null) {
					Bounds b = filter.sharedMesh.bounds;
					return AssetMath.TransformBox(transform.localToWorldMatrix, b.center, b.size);
				}
				return new Bounds(transform.position, new Vector3(0, 0, 0));
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class LineRenderer : Renderer
	{
		public readonly List<Vector3> Positions = new List<Vector3> { new Vector3(0, 0, 0), new Vector3(0, 0, 1) };
		public float startWidth = 1, endWidth = 1;

		public void SetWidth(float start, float end)
		{
			startWidth = start;
			endWidth = end;
		}

		public void SetPosition(int index, Vector3 position)
		{
			while (Positions.Count <= index) {
				Positions.Add(new Vector3(0, 0, 0));
			}
			Positions[index] = position;
		}
	}

	public class ParticleSystemRenderer : Renderer
	{
		public float lengthScale = 2;
	}

	public class Material : Object
	{
		Dictionary<string, object> _props = new Dictionary<string, object>();
		object _self;
		public Shader shader;
		public int renderQueue = 2000;

		public Material() : this((Shader)null)
		{
		}

		public Material(Shader shader)
		{
			this.shader = shader;
			name = shader == null ? "" : shader.name;
			_self = this;
			_props["_Color"] = new Color(1, 1, 1, 1);
		}

		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			_self = this;
			CopyPropertiesFromMaterial(source);
		}

		public void CopyPropertiesFromMaterial(Material source)
		{
			_props = new Dictionary<string, object>(source._props);
			_self = this;
			renderQueue = source.renderQueue;
		}

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return Get<Texture>("_MainTex", null); } set { Set("_MainTex", value); } }

		/// <summary>
		/// True only for properties set on this material (a fresh one has only _Color), while Unity
		/// asks the material's shader instead.
		/// </summary>
		public bool HasProperty(string name) { return _props.ContainsKey(name); }
		public void SetColor(string name, Color value) { Set(name, value); }
		public void SetColor(int id, Color value) { Set(Shader.NameOf(id), value); }
		public Color GetColor(string name) { return Get(name, new Color(0, 0, 0, 0)); }
		public void SetFloat(string name, float value) { Set(name, value); }
		public float GetFloat(string name) { return Get(name, 0f); }
		public void SetTexture(string name, Texture value) { Set(name, value); }
		public Texture GetTexture(string name) { return Get<Texture>(name, null); }

		T Get<T>(string name, T fallback)
		{
			object v;
			return _props.TryGetValue(name, out v) && v is T ? (T)v : fallback;
		}

		void Set(string name, object value)
		{
			if (!ReferenceEquals(_self, this)) {
				// This is a memberwise clone: take a private copy of the properties first.
				_props = new Dictionary<string, object>(_props);
				_self = this;
			}
			_props[name] = value;
		}
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> Shaders = new Dictionary<string, Shader>();
		static readonly List<string> PropertyNames = new List<string>();

		public static int globalMaximumLOD = int.MaxValue;

		/// <summary>
		/// Any name gives a shader, made on first request, while Unity's Shader.Find returns null
		/// for a shader it cannot find.
		/// </summary>
		public static Shader Find(string name)
		{
			lock (Shaders) {
				Shader s;
				if (!Shaders.TryGetValue(name, out s)) {
					Shaders[name] = s = new Shader { name = name };
				}
				return s;
			}
		}

		public static int PropertyToID(string name)
		{
			lock (PropertyNames) {
				int id = PropertyNames.IndexOf(name);
				if (id < 0) {
					PropertyNames.Add(name);
					id = PropertyNames.Count - 1;
				}
				return id;
			}
		}

		internal static string NameOf(int id)
		{
			lock (PropertyNames) {
				return id >= 0 && id < PropertyNames.Count ? PropertyNames[id] : "#" + id;
			}
		}
	}

	public class Light : Behaviour
	{
		public float intensity = 1;
		public Color color = new Color(1, 1, 1, 1);
	}

	public class LODGroup : Component
	{
		public bool enabled { get; set; } = true;
	}

	public static class Graphics
	{
		/// <summary>
		/// Draws nothing and leaves dest as it was, while Unity copies source into dest, through
		/// mat when one is given.
		/// </summary>
		public static void Blit(Texture source, RenderTexture dest)
		{
		}

		public static void Blit(Texture source, RenderTexture dest, Material mat)
		{
		}
	}

	public static class RenderSettings
	{
		public static Material skybox;
		public static bool fog;
		public static Color fogColor;
		public static Color ambientLight;
	}

	public static class StaticBatchingUtility
	{
		/// <summary>
		/// Does nothing here, while Unity combines the meshes under root for static batching.
		/// </summary>
		public static void Combine(GameObject root)
		{
		}
	}
}
