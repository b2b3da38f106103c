/*
 * Asset holding the ordered list of story segments and the dialogue source that turns their
 * localization IDs into text.
 */
using System.Collections.Generic;
using UnityEngine;

public class MainStory_SO : ScriptableObject
{
	public staticDialSO DS;

	public List<MainStory_Segment> Segments = new List<MainStory_Segment>();

	public string GetLocalizedID(int index)
	{
		if (!Segments[index].KeepPreviousName)
		{
			return Segments[index].LocalizationID;
		}
		// Walks backward to the nearest segment that has its own name. If segments 3 and 4 keep
		// the previous name, index 4 returns segment 2's ID; it returns null if no such segment
		// exists.
		for (int num = index - 1; num >= 0; num--)
		{
			if (!Segments[num].KeepPreviousName)
			{
				return Segments[num].LocalizationID;
			}
		}
		return null;
	}

	public string GetLocalizedName(int index, languageEnum language)
	{
		if (index < 0)
		{
			return "Index is too low!";
		}
		if (index > Segments.Count - 1)
		{
			return "Index is too high!";
		}
		return DS.GetString(GetLocalizedID(index), language);
	}

	public string GetDebugName(int index)
	{
		if (index >= Segments.Count)
		{
			return "Index is too high!";
		}
		if (index < 0)
		{
			return "Index is too low!";
		}
		return Segments[index].Name;
	}
}
