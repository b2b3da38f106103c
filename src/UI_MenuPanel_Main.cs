/*
 * Handles the main menu panel: it shows the trophies button only once a trophy has been found,
 * opens the trophy viewer, and asks through a yes/no popup before quitting the application. While
 * a popup or the viewer is open, the panel's canvas group is non-interactive. It is restored when
 * the viewer closes or the player declines.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UI_MenuPanel_Main : UI_MenuPanel
{
	const string warning_quit = "warning_quitGame";
	const string yes = "yes";
	const string no = "no";

	public GameObject button_quit;
	
	public GameObject button_Trophies;
	public TrophyViewer trophiesManager;

	public UI_PauseMenu_Popup popup;

	public void CheckForTrophiesButton ()
	{
		button_Trophies.SetActive(trophiesManager.hasFoundAtLeastOneTrophy);
	}

	public void LaunchTrophies ()
	{
		StartCoroutine(_LaunchTrophies());
	}

	private IEnumerator _LaunchTrophies()
	{
		canvasGroup.interactable = false;

		yield return trophiesManager._Launch();

		canvasGroup.interactable = true;

		yield break;
	}

	public void CheckForSwitchQuit ()
	{
	}
	
	public void CheckForQuit ()
	{
		canvasGroup.interactable = false;

		StartCoroutine(_CheckForQuit());
	}

	IEnumerator _CheckForQuit()
	{
		canvasGroup.interactable = false;

		yield return popup._Launch(warning_quit, yes, no);

		if(popup.lastChoice == 0)
		{
			Application.Quit();
		}
		else
		{
			canvasGroup.interactable = true;
		}
		yield break;
	}
}
