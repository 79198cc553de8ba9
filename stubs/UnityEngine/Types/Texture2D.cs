// Stand-in for Unity's Texture and Texture2D (UnityEngine): RGBA pixels in memory, PNG encode and decode.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    /// <summary>Base of the textures: a size in pixels.</summary>
    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }

    /// <summary>A 2D image of Color pixels, row 0 at the bottom as in Unity.</summary>
    public class Texture2D : Texture
    {
        private Color[] pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        /// <summary>The pixel at (x, y); coordinates outside are clamped to the edge.</summary>
        public Color GetPixel(int x, int y)
        {
            if (pixels.Length == 0)
                return Color.clear;
            // This always clamps, since this stub has no wrap mode; Unity clamps or repeats
            // according to the texture's wrapMode.
            return pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < width && y < height)
                pixels[y * width + x] = color;
        }

        /// <summary>Nothing to upload: the pixels are used as they are.</summary>
        public void Apply()
        {
        }

        /// <summary>The pixels as an 8-bit RGBA PNG file.</summary>
        public byte[] EncodeToPNG()
        {
            byte[] raw = new byte[height * (width * 4 + 1)];
            int i = 0;
            for (int y = height - 1; y >= 0; y--)
            {
                raw[i++] = 0;
                for (int x = 0; x < width; x++)
                {
                    Color c = pixels[y * width + x];
                    raw[i++] = ToByte(c.r);
                    raw[i++] = ToByte(c.g);
                    raw[i++] = ToByte(c.b);
                    raw[i++] = ToByte(c.a);
                }
            }
            MemoryStream compressed = new MemoryStream();
            using (ZLibStream z = new ZLibStream(compressed, CompressionLevel.Optimal, true))
                z.Write(raw, 0, raw.Length);

            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
            byte[] header = new byte[13];
            WriteInt(header, 0, width);
            WriteInt(header, 4, height);
            header[8] = 8;
            header[9] = 6;
            WriteChunk(png, "IHDR", header);
            WriteChunk(png, "IDAT", compressed.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        /// <summary>
        /// Replaces size and pixels with those of a PNG (8-bit grey, grey+alpha, RGB or RGBA, not
        /// interlaced); false, and the texture unchanged, for anything else.
        /// </summary>
        public bool LoadImage(byte[] data)
        {
            // Only PNG is read here; Unity's LoadImage also loads JPG, which gives false in this
            // stub.
            if (data == null || data.Length < 8 || data[0] != 0x89 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G')
                return false;
            int w = 0, h = 0, channels = 0;
            MemoryStream idat = new MemoryStream();
            for (int pos = 8; pos + 8 <= data.Length;)
            {
                int length = ReadInt(data, pos);
                string type = Encoding.ASCII.GetString(data, pos + 4, 4);
                int body = pos + 8;
                if (type == "IHDR")
                {
                    w = ReadInt(data, body);
                    h = ReadInt(data, body + 4);
                    channels = data[body + 9] switch { 0 => 1, 2 => 3, 4 => 2, 6 => 4, _ => 0 };
                    if (data[body + 8] != 8 || data[body + 12] != 0)
                        channels = 0;
                }
                else if (type == "IDAT")
                    idat.Write(data, body, length);
                else if (type == "IEND")
                    break;
                pos = body + length + 4;
            }
            if (channels == 0 || w <= 0 || h <= 0)
                return false;

            int stride = w * channels;
            byte[] raw = new byte[h * (stride + 1)];
            idat.Position = 0;
            using (ZLibStream z = new ZLibStream(idat, CompressionMode.Decompress))
                z.ReadExactly(raw);

            Color[] result = new Color[w * h];
            byte[] previous = new byte[stride];
            byte[] line = new byte[stride];
            for (int row = 0; row < h; row++)
            {
                int start = row * (stride + 1);
                byte filter = raw[start];
                for (int k = 0; k < stride; k++)
                {
                    int left = k >= channels ? line[k - channels] : 0;
                    int up = previous[k];
                    int upLeft = k >= channels ? previous[k - channels] : 0;
                    int predictor = filter switch
                    {
                        1 => left,
                        2 => up,
                        3 => (left + up) / 2,
                        4 => Paeth(left, up, upLeft),
                        _ => 0,
                    };
                    line[k] = (byte)(raw[start + 1 + k] + predictor);
                }
                int y = h - 1 - row;
                for (int x = 0; x < w; x++)
                {
                    int k = x * channels;
                    result[y * w + x] = channels switch
                    {
                        1 => new Color(line[k] / 255f, line[k] / 255f, line[k] / 255f, 1f),
                        2 => new Color(line[k] / 255f, line[k] / 255f, line[k] / 255f, line[k + 1] / 255f),
                        3 => new Color(line[k] / 255f, line[k + 1] / 255f, line[k + 2] / 255f, 1f),
                        _ => new Color(line[k] / 255f, line[k + 1] / 255f, line[k + 2] / 255f, line[k + 3] / 255f),
                    };
                }
                (previous, line) = (line, previous);
            }
            width = w;
            height = h;
            pixels = result;
            return true;
        }

        private static int Paeth(int a, int b, int c)
        {
            int p = a + b - c;
            int pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
            return pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
        }

        private static byte ToByte(float f) => (byte)Math.Round(Mathf.Clamp01(f) * 255f);

        private static int ReadInt(byte[] b, int i) => b[i] << 24 | b[i + 1] << 16 | b[i + 2] << 8 | b[i + 3];

        private static void WriteInt(byte[] b, int i, int value)
        {
            b[i] = (byte)(value >> 24);
            b[i + 1] = (byte)(value >> 16);
            b[i + 2] = (byte)(value >> 8);
            b[i + 3] = (byte)value;
        }

        private static void WriteChunk(Stream s, string type, byte[] body)
        {
            byte[] buffer = new byte[body.Length + 12];
            WriteInt(buffer, 0, body.Length);
            Encoding.ASCII.GetBytes(type, 0, 4, buffer, 4);
            body.CopyTo(buffer, 8);
            uint crc = 0xFFFFFFFFu;
            for (int i = 4; i < body.Length + 8; i++)
            {
                crc ^= buffer[i];
                for (int bit = 0; bit < 8; bit++)
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
            }
            WriteInt(buffer, body.Length + 8, (int)~crc);
            s.Write(buffer, 0, buffer.Length);
        }
    }
}
