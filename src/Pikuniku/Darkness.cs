/*
 * Every frame, copies each Light's position, radius and intensity into a Vector4 array on
 * material, together with how many entries are in use.
 */
using UnityEngine;

namespace Pikuniku
{
    [ExecuteInEditMode]
    public class Darkness : MonoBehaviour
    {
        [Header("Darkness")]
        public Material material;
        Vector4[] _lights;
        public Light[] Lights;
        public int maxLights = 10;

        void Awake()
        {
            // Sized once from maxLights, so later edits to maxLights do not resize it.
            _lights = new Vector4[maxLights];

            material.SetVectorArray("_Lights", _lights);
        }

        void Update()
        {
            for (int i = 0; i < Lights.Length; i++)
            {
                _lights[i] = Lights[i];
            }

            material.SetInt("_LightsLength", Lights.Length);
            material.SetVectorArray("_Lights", _lights);
        }
    }
}
