/*
 * Copies the children rect's sizeDelta onto this object's RectTransform on both axes. Enabling it,
 * or a change in its own dimensions, marks the layout for rebuild. The rebuild's horizontal and
 * then vertical passes register the size as driven and apply it. Disabling clears the tracker so
 * the size can be edited again.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[ExecuteInEditMode]
public class UI_FitChildren : UIBehaviour, ILayoutSelfController
{
	//This script, adapted from UI.LayoutElement, 
	//is intended to fit the SHOP PANELS TO TEXT CONTENT.
	public RectTransform children;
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

	protected void SetDirty()
	{
		if (!IsActive())
			return;

		LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
	}

	//Tracking driven values on each dimension
	private void HandleSelfFittingAlongAxis()
	{
		m_Tracker.Add(this, rectTransform, (DrivenTransformProperties.SizeDeltaX | DrivenTransformProperties.SizeDeltaY));
		rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, children.sizeDelta.x);
		rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, children.sizeDelta.y);
	}

	DrivenRectTransformTracker m_Tracker;

	public virtual void SetLayoutHorizontal()
	{
		// The horizontal pass runs first in each rebuild, so clearing here resets the driven
		// entries once per rebuild.
		m_Tracker.Clear();
		HandleSelfFittingAlongAxis();
	}

	public virtual void SetLayoutVertical()
	{
		HandleSelfFittingAlongAxis();
	}
}
