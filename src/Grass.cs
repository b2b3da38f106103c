/*
 * Publishes this object's world position to all shaders as _PikuPosition every frame.
 */
using UnityEngine;

public class Grass : MonoBehaviour
{
    // Update is called once per frame
    void Update()
    {
        Shader.SetGlobalVector("_PikuPosition", transform.position);
    }
}
