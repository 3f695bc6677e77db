// Stand-in for the Unity engine (UnityEngine): plain, written from the game's callers.
// Textures: Texture2D keeps real pixels (rows from the bottom, as Unity), LoadImage decodes PNG/JPG through
// StbImageSharp and EncodeToPNG encodes through StbImageWriteSharp. RenderTexture holds pixels only so that
// Graphics.Blit and ReadPixels carry data; nothing is drawn into it.
using System;
using System.IO;

namespace UnityEngine
{
	/// <summary>
	/// Textures keep their pixels in memory, so reads, writes, PNG and JPG loading and
	/// Graphics.Blit carry real data. Texture2D stores 8-bit pixels and keeps to the channel limits
	/// of its format. RenderTexture stores float colours and gets them only from Blit. Both sample
	/// through the shared bilinear helper on Texture.
	/// </summary>
	public enum TextureFormat
	{
		Alpha8 = 1,
		ARGB4444 = 2,
		RGB24 = 3,
		RGBA32 = 4,
		ARGB32 = 5,
		RGB565 = 7,
		DXT1 = 10,
		DXT5 = 12,
		RGBA4444 = 13,
		BGRA32 = 14,
		PVRTC_RGB2 = 30,
		PVRTC_RGBA2 = 31,
		PVRTC_RGB4 = 32,
		PVRTC_RGBA4 = 33,
		ETC_RGB4 = 34,
		ATC_RGB4 = 35,
		ATC_RGBA8 = 36,
	}

	public enum RenderTextureFormat
	{
		ARGB32 = 0,
		Depth = 1,
		ARGBHalf = 2,
		RGB565 = 4,
		ARGB4444 = 5,
		ARGB1555 = 6,
		Default = 7,
		DefaultHDR = 9,
	}

	public enum TextureWrapMode { Repeat = 0, Clamp = 1 }

	public class Texture : Object
	{
		internal int _width;
		internal int _height;

		public int width { get { return _width; } }
		public int height { get { return _height; } }
		public TextureWrapMode wrapMode { get; set; }

		// Pixel read used by Graphics.Blit; textures without pixels read as transparent black.
		internal virtual Color EngineSample(float u, float v) { return new Color(0f, 0f, 0f, 0f); }

		internal static int Wrap(int i, int size, TextureWrapMode mode)
		{
			if (size <= 0) return 0;
			if (mode == TextureWrapMode.Clamp) return i < 0 ? 0 : (i >= size ? size - 1 : i);
			i %= size;
			return i < 0 ? i + size : i;
		}

		// Samples a w x h image between its four nearest pixels; pixel(x, y) reads one at indices already wrapped.
		internal static Color Bilinear(int w, int h, float u, float v, TextureWrapMode mode, Func<int, int, Color> pixel)
		{
			if (w <= 0 || h <= 0) return new Color(0f, 0f, 0f, 0f);
			float x = u * w - 0.5f;
			float y = v * h - 0.5f;
			int x0 = (int)Math.Floor(x);
			int y0 = (int)Math.Floor(y);
			float fx = x - x0;
			float fy = y - y0;
			int xa = Wrap(x0, w, mode), xb = Wrap(x0 + 1, w, mode);
			int ya = Wrap(y0, h, mode), yb = Wrap(y0 + 1, h, mode);
			Color c00 = pixel(xa, ya), c10 = pixel(xb, ya);
			Color c01 = pixel(xa, yb), c11 = pixel(xb, yb);
			return new Color(
				Mix(c00.r, c10.r, c01.r, c11.r, fx, fy),
				Mix(c00.g, c10.g, c01.g, c11.g, fx, fy),
				Mix(c00.b, c10.b, c01.b, c11.b, fx, fy),
				Mix(c00.a, c10.a, c01.a, c11.a, fx, fy));
		}

		static float Mix(float a, float b, float c, float d, float fx, float fy)
		{
			float top = a + (b - a) * fx;
			float bottom = c + (d - c) * fx;
			return top + (bottom - top) * fy;
		}
	}

