/*
 * Runs a settings editing session: OpenSettingsSession snapshots the persisted values into the
 * old_* fields and pushes them into the widgets, while the tmp_* properties read the widgets live.
 * Each edit calls CheckForModifications, which compares tmp_* with old_* and shows the Apply
 * button when they differ. ApplySettings writes the tmp_* values to Persistence, applies graphics,
 * saves and takes a fresh snapshot. Leaving or opening the credits with unapplied edits first
 * shows a confirmation popup and, on yes, resets the widgets to the snapshot. Window mode, vsync,
 * resolution and anti-aliasing are handled only in the keyboard input context.
 */
using UnityEngine.UI;
using UnityEngine;
using Rewired;
using Pikuniku;
using Pikuniku.Persistence;

public class UI_MenuPanel_Settings : UI_MenuPanel {
	/// <summary>
	/// Text keys handed to popup._Launch for the unapplied-changes prompt and its two buttons.
	/// </summary>
	private const string warning_apply = "warning_didntApply";
	private const string popup_yes = "yes";
	private const string popup_no = "no";


	public UI_PauseMenu_Popup popup;

	public Slider Slider_Music;
	public Slider Slider_SFX;
	public UI_PauseMenu_TextOptions LanguageOptions;
	public Vector2 previousResolution;
	public Resolution[] resolutionsList;
	public string[] resolutionsStrings;

	/// <summary>
	/// Snapshot of the last applied values, refreshed by RetrieveFromPersistence; CheckForChanges
	/// compares the tmp_* widget reads against these.
	/// </summary>
	private float old_volumeMusic = 1.0f;
	private float old_volumeSFX = 1.0f;

	private languageEnum old_language;
	private bool old_screenshake;
	private bool old_rumble;
	private bool old_vsync;
	private bool old_fullscreen;
	private UnityEngine.Vector2Int old_resolution;
	private int old_antialiasing = 4;

	//tempOptions
	private bool tmp_screenshake {get{return button_screenshake.currentChoice;}}
	private bool tmp_rumble {get{return button_rumble.currentChoice;}}
	private languageEnum tmp_language {get{return LanguageOptions.GetCurrentOptionID();}}
	/// <summary>
	/// Each tmp_* property reads its widget on every access, so comparisons always reflect the
	/// current widget state.
	/// </summary>
	private float tmp_volumeMusic {get{return Slider_Music.value;}}
	private float tmp_volumeSFX {get{return Slider_SFX.value;}}

	private bool tmp_vSync {get{return button_vsync.currentChoice;}}
	private bool tmp_fullScreen {get{return button_fullscreen.currentChoice;}}
	private UnityEngine.Vector2Int tmp_resolution {get{return button_resolutions.GetCurrentOption();}}
	private int tmp_antialiasing {get{return button_antialiasing.GetCurrentOption();}}

	public GameObject ApplyButton; 
	public AudioSource AS_SFX; 
	public AudioSource AS_MUSIC; 
	public UI_PunchScale punch_MUSIC_left;
	public UI_PunchScale punch_MUSIC_right;
	public UI_PunchScale punch_SFX_left;
	public UI_PunchScale punch_SFX_right;
	public UI_ScrollView scrollView;
	public UI_PauseMenu_BoolButton button_fullscreen;
	public UI_PauseMenu_BoolButton button_vsync;
	public UI_PauseMenu_BoolButton button_rumble;
	public UI_PauseMenu_BoolButton button_screenshake;
	public UI_PauseMenu_ResOptions button_resolutions;
	public UI_PauseMenu_Antialiasing button_antialiasing;

    public GameObject[] toDisableOnSwitch;

	public GameObject button_back;

    public SceneSO scene_credits;

	private bool hasBeenModified = false;

	public SFX_Object SFX_OnApply;

	public SavingParameters SaveParams_Settings;

	/// <summary>
	/// Last slider values seen by the volume handlers, used to pick the punch direction and to
	/// ignore callbacks that bring no change.
	/// </summary>
	public float tempVolume_Music = 1.0f;
	public float tempVolume_SFX = 1.0f;
	
	void Start()
	{
        // On Switch, the listed objects are hidden once at start.
        if (GameManager.CurrentPlatform == RuntimePlatform.Switch)
        {
            for (int i = 0; i < toDisableOnSwitch.Length; i++)
            {
                toDisableOnSwitch[i].SetActive(false);
            }

        }
	}

