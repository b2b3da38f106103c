/*
 * Scrolls the bar so the selected cell sits at the origin. ScrollToCell moves the selection to the
 * new cell and starts a 0.3 s EaseOutQuart tween of the bar's x to minus that cell's x. Update
 * runs the tween and disables itself when it ends.
 */
using UnityEngine;

public class TrophyViewer_ScrollingBar : MonoBehaviour
{
	public RectTransform selfRect;
	public TrophyViewer_Cell[] cells;

	public int currentlySelected;

	private float scrollDuration = 0.3f;
	private float previousPosition;
	private float nextPosition;

	private float currentTime; 
	private Vector2 currentPosition = Vector2.zero;

	public void ScrollToCell(int index)
	{
		// The old cell is unselected first; before any scroll, currentlySelected is 0.
		cells[currentlySelected].Unselect();
		
		currentlySelected = index;

		cells[currentlySelected].Select();

		// Starts from the bar's current position, so a new scroll started mid-tween continues from
		// wherever the bar is.
		previousPosition = currentPosition.x;
		nextPosition = -cells[currentlySelected].selfTransform.anchoredPosition.x;
		
		currentTime = 0;
		enabled = true;
	}
	
	void Update()
	{
		float factor = currentTime / scrollDuration;

		if (factor >= 1)
		{
			factor = 1;
			enabled = false;
		}
		else
		{
			currentTime += Time.unscaledDeltaTime;
		}

		currentPosition.x = Mathf.Lerp(previousPosition, nextPosition, EasingFunction.EaseOutQuart(0, 1, factor));

		selfRect.anchoredPosition = currentPosition;

	}
}
