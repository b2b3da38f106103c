/*
 * Runs a menu of sliding panels as a state machine on unscaled time, so it animates while the game
 * is paused. SwitchToPanel places the next panel off-screen, locks interaction, fires the panels'
 * events and sets a transition state. Update then moves the panels each frame until
 * OnTransitionEnd makes the next panel current, interactable and focused, and returns to RESTING.
 * The title screen moves the old panel out and then the new one in; other menus slide both at
 * once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class UI_PauseMenu : MonoBehaviour
{
	public enum PauseMenu_State
	{
		RESTING,
		TRANSITION_TO_PANEL,
		TITLESCREEN_OUT,
		TITLESCREEN_APPEAR
	}

	public UI_MenuPanel firstPanel;
	[ReadOnly] public UI_MenuPanel currentPanel;
	
	public bool isTitleScreen;

	public bool StartWithScene = true;

	public UI_MenuPanel nextPanel;

	private float transition_duration = 0.45f;
	private float transition_currentTime;
	private int transition_direction = -1; //"1" if panel goes to right, "-1" if goes to left

	private Vector2 nextPanelPosOnStart;
	private Vector2 currentPanelPosOnEnd;
	private bool hasCurrentPanel;

	//Titlescreen
	public AudioSource titleScreen_music;
	
	public UI_PauseMenu_ControlsPopup controlsPopup;

	public SFX_Object SFX_OnMenuOpen;

	[ReadOnly] public PauseMenu_State currentState;
	
	public UI_TitleScreen_LogoFade logoFade;
	public Animator logo_animator;
	public GameObject logo_inputPrompt;
	public Transform logo_cameraNormalPosition;
	public Transform logo_cameraAnimationPosition;

	public SFX_Object SFX_OnBack;

	// Use this for initialization
	void Start ()
	{
		if(StartWithScene)
		{
			Launch();
		}

		// On a first visit the camera starts at the logo position, the same start point that
		// _LogoAnimation uses.
		if(isTitleScreen && GameManager.firstTimeOnTitleScreen)
		{
			LevelSpecific.S.PikuCam.InstantMove(logo_cameraAnimationPosition.position);
		}

		if(!isTitleScreen)
			GameManager.SoundSystem.PlayUI_SFX(SFX_OnMenuOpen);
		else
			ApplySettingsFromPersistence();
	}

	private void ApplySettingsFromPersistence()
	{
		//Applying antialiasing
		QualitySettings.antiAliasing = Pikuniku.Persistence.Settings.S.antialiasing;

		//Applying v-sync
		QualitySettings.vSyncCount = Pikuniku.Persistence.Settings.S.allowVsync ? 1 : 0;
		// With v-sync off, the frame rate is capped at 60 instead of being left to the platform
		// default.
		if(QualitySettings.vSyncCount == 0)
		{
			Application.targetFrameRate = 60;
		}
	}

	private bool appletRunning;

	public void LaunchFromTitleScreen()
	{
		// Only the first visit plays the logo animation, which ends by calling Launch itself.
		if(GameManager.firstTimeOnTitleScreen)
		{
			StartCoroutine(_LogoAnimation());
		}
		else
		{
			Launch();
		}
	}

	private IEnumerator _LogoAnimation()
	{
		EventSystem.current.SetSelectedGameObject(null);

		// Cleared at once so that a later entry goes straight to Launch.
		GameManager.firstTimeOnTitleScreen = false;

		LevelSpecific.S.PikuCam.InstantMove(logo_cameraAnimationPosition.position);

		logo_animator.SetTrigger("Show");

		yield return Yields.WaitFor2Secs;

		yield return Yields.WaitForASemiSec;

		logo_inputPrompt.SetActive(true);

		//Input
		if(GameManager.CurrentInputContext == GameManager.InputContext.KeyMouse)
		{
			// Waits for a key press or until player 0 has any active controller, then waits for a
			// key or button to be held.
			while(!Input.anyKeyDown && PlayerManager.S.GetPlayer(0).GetRewiredPlayer().controllers.GetLastActiveController() == null)
				yield return null;
			
			while(!Input.anyKey && !PlayerManager.S.GetPlayer(0).GetRewiredPlayer().controllers.GetLastActiveController().GetAnyButton())
				yield return null;

			// If a joystick was the last device used anywhere, it replaces player 0's joysticks,
			// and the true flag detaches it from other players, so player 0 uses the pad that was
			// just pressed.
			Rewired.Controller tmpController = Rewired.ReInput.controllers.GetLastActiveController(Rewired.ControllerType.Joystick);
			
			if(tmpController != null)
			{
				PlayerManager.S.GetPlayer(0).GetRewiredPlayer().controllers.ClearControllersOfType(Rewired.ControllerType.Joystick);
				PlayerManager.S.GetPlayer(0).GetRewiredPlayer().controllers.AddController(tmpController, true);
				PlayerManager.S.GetPlayer(0).RefreshActiveControllerInfo(tmpController);
				PlayerManager.S.OnControllerChangedForPlayer(0);
			}
		}
		else
		{
			//Make sure we press then
			while(PlayerManager.S.GetPlayer(0).GetRewiredPlayer().controllers.GetLastActiveController() == null)
				yield return null;
			
			while(!PlayerManager.S.GetPlayer(0).GetRewiredPlayer().controllers.GetLastActiveController().GetAnyButton())
				yield return null;
		}

		logo_inputPrompt.SetActive(false);
		logo_animator.SetTrigger("Hide");

		//Camera moving to game
		for(float t = 0; t < 1; t += Time.deltaTime)
		{
			LevelSpecific.S.PikuCam.camRig.position = Vector3.Lerp(logo_cameraAnimationPosition.position, logo_cameraNormalPosition.position, EasingFunction.EaseOutSine(0,1, t/1));
			yield return null;
		}
		// The loop stops just short of t = 1 after about one second of scaled time, so the exact
		// final camera position is set here.
		LevelSpecific.S.PikuCam.InstantMove(logo_cameraNormalPosition.position);

		Launch();
	}

	public void Launch()
	{
		EventSystem.current.SetSelectedGameObject(null);
		Open();

		if(isTitleScreen)
		{
			logoFade.enabled = true;
			titleScreen_music.Play();
		}
	}

	public void Open()
	{
		// A direction of -1 brings the first panel in from the left outside the title screen.
		SwitchToPanel(firstPanel, -1);
	}

	public void SwitchToPanelFromBack(UI_MenuPanel sourcePanel)
	{
		SwitchToPanel(sourcePanel.panelOnBack, sourcePanel.panelOnBack_position);
	}

	public void SwitchToPanel(UI_MenuPanel nextPanel)
	{
		SwitchToPanel(nextPanel, 1);
	}
	public void SwitchToPanel(UI_MenuPanel nextPanel, int direction = 1)
	{
		//necessary to avoid position glitch when opening menu with a click
		if(nextPanel == currentPanel)
			return;

		UI_ButtonSound.selectIsMuted = true; //Avoid to replay Select sound when auto selecting first button

		EventSystem.current.SetSelectedGameObject(null);
		if(nextPanel.OnPreEnableEvent != null)
			nextPanel.OnPreEnableEvent.Invoke();

		transition_currentTime = 0;
		this.nextPanel = nextPanel;
		// The next panel starts one panel width away: a width of 800 with direction 1 starts it at
		// x = 800 and slides it to 0, and direction -1 starts it at x = -800. The title screen
		// always starts it at +width.
		nextPanelPosOnStart.x = nextPanel.selfRect.sizeDelta.x;

		//Handling direction of next panel if is not title screen
		if(!isTitleScreen)
			nextPanelPosOnStart.x *= direction;

		nextPanelPosOnStart.y = 0;
		nextPanel.selfRect.anchoredPosition = nextPanelPosOnStart;
		nextPanel.selfCanvas.enabled = true;
		nextPanel.canvasGroup.interactable = false;

		// Unity's object-to-bool conversion makes this false when there is no current panel or it
		// has been destroyed.
		hasCurrentPanel = currentPanel;

		if(hasCurrentPanel)
		{
			GameManager.SoundSystem.PlayUI_SFX(SFX_OnBack);
			currentPanel.canvasGroup.interactable = false;
			// The outgoing panel moves by the incoming panel's width to the opposite side, so
			// direction 1 with a width of 800 ends it at x = -800. The whole vector is scaled, so
			// y is reset afterwards.
			currentPanelPosOnEnd.x = nextPanel.selfRect.sizeDelta.x;
			if(!isTitleScreen)
				currentPanelPosOnEnd *= -direction;
			currentPanelPosOnEnd.y = 0;

			if(currentPanel.OnDisableEvent != null)
				currentPanel.OnDisableEvent.Invoke();
		}

		if(!isTitleScreen)
			currentState = PauseMenu_State.TRANSITION_TO_PANEL;
		else
			currentState = hasCurrentPanel ?
				PauseMenu_State.TITLESCREEN_OUT :
				PauseMenu_State.TITLESCREEN_APPEAR;
		
		this.enabled = true;
	}

	// Update is called once per frame
	void Update ()
	{
		//Allow to recover from a lost state of menu interaction
		switch(currentState)
		{
			case PauseMenu_State.RESTING:
			{
				if(currentPanel)
					currentPanel.PanelUpdate();

				// appletRunning keeps to a single watcher coroutine while wfi runs.
				if(!appletRunning && PlayerManager.S.wfi.isRunning)
				{
					StartCoroutine(_LaunchAppletIfLostInMenu());
				}
			}
			break;

			default:
			{
				UpdateTransition(Time.unscaledDeltaTime);
			}
			break;
		}
	}

	private IEnumerator _LaunchAppletIfLostInMenu()
	{
		// Remembers whether the panel was interactable, so that the same value is restored after
		// wfi stops rather than forcing it on.
		bool wasInteractable = false;
		appletRunning = true;

		if(currentPanel)
		{
			wasInteractable = currentPanel.canvasGroup.interactable;
			currentPanel.canvasGroup.interactable = false;
		}
		{
			while (PlayerManager.S.wfi.isRunning) {
				yield return 0;
			}
		}
		if(currentPanel)
		{
			currentPanel.canvasGroup.interactable = wasInteractable;
		}

		appletRunning = false;
	}

	private void UpdateTransition(float timeStep)
	{
		if(isTitleScreen)
		{
			UpdateTransition_TitleScreen(timeStep);
		}
		else
		{
			UpdateTransition_Normal(timeStep);
		}
	}

	//Flair for titleScreen
	private void UpdateTransition_TitleScreen(float timeStep)
	{
		switch(currentState)
		{
			case PauseMenu_State.TITLESCREEN_OUT:
			{
				if(!hasCurrentPanel)
				{
					currentState = PauseMenu_State.TITLESCREEN_APPEAR;
					transition_currentTime = 0;
					return;
				}

				// Each title-screen phase lasts 0.35 × 0.45 = 0.1575 s. Time advances only while t
				// < 1, and t is read before advancing, so the frame that reaches 1 lands the panel
				// exactly.
				float t = (transition_currentTime / (transition_duration * 0.35f));
				if(t >= 1)
				{
					t = 1;
				}
				else
				{
					transition_currentTime += Time.unscaledDeltaTime;
				}

				currentPanel.selfRect.anchoredPosition = Vector2.LerpUnclamped(Vector2.zero, currentPanelPosOnEnd, EasingFunction.EaseInSine(0,1, t));

				if(t >= 1)
				{
					currentState = PauseMenu_State.TITLESCREEN_APPEAR;
					transition_currentTime = 0;
				}
			}
			break;

			case PauseMenu_State.TITLESCREEN_APPEAR:
			{
				float t = (transition_currentTime / (transition_duration * 0.35f));
				if(t >= 1)
				{
					t = 1;
				}
				else
				{
					transition_currentTime += Time.unscaledDeltaTime;
				}

				nextPanel.selfRect.anchoredPosition = Vector2.LerpUnclamped(nextPanelPosOnStart, Vector2.zero, EasingFunction.EaseOutSine(0,1, t));
				if(t >= 1)
				{
					OnTransitionEnd(nextPanel);
				}
			}
			break;
		}
	}

	private void UpdateTransition_Normal(float timeStep)
	{
		// Both panels slide together over 0.45 s with an overshooting ease; LerpUnclamped keeps
		// the overshoot past the end position instead of clipping it.
		float t = (transition_currentTime / transition_duration);
		if(t >= 1)
		{
			t = 1;
		}
		else
		{
			transition_currentTime += Time.unscaledDeltaTime;
		}

		nextPanel.selfRect.anchoredPosition = Vector2.LerpUnclamped(nextPanelPosOnStart, Vector2.zero, EasingFunction.EaseOutBack(0,1, t));
		if(hasCurrentPanel)
		{
			currentPanel.selfRect.anchoredPosition = Vector2.LerpUnclamped(Vector2.zero, currentPanelPosOnEnd, EasingFunction.EaseOutBack(0,1, t));
		}

		if(t >= 1)
		{
			OnTransitionEnd(nextPanel);
		}
	}

	private void OnTransitionEnd(UI_MenuPanel panel)
	{
		if(hasCurrentPanel)
		{
			// The old panel's canvas is turned off only now, after it has slid out.
			currentPanel.selfCanvas.enabled = false;
		}

		currentPanel = panel;
		currentPanel.canvasGroup.interactable = true;

		if(currentPanel.toSelectFirst)
		{
			// Both the first and the current selection are set, so controller navigation starts on
			// this panel's chosen button.
			EventSystem.current.firstSelectedGameObject = currentPanel.toSelectFirst;
			EventSystem.current.SetSelectedGameObject(currentPanel.toSelectFirst);
		}

		currentState = PauseMenu_State.RESTING;
	}

	public void LaunchControls ()
	{
		StartCoroutine(_LaunchControls());
	}

	IEnumerator _LaunchControls ()
	{
		currentPanel.canvasGroup.interactable = false;

		yield return controlsPopup._Launch();

		currentPanel.canvasGroup.interactable = true;
	}
}
