// Stand-in helper for Texture2D.EncodeToPNG/LoadImage: a small PNG writer (8-bit RGBA) and reader (8-bit grey, grey+alpha,
// RGB, RGBA; non-interlaced), built on System.IO.Compression.ZLibStream.
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    internal static class PngCodec
    {
        static readonly byte[] Signature = { 137, 80, 78, 71, 13, 10, 26, 10 };
        static readonly uint[] CrcTable = BuildCrcTable();

        // CRC-32 (the checksum of PNG chunks and zip; Animator.StringToHash too) of the arrays' bytes in turn.
        internal static uint Crc32(params byte[][] parts)
        {
            uint crc = 0xFFFFFFFFu;
            foreach (byte[] part in parts)
            {
                foreach (byte b in part)
                {
                    crc = CrcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
                }
            }
            return crc ^ 0xFFFFFFFFu;
        }

        static uint[] BuildCrcTable()
        {
            uint[] table = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++)
                {
                    c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                }
                table[n] = c;
            }
            return table;
        }

        static void WriteUInt(Stream s, uint v)
        {
            s.WriteByte((byte)(v >> 24));
            s.WriteByte((byte)(v >> 16));
            s.WriteByte((byte)(v >> 8));
            s.WriteByte((byte)v);
        }

        static uint ReadUInt(byte[] d, int at)
        {
            return ((uint)d[at] << 24) | ((uint)d[at + 1] << 16) | ((uint)d[at + 2] << 8) | d[at + 3];
        }

        static void WriteChunk(Stream s, string type, byte[] data)
        {
            byte[] t = System.Text.Encoding.ASCII.GetBytes(type);
            WriteUInt(s, (uint)data.Length);
            s.Write(t, 0, 4);
            s.Write(data, 0, data.Length);
            WriteUInt(s, Crc32(t, data));
        }

        static byte ToByte(float f)
        {
            return (byte)Mathf.RoundToInt(Mathf.Clamp01(f) * 255f);
        }

        public static byte[] Encode(int width, int height, Color[] pixels)
        {
            MemoryStream header = new MemoryStream();
            WriteUInt(header, (uint)width);
            WriteUInt(header, (uint)height);
            header.WriteByte(8);
            header.WriteByte(6);
            header.WriteByte(0);
            header.WriteByte(0);
            header.WriteByte(0);

            MemoryStream compressed = new MemoryStream();
            using (ZLibStream z = new ZLibStream(compressed, CompressionLevel.Optimal, true))
            {
                byte[] row = new byte[1 + width * 4];
                for (int r = 0; r < height; r++)
                {
                    int y = height - 1 - r;
                    for (int x = 0; x < width; x++)
                    {
                        Color c = pixels[y * width + x];
                        row[1 + x * 4] = ToByte(c.r);
                        row[2 + x * 4] = ToByte(c.g);
                        row[3 + x * 4] = ToByte(c.b);
                        row[4 + x * 4] = ToByte(c.a);
                    }
                    z.Write(row, 0, row.Length);
                }
            }

            MemoryStream png = new MemoryStream();
            png.Write(Signature, 0, Signature.Length);
            WriteChunk(png, "IHDR", header.ToArray());
            WriteChunk(png, "IDAT", compressed.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        /// <summary>
        /// Only PNG is read here, while Unity's Texture2D.LoadImage also takes JPG. Palette-colour
        /// PNGs give null here, because colour type 3 leaves channels at 0.
        /// </summary>
        public static Color[] Decode(byte[] data, out int width, out int height)
        {
            width = 0;
            height = 0;
            if (data == null || data.Length < 8)
            {
                return null;
            }
            for (int i = 0; i < 8; i++)
            {
                if (data[i] != Signature[i])
                {
                    return null;
                }
            }
            int colorType = -1;
            MemoryStream idat = new MemoryStream();
            int at = 8;
            while (at + 8 <= data.Length)
            {
                int length = (int)ReadUInt(data, at);
                string type = System.Text.Encoding.ASCII.GetString(data, at + 4, 4);
                int body = at + 8;
                if (body + length > data.Length)
                {
                    return null;
                }
                if (type == "IHDR")
                {
                    width = (int)ReadUInt(data, body);
                    height = (int)ReadUInt(data, body + 4);
                    // Bit depths other than 8 and any interlaced file give null here.
                    if (data[body + 8] != 8 || data[body + 12] != 0)
                    {
                        return null;
                    }
                    colorType = data[body + 9];
                }
                else if (type == "IDAT")
                {
                    idat.Write(data, body, length);
                }
                else if (type == "IEND")
                {
                    break;
                }
                at = body + length + 4;
            }
            int channels = colorType == 0 ? 1 : colorType == 4 ? 2 : colorType == 2 ? 3 : colorType == 6 ? 4 : 0;
            if (channels == 0 || width <= 0 || height <= 0)
            {
                return null;
            }

            int stride = width * channels;
            byte[] raw = new byte[(stride + 1) * height];
            idat.Position = 0;
            using (ZLibStream z = new ZLibStream(idat, CompressionMode.Decompress))
            {
                int read = 0;
                while (read < raw.Length)
                {
                    int n = z.Read(raw, read, raw.Length - read);
                    if (n <= 0)
                    {
                        return null;
                    }
                    read += n;
                }
            }

            byte[] previous = new byte[stride];
            byte[] current = new byte[stride];
            Color[] pixels = new Color[width * height];
            for (int r = 0; r < height; r++)
            {
                int filter = raw[r * (stride + 1)];
                for (int i = 0; i < stride; i++)
                {
                    int x = raw[r * (stride + 1) + 1 + i];
                    int a = i >= channels ? current[i - channels] : 0;
                    int b = previous[i];
                    int c = i >= channels ? previous[i - channels] : 0;
                    switch (filter)
                    {
                        case 1: x += a; break;
                        case 2: x += b; break;
                        case 3: x += (a + b) / 2; break;
                        case 4:
                            int p = a + b - c;
                            int pa = System.Math.Abs(p - a);
                            int pb = System.Math.Abs(p - b);
                            int pc = System.Math.Abs(p - c);
                            x += pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
                            break;
                    }
                    current[i] = (byte)x;
                }
                int y = height - 1 - r;
                for (int px = 0; px < width; px++)
                {
                    int o = px * channels;
                    float cr;
                    float cg;
                    float cb;
                    float ca = 1f;
                    if (channels <= 2)
                    {
                        cr = cg = cb = current[o] / 255f;
                        if (channels == 2)
                        {
                            ca = current[o + 1] / 255f;
                        }
                    }
                    else
                    {
                        cr = current[o] / 255f;
                        cg = current[o + 1] / 255f;
                        cb = current[o + 2] / 255f;
                        if (channels == 4)
                        {
                            ca = current[o + 3] / 255f;
                        }
                    }
                    pixels[y * width + px] = new Color(cr, cg, cb, ca);
                }
                byte[] swap = previous;
                previous = current;
                current = swap;
            }
            return pixels;
        }
    }
}
