/*
 * Fills objective cells once from the main story and the in-progress quests, puts a player icon on
 * the map point whose scenes include the current scene, and moves a rotating flag to the target
 * scene of whichever capsule is selected. Capsule index 0 is the main story and index n is quest
 * n-1, the same order Setup uses for the side-quest cells.
 */
using UnityEngine;
using Pikuniku.Quest;
using UnityEngine.UI;
using System.Linq;

public class UI_MenuPanel_Objectives : UI_MenuPanel {
	[System.Serializable]
	public class MapPoint {
		public SceneSO[] scenes;
		public RectTransform point;
		/// <summary>
		/// Name match is ordinal and case-sensitive; the SceneSO overload compares references with
		/// Unity's == operator.
		/// </summary>
		public bool FitScene(string sceneName)
		{
			for(int i =0; i < scenes.Length; i++)
			{
				if(string.Equals(scenes[i].SceneName, sceneName))
				return true;
			}
			return false;
		}
		public bool FitScene(SceneSO scene)
		{
			for(int i =0; i < scenes.Length; i++)
			{
				if(scenes[i] == scene)
				return true;
			}
			return false;
		}
	}
	
	[System.Serializable]
	public class ObjectiveCell {
		public GameObject go;
		public AutoText_UI autoText_Title;
		public AutoText_UI autoTexte_Description;
	}

	public RectTransform icon_Piku_rectTransform;
	public Image icon_Piku_img;
	public RectTransform icon_flag_rectTransform;
	public Image icon_flag_img;

	public UI_ConstantRotation flagRotation;

	public MapPoint[] mapPoints;

	public ObjectiveCell cell_mainObj;
	public ObjectiveCell[] cell_sideQuests;

	private bool hasBeenSetup = false;

	public void Setup()
	{
		// Runs once per instance: later calls return here, so the cells show the quest state from
		// the first call.
		if(hasBeenSetup)
		return;

		hasBeenSetup = true;

		//Fills in data
		{ //Main story
			cell_mainObj.autoTexte_Description.SetTextID(MainStory_Manager.S.GetCurrentSegmentLocalizationID());
		}
		
		{ //Quests
			for(int i =0; i < cell_sideQuests.Length; i++)
			{
				// Cells past the number of in-progress quests are hidden: with 3 cells and 1
				// quest, cell 0 is filled and cells 1 and 2 are hidden, and quests beyond the cell
				// count get no cell.
				if(i >= QuestManager.S.InProgress.Count)
				{
					cell_sideQuests[i].go.SetActive(false);
				}
				else
				{
					cell_sideQuests[i].autoText_Title.SetTextID(QuestManager.S.InProgress[i].GetLocalizationID());
					cell_sideQuests[i].autoTexte_Description.SetTextID(QuestManager.S.InProgress[i].LastStartedTask.GetLocalizationID());
					cell_sideQuests[i].go.SetActive(true);
				}
			}
		}

		//cursors
		SetCursor_Piku(LevelSpecific.S.SceneAsset);
	}
	

	private void SetCursor_Piku(SceneSO scene)
	{
		if(scene == null)
		{
			icon_Piku_img.enabled = false;
			return;
		}

		// The first map point listing the scene wins; no match, like a null scene, hides the icon.
		for(int i =0; i < mapPoints.Length; i++)
		{
			if(mapPoints[i].FitScene(scene))
			{
				icon_Piku_img.enabled = true;
				icon_Piku_rectTransform.anchoredPosition = mapPoints[i].point.anchoredPosition;
				return;
			}
		}
		icon_Piku_img.enabled = false;
	}

	private void SetCursor_Flag(Task task)
	{
		if(!task.hasTargetScene)
		{
			icon_flag_img.enabled = false;
			flagRotation.enabled = false;
			return;
		}
	
		for(int i =0; i < mapPoints.Length; i++)
		{
			if(mapPoints[i].FitScene(task.TargetScene))
			{
				icon_flag_img.enabled = true;
				icon_flag_rectTransform.anchoredPosition = mapPoints[i].point.anchoredPosition;
				flagRotation.enabled = true;
				return;
			}
		}
		icon_flag_img.enabled = false;
		flagRotation.enabled = false;
	}

	private void SetCursor_Flag_MainStory()
	{
		if(!MainStory_Manager.S.GetCurrentSceneTarget())
		{
			icon_flag_img.enabled = false;
			flagRotation.enabled = false;
			return;
		}
	
		for(int i =0; i < mapPoints.Length; i++)
		{
			if(mapPoints[i].FitScene(MainStory_Manager.S.GetCurrentSceneTarget()))
			{
				icon_flag_img.enabled = true;
				icon_flag_rectTransform.anchoredPosition = mapPoints[i].point.anchoredPosition;
				flagRotation.enabled = true;
				return;
			}
		}
		icon_flag_img.enabled = false;
		flagRotation.enabled = false;
	}


	public void OnCapsuleSelected(int index)
	{
		if(index == 0)
		{ //main story
			SetCursor_Flag_MainStory();
		}
		else
		{ //Quests
			// index-1 lines up with InProgress order: capsule 2 shows the flag for InProgress[1],
			// the quest filled into cell_sideQuests[1].
			SetCursor_Flag(QuestManager.S.InProgress[index-1].LastStartedTask);
		}
	}

	public void OnClose()
	{
		flagRotation.enabled = false;
	}
	
}