	public class Texture2D : Texture
	{
		// Stored as 8-bit channels, the way the engine keeps the formats the game uses.
		Color32[] _pixels;
		TextureFormat _format;
		bool _mipmap;
		bool _linear;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true, false) { }

		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height, format, mipmap, false) { }

		public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear)
		{
			_format = format;
			_mipmap = mipmap;
			_linear = linear;
			Allocate(width, height);
			// A new texture is not blank in the engine: it is filled with grey (205) in every channel.
			for (int i = 0; i < _pixels.Length; i++) _pixels[i] = Store(new Color32(205, 205, 205, 205));
		}

		public TextureFormat format { get { return _format; } }

		void Allocate(int w, int h)
		{
			if (w < 0 || h < 0) throw new ArgumentException("Texture dimensions must not be negative");
			_width = w;
			_height = h;
			_pixels = new Color32[w * h];
		}

		// Channels the format does not keep read back as the engine gives them (alpha 1 for RGB formats).
		Color32 Store(Color32 c)
		{
			switch (_format)
			{
				case TextureFormat.RGB24:
				case TextureFormat.RGB565:
				case TextureFormat.DXT1:
				case TextureFormat.PVRTC_RGB2:
				case TextureFormat.PVRTC_RGB4:
				case TextureFormat.ETC_RGB4:
				case TextureFormat.ATC_RGB4:
					c.a = 255;
					break;
				case TextureFormat.Alpha8:
					c.r = 255; c.g = 255; c.b = 255;
					break;
			}
			return c;
		}

		static byte ToByte(float f)
		{
			if (!(f > 0f)) return 0;
			if (f >= 1f) return 255;
			return (byte)Math.Round(f * 255f, MidpointRounding.AwayFromZero);
		}

		static Color32 ToColor32(Color c) { return new Color32(ToByte(c.r), ToByte(c.g), ToByte(c.b), ToByte(c.a)); }

		static Color ToColor(Color32 c) { return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f); }

		public Color GetPixel(int x, int y)
		{
			if (_width == 0 || _height == 0) return new Color(0f, 0f, 0f, 0f);
			return ToColor(_pixels[Wrap(y, _height, wrapMode) * _width + Wrap(x, _width, wrapMode)]);
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (_width == 0 || _height == 0) return;
			_pixels[Wrap(y, _height, wrapMode) * _width + Wrap(x, _width, wrapMode)] = Store(ToColor32(color));
		}

		public Color GetPixelBilinear(float u, float v)
		{
			return Bilinear(_width, _height, u, v, wrapMode, (x, y) => ToColor(_pixels[y * _width + x]));
		}

		internal override Color EngineSample(float u, float v)
		{
			return Bilinear(_width, _height, u, v, TextureWrapMode.Clamp, (x, y) => ToColor(_pixels[y * _width + x]));
		}

		public Color[] GetPixels() { return GetPixels(0); }

		/// <summary>
		/// The mip level is ignored, so every level gives the full-size pixels; Unity returns the
		/// smaller array of the level asked for.
		/// </summary>
		public Color[] GetPixels(int miplevel)
		{
			var result = new Color[_pixels.Length];
			for (int i = 0; i < result.Length; i++) result[i] = ToColor(_pixels[i]);
			return result;
		}

		public void SetPixels(Color[] colors) { SetPixels(colors, 0); }

		/// <summary>
		/// The mip level is ignored and the full-size pixels are always written; Unity writes the
		/// level given.
		/// </summary>
		public void SetPixels(Color[] colors, int miplevel)
		{
			if (colors == null || colors.Length < _pixels.Length) throw new ArgumentException("Array size must be at least width*height");
			for (int i = 0; i < _pixels.Length; i++) _pixels[i] = Store(ToColor32(colors[i]));
		}

		public Color32[] GetPixels32() { return GetPixels32(0); }

		/// <summary>
		/// The mip level is ignored here as in GetPixels.
		/// </summary>
		public Color32[] GetPixels32(int miplevel) { return (Color32[])_pixels.Clone(); }

		public void SetPixels32(Color32[] colors) { SetPixels32(colors, 0); }

		/// <summary>
		/// The mip level is ignored here as in SetPixels.
		/// </summary>
		public void SetPixels32(Color32[] colors, int miplevel)
		{
			if (colors == null || colors.Length < _pixels.Length) throw new ArgumentException("Array size must be at least width*height");
			for (int i = 0; i < _pixels.Length; i++) _pixels[i] = Store(colors[i]);
		}

		// Uploading to the graphics card: nothing to do, the pixels are already where GetPixels reads them.
		public void Apply() { }
		public void Apply(bool updateMipmaps) { }
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }

		// Reads from RenderTexture.active, or from the screen (which nothing draws to: opaque black).
		public void ReadPixels(Rect source, int destX, int destY) { ReadPixels(source, destX, destY, true); }

		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
		{
			var rt = RenderTexture.active;
			int sx = (int)source.x, sy = (int)source.y, sw = (int)source.width, sh = (int)source.height;
			for (int y = 0; y < sh; y++)
			{
				int dy = destY + y;
				if (dy < 0 || dy >= _height) continue;
				for (int x = 0; x < sw; x++)
				{
					int dx = destX + x;
					if (dx < 0 || dx >= _width) continue;
					Color c = rt != null ? rt.EngineGetPixel(sx + x, sy + y) : new Color(0f, 0f, 0f, 1f);
					_pixels[dy * _width + dx] = Store(ToColor32(c));
				}
			}
		}

		/// <summary>
		/// Any image StbImageSharp can decode is accepted, not only the PNG and JPG that Unity
		/// loads. An image that is neither PNG nor JPG keeps the texture's previous format.
		/// </summary>
		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length == 0) return false;
			StbImageSharp.ImageResult image;
			try
			{
				image = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
			}
			catch (Exception)
			{
				return false;
			}
			if (image == null || image.Data == null) return false;
			bool png = data.Length > 4 && data[0] == 0x89 && data[1] == (byte)'P' && data[2] == (byte)'N' && data[3] == (byte)'G';
			bool jpg = data.Length > 2 && data[0] == 0xFF && data[1] == 0xD8;
			if (png) _format = TextureFormat.ARGB32;
			else if (jpg) _format = TextureFormat.RGB24;
			Allocate(image.Width, image.Height);
			// Image rows run top to bottom; texture rows run bottom to top.
			for (int y = 0; y < _height; y++)
			{
				int src = (_height - 1 - y) * _width * 4;
				for (int x = 0; x < _width; x++, src += 4)
					_pixels[y * _width + x] = Store(new Color32(image.Data[src], image.Data[src + 1], image.Data[src + 2], image.Data[src + 3]));
			}
			return true;
		}

		public byte[] EncodeToPNG()
		{
			bool alpha = _format != TextureFormat.RGB24 && _format != TextureFormat.RGB565;
			int comp = alpha ? 4 : 3;
			var raw = new byte[_width * _height * comp];
			for (int y = 0; y < _height; y++)
			{
				int dst = y * _width * comp;
				for (int x = 0; x < _width; x++)
				{
					Color32 c = _pixels[(_height - 1 - y) * _width + x];
					raw[dst++] = c.r;
					raw[dst++] = c.g;
					raw[dst++] = c.b;
					if (alpha) raw[dst++] = c.a;
				}
			}
			using (var stream = new MemoryStream())
			{
				new StbImageWriteSharp.ImageWriter().WritePng(raw, _width, _height,
					alpha ? StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha : StbImageWriteSharp.ColorComponents.RedGreenBlue, stream);
				return stream.ToArray();
			}
		}

		internal override void EngineCloned()
		{
			base.EngineCloned();
			_pixels = (Color32[])_pixels.Clone();
		}

		internal int EngineByteSize()
		{
			int size = _width * _height * 4;
			return _mipmap ? size * 4 / 3 : size;
		}
	}

	public class RenderTexture : Texture
	{
		Color[] _pixels;

		public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }

		public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
		{
			_width = width;
			_height = height;
			this.depth = depth;
			this.format = format;
		}

		public int depth { get; set; }
		public RenderTextureFormat format { get; set; }

		public static RenderTexture active { get; set; }

		void EnsurePixels()
		{
			if (_pixels == null || _pixels.Length != _width * _height) _pixels = new Color[_width * _height];
		}

		internal Color EngineGetPixel(int x, int y)
		{
			if (_pixels == null || x < 0 || y < 0 || x >= _width || y >= _height) return new Color(0f, 0f, 0f, 0f);
			return _pixels[y * _width + x];
		}

		internal override Color EngineSample(float u, float v)
		{
			if (_pixels == null) return new Color(0f, 0f, 0f, 0f);
			return Bilinear(_width, _height, u, v, TextureWrapMode.Clamp, (x, y) => _pixels[y * _width + x]);
		}

		// Graphics.Blit: the source resampled into this target (a material's effect is not run).
		internal void EngineFill(Texture source)
		{
			if (ReferenceEquals(source, this)) return;
			EnsurePixels();
			for (int y = 0; y < _height; y++)
				for (int x = 0; x < _width; x++)
					_pixels[y * _width + x] = source.EngineSample((x + 0.5f) / _width, (y + 0.5f) / _height);
		}

		internal override void EngineCloned()
		{
			base.EngineCloned();
			if (_pixels != null) _pixels = (Color[])_pixels.Clone();
		}
	}
}
