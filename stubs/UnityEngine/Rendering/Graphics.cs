// Stand-in for UnityEngine.Graphics and GL: Blit copies pixels from a texture into a render texture (no shader runs), and
// DrawTexture stamps a texture into the active render texture through the GL pixel matrix, tinted by the material's _Color
// and blended by alpha. With no readable target, nothing happens (there is no screen).
using System.Collections.Generic;

namespace UnityEngine
{
    public static class GL
    {
        // Visible area of the active target in drawing coordinates: left, right, bottom, top.
        internal static Vector4? pixelMatrix;
        static readonly Stack<Vector4?> stack = new Stack<Vector4?>();

        /// <summary>
        /// Only the LoadPixelMatrix rectangle is saved and restored here. Unity's GL.PushMatrix
        /// also keeps the model, view and projection matrices.
        /// </summary>
        public static void PushMatrix()
        {
            stack.Push(pixelMatrix);
        }

        public static void PopMatrix()
        {
            pixelMatrix = stack.Count > 0 ? stack.Pop() : null;
        }

        public static void LoadPixelMatrix(float left, float right, float bottom, float top)
        {
            pixelMatrix = new Vector4(left, right, bottom, top);
        }
    }

    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest)
        {
            Copy(source, dest);
        }

        public static void Blit(Texture source, RenderTexture dest, Material mat)
        {
            Copy(source, dest);
        }

        /// <summary>
        /// pass is ignored here, as mat is. In Unity, pass picks which shader pass draws, and -1
        /// draws every pass.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass)
        {
            Copy(source, dest);
        }

        static void Copy(Texture source, Texture dest)
        {
            if (source == null || dest == null || ReferenceEquals(source, dest) || dest.texWidth == 0 || dest.texHeight == 0)
            {
                return;
            }
            Color[] copied = new Color[dest.texWidth * dest.texHeight];
            for (int y = 0; y < dest.texHeight; y++)
            {
                for (int x = 0; x < dest.texWidth; x++)
                {
                    copied[y * dest.texWidth + x] = source.Sample((x + 0.5f) / dest.texWidth, (y + 0.5f) / dest.texHeight);
                }
            }
            dest.pixels = copied;
        }

        public static void DrawTexture(Rect screenRect, Texture texture)
        {
            DrawTexture(screenRect, texture, null);
        }

        /// <summary>
        /// Only the material's _Color is read here; its shader and other properties are ignored.
        /// Unity draws the rectangle through the material's shader.
        /// </summary>
        public static void DrawTexture(Rect screenRect, Texture texture, Material mat)
        {
            RenderTexture target = RenderTexture.active;
            if (target == null || texture == null || target.texWidth == 0 || target.texHeight == 0 || screenRect.width == 0f || screenRect.height == 0f)
            {
                return;
            }
            Vector4 m = GL.pixelMatrix ?? new Vector4(0f, target.texWidth, 0f, target.texHeight);
            bool tinted = mat != null && mat.HasProperty("_Color");
            Color tint = tinted ? mat.GetColor("_Color") : new Color(1f, 1f, 1f, 1f);
            for (int py = 0; py < target.texHeight; py++)
            {
                float gy = m.z + (py + 0.5f) / target.texHeight * (m.w - m.z);
                float v = 1f - (gy - screenRect.y) / screenRect.height;
                if (v < 0f || v >= 1f)
                {
                    continue;
                }
                for (int px = 0; px < target.texWidth; px++)
                {
                    float gx = m.x + (px + 0.5f) / target.texWidth * (m.y - m.x);
                    float u = (gx - screenRect.x) / screenRect.width;
                    if (u < 0f || u >= 1f)
                    {
                        continue;
                    }
                    Color c = texture.Sample(u, v);
                    c = new Color(c.r * tint.r, c.g * tint.g, c.b * tint.b, c.a * tint.a);
                    int index = py * target.texWidth + px;
                    Color d = target.pixels[index];
                    target.pixels[index] = new Color(
                        c.r * c.a + d.r * (1f - c.a),
                        c.g * c.a + d.g * (1f - c.a),
                        c.b * c.a + d.b * (1f - c.a),
                        c.a + d.a * (1f - c.a));
                }
            }
        }
    }
}
