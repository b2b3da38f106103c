/*
 * Shows a hat mesh in a UI element and eases its anchored position and scale toward targets set by
 * SetTargetPosition and SetTargetScale. While moving, it tilts in proportion to its horizontal
 * movement. Update disables the component once both targets are reached, and the setters re-enable
 * it.
 */
using UnityEngine;

public class Hat_Pastille : MonoBehaviour
{
    public RectTransform selfRect;
    public MeshRenderer meshRenderer;
    public MeshFilter meshFilter;
    public RectTransform meshRect;

    /// <summary>
    /// Last frame's anchored x, used to measure movement for the tilt.
    /// </summary>
    private float previousPosition;

    /// <summary>
    /// Distances at which position and scale stop easing and snap to target.
    /// </summary>
    float scaleTolerance = 0.01f;
    float positionTolerance = 1f;
    float scaleSpeed = 20f;
    float positionSpeed = 15f;

    [ReadOnly]
    public Vector2 targetPosition = Vector2.zero;
    [ReadOnly]
    public Vector3 targetScale = Vector3.zero;

	public void SetupPastille(HatSO hat)
	{
		meshRenderer.sharedMaterials = hat.Materials;
		meshFilter.sharedMesh = hat.Mesh;
		meshRect.anchoredPosition = hat.InventoryOffset;
	}

    public void SetTargetPosition(Vector2 position)
    {
        targetPosition = position;
        enabled = true;
    }

    public void SetTargetScale(Vector3 scale)
    {
        // The renderer is switched on before growing from zero so the hat shows during the
        // animation. Shrinking to zero hides it only once the scale has arrived, in Update.
        if (scale != Vector3.zero)
        {
            meshRenderer.enabled = true;
        }
        targetScale = scale;
        enabled = true;
    }



    // Update is called once per frame
    void Update()
    {
        // Counts how many of position and scale snapped this frame; when both have, the animation
        // ends.
        int closeEnough = 0;
        if (MathHelpers.Approximate(selfRect.anchoredPosition.x,targetPosition.x, positionTolerance) &&
        MathHelpers.Approximate(selfRect.anchoredPosition.y, targetPosition.y, positionTolerance))
        {
            selfRect.anchoredPosition = targetPosition;
            closeEnough++;
        }
        else
        {
            selfRect.anchoredPosition = Vector2.Lerp(selfRect.anchoredPosition, targetPosition, Time.deltaTime * positionSpeed);
        }
        // Only x and y are compared; z is copied on the snap.
        if (MathHelpers.Approximate(selfRect.localScale.x,targetScale.x, scaleTolerance) &&
        MathHelpers.Approximate(selfRect.localScale.y, targetScale.y, scaleTolerance))
        {
            selfRect.localScale = targetScale;
            closeEnough++;
        }
        else
        {
            selfRect.localScale = Vector3.Lerp(selfRect.localScale, targetScale, Time.deltaTime * scaleSpeed);
        }
        if (closeEnough == 2)
        {
            if (targetScale == Vector3.zero)
            {
                meshRenderer.enabled = false;
            }
            selfRect.localEulerAngles = Vector3.zero;
            enabled = false;
        }
        else
        {
            // The tilt target in degrees equals the x moved this frame. Moving 4 units left aims
            // for -4 degrees, eased at rate deltaTime*30.
            selfRect.localEulerAngles = Vector3.forward * Mathf.LerpAngle(selfRect.localEulerAngles.z, selfRect.anchoredPosition.x - previousPosition, Time.deltaTime * 30f);
            previousPosition = selfRect.anchoredPosition.x;
        }

    }
}
