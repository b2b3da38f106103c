/*
 * A vertical list larger than its window (the settings menu): TargetChange(target) remembers the
 * element that got the focus (lastTarget) and moves the content so that the element lies inside
 * the viewport, keeping margin between it and the viewport's edges.
 */
using UnityEngine;

public class UI_ScrollView : MonoBehaviour
{
    public RectTransform viewport;
    public RectTransform content;
    public float margin = 20f;

    public RectTransform lastTarget;

    private readonly Vector3[] corners = new Vector3[4];

    public void TargetChange(RectTransform target)
    {
        lastTarget = target;
        if (!target || !viewport || !content)
        {
            return;
        }

        // The target's bottom and top in the viewport's local space.
        target.GetWorldCorners(corners);
        float bottom = viewport.InverseTransformPoint(corners[0]).y - margin;
        float top = viewport.InverseTransformPoint(corners[1]).y + margin;
        Rect view = viewport.rect;

        float shift = 0;
        if (top - bottom > view.height || top > view.yMax)
        {
            shift = view.yMax - top;
        }
        else if (bottom < view.yMin)
        {
            shift = view.yMin - bottom;
        }

        if (shift != 0)
        {
            // The shift is in viewport units; the content's anchored position is in its parent's.
            Vector3 worldShift = viewport.TransformVector(new Vector3(0, shift, 0));
            Vector3 parentShift = content.parent ? content.parent.InverseTransformVector(worldShift) : worldShift;
            content.anchoredPosition += new Vector2(0, parentShift.y);
        }
    }
}
