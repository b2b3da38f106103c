/*
 * Serializable data for one story segment. The constructor sets only name and color, so the other
 * fields keep their defaults.
 */
using UnityEngine;

[System.Serializable]
public class MainStory_Segment
{
	public int ID;

	public SceneSO TargetScene;

	public string Name = string.Empty;

	public string LocalizationID = string.Empty;

	public bool ShouldSave = true;

	public Color color = Color.white;

	public bool KeepPreviousName;

	public bool ShouldShowNotification = true;

	public MainStory_Segment(string Name, Color color)
	{
		this.Name = Name;
		this.color = color;
	}
}
