// Stand-in for the Unity engine (UnityEngine): plain, written from the game's callers.
// Mesh keeps its vertex data and hands out copies as the engine does; MeshFilter/renderers hold meshes.
using System;

namespace UnityEngine
{
	public struct BoneWeight
	{
		/// <summary>
		/// Only the first bone index exists; Unity's BoneWeight also carries boneIndex1 to
		/// boneIndex3 and weight0 to weight3.
		/// </summary>
		public int boneIndex0;
	}

	public sealed class Mesh : Object
	{
		Vector3[] _vertices = new Vector3[0];
		Vector3[] _normals = new Vector3[0];
		Vector4[] _tangents = new Vector4[0];
		Vector2[] _uv = new Vector2[0];
		Vector2[] _uv2 = new Vector2[0];
		Color[] _colors = new Color[0];
		BoneWeight[] _boneWeights = new BoneWeight[0];
		Matrix4x4[] _bindposes = new Matrix4x4[0];
		int[] _triangles = new int[0];
		Bounds _bounds;

		public Mesh()
		{
			subMeshCount = 1;
		}

		public int vertexCount { get { return _vertices.Length; } }

		/// <summary>
		/// The count is only stored: no per-submesh index lists exist, and triangles always holds
		/// one list; in Unity, setting this changes the number of submeshes.
		/// </summary>
		public int subMeshCount { get; set; }

		public Bounds bounds { get { return _bounds; } set { _bounds = value; } }

		public Vector3[] vertices
		{
			get { return (Vector3[])_vertices.Clone(); }
			set
			{
				var v = value ?? new Vector3[0];
				int maxIndex = -1;
				for (int i = 0; i < _triangles.Length; i++) if (_triangles[i] > maxIndex) maxIndex = _triangles[i];
				if (v.Length <= maxIndex)
				{
					Debug.LogError("Mesh.vertices is too small. The supplied vertex array has less vertices than are referenced by the triangles array.");
					return;
				}
				if (v.Length != _vertices.Length)
				{
					_normals = Resized(_normals, v.Length);
					_tangents = Resized(_tangents, v.Length);
					_uv = Resized(_uv, v.Length);
					_uv2 = Resized(_uv2, v.Length);
					_colors = Resized(_colors, v.Length);
					_boneWeights = Resized(_boneWeights, v.Length);
				}
				_vertices = (Vector3[])v.Clone();
			}
		}

		public Vector3[] normals { get { return (Vector3[])_normals.Clone(); } set { SetChannel(ref _normals, value, "normals"); } }
		public Vector4[] tangents { get { return (Vector4[])_tangents.Clone(); } set { SetChannel(ref _tangents, value, "tangents"); } }
		public Vector2[] uv { get { return (Vector2[])_uv.Clone(); } set { SetChannel(ref _uv, value, "uv"); } }
		public Vector2[] uv2 { get { return (Vector2[])_uv2.Clone(); } set { SetChannel(ref _uv2, value, "uv2"); } }
		public Color[] colors { get { return (Color[])_colors.Clone(); } set { SetChannel(ref _colors, value, "colors"); } }
		public BoneWeight[] boneWeights { get { return (BoneWeight[])_boneWeights.Clone(); } set { SetChannel(ref _boneWeights, value, "boneWeights"); } }
		public Matrix4x4[] bindposes { get { return (Matrix4x4[])_bindposes.Clone(); } set { _bindposes = value == null ? new Matrix4x4[0] : (Matrix4x4[])value.Clone(); } }

		public int[] triangles
		{
			get { return (int[])_triangles.Clone(); }
			set
			{
				var t = value ?? new int[0];
				if (t.Length % 3 != 0)
				{
					Debug.LogError("Failed setting triangles. The number of supplied triangle indices must be a multiple of 3.");
					return;
				}
				for (int i = 0; i < t.Length; i++)
				{
					if (t[i] < 0 || t[i] >= _vertices.Length)
					{
						Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices. IndexCount: " + t.Length + ", VertexCount: " + _vertices.Length);
						return;
					}
				}
				_triangles = (int[])t.Clone();
				subMeshCount = 1;
				// Assigning triangles recalculates the bounding volume, as in the engine.
				RecalculateBounds();
			}
		}

