/*
 * Point light data for Darkness. Converting a Light to Vector4 packs its world x, y, Radius and
 * Intensity.
 */
using UnityEngine;

namespace Pikuniku
{
    public class Light : MonoBehaviour
    {
        [Header("Light")]
        public float Radius = 1.0f;
        [Range(0, 1)]
        public float Intensity = 1f;

        // (x = position.x, y = position.y, z = radius, w = intensity)
        public static implicit operator Vector4(Light light)
        {
            return new Vector4(light.transform.position.x, light.transform.position.y, light.Radius, light.Intensity);
        }

    }
}
