/*
 * Handles the in-game pause panel: on Start it shows the level selection button only in co-op, and
 * the objectives button only in story or other modes. Returning to the title screen goes through a
 * yes/no popup that may show the current slot's last save date. On yes it unpauses, hands Piku
 * back to its custom behavior and transitions to the title scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UI_MenuPanel_MainSinglePlayer : UI_MenuPanel
{
	const string warning_backMenu = "warning_backMenu";
	const string yes = "yes";
	const string no = "no";

	public SceneSO scene_titleScreen;
	public UI_PauseMenu_Popup popup;

	public GameObject button_lvlSelection;
	public GameObject button_objectives;
	
	public GameObject button_trophies;
	public TrophyViewer trophies;

	private bool allowLastSaveInfo;
	public GameObject GO_lastSave;
	public TMPro.TextMeshProUGUI text_lastSaveDate;

	public void LaunchTrophies ()
	{
		StartCoroutine(_LaunchTrophies());
	}

	/// <summary>
	/// The panel stays non-interactive until the trophy viewer coroutine finishes.
	/// </summary>
	private IEnumerator _LaunchTrophies()
	{
		canvasGroup.interactable = false;

		yield return trophies._Launch();

		canvasGroup.interactable = true;

		yield break;
	}

	public void CheckForTrophiesButton ()
	{
		button_trophies.SetActive(trophies.hasFoundAtLeastOneTrophy);
	}

	void Start ()
	{
		button_lvlSelection.SetActive(GameManager.CurrentPlayMode == PlayMode.COOP);
		button_objectives.SetActive(GameManager.CurrentPlayMode == PlayMode.STORY || GameManager.CurrentPlayMode == PlayMode.OTHER);
	}
	
	public void CheckForQuit ()
	{
		canvasGroup.interactable = false;

		StartCoroutine(_CheckForQuit());
	}

	IEnumerator _CheckForQuit()
	{
		canvasGroup.interactable = false;

		if(allowLastSaveInfo && GameManager.CurrentPlayMode != PlayMode.COOP && GameManager.CurrentSlot != null)
		{
			GO_lastSave.SetActive(true);
			text_lastSaveDate.text = GameManager.CurrentSlot.DateTime.ToString();
		}
		else
		{
			GO_lastSave.SetActive(false);
		}

		yield return popup._Launch(warning_backMenu, yes, no);

		// The save date is hidden once the popup closes, whatever the answer.
		GO_lastSave.SetActive(false);

		if(popup.lastChoice == 0)
		{
			PauseManager.S.Unpause();
			if(LevelSpecific.S && LevelSpecific.S.Piku)
			{
				LevelSpecific.S.Piku.CustomBehavior();
			}

			TransitionModule.S.SceneTransition_Smooth(scene_titleScreen.SceneName, dur: 1.3f);
		}
		else
		{
			canvasGroup.interactable = true;
		}
		yield break;
	}

	public void CloseMenu ()
	{
		PauseManager.S.Unpause();
	}
}
