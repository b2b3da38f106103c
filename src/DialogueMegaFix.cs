/*
 * Utility whose ExposeInEditor-marked FixIt gives every Zipline returned by
 * PribezaHelpers.FindObjectsOfTypeAll a LineRenderer from pointA to pointB that uses the shared
 * tyroMat material. FixIt can be rerun, because GetOrAddComponent reuses an existing renderer and
 * each run overwrites its points and settings.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

public class DialogueMegaFix : MonoBehaviour
{
    public Material tyroMat;

    [ExposeInEditor(RuntimeOnly = false)]
    public void FixIt()
    {
        List<Zipline> list = PribezaHelpers.FindObjectsOfTypeAll<Zipline>();
        foreach (Zipline item in list)
        {
            item.lineRendo = item.transform.GetOrAddComponent<LineRenderer>();
            item.lineRendo.positionCount = 3;
            // The three points are pointA, the midpoint and pointB, each shifted 0.1 along world
            // z. The middle point lies on the segment, so the line stays straight.
            item.lineRendo.SetPosition(0, item.pointA.position + Vector3.forward * 0.1f);
            item.lineRendo.SetPosition(1, Vector3.Lerp(item.pointA.position, item.pointB.position, 0.5f) + Vector3.forward * 0.1f);
            item.lineRendo.SetPosition(2, item.pointB.position + Vector3.forward * 0.1f);
            item.lineRendo.shadowCastingMode = ShadowCastingMode.Off;
            item.lineRendo.receiveShadows = false;
            item.lineRendo.lightProbeUsage = LightProbeUsage.Off;
            item.lineRendo.widthMultiplier = 0.1f;
            item.lineRendo.motionVectorGenerationMode = MotionVectorGenerationMode.ForceNoMotion;
            item.lineRendo.sharedMaterial = tyroMat;
        }
    }
}
