/*
 * Turns a global x-ray shader keyword and radius on while the glasses are worn, and turns the
 * keyword off when they are removed or destroyed.
 */
using UnityEngine;

public class HatScript_XrayGlasses : HatScript
{
    public float xRayRadius = 5;

    public override void OnSpawn(Piku piku)
    {
        Shader.EnableKeyword("_XRAY_GLOBAL");
        Shader.SetGlobalFloat("_XRayRadius", xRayRadius);
    }

    public override void OnDespawn(Piku piku)
    {
        Shader.DisableKeyword("_XRAY_GLOBAL");
    }

    /// <summary>
    /// Cleared on destruction as well, so the global keyword does not stay on after the hat is
    /// gone.
    /// </summary>
    public void OnDestroy()
    {
        Shader.DisableKeyword("_XRAY_GLOBAL");
    }
}
