// Stand-in for the Unity engine (UnityEngine): plain, written from the game's callers.
// Materials and shaders are inert data: properties set are stored and read back; renderers hold materials
// (with the engine's per-renderer copy on `material`) and give world bounds from their mesh.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace UnityEngine
{
	public sealed class Shader : Object
	{
		static readonly Dictionary<string, Shader> _shaders = new Dictionary<string, Shader>();

		Shader(string name)
		{
			this.name = name;
		}

		// No shader files exist here: every name is found, and the same name gives the same Shader.
		public static Shader Find(string name)
		{
			// A null or empty name gives null, as in Unity; any other name gives a shader here,
			// where Unity returns null for a name with no loaded shader.
			if (string.IsNullOrEmpty(name)) return null;
			Shader shader;
			lock (_shaders)
			{
				if (!_shaders.TryGetValue(name, out shader) || !IsAlive(shader))
				{
					shader = new Shader(name);
					_shaders[name] = shader;
				}
			}
			return shader;
		}

		// The shader named by inline ShaderLab source (`Shader "Name" { ... }`).
		internal static Shader EngineFromSource(string contents)
		{
			var match = contents == null ? null : Regex.Match(contents, "Shader\\s*\"([^\"]*)\"");
			return Find(match != null && match.Success ? match.Groups[1].Value : "Custom/Inline");
		}

		// Geometry queue; shaders are not parsed, so no Tags decide otherwise.
		public int renderQueue { get { return 2000; } }
	}

	public class Material : Object
	{
		Shader _shader;
		int _renderQueue = -1;
		Dictionary<string, Color> _colors = new Dictionary<string, Color>();
		Dictionary<string, float> _floats = new Dictionary<string, float>();
		Dictionary<string, Vector4> _vectors = new Dictionary<string, Vector4>();
		Dictionary<string, Texture> _textures = new Dictionary<string, Texture>();
		Dictionary<string, Vector2> _offsets = new Dictionary<string, Vector2>();
		Dictionary<string, Vector2> _scales = new Dictionary<string, Vector2>();

		public Material(string contents)
		{
			// Only the shader name is read from the source, so materials made from text naming the
			// same shader share one Shader; Unity compiles the ShaderLab text into a shader
			// instead.
			_shader = Shader.EngineFromSource(contents);
		}

		public Material(Shader shader)
		{
			_shader = shader;
		}

		public Material(Material source)
		{
			name = source.name;
			_shader = source._shader;
			_renderQueue = source._renderQueue;
			CopyProperties(source);
		}

		void CopyProperties(Material source)
		{
			_colors = new Dictionary<string, Color>(source._colors);
			_floats = new Dictionary<string, float>(source._floats);
			_vectors = new Dictionary<string, Vector4>(source._vectors);
			_textures = new Dictionary<string, Texture>(source._textures);
			_offsets = new Dictionary<string, Vector2>(source._offsets);
			_scales = new Dictionary<string, Vector2>(source._scales);
		}

		internal override void EngineCloned()
		{
			base.EngineCloned();
			CopyProperties(this);
		}

		public Shader shader { get { return _shader; } set { _shader = value; } }

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

		public int renderQueue
		{
			get { return _renderQueue >= 0 ? _renderQueue : (_shader != null ? _shader.renderQueue : 2000); }
			set { _renderQueue = value; }
		}

		// An unset colour reads as white, the default of the shaders' colour properties.
		public Color GetColor(string propertyName)
		{
			Color value;
			return _colors.TryGetValue(propertyName, out value) ? value : new Color(1f, 1f, 1f, 1f);
		}

		public void SetColor(string propertyName, Color color) { _colors[propertyName] = color; }

		public void SetFloat(string propertyName, float value) { _floats[propertyName] = value; }

		public Texture GetTexture(string propertyName)
		{
			Texture value;
			return _textures.TryGetValue(propertyName, out value) ? value : null;
		}

		public void SetTexture(string propertyName, Texture texture) { _textures[propertyName] = texture; }

		public Vector2 GetTextureOffset(string propertyName)
		{
			Vector2 value;
			return _offsets.TryGetValue(propertyName, out value) ? value : Vector2.zero;
		}

		public void SetTextureOffset(string propertyName, Vector2 offset) { _offsets[propertyName] = offset; }

		// Drawing is inert: the pass is "set" and nothing is drawn with it.
		public bool SetPass(int pass) { return true; }
	}

	public class Renderer : Component
	{
		Material[] _sharedMaterials = new Material[0];
		Material[] _ownMaterials = new Material[0];
		bool _enabled = true;

		public bool enabled { get { return _enabled; } set { _enabled = value; } }

		public Material sharedMaterial
		{
			get { return _sharedMaterials.Length > 0 ? _sharedMaterials[0] : null; }
			set
			{
				if (_sharedMaterials.Length == 0) _sharedMaterials = new Material[1];
				_sharedMaterials[0] = value;
			}
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])_sharedMaterials.Clone(); }
			set { _sharedMaterials = value == null ? new Material[0] : (Material[])value.Clone(); }
		}

		// The first read makes this renderer its own copy of the shared material, named "... (Instance)".
		public Material material
		{
			get { return _sharedMaterials.Length > 0 ? Own(0) : null; }
			set
			{
				sharedMaterial = value;
				EnsureOwnSlots();
				_ownMaterials[0] = value;
			}
		}

		public Material[] materials
		{
			get
			{
				var result = new Material[_sharedMaterials.Length];
				for (int i = 0; i < result.Length; i++) result[i] = Own(i);
				return result;
			}
			set
			{
				sharedMaterials = value;
				_ownMaterials = (Material[])_sharedMaterials.Clone();
			}
		}

		void EnsureOwnSlots()
		{
			if (_ownMaterials.Length != _sharedMaterials.Length) Array.Resize(ref _ownMaterials, _sharedMaterials.Length);
		}

		Material Own(int index)
		{
			EnsureOwnSlots();
			var shared = _sharedMaterials[index];
			if (shared == null) return null;
			if (!ReferenceEquals(_ownMaterials[index], shared))
			{
				var copy = new Material(shared);
				copy.name = shared.name + " (Instance)";
				_sharedMaterials[index] = copy;
				_ownMaterials[index] = copy;
			}
			return _sharedMaterials[index];
		}

		// World-space box of what the renderer draws.
		public Bounds bounds
		{
			get
			{
				var mesh = EngineMesh();
				if (mesh == null) return new Bounds(transform.position, Vector3.zero);
				return Mesh.EngineWorldBounds(mesh.bounds, transform.localToWorldMatrix);
			}
		}

		internal virtual Mesh EngineMesh() { return null; }

		internal override void EngineCloned()
		{
			base.EngineCloned();
			_sharedMaterials = (Material[])_sharedMaterials.Clone();
			_ownMaterials = new Material[_sharedMaterials.Length];
		}
	}

	public class MeshRenderer : Renderer
	{
		internal override Mesh EngineMesh()
		{
			var filter = GetComponent<MeshFilter>();
			return filter != null ? filter.sharedMesh : null;
		}
	}

	public class SkinnedMeshRenderer : Renderer
	{
		Transform[] _bones = new Transform[0];

		public Mesh sharedMesh { get; set; }

		public Transform[] bones
		{
			get { return (Transform[])_bones.Clone(); }
			set { _bones = value == null ? new Transform[0] : (Transform[])value.Clone(); }
		}

		internal override Mesh EngineMesh() { return sharedMesh; }
	}
}
