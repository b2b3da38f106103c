/*
 * Defines a trigger box that constrains a Piku's camera while the Piku is inside it. Entering or
 * leaving the trigger registers or unregisters the box with the personal camera of
 * LevelSpecific.S.lastAskedPiku, and disabling or destroying it unregisters it from Piku's camera
 * and, in coop, from Niku's. Cameras query GetCameraPosition and GetSize, whose result comes from
 * CameraHelper. UpdateCollider and FixYourself are editor buttons that keep the BoxCollider2D in
 * step with the serialized size and centre it on the transform.
 */
using Sirenix.OdinInspector;
using UnityEngine;

[RequireComponent(typeof(BoxCollider2D))]
public class CamBounds : MonoBehaviour
{
    private Transform _selfTransform;
    public Transform selfTransform;

    public BoxCollider2D boxCollider;

    public enum CamBoundsType
    {
        BOTH,
        HORIZONTAL,
        VERTICAL,
        NONE
    }
    public CamBoundsType Axis;
    [Space]
    [OnValueChanged("UpdateCollider", true)]
    public bool ForScriptOnly;
    public Vector2 targetOffset = Vector2.zero;
    [OnValueChanged("UpdateCollider", true)]
    public Vector2 size = Vector2.one;

    [Space]
    [InfoBox("$AxisInfo", InfoMessageType.Info)]
    [Range(0f, 1f)]
    public float Influence = 1f;

    [HideIf("Axis", CamBoundsType.BOTH, true)]
    public bool ClampBottom = true, ClampLeft = true, ClampRight = true, ClampTop = true;

    public bool ShowDebug = true;

    [Button(ButtonSizes.Medium)]
    public void UpdateCollider()
    {
        if (selfTransform == null)
            selfTransform = transform;

        if (!boxCollider)
            boxCollider = transform.GetOrAddComponent<BoxCollider2D>();

        boxCollider.isTrigger = true;
        transform.gameObject.layer = 2;

        // Sizes of zero or below are raised to 0.001 so the collider keeps a positive size.
        if (size.x <= 0)
            size.x = .001f;
        if (size.y <= 0)
            size.y = .001f;

        boxCollider.size = size;
        boxCollider.enabled = !ForScriptOnly;
    }


    #region Behaviour

    private string AxisInfo
    {
        get
        {
            switch (Axis)
            {
                case CamBoundsType.BOTH:
                    return "Camera size will adjust to capture everything in the bounds";
                case CamBoundsType.HORIZONTAL:
                    return "Camera size will adjust to the Y size of the bounds";
                case CamBoundsType.VERTICAL:
                    return "Camera size will adjust to the X size of the bounds";
            }
            // NONE has no message, so the InfoBox gets null.
            return null;
        }
    }

    public Vector2 position => transform.position;
    /// <summary>
    /// BOTH and NONE fall to default and pin the camera to the box centre; the axis modes lock only
    /// one coordinate. Example: box at (10, 5), target (3, 8): HORIZONTAL gives (3, 5), VERTICAL
    /// gives (10, 8).
    /// </summary>
    public Vector2 GetCameraPosition(Vector2 targetPosition)
    {
        switch (Axis)
        {
            default:
                return position;
            case CamBoundsType.HORIZONTAL:
                targetPosition.y = position.y;
                return targetPosition;
            case CamBoundsType.VERTICAL:
                targetPosition.x = position.x;
                return targetPosition;
        }
    }

    [Button(ButtonSizes.Medium), HideInEditorMode]
    public void ForceRegister()
    {
        // Registers with PikuCam directly, not with a Piku's personal camera.
        LevelSpecific.S.PikuCam.RegisterCamBounds(this);
    }
    [Button(ButtonSizes.Medium), HideInEditorMode]
    public void ForceUnregister()
    {
        LevelSpecific.S.PikuCam.UnregisterCamBounds(this);
    }

    public void OnTriggerEnter2D(Collider2D hit)
    {
        if (!ForScriptOnly && hit.IsPiku())
            LevelSpecific.S.lastAskedPiku.PersonnalCamera.RegisterCamBounds(this);
    }
    public void OnTriggerExit2D(Collider2D hit)
    {
        if (!ForScriptOnly && hit.IsPiku())
            LevelSpecific.S.lastAskedPiku.PersonnalCamera.UnregisterCamBounds(this);
    }
    private void OnDestroy()
    {
        // Returns early when the level singleton or its PikuCam is already gone, so nothing
        // dereferences them.
        if (!LevelSpecific.S)
            return;
        if (!LevelSpecific.S.PikuCam)
            return;
        if (LevelSpecific.S.Piku)
            LevelSpecific.S.Piku.PersonnalCamera.UnregisterCamBounds(this);
        // In coop both players' cameras may hold this box, so Niku's is cleared too.
        if (GameManager.CurrentPlayMode == PlayMode.COOP)
            LevelSpecific.S.Niku.PersonnalCamera.UnregisterCamBounds(this);
    }
    /// <summary>
    /// Mirrors OnDestroy, so a disabled box cannot keep constraining a camera.
    /// </summary>
    private void OnDisable()
    {
        if (!LevelSpecific.S)
            return;
        if (!LevelSpecific.S.PikuCam)
            return;
        if (LevelSpecific.S.Piku)
            LevelSpecific.S.Piku.PersonnalCamera.UnregisterCamBounds(this);
        if (GameManager.CurrentPlayMode == PlayMode.COOP)
            LevelSpecific.S.Niku.PersonnalCamera.UnregisterCamBounds(this);
    }

    #endregion
    #region Helpers
    [Button(ButtonSizes.Medium)]
    public void FixYourself()
    {
        boxCollider = transform.GetOrAddComponent<BoxCollider2D>();

        boxCollider.isTrigger = true;
        transform.gameObject.layer = 2;

        //Fix position
        var positionOffset = boxCollider.offset;
        // Moving the transform by the offset and then zeroing the offset makes the box centre
        // equal transform.position, which GetCameraPosition relies on.
        transform.position += (Vector3)positionOffset;
        boxCollider.offset = Vector2.zero;
    }
    #endregion
    public float GetSize()
    {
        return CameraHelper.CalculateOrthographicSize(this);
    }
}
