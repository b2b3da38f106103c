/*
 * Blurs a render texture by shrinking it, running it through three passes of the given material,
 * and copying the result to the destination. Each intermediate texture is released as soon as the
 * next pass has read it.
 */
using UnityEngine;

namespace Pikuniku.ColourProbe
{
    public class Blur
    {
        public static void Apply(Material Material, RenderTexture source, RenderTexture destination, int downsample = 2, float blurSize = 3.0f)
        {
            // div is 1 / 2^downsample: downsample 2 gives 0.25, so blurSize 3 sets the parameter
            // to (0.75, -0.75, 0, 0).
            float div = 1.0f / (1.0f * (1 << downsample));
            Material.SetVector("_Parameter", new Vector4(blurSize * div, -blurSize * div, 0.0f, 0.0f));
            source.filterMode = FilterMode.Bilinear;

            // The shift divides by 2^downsample, so a 1024x512 source with downsample 2 is blurred
            // at 256x128.
            int width = source.width >> downsample;
            int height = source.height >> downsample;

            // down sample
            RenderTexture rt = RenderTexture.GetTemporary(width, height, 0, source.format);
            rt.filterMode = FilterMode.Bilinear;
            // Pass 0 reads the full-size source into the small texture, and passes 1 and 2 each
            // write a fresh temporary from the previous one.
            Graphics.Blit(source, rt, Material, 0);

            Material.SetVector("_Parameter", new Vector4(blurSize * div, -blurSize * div, 0.0f, 0.0f));
            RenderTexture rt2 = RenderTexture.GetTemporary(width, height, 0, source.format);
            rt2.filterMode = FilterMode.Bilinear;
            Graphics.Blit(rt, rt2, Material, 1);
            RenderTexture.ReleaseTemporary(rt);
            rt = rt2;

            rt2 = RenderTexture.GetTemporary(width, height, 0, source.format);
            rt2.filterMode = FilterMode.Bilinear;
            Graphics.Blit(rt, rt2, Material, 2);
            RenderTexture.ReleaseTemporary(rt);
            rt = rt2;

            // The last copy uses no material, so bilinear filtering scales the small result up to
            // the destination's size.
            Graphics.Blit(rt, destination);
            RenderTexture.ReleaseTemporary(rt);
        }
    }
}
