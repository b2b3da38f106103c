/*
 * Floats a bubble showing an object's mesh beside a tracked ActionModule on a UI canvas, with an
 * arrow aimed along the line from the module's origin point to the bubble. Track sets the target,
 * snaps the bubble into place and enables the component. Update then grows the bubble and eases it
 * toward the target each frame. Once StopTrack clears the target, the bubble shrinks and then
 * disables itself.
 */
using System;
using UnityEngine;
using Pikuniku.SplitCamera;
using Sirenix.OdinInspector;

public class UI_ObjectBubble : MonoBehaviour
{
    public RectTransform selfRect;
    public RectTransform arrowRect;
    public ActionModule CurrentTarget;
    public RectTransform canvas;
    [Space]
    public MeshRenderer meshRendo;
    public MeshFilter meshFilter;
    public RectTransform meshRect;

    public Inventory_Object DebugObj;

    public Vector3 GeneralOffset = new Vector3(50, 45, 0);

    public float speed = 25f;

    private Vector3 originalPos;
    private Vector3 tpos;
    private Vector2 arrowDirection;

    private Vector3 offset;


    [Button(ButtonSizes.Medium)]
    public void DebugSetup()
    {
        Setup(DebugObj);
    }

    public void Setup(Inventory_Object obj)
    {
        // A null object or a negative UniqueID hides the mesh and leaves the bubble empty.
        if (obj == null || obj.UniqueID < 0)
        {
            meshRendo.enabled = false;
            return;
        }
        
        meshRendo.enabled = true;
        meshRendo.sharedMaterials = obj.Materials;
        meshFilter.sharedMesh = obj.Mesh;
        meshRect.localScale = obj.InventoryScale;
        meshRect.localPosition = obj.InventoryOffset;
        meshRect.localEulerAngles = obj.InventoryRotation;
    }

    public void Track(ActionModule target)
    {
        CurrentTarget = target;
        if (!enabled)
        {
            MoveToPosition(true);
            enabled = true;
        }
    }

    /// <summary>
    /// A stop from any module other than the current target is ignored, so a newer Track is not
    /// cancelled.
    /// </summary>
    public void StopTrack(ActionModule target)
    {
        if (CurrentTarget != target) return;
        CurrentTarget = null;
    }

    public void MoveToPosition(bool instant = false, bool withOrientation = true)
    {
        originalPos = CurrentTarget.GetTrackPoint();

        originalPos.z = 0;

        if (withOrientation)
        {
            // Places the bubble below the point and on Piku's side: with the default (50, 45),
            // Piku to the right gives (50, -45), otherwise (-50, -45).
            offset = -GeneralOffset;
            if (LevelSpecific.S.Piku.bodyTransform.position.x > originalPos.x)
                offset.x = -offset.x;
        }

        // In co-op, while the split camera is not split, the shared camera is used; in every other
        // case Piku's own camera is used.
        if (LevelSpecific.S.SceneType == PlayMode.COOP && LevelSpecific.S.splitCam && LevelSpecific.S.splitCam.State != SplitCameraState.Split)
        {
            tpos = LevelSpecific.S.PikuCam.camComp.WorldToViewportPoint(originalPos);
        }
        else
        {
            tpos = LevelSpecific.S.Piku.PersonnalCamera.camComp.WorldToViewportPoint(originalPos);
        }

        // Turns viewport 0..1 into canvas-centred units: viewport x 0.75 on a canvas 1920 wide
        // gives (0.75 - 0.5) * 1920 = 480.
        tpos.x = (tpos.x - 0.5f) * canvas.sizeDelta.x;
        tpos.y = (tpos.y - 0.5f) * canvas.sizeDelta.y;
        tpos.z = 0;

        Vector3 CurrentPosLocal = (LevelSpecific.S.SceneType == PlayMode.COOP && LevelSpecific.S.splitCam && LevelSpecific.S.splitCam.State != SplitCameraState.Split
            ? LevelSpecific.S.PikuCam.camComp
            : LevelSpecific.S.Piku.PersonnalCamera.camComp).WorldToViewportPoint(CurrentTarget.GetOriginPoint());

        CurrentPosLocal.x = (CurrentPosLocal.x - 0.5f) * canvas.sizeDelta.x;
        CurrentPosLocal.y = (CurrentPosLocal.y - 0.5f) * canvas.sizeDelta.y;
        CurrentPosLocal.z = 0;

        arrowDirection = (tpos + offset - CurrentPosLocal).normalized;

        float rot_z = Mathf.Atan2(arrowDirection.y, arrowDirection.x) * Mathf.Rad2Deg;
        // The arrow is rotated to the direction's Atan2 angle plus 90 degrees.
        arrowRect.localEulerAngles = Vector3.forward * (rot_z + 90);

        if (instant)
            selfRect.localPosition = tpos + offset;
        else
            selfRect.localPosition = Vector2.Lerp(selfRect.localPosition, tpos + offset, Time.deltaTime * speed);
    }

    /// <summary>
    /// Returns true only once the scale's x has dropped to 0.05 or less, at which point the scale
    /// snaps to zero.
    /// </summary>
    public bool Shrink()
    {
        selfRect.localScale = Vector3.Lerp(selfRect.localScale, Vector3.zero, Time.deltaTime * speed);
        if (selfRect.localScale.x > 0.05f)
        {
            return false;
        }
        else
        {
            selfRect.localScale = Vector2.zero;
            return true;
        }
    }

    public void Grow()
    {
        // Lerping with Time.deltaTime * speed closes a fixed share of the remaining gap each
        // frame, so growth and movement ease out.
        selfRect.localScale = Vector3.Lerp(selfRect.localScale, Vector3.one, Time.deltaTime * speed);
    }

    public void Update()
    {
        if (CurrentTarget)
        {
            Grow();
            MoveToPosition(false);
        }
        else if (Shrink())
        {
            enabled = false;
        }
    }
}
