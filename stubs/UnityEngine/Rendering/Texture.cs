// Stand-in for UnityEngine.Texture, Texture2D and RenderTexture: sizes and sampler settings as state, pixels as real arrays
// (row 0 at the bottom) so that SetPixels/GetPixels, ReadPixels, Blit and PNG encoding round-trip.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object
    {
        internal int texWidth;
        internal int texHeight;
        internal Color[] pixels;

        public int width { get { return texWidth; } }
        public int height { get { return texHeight; } }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;
        public int anisoLevel { get; set; } = 1;

        // Instantiate: a copy with its own pixels.
        internal override Object CloneObject()
        {
            Texture clone = (Texture)base.CloneObject();
            clone.pixels = pixels == null ? null : (Color[])pixels.Clone();
            return clone;
        }

        internal void Resize(int newWidth, int newHeight)
        {
            texWidth = Mathf.Max(0, newWidth);
            texHeight = Mathf.Max(0, newHeight);
            pixels = new Color[texWidth * texHeight];
        }

        internal Color Texel(int x, int y)
        {
            if (texWidth == 0 || texHeight == 0)
            {
                return new Color(0f, 0f, 0f, 0f);
            }
            x = Mathf.Clamp(x, 0, texWidth - 1);
            y = Mathf.Clamp(y, 0, texHeight - 1);
            return pixels[y * texWidth + x];
        }

        // Nearest sample at normalised coordinates (u, v), clamped to the edges.
        internal Color Sample(float u, float v)
        {
            return Texel(Mathf.FloorToInt(u * texWidth), Mathf.FloorToInt(v * texHeight));
        }
    }

    public class Texture2D : Texture
    {
        public TextureFormat format { get; private set; }

        public Texture2D(int width, int height)
            : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        /// <summary>
        /// The mipChain argument is ignored: there are no mip levels here, only the one pixel
        /// array.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            format = textureFormat;
            Resize(width, height);
        }

        /// <summary>
        /// Out-of-range coordinates are always clamped here, whatever wrapMode says; Unity clamps
        /// or repeats them according to wrapMode.
        /// </summary>
        public Color GetPixel(int x, int y)
        {
            return Texel(x, y);
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < texWidth && y < texHeight)
            {
                pixels[y * texWidth + x] = color;
            }
        }

        public Color[] GetPixels()
        {
            return (Color[])pixels.Clone();
        }

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            Color[] block = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
            {
                for (int i = 0; i < blockWidth; i++)
                {
                    block[j * blockWidth + i] = Texel(x + i, y + j);
                }
            }
            return block;
        }

        public void SetPixels(Color[] colors)
        {
            SetPixels(0, 0, texWidth, texHeight, colors);
        }

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            for (int j = 0; j < blockHeight; j++)
            {
                for (int i = 0; i < blockWidth; i++)
                {
                    SetPixel(x + i, y + j, colors[j * blockWidth + i]);
                }
            }
        }

        /// <summary>
        /// Does nothing, since SetPixel and SetPixels write straight into the array that GetPixel,
        /// ReadPixels and EncodeToPNG read; in Unity the changes reach the GPU only after Apply.
        /// </summary>
        public void Apply()
        {
        }

        public void Apply(bool updateMipmaps)
        {
        }

        // Copies a rectangle of the active render texture into this texture at (destX, destY).
        public void ReadPixels(Rect source, int destX, int destY)
        {
            // With no active render texture Unity reads from the screen; this stub leaves the
            // texture unchanged.
            RenderTexture from = RenderTexture.active;
            if (from == null)
            {
                return;
            }
            int x0 = Mathf.RoundToInt(source.x);
            int y0 = Mathf.RoundToInt(source.y);
            int w = Mathf.RoundToInt(source.width);
            int h = Mathf.RoundToInt(source.height);
            for (int j = 0; j < h; j++)
            {
                for (int i = 0; i < w; i++)
                {
                    int sx = x0 + i;
                    int sy = y0 + j;
                    if (sx >= 0 && sy >= 0 && sx < from.texWidth && sy < from.texHeight)
                    {
                        SetPixel(destX + i, destY + j, from.pixels[sy * from.texWidth + sx]);
                    }
                }
            }
        }

        public byte[] EncodeToPNG()
        {
            return PngCodec.Encode(texWidth, texHeight, pixels);
        }

        // Replaces size and pixels with a decoded PNG; false when the data is not a PNG this decoder reads.
        public bool LoadImage(byte[] data)
        {
            int w;
            int h;
            Color[] decoded = PngCodec.Decode(data, out w, out h);
            if (decoded == null)
            {
                return false;
            }
            texWidth = w;
            texHeight = h;
            pixels = decoded;
            return true;
        }
    }

    public class RenderTexture : Texture
    {
        static readonly List<RenderTexture> temporaryPool = new List<RenderTexture>();

        public static RenderTexture active { get; set; }

        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
        public int antiAliasing { get; set; } = 1;
        public bool autoGenerateMips { get; set; } = true;
        internal bool isTemporary;

        public RenderTexture(int width, int height, int depth)
            : this(width, height, depth, RenderTextureFormat.Default)
        {
        }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.depth = depth;
            this.format = format;
            Resize(width, height);
        }

        public bool Create()
        {
            return true;
        }

        /// <summary>
        /// Does nothing here, so the pixels and size stay; Unity frees the texture's hardware
        /// resources.
        /// </summary>
        public void Release()
        {
        }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0, RenderTextureFormat format = RenderTextureFormat.Default)
        {
            for (int i = 0; i < temporaryPool.Count; i++)
            {
                RenderTexture pooled = temporaryPool[i];
                if (pooled.texWidth == width && pooled.texHeight == height && pooled.depth == depthBuffer && pooled.format == format)
                {
                    temporaryPool.RemoveAt(i);
                    return pooled;
                }
            }
            RenderTexture texture = new RenderTexture(width, height, depthBuffer, format);
            texture.isTemporary = true;
            return texture;
        }

        public static void ReleaseTemporary(RenderTexture temp)
        {
            if (!ReferenceEquals(temp, null) && temp.isTemporary && !temporaryPool.Contains(temp))
            {
                temporaryPool.Add(temp);
            }
        }
    }
}
