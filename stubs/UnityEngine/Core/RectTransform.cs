// Stand-in for UnityEngine.RectTransform and DrivenRectTransformTracker: a Transform with anchors, pivot and size;
// rect, anchoredPosition and offsets are computed from the parent rect like the UI layout does.
using System;

namespace UnityEngine
{
    public class RectTransform : Transform
    {
        public enum Axis
        {
            Horizontal = 0,
            Vertical = 1
        }

        Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        Vector2 m_SizeDelta = new Vector2(100f, 100f);
        Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        Vector2 ParentSize
        {
            get
            {
                RectTransform p = m_Parent as RectTransform;
                return p == null ? Vector2.zero : p.rect.size;
            }
        }

        Vector2 AnchorReference
        {
            get
            {
                RectTransform p = m_Parent as RectTransform;
                if (p == null)
                {
                    return Vector2.zero;
                }
                Rect pr = p.rect;
                Vector2 refMin = pr.min + Vector2.Scale(pr.size, m_AnchorMin);
                Vector2 refMax = pr.min + Vector2.Scale(pr.size, m_AnchorMax);
                return new Vector2(Mathf.Lerp(refMin.x, refMax.x, m_Pivot.x), Mathf.Lerp(refMin.y, refMax.y, m_Pivot.y));
            }
        }

        public Vector2 anchorMin
        {
            get { return m_AnchorMin; }
            set { Vector2 ap = anchoredPosition; m_AnchorMin = value; anchoredPosition = ap; }
        }

        public Vector2 anchorMax
        {
            get { return m_AnchorMax; }
            set { Vector2 ap = anchoredPosition; m_AnchorMax = value; anchoredPosition = ap; }
        }

        public Vector2 pivot
        {
            get { return m_Pivot; }
            set { Vector2 ap = anchoredPosition; m_Pivot = value; anchoredPosition = ap; }
        }

        public Vector2 sizeDelta
        {
            get { return m_SizeDelta; }
            // No OnRectTransformDimensionsChange message is sent here when the size changes,
            // unlike Unity.
            set { Vector2 ap = anchoredPosition; m_SizeDelta = value; anchoredPosition = ap; }
        }

        public Vector2 anchoredPosition
        {
            get
            {
                Vector3 lp = localPosition;
                return new Vector2(lp.x, lp.y) - AnchorReference;
            }
            set
            {
                Vector2 r = AnchorReference + value;
                localPosition = new Vector3(r.x, r.y, localPosition.z);
            }
        }

        public Rect rect
        {
            get
            {
                Vector2 size = Vector2.Scale(ParentSize, m_AnchorMax - m_AnchorMin) + m_SizeDelta;
                return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
            }
        }

        public Vector2 offsetMin
        {
            get { return anchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot); }
            set
            {
                Vector2 offset = value - offsetMin;
                sizeDelta = m_SizeDelta - offset;
                anchoredPosition += Vector2.Scale(offset, Vector2.one - m_Pivot);
            }
        }

        public Vector2 offsetMax
        {
            get { return anchoredPosition + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot); }
            set
            {
                Vector2 offset = value - offsetMax;
                sizeDelta = m_SizeDelta + offset;
                anchoredPosition += Vector2.Scale(offset, m_Pivot);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            int i = (int)axis;
            Vector2 sd = m_SizeDelta;
            sd[i] = size - ParentSize[i] * (m_AnchorMax[i] - m_AnchorMin[i]);
            sizeDelta = sd;
        }

        /// <summary>
        /// A null or shorter than four array throws here, where Unity logs an error and returns.
        /// </summary>
        public void GetLocalCorners(Vector3[] fourCornersArray)
        {
            Rect r = rect;
            fourCornersArray[0] = new Vector3(r.xMin, r.yMin, 0f);
            fourCornersArray[1] = new Vector3(r.xMin, r.yMax, 0f);
            fourCornersArray[2] = new Vector3(r.xMax, r.yMax, 0f);
            fourCornersArray[3] = new Vector3(r.xMax, r.yMin, 0f);
        }

        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            GetLocalCorners(fourCornersArray);
            for (int i = 0; i < 4; i++)
            {
                fourCornersArray[i] = TransformPoint(fourCornersArray[i]);
            }
        }
    }

    [Flags]
    public enum DrivenTransformProperties
    {
        None = 0,
        All = -1,
        AnchoredPositionX = 2,
        AnchoredPositionY = 4,
        AnchoredPositionZ = 8,
        Rotation = 16,
        ScaleX = 32,
        ScaleY = 64,
        ScaleZ = 128,
        AnchorMinX = 256,
        AnchorMinY = 512,
        AnchorMaxX = 1024,
        AnchorMaxY = 2048,
        SizeDeltaX = 4096,
        SizeDeltaY = 8192,
        PivotX = 16384,
        PivotY = 32768,
        AnchoredPosition = 6,
        AnchoredPosition3D = 14,
        Scale = 224,
        AnchorMin = 768,
        AnchorMax = 3072,
        Anchors = 3840,
        SizeDelta = 12288,
        Pivot = 49152
    }

    public struct DrivenRectTransformTracker
    {
        /// <summary>
        /// Does nothing here; Unity records the driven properties so the editor locks them in the
        /// inspector and does not save them.
        /// </summary>
        public void Add(Object driver, RectTransform rectTransform, DrivenTransformProperties drivenProperties)
        {
        }

        public void Clear()
        {
        }
    }
}
