// Stand-in for the Unity engine: renders nothing. Texture2D: pixels in memory (rows from the bottom), real PNG files.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine {
	public class Texture2D : Texture {
		Color[] px;
		TextureFormat fmt;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

		/// <summary>
		/// The mipChain argument is ignored and the stub keeps a single level, whereas Unity builds
		/// a mip chain when it is true.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) {
			w = width;
			h = height;
			fmt = textureFormat;
			px = new Color[w * h];
		}

		public TextureFormat format { get { return fmt; } }
		public Color[] GetPixels() { return (Color[])px.Clone(); }
		/// <summary>
		/// The mip level is ignored and the full-size pixels are returned, whereas Unity returns
		/// the pixels of the requested level.
		/// </summary>
		public Color[] GetPixels(int miplevel) { return GetPixels(); }
		public void SetPixels(Color[] colors) { SetPixels(colors, 0); }
		public void SetPixels(Color[] colors, int miplevel) { Array.Copy(colors, px, px.Length); }
		/// <summary>
		/// Out-of-range coordinates are always clamped to the edge here; Unity clamps or repeats
		/// them according to the texture's wrap mode.
		/// </summary>
		public Color GetPixel(int x, int y) { return px[Mathf.Clamp(y, 0, h - 1) * w + Mathf.Clamp(x, 0, w - 1)]; }
		/// <summary>
		/// Does nothing in this stub, because the pixels live only in memory; Unity uploads the
		/// changed pixels to the GPU.
		/// </summary>
		public void Apply() { }
		public byte[] EncodeToPNG() { return Png.Encode(w, h, px, fmt != TextureFormat.RGB24); }

		public void SetPixel(int x, int y, Color color) {
			if (x >= 0 && y >= 0 && x < w && y < h)
				px[y * w + x] = color;
		}

		public Color GetPixelBilinear(float u, float v) {
			float fx = u * w - 0.5f, fy = v * h - 0.5f;
			int x = (int)Math.Floor(fx), y = (int)Math.Floor(fy);
			return Mix(Mix(GetPixel(x, y), GetPixel(x + 1, y), fx - x), Mix(GetPixel(x, y + 1), GetPixel(x + 1, y + 1), fx - x), fy - y);
		}

		static Color Mix(Color a, Color b, float t) {
			return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
		}

		// Nothing is rendered, so the frame read is blank (black).
		public void ReadPixels(Rect source, int destX, int destY) {
			for (int y = 0; y < (int)source.height; y++)
				for (int x = 0; x < (int)source.width; x++)
					SetPixel(destX + x, destY + y, Color.black);
		}

		/// <summary>
		/// Only PNG data is decoded here, whereas Unity's LoadImage also reads JPG.
		/// </summary>
		public bool LoadImage(byte[] data) {
			int nw, nh;
			Color[] npx;
			try {
				if (!Png.Decode(data, out nw, out nh, out npx))
					return false;
			} catch (Exception e) {
				Debug.LogWarning("LoadImage: " + e.Message);
				return false;
			}
			w = nw;
			h = nh;
			px = npx;
			fmt = TextureFormat.RGBA32;
			return true;
		}
	}

	// Writes 8-bit RGB or RGBA; reads non-interlaced grey, RGB, palette, grey+alpha and RGBA of 1 to 16 bits.
	static class Png {
		static readonly byte[] Signature = { 137, 80, 78, 71, 13, 10, 26, 10 };
		static readonly uint[] crcTable = new uint[256];

		static Png() {
			for (uint n = 0; n < 256; n++) {
				uint c = n;
				for (int k = 0; k < 8; k++)
					c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
				crcTable[n] = c;
			}
		}

		internal static byte[] Encode(int w, int h, Color[] px, bool alpha) {
			int ch = alpha ? 4 : 3, stride = w * ch + 1, o = 0;
			byte[] raw = new byte[stride * h];
			for (int y = h - 1; y >= 0; y--) {
				o++;   // filter 0
				for (int x = 0; x < w; x++)
					for (int k = 0; k < ch; k++) {
						Color c = px[y * w + x];
						raw[o++] = (byte)Math.Round(Mathf.Clamp01(k == 0 ? c.r : k == 1 ? c.g : k == 2 ? c.b : c.a) * 255f);
					}
			}
			MemoryStream z = new MemoryStream(), png = new MemoryStream(), ihdr = new MemoryStream();
			z.WriteByte(0x78);
			z.WriteByte(0x9C);
			using (DeflateStream d = new DeflateStream(z, CompressionMode.Compress, true))
				d.Write(raw, 0, raw.Length);
			uint s1 = 1, s2 = 0;
			foreach (byte b in raw) {
				s1 = (s1 + b) % 65521;
				s2 = (s2 + s1) % 65521;
			}
			WriteBE(z, (s2 << 16) | s1);
			WriteBE(ihdr, (uint)w);
			WriteBE(ihdr, (uint)h);
			ihdr.Write(new byte[] { 8, (byte)(alpha ? 6 : 2), 0, 0, 0 }, 0, 5);
			png.Write(Signature, 0, 8);
			Chunk(png, "IHDR", ihdr.ToArray());
			Chunk(png, "IDAT", z.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void WriteBE(Stream s, uint v) {
			for (int i = 24; i >= 0; i -= 8)
				s.WriteByte((byte)(v >> i));
		}

		static void Chunk(Stream s, string type, byte[] data) {
			byte[] all = new byte[data.Length + 4];
			Encoding.ASCII.GetBytes(type, 0, 4, all, 0);
			data.CopyTo(all, 4);
			uint c = 0xFFFFFFFFu;
			foreach (byte b in all)
				c = crcTable[(c ^ b) & 0xFF] ^ (c >> 8);
			WriteBE(s, (uint)data.Length);
			s.Write(all, 0, all.Length);
			WriteBE(s, c ^ 0xFFFFFFFFu);
		}

		static int BE(byte[] d, int p) { return (d[p] << 24) | (d[p + 1] << 16) | (d[p + 2] << 8) | d[p + 3]; }

		internal static bool Decode(byte[] data, out int w, out int h, out Color[] px) {
			w = h = 0;
			px = null;
			for (int i = 0; i < 8; i++)
				if (data == null || data.Length < 8 || data[i] != Signature[i])
					return false;
			int depth = 0, type = 0, interlace = 0;
			byte[] pal = null, trns = null;
			MemoryStream idat = new MemoryStream();
			for (int pos = 8, len; pos + 8 <= data.Length; pos += len + 12) {
				len = BE(data, pos);
				string name = Encoding.ASCII.GetString(data, pos + 4, 4);
				byte[] body = new byte[len];
				Array.Copy(data, pos + 8, body, 0, len);
				if (name == "IHDR") {
					w = BE(body, 0);
					h = BE(body, 4);
					depth = body[8];
					type = body[9];
					interlace = body[12];
				}
				if (name == "PLTE")
					pal = body;
				if (name == "tRNS")
					trns = body;
				if (name == "IDAT")
					idat.Write(body, 0, len);
			}
			int ch = type == 2 ? 3 : type == 4 ? 2 : type == 6 ? 4 : 1;
			if (w <= 0 || h <= 0 || interlace != 0 || (type == 3 && pal == null))
				return false;
			int bits = ch * depth, bpp = Math.Max(1, bits / 8), stride = (w * bits + 7) / 8, got = 0, n;
			byte[] raw = new byte[(stride + 1) * h], z = idat.ToArray();
			using (DeflateStream ds = new DeflateStream(new MemoryStream(z, 2, z.Length - 2), CompressionMode.Decompress))
				while (got < raw.Length && (n = ds.Read(raw, got, raw.Length - got)) > 0)
					got += n;
			if (got < raw.Length)
				return false;
			px = new Color[w * h];
			byte[] prev = new byte[stride], cur = new byte[stride];
			float[] s = new float[4];
			for (int row = 0; row < h; row++) {
				int f = raw[row * (stride + 1)];
				Array.Copy(raw, row * (stride + 1) + 1, cur, 0, stride);
				for (int i = 0; i < stride; i++) {
					int a = i >= bpp ? cur[i - bpp] : 0, b = prev[i], c = i >= bpp ? prev[i - bpp] : 0;
					cur[i] += (byte)(f == 1 ? a : f == 2 ? b : f == 3 ? (a + b) / 2 : f == 4 ? Paeth(a, b, c) : 0);
				}
				for (int x = 0; x < w; x++) {
					for (int j = 0; j < ch; j++)
						s[j] = Sample(cur, x * ch + j, depth, type != 3) / 255f;
					int k = (int)(s[0] * 255f + 0.5f) * 3;
					if (type == 3)
						px[(h - 1 - row) * w + x] = new Color(pal[k] / 255f, pal[k + 1] / 255f, pal[k + 2] / 255f, trns != null && k / 3 < trns.Length ? trns[k / 3] / 255f : 1f);
					else
						px[(h - 1 - row) * w + x] = ch < 3 ? new Color(s[0], s[0], s[0], ch == 2 ? s[1] : 1f) : new Color(s[0], s[1], s[2], ch == 4 ? s[3] : 1f);
				}
				byte[] t = prev;
				prev = cur;
				cur = t;
			}
			return true;
		}

		// One sample of a row: 0..255 (scaled up from fewer bits when asked), or a palette index.
		static int Sample(byte[] row, int index, int depth, bool scale) {
			if (depth >= 8)
				return row[index * depth / 8];
			int bit = index * depth, max = (1 << depth) - 1, v = (row[bit / 8] >> (8 - depth - bit % 8)) & max;
			return scale ? v * 255 / max : v;
		}

		static int Paeth(int a, int b, int c) {
			int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
			return pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
		}
	}
}
