using Sirenix.OdinInspector;
using UnityEngine;

/// <summary>
/// This class is meant to influence the PikuCam position according to the Piku position.
/// The closer Piku is to the center of the object, the more it will centered on this object.
/// The DetectionRadius must be bigger than the FullFocusRadius.
/// They both starts at the positions of the MonoBehaviour.
/// </summary>

[RequireComponent(typeof(CircleCollider2D))]
public class PikuCam_PositionInfluence : MonoBehaviour
{
    public Transform selfTransform;
    public CircleCollider2D collido;

    [Space]
    [OnValueChanged("FixIt", false)]
    public float DetectionRadius;
    [OnValueChanged("FixIt", false)]
    public float FullFocusRadius;

    [Space]
    public bool InfluenceSizeToo;
    [ShowIf("InfluenceSizeToo", true)]
    public float DesiredSize = 6f;
    private bool inIt;

    public float GetSize(float defaultSize, Vector2 targetPosition)
    {
        return Mathf.Lerp(defaultSize, DesiredSize, GetInfluence(targetPosition));
    }
    public Vector2 GetPosition(Vector2 targetPosition)
    {
        return Vector2.Lerp(targetPosition, selfTransform.position, GetInfluence(targetPosition));
    }
    public float GetInfluence(Vector2 targetPosition)
    {
        var distance = Vector2.Distance(targetPosition, selfTransform.position);
        return Mathf.InverseLerp(DetectionRadius, FullFocusRadius, distance);
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (!collision.IsPiku())
            return;

        inIt = true;
        LevelSpecific.S.PikuCam.RegisterPositionInfluencePoint(this);
    }
    private void OnTriggerExit2D(Collider2D collision)
    {
        if (!collision.IsPiku())
            return;

        inIt = false;
        LevelSpecific.S.PikuCam.UnregisterPositionInfluencePoint(this);
    }

    private void FixIt()
    {
        if (DetectionRadius < 0)
            DetectionRadius = 0;
        if (FullFocusRadius < 0)
            FullFocusRadius = 0;
        if (FullFocusRadius > DetectionRadius)
            FullFocusRadius = DetectionRadius;

        if (!selfTransform)
            selfTransform = transform;
        selfTransform.gameObject.layer = 2;
        if (collido == null)
            collido = selfTransform.GetOrAddComponent<CircleCollider2D>();
        collido.radius = DetectionRadius;
        collido.offset = Vector2.zero;
        collido.isTrigger = true;
    }
}
