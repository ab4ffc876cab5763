// Stand-in for the Unity engine's Texture, Texture2D, RenderTexture and TextureFormat (pixels kept in memory, nothing uploaded).
using System;

namespace UnityEngine
{
	public enum TextureFormat
	{
		Alpha8 = 1,
		RGB24 = 3,
		RGBA32 = 4,
		ARGB32 = 5
	}

	public class Texture : Object
	{
		protected int _width, _height;

		public virtual int width { get { return _width; } }
		public virtual int height { get { return _height; } }

		// No GPU here: any non-zero value stands for the native handle.
		public IntPtr GetNativeTexturePtr()
		{
			return new IntPtr(System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this) | 1);
		}
	}

	public class Texture2D : Texture
	{
		Color32[] _pixels;

		public TextureFormat format { get; private set; }

		public Texture2D() : this(2, 2)
		{
		}

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
		{
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			name = "";
			this.format = format;
			Resize(width, height);
		}

		void Resize(int w, int h)
		{
			_width = Math.Max(w, 0);
			_height = Math.Max(h, 0);
			_pixels = new Color32[_width * _height];
		}

		public Color32[] GetPixels32()
		{
			return (Color32[])_pixels.Clone();
		}

		public void SetPixels32(Color32[] colors)
		{
			if (colors == null || colors.Length != _pixels.Length) {
				throw new ArgumentException("SetPixels32 needs " + _pixels.Length + " colors");
			}
			_pixels = (Color32[])colors.Clone();
		}

		/// <summary>
		/// Does nothing here; Unity uploads the changed pixels to the GPU.
		/// </summary>
		public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false)
		{
		}

		// Takes the image size from a PNG or JPEG header; the pixels stay blank (no image decoding here).
		public bool LoadImage(byte[] data)
		{
			int w, h;
			if (!ImageSize(data, out w, out h)) {
				return false;
			}
			Resize(w, h);
			return true;
		}

		internal static bool ImageSize(byte[] d, out int w, out int h)
		{
			w = h = 0;
			if (d == null || d.Length < 24) {
				return false;
			}
			if (d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G') {
				w = d[16] << 24 | d[17] << 16 | d[18] << 8 | d[19];
				h = d[20] << 24 | d[21] << 16 | d[22] << 8 | d[23];
				return true;
			}
			if (d[0] == 0xFF && d[1] == 0xD8) {
				for (int i = 2; i + 9 < d.Length;) {
					if (d[i] != 0xFF) {
						return false;
					}
					int marker = d[i + 1], len = d[i + 2] << 8 | d[i + 3];
					if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC) {
						h = d[i + 5] << 8 | d[i + 6];
						w = d[i + 7] << 8 | d[i + 8];
						return true;
					}
					i += 2 + len;
				}
			}
			return false;
		}
	}

	public class RenderTexture : Texture
	{
		public int depth;

		public RenderTexture(int width, int height, int depth)
		{
			_width = width;
			_height = height;
			this.depth = depth;
		}
	}
}
