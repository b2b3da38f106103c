/*
 * Image effect that passes Intensity to Material and draws the camera image through it. When
 * Intensity is 0 it skips the material entirely.
 */
using UnityEngine;

namespace Pikuniku
{
    [ExecuteInEditMode]
    public class PikuVR : MonoBehaviour
    {
        [Range(0, 1f)]
        public float Intensity;
        int IntensityID;
        public Material Material;

        void Start()
        {
            // Caching the property ID avoids looking up the name every frame.
            IntensityID = Shader.PropertyToID("_Intensity");
        }

        void OnRenderImage(RenderTexture source, RenderTexture destination)
        {
            if (Intensity == 0)
            {
                Graphics.Blit(source, destination);
                return;
            }

            Material.SetFloat(IntensityID, Intensity);
            Graphics.Blit(source, destination, Material);

        }

    }

}
