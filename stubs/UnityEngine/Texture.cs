// Stand-in for Texture, Texture2D, RenderTexture and Sprite of UnityEngine (Unity engine): textures are real pixel arrays (read, written, resampled, PNG-encoded); render targets are blank, since nothing is drawn.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public enum TextureFormat
	{
		RGB24 = 3,
		RGBA32 = 4
	}

	public class Texture : Object
	{
		internal int w;
		internal int h;

		public virtual int width
		{
			get { return w; }
		}

		public virtual int height
		{
			get { return h; }
		}
	}

	/// <summary>A texture whose pixels (mip level 0, rows bottom-up) are kept in memory.</summary>
	public class Texture2D : Texture
	{
		Color[] pixels;
		TextureFormat m_format;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
		{
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			w = Math.Max(width, 0);
			h = Math.Max(height, 0);
			m_format = format;
			pixels = new Color[w * h];
		}

		// Resources' placeholder art: an empty texture.
		Texture2D()
		{
			m_format = TextureFormat.RGBA32;
			pixels = new Color[0];
		}

		public TextureFormat format
		{
			get { return m_format; }
		}

		public Color GetPixel(int x, int y)
		{
			if (w == 0 || h == 0)
				return Color.clear;
			x = Mathf.Clamp(x, 0, w - 1);
			y = Mathf.Clamp(y, 0, h - 1);
			return pixels[y * w + x];
		}

		/// <summary>Bilinear sample at normalized coordinates, clamped at the edges.</summary>
		public Color GetPixelBilinear(float u, float v)
		{
			if (w == 0 || h == 0)
				return Color.clear;
			float x = u * w - 0.5f;
			float y = v * h - 0.5f;
			int x0 = Mathf.FloorToInt(x);
			int y0 = Mathf.FloorToInt(y);
			float fx = x - x0;
			float fy = y - y0;
			Color bottom = Color.Lerp(GetPixel(x0, y0), GetPixel(x0 + 1, y0), fx);
			Color top = Color.Lerp(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), fx);
			return Color.Lerp(bottom, top, fy);
		}

		public Color[] GetPixels()
		{
			return (Color[])pixels.Clone();
		}

		public Color[] GetPixels(int miplevel)
		{
			return GetPixels();
		}

		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
		{
			CheckBlock(x, y, blockWidth, blockHeight);
			Color[] block = new Color[blockWidth * blockHeight];
			for (int row = 0; row < blockHeight; row++)
				Array.Copy(pixels, (y + row) * w + x, block, row * blockWidth, blockWidth);
			return block;
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (x < 0 || y < 0 || x >= w || y >= h)
				return;
			pixels[y * w + x] = color;
		}

		public void SetPixels(Color[] colors)
		{
			SetPixels(0, 0, w, h, colors);
		}

		public void SetPixels(Color[] colors, int miplevel)
		{
			SetPixels(colors);
		}

		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
		{
			CheckBlock(x, y, blockWidth, blockHeight);
			if (colors.Length < blockWidth * blockHeight)
				throw new ArgumentException("Array size must be at least width*height");
			for (int row = 0; row < blockHeight; row++)
				Array.Copy(colors, row * blockWidth, pixels, (y + row) * w + x, blockWidth);
		}

		void CheckBlock(int x, int y, int blockWidth, int blockHeight)
		{
			if (x < 0 || y < 0 || blockWidth < 0 || blockHeight < 0 || x + blockWidth > w || y + blockHeight > h)
				throw new ArgumentException("Texture rectangle is out of bounds (" + x + " + " + blockWidth + " > " + w + " or " + y + " + " + blockHeight + " > " + h + ")");
		}

		public void Apply()
		{
		}

		/// <summary>Copies the block of the active render target (RenderTexture.active, or the screen) into this texture at (destX, destY). Nothing is drawn, so the pixels read are blank (clear).</summary>
		public void ReadPixels(Rect source, int destX, int destY)
		{
			for (int row = 0; row < (int)source.height; row++)
			{
				for (int col = 0; col < (int)source.width; col++)
					SetPixel(destX + col, destY + row, Color.clear);
			}
		}

		/// <summary>The pixels as a PNG file (8-bit RGBA, rows top-down as PNG wants).</summary>
		public byte[] EncodeToPNG()
		{
			MemoryStream raw = new MemoryStream();
			for (int y = h - 1; y >= 0; y--)
			{
				raw.WriteByte(0);
				for (int x = 0; x < w; x++)
				{
					Color32 c = pixels[y * w + x];
					raw.WriteByte(c.r);
					raw.WriteByte(c.g);
					raw.WriteByte(c.b);
					raw.WriteByte(c.a);
				}
			}
			byte[] data = raw.ToArray();
			MemoryStream z = new MemoryStream();
			z.WriteByte(0x78);
			z.WriteByte(0x9C);
			using (DeflateStream deflate = new DeflateStream(z, CompressionMode.Compress, true))
				deflate.Write(data, 0, data.Length);
			WriteBigEndian(z, Adler32(data));

			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			MemoryStream header = new MemoryStream();
			WriteBigEndian(header, (uint)w);
			WriteBigEndian(header, (uint)h);
			header.Write(new byte[] { 8, 6, 0, 0, 0 }, 0, 5);
			WriteChunk(png, "IHDR", header.ToArray());
			WriteChunk(png, "IDAT", z.ToArray());
			WriteChunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void WriteChunk(Stream s, string type, byte[] data)
		{
			WriteBigEndian(s, (uint)data.Length);
			byte[] typeBytes = System.Text.Encoding.ASCII.GetBytes(type);
			s.Write(typeBytes, 0, 4);
			s.Write(data, 0, data.Length);
			uint crc = 0xFFFFFFFFu;
			crc = Crc(crc, typeBytes);
			crc = Crc(crc, data);
			WriteBigEndian(s, crc ^ 0xFFFFFFFFu);
		}

		static uint Crc(uint crc, byte[] data)
		{
			foreach (byte b in data)
			{
				crc ^= b;
				for (int k = 0; k < 8; k++)
					crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
			}
			return crc;
		}

		static uint Adler32(byte[] data)
		{
			uint a = 1, b = 0;
			foreach (byte d in data)
			{
				a = (a + d) % 65521;
				b = (b + a) % 65521;
			}
			return (b << 16) | a;
		}

		static void WriteBigEndian(Stream s, uint v)
		{
			s.WriteByte((byte)(v >> 24));
			s.WriteByte((byte)(v >> 16));
			s.WriteByte((byte)(v >> 8));
			s.WriteByte((byte)v);
		}
	}

	/// <summary>A render target. Nothing is drawn, so what it holds is blank.</summary>
	public class RenderTexture : Texture
	{
		public static RenderTexture active { get; set; }

		public RenderTexture(int width, int height, int depth)
		{
			w = Math.Max(width, 0);
			h = Math.Max(height, 0);
		}
	}

	/// <summary>A sprite: a rectangle of a texture, with its pivot and pixels per unit.</summary>
	public class Sprite : Object
	{
		Texture2D m_texture;
		Rect m_rect;
		Vector2 m_pivot;
		float m_pixelsPerUnit = 100f;

		// Resources' placeholder art: a blank sprite of one pixel.
		Sprite() : this(new Texture2D(1, 1), new Rect(0f, 0f, 1f, 1f), new Vector2(0.5f, 0.5f))
		{
		}

		Sprite(Texture2D texture, Rect rect, Vector2 pivot)
		{
			m_texture = texture;
			m_rect = rect;
			m_pivot = pivot;
			if (texture != null)
				name = texture.name;
		}

		/// <summary>A sprite of the texture's rectangle at 100 pixels per unit; the pivot is normalized.</summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return new Sprite(texture, rect, pivot);
		}

		public Texture2D texture
		{
			get { return m_texture; }
		}

		public Rect rect
		{
			get { return m_rect; }
		}

		public Rect textureRect
		{
			get { return m_rect; }
		}

		/// <summary>The local box in world units: the rectangle's size over pixels per unit, placed by the pivot (normalized).</summary>
		public Bounds bounds
		{
			get
			{
				Vector3 size = new Vector3(m_rect.width / m_pixelsPerUnit, m_rect.height / m_pixelsPerUnit, 0f);
				Vector3 center = new Vector3((0.5f - m_pivot.x) * size.x, (0.5f - m_pivot.y) * size.y, 0f);
				return new Bounds(center, size);
			}
		}
	}
}
