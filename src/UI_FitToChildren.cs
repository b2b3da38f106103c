/*
 * Sizes this object's RectTransform to the target's preferred layout size plus padding. Enabling
 * it, or a change in its own dimensions, marks the layout dirty. The rebuild then runs
 * SetLayoutHorizontal, which clears the driven-property tracker, and SetLayoutVertical, and both
 * apply the fit. Disabling releases the driven size.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[RequireComponent(typeof(RectTransform)), ExecuteInEditMode]
public class UI_FitToChildren : UIBehaviour, ILayoutController, ILayoutSelfController
{
	//This script, adapted from UI.LayoutElement, and UI_FitChildren 
	//is intended to fit the PAUSE MENU TO BUTTON PANEL

	[System.NonSerialized] private RectTransform m_Rect;
	private RectTransform rectTransform
	{
		get
		{
			if (m_Rect == null)
				m_Rect = GetComponent<RectTransform>();
			return m_Rect;
		}
	}

	public RectTransform target;
	public LayoutGroup layoutGrp;

	public Vector2 padding;

	protected void SetDirty()
	{
		if (!IsActive())
			return;

		LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		SetDirty();
	}

	protected override void OnDisable()
	{
		m_Tracker.Clear();
		LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
		base.OnDisable();
	}

	protected override void OnRectTransformDimensionsChange()
	{
		SetDirty();
	}

	//Tracking driven values on each dimension
	public virtual void SetLayoutHorizontal()
	{
		m_Tracker.Clear();
		FitRectToChildren();
	}

	public virtual void SetLayoutVertical()
	{
		FitRectToChildren();
	}

	DrivenRectTransformTracker m_Tracker;

	//Fix for child markLayoutForRebuild broadcast at runtime
	private void FitRectToChildren()
	{
		// With no target nothing is driven, and since the horizontal pass already cleared the
		// tracker, the size is left editable.
		if (!target)
			return;
		m_Tracker.Add(target, rectTransform, (DrivenTransformProperties.SizeDeltaX | DrivenTransformProperties.SizeDeltaY));
		// Preferred size comes from the target's layout components; for example, a preferred width
		// of 300 with padding.x of 40 gives a width of 340.
		rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, LayoutUtility.GetPreferredWidth(target) + padding.x);
		rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, LayoutUtility.GetPreferredHeight(target) + padding.y);
	}
}