	public void OpenSettingsSession()
	{
		hasBeenModified = false;

		// The resolution list must be filled before RetrieveFromPersistence, which reads the
		// selected resolution from button_resolutions.
		if(GameManager.CurrentInputContext == InputContext.KEYBOARD){
			button_resolutions.PopulateList();
			button_resolutions.SelectCurrentScreenResolution();
		}

		RetrieveFromPersistence();
		SyncButtonsToPreviousValues();
	}

	private void RetrieveFromPersistence()
	{
		old_volumeMusic = tempVolume_Music = Persistence.Settings.S.Volume_Music;
		old_volumeSFX = tempVolume_SFX = Persistence.Settings.S.Volume_SFX;
		old_language = Persistence.Settings.S.Language;
		old_screenshake = Persistence.Settings.S.allowScreenshake;
		old_rumble = Persistence.Settings.S.allowRumble;

		if(GameManager.CurrentInputContext == InputContext.KEYBOARD)
		{
			// In the keyboard context the live window state is copied into Persistence as well as
			// into the snapshot; vsync counts as on only when vSyncCount is exactly 1.
			old_fullscreen = Persistence.Settings.S.isFullscreen = Screen.fullScreen;
			old_vsync = Persistence.Settings.S.allowVsync = QualitySettings.vSyncCount==1;
			old_resolution = Persistence.Settings.S.resolution = button_resolutions.GetCurrentOption();
			old_antialiasing = Persistence.Settings.S.antialiasing = QualitySettings.antiAliasing;
		}
	}

	private void SyncButtonsToPreviousValues()
	{ //sync buttons to the last applied settings
		LanguageOptions.ForceCurrentlySelected(old_language);
		button_screenshake.SetOption(old_screenshake,false);
		button_rumble.SetOption(old_rumble,false);

		// tempVolume_Music is assigned before the slider, so a value-changed handler that calls
		// UpdateVolume_Music sees equal values and returns without punching or playing sound.
		Slider_Music.value = tempVolume_Music = old_volumeMusic;  
		Slider_SFX.value = tempVolume_SFX = old_volumeSFX;  

		if(GameManager.CurrentInputContext == InputContext.KEYBOARD)
		{
			button_vsync.SetOption(old_vsync,false);
			button_fullscreen.SetOption(old_fullscreen,false);
			//update screen settings
			button_resolutions.SelectCurrentScreenResolution();
			
			button_antialiasing.ForceOption(old_antialiasing);
		}
	}
	
	/// <summary>
	/// Returns on the first difference. Volumes compare as exact floats, so any slider movement
	/// that does not come back to the same value counts as a change.
	/// </summary>
	private bool CheckForChanges()
	{
		//Check change of setting
		if(this.tmp_language != this.old_language)
		return true;
		if(this.tmp_rumble != this.old_rumble)
		return true;
		if(this.tmp_screenshake != this.old_screenshake)
		return true;
		if(this.tmp_volumeMusic != this.old_volumeMusic)
		return true;
		if(this.tmp_volumeSFX != this.old_volumeSFX)
		return true;
		

		if(GameManager.CurrentInputContext == InputContext.KEYBOARD)
		{
			if(this.tmp_vSync != this.old_vsync)
			return true;
			if(this.tmp_fullScreen != this.old_fullscreen)
			return true;
			if(this.tmp_resolution != this.old_resolution)
			return true;

			if(this.tmp_antialiasing != this.old_antialiasing)
			return true;
		}

		return false;
	}
	
	public void CloseSettingsSession()
	{
		//cancel modifying session
		hasBeenModified = false;

		// Volume previews made with the sliders are discarded by pushing the persisted volumes
		// back to the sound system.
		GameManager.SoundSystem.SetSFXVolume(Persistence.Settings.S.Volume_SFX, 0.0f);
		GameManager.SoundSystem.SetMusic_FullVolume(Persistence.Settings.S.Volume_Music, 0.0f);
	}

    public void CheckForApply()
    {
        //If nothing changed, return to previous panel
        if (!hasBeenModified)
        {
            manager.SwitchToPanelFromBack(this);
        }
        else
        {
            StartCoroutine(_CheckForApply());
        }
    }

