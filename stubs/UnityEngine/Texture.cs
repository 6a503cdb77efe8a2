// Stand-in for the Unity engine (UnityEngine): plain, runs the project's code on a desktop; draws nothing.
// Textures: pixels kept in memory, images decoded with StbImageSharp, PNG written with zlib.
using System;
using System.IO;
using System.IO.Compression;
using StbImageSharp;

namespace UnityEngine
{
	public enum TextureFormat
	{
		RGB24 = 3,
		RGBA32 = 4,
		ARGB32 = 5,
		RGB565 = 7,
		DXT1 = 10,
		DXT5 = 12
	}

	public enum FilterMode
	{
		Point = 0,
		Bilinear = 1,
		Trilinear = 2
	}

	public enum TextureWrapMode
	{
		Repeat = 0,
		Clamp = 1
	}

	public class Texture : Object
	{
		public FilterMode filterMode = FilterMode.Bilinear;
		public TextureWrapMode wrapMode = TextureWrapMode.Repeat;

		public virtual int width { get { return 0; } }
		public virtual int height { get { return 0; } }
	}

	// Row 0 is the bottom row, as in Unity.
	public class Texture2D : Texture
	{
		int _width;
		int _height;
		Color32[] _pixels;

		public TextureFormat format;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
		{
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.format = format;
			SetSize(width, height);
		}

		public override int width { get { return _width; } }
		public override int height { get { return _height; } }

		void SetSize(int w, int h)
		{
			_width = Math.Max(0, w);
			_height = Math.Max(0, h);
			_pixels = new Color32[_width * _height];
			Color32 blank = new Color32(205, 205, 205, 205);
			for (int i = 0; i < _pixels.Length; i++)
			{
				_pixels[i] = blank;
			}
		}

		bool HasAlpha { get { return format != TextureFormat.RGB24 && format != TextureFormat.RGB565 && format != TextureFormat.DXT1; } }

		// Coordinates outside the texture are clamped.
		int Index(int x, int y)
		{
			return Mathf.Clamp(y, 0, _height - 1) * _width + Mathf.Clamp(x, 0, _width - 1);
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (_pixels.Length == 0) return;
			Color32 c = color;
			if (!HasAlpha) c.a = 255;
			_pixels[Index(x, y)] = c;
		}

		public Color GetPixel(int x, int y)
		{
			// Coordinates outside the texture are always clamped here, whatever wrapMode says,
			// while Unity repeats them when wrapMode is Repeat.
			return _pixels.Length == 0 ? Color.clear : (Color)_pixels[Index(x, y)];
		}

		// Pixels live in memory already; there is no GPU copy to update.
		public void Apply()
		{
		}

		public void Compress(bool highQuality)
		{
			// Only the format changes and the pixels stay exact, unlike Unity, which compresses
			// them lossily.
			format = HasAlpha ? TextureFormat.DXT5 : TextureFormat.DXT1;
		}

		// Decodes PNG, JPEG or GIF (first frame); the size follows the image.
		public bool LoadImage(byte[] data)
		{
			ImageResult image;
			try
			{
				// Any image StbImageSharp can decode is accepted, GIF included, unlike Unity,
				// which reads only PNG and JPEG.
				image = ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha);
			}
			catch (Exception)
			{
				return false;
			}
			bool jpeg = data.Length > 2 && data[0] == 0xFF && data[1] == 0xD8;
			format = jpeg ? TextureFormat.RGB24 : TextureFormat.ARGB32;
			SetSize(image.Width, image.Height);
			for (int y = 0; y < _height; y++)
			{
				for (int x = 0; x < _width; x++)
				{
					int i = ((_height - 1 - y) * _width + x) * 4;
					_pixels[y * _width + x] = new Color32(image.Data[i], image.Data[i + 1], image.Data[i + 2], image.Data[i + 3]);
				}
			}
			return true;
		}

		// An 8-bit RGBA PNG, top row first.
		public byte[] EncodeToPNG()
		{
			MemoryStream raw = new MemoryStream();
			for (int y = _height - 1; y >= 0; y--)
			{
				raw.WriteByte(0);
				for (int x = 0; x < _width; x++)
				{
					Color32 c = _pixels[y * _width + x];
					raw.WriteByte(c.r);
					raw.WriteByte(c.g);
					raw.WriteByte(c.b);
					raw.WriteByte(c.a);
				}
			}
			MemoryStream packed = new MemoryStream();
			using (ZLibStream z = new ZLibStream(packed, CompressionLevel.Optimal, true))
			{
				raw.Position = 0;
				raw.CopyTo(z);
			}
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
			byte[] header = new byte[13];
			WriteInt(header, 0, _width);
			WriteInt(header, 4, _height);
			header[8] = 8;
			// Colour type 6 is RGBA, so alpha is written even for RGB24 textures, for which Unity
			// writes a PNG without alpha.
			header[9] = 6;
			WriteChunk(png, "IHDR", header);
			WriteChunk(png, "IDAT", packed.ToArray());
			WriteChunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void WriteInt(byte[] b, int at, int v)
		{
			b[at] = (byte)(v >> 24);
			b[at + 1] = (byte)(v >> 16);
			b[at + 2] = (byte)(v >> 8);
			b[at + 3] = (byte)v;
		}

		static void WriteChunk(Stream s, string type, byte[] data)
		{
			byte[] chunk = new byte[12 + data.Length];
			WriteInt(chunk, 0, data.Length);
			for (int i = 0; i < 4; i++)
			{
				chunk[4 + i] = (byte)type[i];
			}
			Array.Copy(data, 0, chunk, 8, data.Length);
			uint crc = 0xFFFFFFFF;
			for (int i = 4; i < 8 + data.Length; i++)
			{
				crc ^= chunk[i];
				for (int k = 0; k < 8; k++)
				{
					crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
				}
			}
			WriteInt(chunk, 8 + data.Length, (int)~crc);
			s.Write(chunk, 0, chunk.Length);
		}
	}
}
