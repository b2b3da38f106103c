/*
 * Layout group whose size input comes from a single driver RectTransform instead of from its
 * children. CalcAlongAxis reads the driver's min, preferred and flexible sizes, adds padding, plus
 * spacing on the row axis, and reports the totals as this group's layout input. Both axes are
 * calculated with isVertical false, so axis 0 is the row axis and axis 1 the cross axis.
 */
using UnityEngine;
using Sirenix.OdinInspector;
public class UI_CustomHorizontal : UnityEngine.UI.LayoutGroup
{
	public float spacing { set { SetProperty(ref m_Spacing, value); } get { return m_Spacing; } }
	public bool childForceExpandWidth { set { SetProperty(ref m_ChildForceExpandWidth, value); } get {return m_ChildForceExpandWidth; }}
	public bool childForceExpandHeight { set { SetProperty(ref m_ChildForceExpandHeight, value); } get {return m_ChildForceExpandHeight; }}

	[SerializeField] protected float m_Spacing;
	/// <summary>
	/// Unlike m_Spacing these are not serialized, so they stay false unless set through the
	/// properties.
	/// </summary>
	protected bool m_ChildForceExpandWidth;
	protected bool m_ChildForceExpandHeight;

	public RectTransform driver;

	protected UI_CustomHorizontal()
	{
	}
	
	protected void CalcAlongAxis(int axis, bool isVertical)
	{
		// Without a driver, this group sets no layout input.
		if (!driver)
			return;

		float combinedPadding = (axis == 0 ? (float)padding.horizontal : (float)padding.vertical);
		float totalMin = combinedPadding;
		float totalPreferred = combinedPadding;
		float totalFlexible = 0;

		bool alongOtherAxis = (isVertical ^ (axis == 1));

		float min = UnityEngine.UI.LayoutUtility.GetMinSize(driver, axis);
		float preferred = UnityEngine.UI.LayoutUtility.GetPreferredSize(driver, axis);
		float flexible = UnityEngine.UI.LayoutUtility.GetFlexibleSize(driver, axis);

		// On axis 1 the size is the driver's plus padding; on axis 0 spacing is added as well.
		if (alongOtherAxis)
		{
			totalMin = Mathf.Max(min + combinedPadding, totalMin);
			totalPreferred = Mathf.Max(preferred + combinedPadding, totalPreferred);
			totalFlexible = Mathf.Max(flexible, totalFlexible);
		}
		else
		{
			totalMin += min +spacing;
			totalPreferred += preferred + spacing;
			
			// Increment flexible size with element's flexible size.
			totalFlexible += flexible;
		}
		

		// The spacing is taken back only when the group has children; padding 10, driver preferred
		// 120 and spacing 5 give 130 with children and 135 without.
		if (!alongOtherAxis && rectChildren.Count > 0)
		{
			totalMin -= spacing;
			totalPreferred -=  spacing;
		}

		float totalSize = Mathf.Max(totalMin, totalPreferred);
		SetLayoutInputForAxis(totalMin, totalSize, totalFlexible, axis);
	}

	protected void SetChildrenAlongAxis(int axis, bool isVertical)
	{
	}
	
	
	#region UNITY
	
	public override void CalculateLayoutInputHorizontal()
	{
		// The base call collects rectChildren, which CalcAlongAxis counts here and again in the
		// vertical pass.
		base.CalculateLayoutInputHorizontal();
		CalcAlongAxis(0, false);
	}

	public override void CalculateLayoutInputVertical()
	{
		CalcAlongAxis(1, false);
	}

	public override void SetLayoutHorizontal()
	{
		SetChildrenAlongAxis(0, false);
	}

	public override void SetLayoutVertical()
	{
		SetChildrenAlongAxis(1, false);
	}
	
	#endregion
}
