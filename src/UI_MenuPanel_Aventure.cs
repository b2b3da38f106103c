/*
 * Drives the adventure menu panel. It decides whether a save can be continued, shows or hides the
 * Continue button and picks which button gets focus, then starts a new game, continues, or opens
 * the trophy viewer. Starting over while progress exists first goes through a yes/no popup. The
 * panel's canvas group is made non-interactive during popups and scene transitions.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using Pikuniku.Persistence;

public class UI_MenuPanel_Aventure : UI_MenuPanel
{
	public UI_PauseMenu_Popup popup;
	private static string popup_newGameID = "warning_newGame";
	private static string popup_yesID = "yes";
	private static string popup_noID = "no";

	public SceneSO adventure_firstScene;

	private bool hasStartedAdventure;

	public GameObject button_continue;
	public GameObject button_newGame;

	private bool hasCheckedForAdventure;
	
	public void CheckMainStory ()
	{
		if(!hasCheckedForAdventure)
		{
			// Read only on the first call and then cached. An adventure counts as started when any
			// save slot exists, the current slot has a last scene and its story index is not
			// negative.
			hasStartedAdventure = Slot.GetAvailableSlots().Count > 0 &&
				!string.IsNullOrEmpty(SlotManager.S.currentSlot.LastScene) &&
				SlotManager.S.currentSlot.MainStoryIndex >= 0 ;

			hasCheckedForAdventure = true;
		}
		
		if(!hasStartedAdventure)
		{
			button_continue.SetActive(false);

			toSelectFirst = button_newGame;
		}
		else
		{
			button_continue.SetActive(true);

			toSelectFirst = button_continue;
		}
	}

	/// <summary>
	/// Using warning pop-up if progress had already been made
	/// </summary>
	public void ConfirmNewGame ()
	{
		if(hasStartedAdventure)
		{
			StartCoroutine(_ConfirmNewGame());
		}
		else
			StartNewGame();
	}

	IEnumerator _ConfirmNewGame ()
	{
		canvasGroup.interactable = false;

		yield return popup._Launch(popup_newGameID, popup_yesID, popup_noID);

		// Choice 0 is the first option passed to the popup, the yes text.
		if(popup.lastChoice == 0)
		{
			StartNewGame();
		}
		else
		{
			canvasGroup.interactable = true;
		}
		yield break;
	}

	public void StartNewGame ()
	{
		canvasGroup.interactable = false;

		SlotManager.S.currentSlot.Delete();
		TrophiesManager.S.ResetAll();

		GameManager.ComingFromTitleScreen = true;
		TransitionModule.S.SceneTransition_Smooth(adventure_firstScene.SceneName, dur: 1.3f);
	}

	public void ContinueGame ()
	{
		canvasGroup.interactable = false;

		GameManager.ComingFromTitleScreen = true;
		TransitionModule.S.SceneTransition_Smooth(SlotManager.S.currentSlot.LastScene, dur: 1.3f);
	}

	public TrophyViewer trophyViewer;

	public void LaunchTrophies ()
	{
		StartCoroutine(_LaunchTrophies());
	}

	private IEnumerator _LaunchTrophies()
	{
		canvasGroup.interactable = false;

		yield return trophyViewer._Launch();

		canvasGroup.interactable = true;

		yield break;
	}
}
