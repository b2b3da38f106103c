/*
 * Inspector buttons that turn the global _XRAY_GLOBAL shader keyword on or off. Switching on also
 * publishes XRayRadius as _XRayRadius.
 */
using System.Collections;
using UnityEngine;

public class XRayToggler : MonoBehaviour
{

    [Range(0, 100)]
    public float XRayRadius = 5;

    void Start()
    {
    }

    IEnumerator Toggle_Coroutine()
    {
        while (true)
        {
            Shader.EnableKeyword("_XRAY_GLOBAL");
            yield return new WaitForSeconds(5);
            Shader.DisableKeyword("_XRAY_GLOBAL");
            yield return new WaitForSeconds(5);
        }
    }

    [Sirenix.OdinInspector.Button(Sirenix.OdinInspector.ButtonSizes.Medium)]
    public void SwitchOn()
    {
        Shader.EnableKeyword("_XRAY_GLOBAL");
        // The radius is sent only when switching on, so later edits to XRayRadius take effect at
        // the next SwitchOn.
        Shader.SetGlobalFloat("_XRayRadius", XRayRadius);
    }

    [Sirenix.OdinInspector.Button(Sirenix.OdinInspector.ButtonSizes.Medium)]
    public void SwitchOff()
    {
        Shader.DisableKeyword("_XRAY_GLOBAL");
    }

}
