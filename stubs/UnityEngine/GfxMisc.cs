// Stand-in for the Unity engine (UnityEngine): plain, written from the game's callers.
// Lights, particles, text meshes, gizmos, GL, Graphics, Profiler, RenderSettings, asset bundles and text
// assets: inert data that keeps what is set; nothing is drawn.
using System;
using System.Text;

namespace UnityEngine
{
	public sealed class Light : Behaviour
	{
		public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);
	}

	public sealed class ParticleSystem : Component
	{
		bool _playing;

		public bool enableEmission { get; set; } = true;
		public bool playOnAwake { get; set; } = true;

		public void Play() { Play(true); }
		public void Play(bool withChildren)
		{
			_playing = true;
			if (withChildren) ForChildren(p => p._playing = true);
		}

		public void Stop() { Stop(true); }
		public void Stop(bool withChildren)
		{
			_playing = false;
			if (withChildren) ForChildren(p => p._playing = false);
		}

		void ForChildren(Action<ParticleSystem> action)
		{
			foreach (var p in GetComponentsInChildren<ParticleSystem>(true)) if (!ReferenceEquals(p, this)) action(p);
		}

		internal override void EngineEnable()
		{
			if (playOnAwake) _playing = true;
		}
	}

	public sealed class TextMesh : Component
	{
		public string text { get; set; } = "Hello World";
	}

	public sealed class Gizmos
	{
		public static Color color { get; set; } = new Color(1f, 1f, 1f, 1f);
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
	}

	public sealed class GL
	{
		public const int QUADS = 7;
		public const int LINES = 1;

		public static void Begin(int mode) { }
		public static void End() { }
		public static void Color(Color c) { }
		public static void Vertex3(float x, float y, float z) { }
	}

	public sealed class Graphics
	{
		// The source is copied (resampled) into the target; a material's shader is not run.
		public static void Blit(Texture source, RenderTexture dest)
		{
			if (source != null && dest != null) dest.EngineFill(source);
		}

		public static void Blit(Texture source, RenderTexture dest, Material mat) { Blit(source, dest, mat, -1); }

		public static void Blit(Texture source, RenderTexture dest, Material mat, int pass) { Blit(source, dest); }
	}

	public sealed class Profiler
	{
		// Bytes an object holds, from its own data (pixels, vertices, samples); other objects count as small.
		public static int GetRuntimeMemorySize(Object o)
		{
			if (o is Texture2D) return ((Texture2D)o).EngineByteSize();
			if (o is RenderTexture) return ((RenderTexture)o).width * ((RenderTexture)o).height * 4;
			if (o is Mesh) return ((Mesh)o).EngineByteSize();
			if (o is AudioClip) return ((AudioClip)o).EngineByteSize();
			if (ReferenceEquals(o, null)) return 0;
			return 256;
		}
	}

	public sealed class RenderSettings
	{
		public static bool fog { get; set; }
		public static Color fogColor { get; set; } = new Color(0.5f, 0.5f, 0.5f, 1f);
		public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f);
	}

	// No bundle format is read: a bundle holds nothing, so every load gives null.
	public sealed class AssetBundle : Object
	{
		public static AssetBundle CreateFromMemoryImmediate(byte[] binary)
		{
			return new AssetBundle();
		}

		public Object Load(string name) { return null; }
	}

	public class TextAsset : Object
	{
		readonly byte[] _bytes;

		public TextAsset() : this(new byte[0]) { }

		public TextAsset(byte[] bytes)
		{
			_bytes = bytes ?? new byte[0];
		}

		public string text
		{
			get
			{
				var s = Encoding.UTF8.GetString(_bytes);
				return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
			}
		}

		public override string ToString() { return text; }
	}
}
