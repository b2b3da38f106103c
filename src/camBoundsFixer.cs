/*
 * Utility whose ExposeInEditor-marked method moves every active CamBounds object onto the layer
 * index Layers.Integer.Ignore_Raycast.
 */
using UnityEngine;

public class camBoundsFixer : MonoBehaviour
{
    [ExposeInEditor(RuntimeOnly = false)]
    private void FixCamBoundsLayer()
    {
        CamBounds[] array = Object.FindObjectsOfType<CamBounds>();
        foreach (CamBounds camBounds in array)
        {
            camBounds.gameObject.layer = Layers.Integer.Ignore_Raycast;
        }
    }
}
