/*
 * Scene singleton that tracks main story progress, stored as an index in the current save slot.
 * StartNewSegment is the main entry point: it records the index, autosaves, shows the objective
 * notification and raises OnNewSegmentEvent. World music listens to that event between Start and
 * OnDestroy. The other members read segment data from MainStory_Obj for that index.
 */
using System;
using Pikuniku.Persistence;
using Sirenix.OdinInspector;
using UnityEngine;

public class MainStory_Manager : MonoBehaviour
{
	public static MainStory_Manager S;

	public MainStory_SO MainStory_Obj;

	public Action<int> OnNewSegmentEvent;

	private const string MainStoryTitle = "MainObjective";

	public bool ShowNotificationOnStart = true;

	public void Awake()
	{
		S = this;
		LoadOnAwake();
	}

	/// <summary>
	/// Reads and writes the save slot directly. A negative value means no segment, and index-based
	/// lookups need a value inside Segments.
	/// </summary>
	public int CurrentSegment
	{
		get
		{
			return GameManager.CurrentSlot.MainStoryIndex;
		}
		set
		{
			GameManager.CurrentSlot.MainStoryIndex = value;
		}
	}

	[Button(ButtonSizes.Medium)]
	public void LoadOnAwake()
	{
		CurrentSegment = GameManager.CurrentSlot.MainStoryIndex;
	}

	public void Start()
	{
		if (ShowNotificationOnStart && CurrentSegment >= 0 && CurrentSegment != 47)
		{
			ShowSegmentNotification(CurrentSegment);
		}
		OnNewSegmentEvent += GameManager.SoundSystem.WorldMusic.SetSettings;
	}

	public void OnDestroy()
	{
		OnNewSegmentEvent -= GameManager.SoundSystem.WorldMusic.SetSettings;
	}

	private MainStory_Segment GetCurrentSegment()
	{
		return MainStory_Obj.Segments[CurrentSegment];
	}

	public string GetSegmentLocalizedName(int SegmentIndex, languageEnum language)
	{
		return MainStory_Obj.GetLocalizedName(SegmentIndex, language);
	}

	public string GetCurrentSegmentLocalizationID()
	{
		return MainStory_Obj.GetLocalizedID(CurrentSegment);
	}

	public SceneSO GetCurrentSceneTarget()
	{
		if (MainStory_Obj.Segments[CurrentSegment].TargetScene != null)
		{
			return MainStory_Obj.Segments[CurrentSegment].TargetScene;
		}
		return null;
	}

	/// <summary>
	/// Negative indices skip the save and the notification but still raise OnNewSegmentEvent.
	/// </summary>
	public void StartNewSegment(int NewSegmentIndex, bool ShowNotification = true, bool autosave = true)
	{
		CurrentSegment = NewSegmentIndex;
		if (CurrentSegment > -1 && autosave)
		{
			LaunchRuntimeSave(NewSegmentIndex);
		}
		if (ShowNotification && CurrentSegment > -1 && MainStory_Obj.Segments[CurrentSegment].ShouldShowNotification)
		{
			ShowSegmentNotification(NewSegmentIndex);
		}
		if (OnNewSegmentEvent != null)
		{
			OnNewSegmentEvent(NewSegmentIndex);
		}
	}

	public void ShowSegmentNotification(int SegmentIndex)
	{
		NotificationsManager.S.AddNotification("MainObjective", MainStory_Obj.GetLocalizedID(SegmentIndex), MainStory_Obj.DS);
	}

	/// <summary>
	/// Story order is linear: every segment below the current index counts as done.
	/// </summary>
	public bool IsDone(int SegmentIndex)
	{
		return CurrentSegment > SegmentIndex;
	}

	public bool IsCurrent(int SegmentIndex)
	{
		return CurrentSegment == SegmentIndex;
	}

	public void Save()
	{
		GameManager.CurrentSlot.MainStoryIndex = CurrentSegment;
	}

	public void LaunchRuntimeSave(int segmentToSave)
	{
		GameManager.CurrentSlot.MainStoryIndex = segmentToSave;
		// The index is written before saving so that the saved slot includes it.
		SlotManager.S.Save(LevelSpecific.S.Save_AtRuntime, true);
	}
}
