/*
 * Lets the player cycle an antialiasing choice among 0, 2 and 4 and shows the value.
 * OnSelectionChanged raises OnValueChanged; ForceOption does not.
 */
using UnityEngine;
using TMPro;
using UnityEngine.Events;

public class UI_PauseMenu_Antialiasing : MonoBehaviour
{
	private static readonly int[] choices = {0, 2, 4};
	public TextMeshProUGUI text;
	private int currentIndex;

	public UnityEvent OnValueChanged;

	void RefreshValue (bool shouldRefresh = false)
	{
		text.text = choices[currentIndex].ToString();
		if(shouldRefresh)
		{
			if(OnValueChanged != null)
				OnValueChanged.Invoke();
		}
	}

	public int GetCurrentOption ()
	{
		return choices[currentIndex];
	}

	public void OnSelectionChanged (int dir)
	{
		currentIndex += dir;

		// Wraps around: index 2 plus 1 becomes 0, and index 0 minus 1 becomes 2.
		if(currentIndex < 0)
		{
			currentIndex = choices.Length - 1;
		}
		else if(currentIndex >= choices.Length)
		{
			currentIndex = 0;
		}

		
		RefreshValue(true);
	}

	public void ForceOption (int antialiasing)
	{
		bool found = false;
		for(int i = 0; i < choices.Length; i++)
		{
			if(antialiasing == choices[i])
			{
				currentIndex = i;
				found = true;
				break;
			}
		}

		// An unlisted value such as 8 falls back to index 2, the value 4, shown without raising
		// the event.
		if(!found)
		{
			currentIndex = 2; //Setting max anti-aliasing level
		}

		RefreshValue(false);
	}
}