    System.Collections.IEnumerator _CheckForApply()
    {
        // Making the group non-interactable also stops PanelUpdate's back handling and
        // CustomPanelUpdate's apply shortcut while the popup is open.
        this.canvasGroup.interactable = false;
        yield return popup._Launch(warning_apply, popup_yes, popup_no);
        // Choice 0 is yes: the edits are dropped by resetting the widgets to the snapshot, and
        // selection is cleared before switching panels.
        if (popup.lastChoice == 0)
        {
            //yes button has been selected
            this.canvasGroup.interactable = true;
            UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);

            SyncButtonsToPreviousValues();
            manager.SwitchToPanelFromBack(this);
        }
        else
        {
            //user cancelled, return to settings menu
            this.canvasGroup.interactable = true;
        }
    }

    public void CheckForCredits()
    {
        //If nothing changed, go straight to the credits
        if (!hasBeenModified)
        {
            this.canvasGroup.interactable = false;
            TransitionModule.S.SceneTransition_Smooth( scene_credits, true, TransitionType.PRETTY_LITTLE_CIRCLES);
        }
        else
        {
            StartCoroutine(_CheckForCredits());
        }
    }

    System.Collections.IEnumerator _CheckForCredits()
    {
        this.canvasGroup.interactable = false;
        yield return popup._Launch(warning_apply, popup_yes, popup_no);
        if (popup.lastChoice == 0)
        {
            //yes button has been selected
            this.canvasGroup.interactable = false;
            UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);

            SyncButtonsToPreviousValues();
            TransitionModule.S.SceneTransition_Smooth( scene_credits, true, TransitionType.PRETTY_LITTLE_CIRCLES);
        }
        else
        {
            //user cancelled, return to settings menu
            this.canvasGroup.interactable = true;
        }
    }

	public void UpdateVolume_Music()
	{
		if(Slider_Music.value == tempVolume_Music)
		return;

		// Moving the slider down punches the left arrow and moving it up punches the right; for
		// example 0.5 to 0.4 punches left. The preview clip then restarts from the beginning at
		// the new volume.
		if(Slider_Music.value < tempVolume_Music)
		punch_MUSIC_left.Punch();
		else if(Slider_Music.value > tempVolume_Music)
		punch_MUSIC_right.Punch();
		tempVolume_Music = Slider_Music.value;

		// Only the sound system changes here; Persistence keeps the old volume until
		// ApplySettings, and CloseSettingsSession restores it.
		GameManager.SoundSystem.SetMusic_FullVolume(tempVolume_Music);
		AS_MUSIC.time = 0;
		AS_MUSIC.Play();

		CheckForModifications();
	}

	public void UpdateVolume_SFX()
	{
		if(Slider_SFX.value == tempVolume_SFX)
		return;

		if(Slider_SFX.value < tempVolume_SFX)
		punch_SFX_left.Punch();
		else if(Slider_SFX.value > tempVolume_SFX)
		punch_SFX_right.Punch();
		tempVolume_SFX = Slider_SFX.value;

		GameManager.SoundSystem.SetSFXVolume(tempVolume_SFX);
		AS_SFX.time = 0;
		AS_SFX.Play();

		CheckForModifications();
	}

	public void UpdateLanguage()
	{
		CheckForModifications();
	}

	public void CheckForModifications()
	{
		//check if should show check mark
		hasBeenModified = CheckForChanges();
		// The Apply button is shown exactly while some setting differs from the snapshot.
		ApplyButton.SetActive(hasBeenModified);
	}

	/// <summary>
	/// Applies in a fixed order: write each tmp_* value to Persistence, switch language, apply
	/// graphics, save, then re-snapshot. A change of window size or mode does not take effect at
	/// once, so that case defers the re-snapshot to _WaitForWeirdChanges.
	/// </summary>
	public void ApplySettings()
	{
		bool unexpectedChange = false;
		//Apply changes

		//Audio
		{
			Persistence.Settings.S.Volume_Music = tmp_volumeMusic;
			Persistence.Settings.S.Volume_SFX = tmp_volumeSFX;
		}

		//Language
		{
			GameManager.SwitchLanguage(tmp_language);
		}

		//Controls
		{
			Persistence.Settings.S.allowRumble = tmp_rumble;
			Persistence.Settings.S.allowScreenshake = tmp_screenshake;
		}

		//Graphics
		{
			if(GameManager.CurrentInputContext == InputContext.KEYBOARD)
			{
				Persistence.Settings.S.isFullscreen = tmp_fullScreen;
				Persistence.Settings.S.allowVsync = tmp_vSync;
				Persistence.Settings.S.resolution = tmp_resolution;
				Persistence.Settings.S.antialiasing = tmp_antialiasing;

				//instantly applies
				QualitySettings.vSyncCount = Persistence.Settings.S.allowVsync?1:0;
				QualitySettings.antiAliasing = Persistence.Settings.S.antialiasing;

				if(QualitySettings.vSyncCount == 0)
				Application.targetFrameRate = 60;

				//Screen parameters have changes
				if( Screen.fullScreen != Persistence.Settings.S.isFullscreen
					|| Screen.width != Persistence.Settings.S.resolution.x
					|| Screen.height != Persistence.Settings.S.resolution.y)
				{
					Screen.SetResolution(tmp_resolution.x,tmp_resolution.y, Persistence.Settings.S.isFullscreen);
					unexpectedChange = true;
				}
			}
		}
		SaveSettings();
		this.hasBeenModified = false;

		if(!unexpectedChange)
		{
			RetrieveFromPersistence();
			SyncButtonsToPreviousValues();
			UI_ButtonSound.selectIsMuted = true;
			// The Apply button is hidden next, so a selection on it moves to the back button
			// first.
			if(UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject == ApplyButton)
			UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(button_back);
			ApplyButton.SetActive(false);
			GameManager.SoundSystem.PlayUI_SFX( SFX_OnApply, 1.0f);
		}
		else
		{
			//wait until the new screen settings are actually in effect
			StartCoroutine(_WaitForWeirdChanges());
		}
	}
	
	System.Collections.IEnumerator _WaitForWeirdChanges()
	{
		ApplyButton.SetActive(false);
		canvasGroup.interactable = false;
		// After two frames, the screen is polled for up to 5 seconds of unscaled time until mode
		// and size match the persisted values; on timeout the code carries on anyway.
		yield return null;
		yield return null;
		float maxTime = Time.unscaledTime + 5.0f;
		while(Time.unscaledTime < maxTime)
		{
			if(Screen.fullScreen == Persistence.Settings.S.isFullscreen
				&& Screen.width == Persistence.Settings.S.resolution.x
				&& Screen.height == Persistence.Settings.S.resolution.y)
			break;
			
			yield return null;
		}
		// The scroll view re-targets its last target once the screen has changed size.
		scrollView.TargetChange(scrollView.lastTarget);

		canvasGroup.interactable = true;
		//Reset framerate to avoid cap
		yield return null;
		// Vsync and the 60 fps cap are applied again after the screen change.
		QualitySettings.vSyncCount = Persistence.Settings.S.allowVsync?1:0;
		if(QualitySettings.vSyncCount == 0)
		Application.targetFrameRate = 60;

		// The resolution list is rebuilt for the new screen before the snapshot reads the current
		// option from it.
		button_resolutions.PopulateList();
		button_resolutions.SelectCurrentScreenResolution();

		RetrieveFromPersistence();
		SyncButtonsToPreviousValues();
		UI_ButtonSound.selectIsMuted = true;
		if(UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject == ApplyButton)
		UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(button_back);
		GameManager.SoundSystem.PlayUI_SFX( SFX_OnApply, 1.0f);

	}

    void ShowApplyButton()
    {
        ApplyButton.SetActive(true);
    }

	public void SaveSettings()
	{
		Pikuniku.Persistence.SlotManager.S.Save(SaveParams_Settings, useConsole:true);
	}

	#region update
	/// <summary>
	/// Called from PanelUpdate before the back check; the Rewired Sorting input applies settings,
	/// but only while the panel is interactable and something differs from the snapshot.
	/// </summary>
	public override void CustomPanelUpdate()
	{	
		if(canvasGroup.interactable == false)
		return;

		if(!hasBeenModified)
		return;

		if(PlayerManager.S.GetPlayer(0).GetRewiredPlayer().GetButtonDown((int)PlayerInput.Inputs.Sorting))
		{
			ApplySettings();
		}
	}

	#endregion
}
