/*
 * One numbered cell of the trophy scrolling bar. Setup chooses which number and icons show for a
 * trophy state, and Select and Unselect start a scale tween between 0.7 and 1 that Update drives
 * with unscaled time. The component enables itself to animate and disables itself once the scale
 * reaches either end.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Pikuniku.Persistence;
public class TrophyViewer_Cell : MonoBehaviour
{
	public Image img_notViewed;
	public Image img_notDiscovered;
	public RectTransform selfTransform;
	public TextMeshProUGUI text_index;

	private static Vector3 scale_selected = new Vector3(1, 1, 1);
	private static Vector3 scale_unselected = new Vector3(0.7f, 0.7f, 0.7f);

	private static float scaleDuration = 0.2f;

	/// <summary>
	/// Elapsed tween time: it rises toward scaleDuration while selected and falls toward 0 while
	/// unselected.
	/// </summary>
	private float scaleCurrentTime;

	[ReadOnly]
	public bool isSelected;

	public void Setup(int index, TrophyState state)
	{
		text_index.SetText(index.ToString());
		
		// A state of None hides the number and the not-viewed image and shows only the
		// not-discovered image.
		if (state == TrophyState.None)
		{
			text_index.enabled = false;
			img_notViewed.enabled = false;

			img_notDiscovered.enabled = true;
		}
		else
		{
			text_index.enabled = true;
			img_notDiscovered.enabled = false;
			
			// The not-viewed image shows only for Collected, and Select hides it.
			img_notViewed.enabled = state == TrophyState.Collected;
		}
	}

	public void Select()
	{
		img_notViewed.enabled = false;
		isSelected = true;
		enabled = true;
	}

	public void Unselect()
	{
		isSelected = false;
		enabled = true;
	}

	void Update()
	{
		// For example, after 0.1 s selected the factor is 0.5, giving a scale of 0.85.
		float factor = scaleCurrentTime / scaleDuration;

		if (isSelected)
		{
			if (factor >= 1)
			{
				factor = 1;
				enabled = false;
			}
			else
			{
				scaleCurrentTime += Time.unscaledDeltaTime;
			}
		}
		else
		{
			if (factor <= 0)
			{
				factor = 0;
				enabled = false;
			}
			else
			{
				scaleCurrentTime -= Time.unscaledDeltaTime;
			}
		}

		selfTransform.localScale = Vector3.LerpUnclamped(scale_unselected, scale_selected, factor);
	}
}
