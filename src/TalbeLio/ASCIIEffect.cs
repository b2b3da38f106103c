/*
 * Image effect that shrinks the camera image by downsample into a point-filtered temporary
 * texture, then draws it to the screen through Material, so the material reads a low-resolution,
 * blocky source.
 */
using UnityEngine;

namespace TalbeLio
{
    [ExecuteInEditMode]
    public class ASCIIEffect : MonoBehaviour
    {
        public Material Material;
        [Range(1, 16)]
        public int downsample = 2;

        void OnRenderImage(RenderTexture source, RenderTexture destination)
        {
            int width = source.width / downsample;
            int heigth = source.height / downsample;
            RenderTexture temporary = RenderTexture.GetTemporary(width, heigth, 0, source.format);
            temporary.filterMode = FilterMode.Point;
            temporary.wrapMode = TextureWrapMode.Clamp;

            Graphics.Blit(source, temporary);
            Graphics.Blit(temporary, destination, Material);

            // Temporary textures come from a pool and must be released every frame.
            RenderTexture.ReleaseTemporary(temporary);

        }
    }
}
