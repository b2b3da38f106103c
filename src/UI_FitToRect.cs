using UnityEngine;
using UnityEngine.UI;

public class UI_FitToRect : LayoutGroup
{
	//Intended to fit PAUSE MENU TO BUTTON PANELS
	public RectTransform target;

	public override void CalculateLayoutInputVertical()
	{
	}

	public override void CalculateLayoutInputHorizontal()
	{
		SetupSize();
	}

	public override void SetLayoutHorizontal()
	{
	}

	public override void SetLayoutVertical()
	{
	}

	//Src works in vertical on instantiate, but not when children value modified
	private void SetupSize()
	{
		m_Tracker.Clear();
		if (target == null)
			return;
		m_Tracker.Add(this, rectTransform, (DrivenTransformProperties.SizeDeltaX | DrivenTransformProperties.SizeDeltaY));

		Vector2 new_vSize = target.sizeDelta;
		new_vSize.x += base.padding.left;
		new_vSize.y += base.padding.top;

		base.SetLayoutInputForAxis(new_vSize.x, new_vSize.x, 1, 0);
		base.SetLayoutInputForAxis(new_vSize.y, new_vSize.y, 1, 1);
		
		//https://answers.unity.com/answers/1250895/view.html
		rectTransform.sizeDelta = new_vSize;

		SetDirty();
	}

	/// <summary>
	/// https://forum.unity.com/threads/hmm-whats-this---or-how-do-i-use-this-properly.681599/
	/// </summary>
	protected override void OnRectTransformDimensionsChange()
	{
		base.OnRectTransformDimensionsChange();
		SetDirty();
	}
}