		void SetChannel<T>(ref T[] channel, T[] value, string name)
		{
			if (value == null || value.Length == 0)
			{
				channel = new T[0];
				return;
			}
			if (value.Length != _vertices.Length)
			{
				Debug.LogError("Mesh." + name + " is out of bounds. The supplied array needs to be the same size as the Mesh.vertices array.");
				return;
			}
			channel = (T[])value.Clone();
		}

		static T[] Resized<T>(T[] channel, int length)
		{
			if (channel.Length == 0) return channel;
			var result = new T[length];
			Array.Copy(channel, result, Math.Min(length, channel.Length));
			return result;
		}

		public void Clear() { Clear(true); }

		/// <summary>
		/// keepVertexLayout is ignored and every channel is emptied; in Unity the flag only decides
		/// whether the vertex attribute layout is kept, and the data is cleared either way.
		/// </summary>
		public void Clear(bool keepVertexLayout)
		{
			_vertices = new Vector3[0];
			_normals = new Vector3[0];
			_tangents = new Vector4[0];
			_uv = new Vector2[0];
			_uv2 = new Vector2[0];
			_colors = new Color[0];
			_boneWeights = new BoneWeight[0];
			_triangles = new int[0];
			_bounds = new Bounds();
		}

		public void RecalculateBounds()
		{
			if (_vertices.Length == 0)
			{
				_bounds = new Bounds();
				return;
			}
			Vector3 min = _vertices[0], max = _vertices[0];
			for (int i = 1; i < _vertices.Length; i++)
			{
				var v = _vertices[i];
				if (v.x < min.x) min.x = v.x;
				if (v.y < min.y) min.y = v.y;
				if (v.z < min.z) min.z = v.z;
				if (v.x > max.x) max.x = v.x;
				if (v.y > max.y) max.y = v.y;
				if (v.z > max.z) max.z = v.z;
			}
			_bounds = new Bounds((min + max) * 0.5f, max - min);
		}

		internal override void EngineCloned()
		{
			base.EngineCloned();
			_vertices = (Vector3[])_vertices.Clone();
			_normals = (Vector3[])_normals.Clone();
			_tangents = (Vector4[])_tangents.Clone();
			_uv = (Vector2[])_uv.Clone();
			_uv2 = (Vector2[])_uv2.Clone();
			_colors = (Color[])_colors.Clone();
			_boneWeights = (BoneWeight[])_boneWeights.Clone();
			_bindposes = (Matrix4x4[])_bindposes.Clone();
			_triangles = (int[])_triangles.Clone();
		}

		internal int EngineByteSize()
		{
			return _vertices.Length * (12 + 12 + 16 + 8 + 8 + 16 + 32) + _triangles.Length * 2 + _bindposes.Length * 64;
		}

		// The world-space box around a mesh's bounds under a transform, as Renderer.bounds gives it.
		internal static Bounds EngineWorldBounds(Bounds local, Matrix4x4 m)
		{
			Vector3 c = local.center, e = local.extents;
			Vector3 min = Vector3.zero, max = Vector3.zero;
			for (int i = 0; i < 8; i++)
			{
				var corner = new Vector3(c.x + ((i & 1) != 0 ? e.x : -e.x), c.y + ((i & 2) != 0 ? e.y : -e.y), c.z + ((i & 4) != 0 ? e.z : -e.z));
				var p = m.MultiplyPoint3x4(corner);
				if (i == 0) { min = p; max = p; continue; }
				min = Vector3.Min(min, p);
				max = Vector3.Max(max, p);
			}
			return new Bounds((min + max) * 0.5f, max - min);
		}
	}

	public sealed class MeshFilter : Component
	{
		Mesh _sharedMesh;
		Mesh _ownMesh;

		public Mesh sharedMesh
		{
			get { return _sharedMesh; }
			set { _sharedMesh = value; }
		}

		// The first read makes this filter its own copy of the shared mesh (or a new mesh when it has none).
		public Mesh mesh
		{
			get
			{
				if (_sharedMesh == null)
				{
					_sharedMesh = new Mesh();
					_ownMesh = _sharedMesh;
				}
				else if (!ReferenceEquals(_ownMesh, _sharedMesh))
				{
					var copy = Instantiate(_sharedMesh);
					copy.name = _sharedMesh.name + " Instance";
					_sharedMesh = copy;
					_ownMesh = copy;
				}
				return _sharedMesh;
			}
			set
			{
				_sharedMesh = value;
				_ownMesh = value;
			}
		}

		internal override void EngineCloned()
		{
			base.EngineCloned();
			_ownMesh = null;
		}
	}
}
