/*
 * Abstract layout group that sizes and places a row or column of children along one axis at a
 * time. CalcAlongAxis combines the children's min, preferred and flexible sizes into the group's
 * layout input. SetChildrenAlongAxis then uses those totals to size and position each child.
 * Subclasses choose the direction through isVertical. The properties set their values through
 * SetProperty, which marks the layout dirty when a value changes.
 */
using UnityEngine;

public abstract class UI_AdjustSize : UnityEngine.UI.LayoutGroup
{
	
	public float spacing { set { SetProperty(ref m_Spacing, value); } get { return m_Spacing; } }
	public bool childForceExpandWidth { set { SetProperty(ref m_ChildForceExpandWidth, value); } get {return m_ChildForceExpandWidth; }}
	public bool childForceExpandHeight { set { SetProperty(ref m_ChildForceExpandHeight, value); } get {return m_ChildForceExpandHeight; }}

	[SerializeField] protected float m_Spacing;
	/// <summary>
	/// When true, each child's flexible size on that axis is raised to at least 1, so the children
	/// share any leftover space.
	/// </summary>
	[SerializeField] protected bool m_ChildForceExpandWidth = true;
	[SerializeField] protected bool m_ChildForceExpandHeight = true;

	protected void CalcAlongAxis(int axis, bool isVertical)
	{
		float combinedPadding = (axis == 0 ? (float)padding.horizontal : (float)padding.vertical);
		float totalMin = combinedPadding;
		float totalPreferred = combinedPadding;
		float totalFlexible = 0;

		// True for the cross axis: axis 1 in a horizontal group, axis 0 in a vertical one.
		bool alongOtherAxis = (isVertical ^ (axis == 1));
		for (int i = 0; i < rectChildren.Count; i++)
		{
			RectTransform child = this.rectChildren[i];

			float min = UnityEngine.UI.LayoutUtility.GetMinSize(child, axis);
			float preferred = UnityEngine.UI.LayoutUtility.GetPreferredSize(child, axis);
			float flexible = UnityEngine.UI.LayoutUtility.GetFlexibleSize(child, axis);

			if ((axis == 0 ? childForceExpandWidth : childForceExpandHeight))
				flexible = Mathf.Max(flexible, 1);

			// Across the stacking axis the group is as large as its largest child plus padding;
			// along it, the child sizes add up with spacing.
			if (alongOtherAxis)
			{
				totalMin = Mathf.Max(min + combinedPadding, totalMin);
				totalPreferred = Mathf.Max(preferred + combinedPadding, totalPreferred);
				totalFlexible = Mathf.Max(flexible, totalFlexible);
			}
			else
			{
				totalMin += min +spacing;
				totalPreferred += preferred+ spacing;
				
				// Increment flexible size with element's flexible size.
				totalFlexible += flexible;
			}
		}

		// One spacing was added per child, but n children have only n-1 gaps; three children of
		// preferred 100 with spacing 10 and no padding total 330 before this and 320 after.
		if (!alongOtherAxis && rectChildren.Count > 0)
		{
			totalMin -= spacing;
			totalPreferred -= spacing;
		}

		// Keeps the preferred size from being smaller than the min size.
		float totalSize = Mathf.Max(totalMin, totalPreferred);
		SetLayoutInputForAxis(totalMin, totalSize, totalFlexible, axis);
	}

	protected void SetChildrenAlongAxis(int axis, bool isVertical)
	{
		float size = rectTransform.rect.size[axis];
		bool alongOtherAxis = (isVertical ^ (axis == 1));
		if (alongOtherAxis)
		{
			float innerSize = size - (axis == 0 ? (float)padding.horizontal : (float)padding.vertical);
			for (int i = 0; i < rectChildren.Count; i++)
			{
				RectTransform child = rectChildren[i];
				float min = UnityEngine.UI.LayoutUtility.GetMinSize(child, axis);
				float preferred = UnityEngine.UI.LayoutUtility.GetPreferredSize(child, axis);
				float flexible = UnityEngine.UI.LayoutUtility.GetFlexibleSize(child, axis);

				if ((axis == 0 ? childForceExpandWidth : childForceExpandHeight))
					flexible = Mathf.Max(flexible, 1);

				// On the cross axis each child gets the inner size clamped between its min and
				// either the full size, if flexible, or its preferred size; inner 80, min 20,
				// preferred 50 and not flexible gives 50.
				float requiredSpace = Mathf.Clamp(innerSize, min, flexible > 0 ? size : preferred);
				float startOffset = GetStartOffset(axis, requiredSpace);
				SetChildAlongAxis(child, axis, startOffset, requiredSpace);
			}
		}
		else
		{
			float pos = (axis == 0 ? padding.left : padding.top);
			
			// With no flexible children and spare room, the whole run is aligned through
			// GetStartOffset using the preferred total without padding.
			if (GetTotalFlexibleSize(axis) == 0 && GetTotalPreferredSize(axis) < size)
				pos = GetStartOffset(axis, GetTotalPreferredSize(axis) - (axis == 0 ? (float)padding.horizontal : (float)padding.vertical));

			float minMaxLerp = 0;
			// Goes from 0 at the total min size to 1 at the total preferred size; min 200,
			// preferred 300 and size 250 give 0.5, so each child sits halfway between its own min
			// and preferred. The guard avoids dividing by zero.
			if (GetTotalMinSize(axis) != GetTotalPreferredSize(axis))
				minMaxLerp = Mathf.Clamp01((size - GetTotalMinSize(axis)) / (GetTotalPreferredSize(axis) - GetTotalMinSize(axis)));

			float scaleFactor = 0;
			// Space beyond the preferred total is shared per unit of flexible size; 100 extra over
			// a flexible total of 4 gives 25 per unit.
			if (size > GetTotalPreferredSize(axis) && GetTotalFlexibleSize(axis) > 0)
				scaleFactor = (size - GetTotalPreferredSize(axis)) / GetTotalFlexibleSize(axis);

			for (int i = 0; i < rectChildren.Count; i++)
			{
				RectTransform child = rectChildren[i];
				float min = UnityEngine.UI.LayoutUtility.GetMinSize(child, axis);
				float preferred = UnityEngine.UI.LayoutUtility.GetPreferredSize(child, axis);
				float flexible = UnityEngine.UI.LayoutUtility.GetFlexibleSize(child, axis);

				if ((axis == 0 ? childForceExpandWidth : childForceExpandHeight))
					flexible = Mathf.Max(flexible, 1);

				float childSize = Mathf.Lerp(min, preferred, minMaxLerp);
				childSize += flexible * scaleFactor;
				SetChildAlongAxis(child, axis, pos, childSize);
				pos += childSize +spacing;
			}
		}
	}
}
