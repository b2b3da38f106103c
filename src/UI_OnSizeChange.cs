/*
 * Keeps target sized to master's sizeDelta plus padding, updating when this object's rect changes
 * or inspector values are edited.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UI_OnSizeChange : MonoBehaviour
{
	public RectTransform master;
	public RectTransform target;
	public Vector2 padding = Vector2.zero;

	private void OnRectTransformDimensionsChange()
	{
		UpdateSize();
	}

	private void OnValidate()
	{
		UpdateSize();
	}

	private void UpdateSize()
	{
		if(!target)
			return;
		target.sizeDelta = master.sizeDelta + padding;
	}
}
