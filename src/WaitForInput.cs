/*
 * Runs a popup that binds physical controllers to player slots. The single-player flow lets player
 * 0 switch to whichever joystick or keyboard is pressed. The multiplayer flow gives player 0 a
 * device and then gives player 1 a device no player holds. Both launch methods start a coroutine
 * only when none is running; otherwise they raise shouldReset through Interrupt. Each coroutine
 * waits out any closing animation and, when launched from pause, the pause itself, and returns
 * early if a scene transition is playing. It then scales the window in, polls input once per
 * frame, and scales the window out, with isRunning, isClosing and GameManager.OpenedMenu marking
 * that lifetime.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using Rewired;
using Sirenix.OdinInspector;

public class WaitForInput : MonoBehaviour 
{
    /// <summary>
    /// Which device icon a player column shows; NONE maps to the head animation.
    /// </summary>
    public enum ControlType { NONE, KEYBOARD, GAMEPAD }

    private const string DIAL_WAITFORINPUTS = "pressAny"; // Dialogue id
    private const string DIAL_OK = "ok";
    /// <summary>
    /// Title ids: the single-player flow shows DIAL_SINGLE and the multiplayer flow shows
    /// DIAL_COOP, both through autoText_title.SetTextID.
    /// </summary>
    private const string DIAL_SINGLE = "settings_configureControllers";
    private const string DIAL_COOP = "twoPlayersMode";

    // Text items
    private const string STRING_GAMEPAD = "GAMEPAD";
    private const string STRING_KEYBOARD = "KEYBOARD";
    private const string STRING_HEAD = "HEAD";
    /// <summary>
    /// The FORCE_ triggers are fired when SetControlsIcon gets forceInstant, which both flows use
    /// as the popup opens to put the columns back on the head state.
    /// </summary>
    private const string STRING_FORCE_GAMEPAD = "FORCE_GAMEPAD";
    private const string STRING_FORCE_KEYBOARD = "FORCE_KEYBOARD";
    private const string STRING_FORCE_HEAD = "FORCE_HEAD";

    /// <summary>
    /// Animator trigger hashes; they stay 0 until Start calls SetAnimationIDs, so a SetControlsIcon
    /// call before Start fires hash 0.
    /// </summary>
    private int ID_GAMEPAD = 0;
    private int ID_KEYBOARD = 0; 
    private int ID_HEAD = 0;
    private int ID_FORCE_GAMEPAD = 0;
    private int ID_FORCE_KEYBOARD = 0;
    private int ID_FORCE_HEAD = 0;

    public Animator animator_Piku;
    public Animator animator_Niku;

    public AutoText_UI autoText_title;
    public AutoText_UI autoText_piku;
    public AutoText_UI autoText_niku;
    public TextMeshProUGUI text_hardware_piku;
    public TextMeshProUGUI text_hardware_niku;

    public GameObject GO_NikuColumn;

    public CanvasGroup canvasGroup_player1;
    public CanvasGroup canvasGroup_player2;

    public Canvas selfCanvas;
    public RectTransform rect_window;
    public GameObject button_quit;
    public GameObject button_resume;
    public SFX_Object SFX_OnOpen;
    public SFX_Object SFX_OnOK;
    public SFX_Object SFX_OnSubmit;

    public GameObject go_atLeast;

    public ControlType P1_Controls;
    public ControlType P2_Controls;

    public SceneSO scene_titleScreen;
    public UI_PauseMenu_Popup popupWindow;

    /// <summary>
    /// Canvas group opacity: the column currently waiting for input is at alpha_enabled and the
    /// other is dimmed to alpha_disabled.
    /// </summary>
    const float alpha_enabled = 1f;
    const float alpha_disabled = 0.2f;

    /// <summary>
    /// shouldReset is raised by Interrupt or when an assigned controller disappears, and the
    /// multiplayer loop then restarts from player 0. isRunning covers launch up to submit;
    /// isClosing covers only the closing tween.
    /// </summary>
    public bool shouldReset = false;
    public bool isRunning = false;
    public bool isClosing = false;

    /// <summary>
    /// Copied from the launch argument; while it is true, the coroutine holds until
    /// GameManager.isPausing clears before opening.
    /// </summary>
    bool waitForPauseToEnd = false;

    void Start ()
    {
        SetAnimationIDs();
    }

    //*************************************************************************************************************

    [Button]
    public void SetControlsIcon (int playerID, ControlType controlType, bool forceInstant = false)
    {
        // Only player 0 records its ControlType here; any playerID other than 0 drives
        // animator_Niku.
        if (playerID == 0) P1_Controls = controlType;

        switch (controlType)
        {
            // Any value not listed falls through to NONE and shows the head.
            default:
            case ControlType.NONE: 
                ( playerID == 0 ? animator_Piku : animator_Niku).SetTrigger( forceInstant ? ID_FORCE_HEAD : ID_HEAD );
                break;

            case ControlType.GAMEPAD: 
                ( playerID == 0 ? animator_Piku : animator_Niku).SetTrigger( forceInstant ? ID_FORCE_GAMEPAD : ID_GAMEPAD );
                break;
            case ControlType.KEYBOARD: 
                ( playerID == 0 ? animator_Piku : animator_Niku).SetTrigger( forceInstant ? ID_FORCE_KEYBOARD : ID_KEYBOARD );
                break;
        }
    }



    [Button]
    public void LaunchApplet_MultiPlayer (bool launchedFromPause)
    {
        // Stored before the branch so a coroutine that is already running sees it; Interrupt may
        // then clear it.
        waitForPauseToEnd = launchedFromPause;

        // A second launch while one is running does not start another coroutine; it only flags a
        // reset.
        if (isRunning) Interrupt(launchedFromPause);
        else StartCoroutine(_Launch_Multiplayer());
    }



    [Button]
    public void LaunchApplet_SinglePlayer (bool launchedFromPause)
    {
        waitForPauseToEnd = launchedFromPause;

        if (isRunning) Interrupt(launchedFromPause);
        else StartCoroutine(_Launch_SinglePlayer());
    }



    /// <summary>
    /// Raises shouldReset so the running multiplayer pass restarts. When called with true, it
    /// clears the stored flag, so a coroutine still held in its pause wait stops waiting.
    /// </summary>
    public void Interrupt (bool waitForPauseToEnd)
    {
        Debug.Log("Interrupting currently running applet...");
        shouldReset = true;
        if (waitForPauseToEnd)
        {
            this.waitForPauseToEnd = false;
        }
    }



    public IEnumerator _Launch_SinglePlayer ()
    {
        // Set before the waits, so a relaunch during them goes to Interrupt instead of starting a
        // second coroutine.
        isRunning = true;
        
        while (isClosing) yield return 0;

        while (waitForPauseToEnd && GameManager.isPausing) yield return 0;

        // If a scene transition is playing, the popup never opens; OpenedMenu has not been
        // incremented yet, so nothing needs undoing.
        if (TransitionModule.S.isPlaying) 
        {
            isRunning = false;
            yield break;
        }

        // Open-menu counter; this coroutine decrements it once, after the closing tween.
        GameManager.OpenedMenu++;

        autoText_title.SetTextID( DIAL_SINGLE );
        GO_NikuColumn.SetActive(false);
        go_atLeast.SetActive(false);
        button_quit.SetActive(false);

        SetControlsIcon(0, ControlType.NONE, true);

        canvasGroup_player1.alpha = alpha_disabled;
        
        button_resume.SetActive(false);
        // The chained assignment clears both the prompt and the hardware name.
        autoText_piku.text.text = text_hardware_piku.text = string.Empty;
        rect_window.localScale = Vector3.zero;
        selfCanvas.enabled = true;

        GameManager.SoundSystem.PlayUI_SFX(SFX_OnOpen);

        // Opening tween over 0.35 s of unscaled time, so it still runs when timeScale is 0.
        // LerpUnclamped keeps any easing value above 1 instead of clamping it.
        for (float t = 0; t < 0.35f; t+=Time.unscaledDeltaTime)
        {
            rect_window.localScale = Vector3.LerpUnclamped(Vector3.zero, Vector3.one, EasingFunction.EaseOutBack(0f, 1f, (t/0.35f)));
            yield return 0;
        }
        // The last frame's t stops short of 0.35, so the final scale is set exactly.
        rect_window.localScale = Vector3.one;
        canvasGroup_player1.alpha = alpha_enabled;

        // The keyboard stays available to player 0 for the whole single-player flow.
        PlayerManager.S.GetPlayer(0).GetRewiredPlayer().controllers.hasKeyboard = true;

        shouldReset = false;
        autoText_piku.SetTextID(DIAL_WAITFORINPUTS);

        bool alreadyChangedOnce = false;
        bool isDone = false;
        // Starts from the current active controller, so a frame with no input reports no change.
        Controller tmpController = PlayerManager.S.GetPlayer(0).ActiveController;

        button_resume.SetActive(true);

        while (!isDone)
        {
            // Cancel from player 0 ends the loop and closes the popup; it is read before this
            // frame's device poll.
            if ( PlayerManager.S.GetPlayer(0).GetRewiredPlayer().GetButtonDown(RewiredConsts.Action.Cancel) ) break;

            bool hasChanged = false;
            // The first joystick with a button down this frame replaces all of player 0's
            // joysticks. The keyboard is only checked when no joystick fired.
            for ( int i = 0; i < ReInput.controllers.Joysticks.Count; i++ )
            {
                if ( ReInput.controllers.Joysticks[i].GetAnyButtonDown( ) )
                {
                    tmpController = ReInput.controllers.Joysticks[i];
                    // Clearing before adding keeps player 0 bound to exactly one joystick.
                    PlayerManager.S.GetPlayer(0).GetRewiredPlayer().controllers.ClearControllersOfType( ControllerType.Joystick );
                    PlayerManager.S.GetPlayer(0).GetRewiredPlayer().controllers.AddController( tmpController , true );
                    PlayerManager.S.GetPlayer(0).RefreshActiveControllerInfo( tmpController );
                    hasChanged = true;
                    break;
                }
            }

            if (!hasChanged)
            {
                if ( ReInput.controllers.Keyboard.GetAnyButtonDown( ) )
                {
                    tmpController = ReInput.controllers.Keyboard;
                    hasChanged = true;
                }
            }

            // Also treats a keyboard press as a change, because the keyboard is not added through
            // AddController above; it also catches the active controller being changed elsewhere.
            if (PlayerManager.S.GetPlayer(0).ActiveController != tmpController)
                hasChanged = true;

            if ( hasChanged )
            {
                // The prompt switches to OK only on the first change; later changes only update
                // the icon, the name and the sound.
                if (!alreadyChangedOnce)
                {
                    alreadyChangedOnce = true;
                    autoText_piku.SetTextID(DIAL_OK);
                }

                PlayerManager.S.GetPlayer(0).RefreshActiveControllerInfo( tmpController );
                // Any controller that is not the keyboard shows the gamepad icon.
                SetControlsIcon(0, tmpController.type == ControllerType.Keyboard ? ControlType.KEYBOARD : ControlType.GAMEPAD);
                text_hardware_piku.text = tmpController.name;
                PlayerManager.S.OnControllerChangedForPlayer(0);
                GameManager.SoundSystem.PlayUI_SFX(SFX_OnOK);
            }
            yield return 0;
        }

        GameManager.SoundSystem.PlayUI_SFX(SFX_OnSubmit);

        // isRunning drops before the close tween, so a launch during it waits on isClosing instead
        // of interrupting.
        isRunning = false;
        isClosing = true;
        button_quit.SetActive(false);
        button_resume.SetActive(false);


        // Closing tween, the mirror of the opening one, using EaseInBack over the same 0.35 s of
        // unscaled time.
        for (float t = 0; t < 0.35f; t+=Time.unscaledDeltaTime)
        {
            rect_window.localScale = Vector3.LerpUnclamped(Vector3.one, Vector3.zero, EasingFunction.EaseInBack(0f, 1f, (t/0.35f)));
            yield return 0;
        }
        rect_window.localScale = Vector3.zero;
        // The canvas is hidden only after the window has shrunk to zero.
        selfCanvas.enabled = false;
        isClosing = false;

        GameManager.OpenedMenu--;
        yield break;
    }



    /// <summary>
    /// Only marks player 1 as playing; no controller is assigned here.
    /// </summary>
    public void Transition_FromSingleToMulti ()
    {
        PlayerManager.S.GetPlayer(1).GetRewiredPlayer().isPlaying = true;
    }



    /// <summary>
    /// Returns to one player: player 1 stops playing and loses every controller including the
    /// keyboard, player 0 gets the keyboard back, and joystick auto-assignment, which the
    /// multiplayer flow turns off, is turned back on.
    /// </summary>
    public void Transition_FromMultiToSingle ()
    {
        PlayerManager.S.GetPlayer(1).GetRewiredPlayer().isPlaying = false;
        PlayerManager.S.GetPlayer(0).GetRewiredPlayer().controllers.hasKeyboard = true;
        PlayerManager.S.GetPlayer(1).ClearAllControllers();
        PlayerManager.S.GetPlayer(1).GetRewiredPlayer().controllers.hasKeyboard = false;
        ReInput.configuration.autoAssignJoysticks = true;

        PlayerManager.S.RefreshAllPlayers();
    }



    /// <summary>
    /// Hashes each trigger name once; this must run before SetControlsIcon fires any trigger.
    /// </summary>
    void SetAnimationIDs ()
    {
        ID_KEYBOARD = Animator.StringToHash(STRING_KEYBOARD);
        ID_GAMEPAD = Animator.StringToHash(STRING_GAMEPAD);
        ID_HEAD = Animator.StringToHash(STRING_HEAD);
        ID_FORCE_GAMEPAD = Animator.StringToHash(STRING_FORCE_GAMEPAD);
        ID_FORCE_KEYBOARD = Animator.StringToHash(STRING_FORCE_KEYBOARD);
        ID_FORCE_HEAD = Animator.StringToHash(STRING_FORCE_HEAD);
    }

    // Private *********************************************************************************************

    IEnumerator _Launch_Multiplayer ()
    {
        

        // Each pass of the outer loop clears both players, waits for player 0's device, pauses
        // 0.75 s, and waits for an unassigned device for player 1, offering Quit after 4 s. It
        // then waits for player 0's Cancel to confirm. A reset at any stage starts a new pass.
        isRunning = true;

        while (isClosing) yield return 0;

        while (waitForPauseToEnd && GameManager.isPausing) yield return 0;

        if (TransitionModule.S.isPlaying)
        {
            isRunning = false;
            yield break;
        }
        
        GameManager.OpenedMenu++;

        autoText_title.SetTextID( DIAL_COOP );
        GO_NikuColumn.SetActive(true);
        SetControlsIcon(0, ControlType.NONE, true);
        SetControlsIcon(1, ControlType.NONE, true);

        canvasGroup_player1.alpha = canvasGroup_player2.alpha = alpha_disabled;

        button_quit.SetActive(false);
        button_resume.SetActive(false);
        autoText_piku.text.text = text_hardware_piku.text = text_hardware_niku.text = autoText_niku.text.text = string.Empty;

        // Snapshot of connected joysticks; each wait loop compares against it and refreshes the
        // hint that shows when none are connected.
        int joystickCount = ReInput.controllers.joystickCount;
        go_atLeast.SetActive(joystickCount == 0);

        // Saved here and written back to GameManager.timeScale on exit.
        float timeScaleOnStart = GameManager.timeScale;

        // Freezes scaled time during assignment; every tween and timer below uses unscaled time.
        Time.timeScale = 0;

        rect_window.localScale = Vector3.zero;
        selfCanvas.enabled = true;
        GameManager.SoundSystem.PlayUI_SFX(SFX_OnOpen);

        for (float t = 0; t < 0.35f; t+=Time.unscaledDeltaTime)
        {
            rect_window.localScale = Vector3.LerpUnclamped(Vector3.zero, Vector3.one, EasingFunction.EaseOutBack(0f, 1f, (t/0.35f)));
            yield return 0;
        }
        rect_window.localScale = Vector3.one;

        bool isDone = false;
        while (!isDone)
        {
            // Each pass starts from a clean slate: auto-assignment is off, so Rewired does not
            // hand joysticks out on its own, and both players lose their controllers and the
            // keyboard.
            shouldReset = false;

            ReInput.configuration.autoAssignJoysticks = false;

            PlayerManager.S.GetPlayer(1).ClearAllControllers( );
            PlayerManager.S.GetPlayer(1).GetRewiredPlayer().controllers.hasKeyboard = false;
            PlayerManager.S.GetPlayer(0).ClearAllControllers( );
            PlayerManager.S.GetPlayer(0).GetRewiredPlayer().controllers.hasKeyboard = false;

            SetControlsIcon(0, ControlType.NONE);
            SetControlsIcon(1, ControlType.NONE);

            button_quit.SetActive(false);
            button_resume.SetActive(false);
            canvasGroup_player1.alpha = alpha_enabled;
            canvasGroup_player2.alpha = alpha_disabled;

            autoText_piku.SetTextID(DIAL_WAITFORINPUTS);
            autoText_niku.text.text = text_hardware_piku.text = text_hardware_niku.text = string.Empty;

            Controller tmpController = null;
            // A keyboard press wins. Otherwise the first pressed joystick that no player holds is
            // taken, and pressed joysticks already assigned are skipped.
            while (tmpController == null)
            {
                if (joystickCount != ReInput.controllers.joystickCount)
                {
                    joystickCount = ReInput.controllers.joystickCount;
                    go_atLeast.SetActive(joystickCount == 0);
                }

                if (ReInput.controllers.Keyboard.GetAnyButtonDown())
                {
                    tmpController = ReInput.controllers.Keyboard;
                    // Player 0 is granted the keyboard before it is added as a controller below.
                    PlayerManager.S.GetPlayer(0).GetRewiredPlayer().controllers.hasKeyboard = true;
                }
                else
                {
                    for ( int i = 0; i < ReInput.controllers.Joysticks.Count; ++i )
                    {
                        if ( ReInput.controllers.Joysticks[i].GetAnyButtonDown( ) )
                        {
                            if (ReInput.controllers.IsJoystickAssigned(ReInput.controllers.Joysticks[i])) continue;

                            tmpController = ReInput.controllers.Joysticks[i];
                            break;
                        }
                    }
                }
                yield return 0;
            }

            // Any Interrupt raised while waiting for player 0 is discarded here.
            shouldReset = false;

            PlayerManager.S.GetPlayer(0).GetRewiredPlayer().controllers.AddController( tmpController , true );
            PlayerManager.S.GetPlayer(0).RefreshActiveControllerInfo( tmpController );
            PlayerManager.S.OnControllerChangedForPlayer(0);

            if (tmpController.type == ControllerType.Keyboard) SetControlsIcon(0, ControlType.KEYBOARD);
            else SetControlsIcon(0, ControlType.GAMEPAD);

            GameManager.SoundSystem.PlayUI_SFX(SFX_OnOK);

            autoText_piku.SetTextID(DIAL_OK);
            text_hardware_piku.text = tmpController.name;

            // 0.75 s unscaled pause after player 0's choice; a reset during it starts a new pass.
            float pauseEnd = Time.unscaledTime + 0.75f;
            while (Time.unscaledTime < pauseEnd && !shouldReset)
            {
                if (joystickCount != ReInput.controllers.joystickCount)
                {
                    joystickCount = ReInput.controllers.joystickCount;
                    go_atLeast.SetActive(joystickCount == 0);
                }
                yield return 0;
            }

            if (shouldReset) continue;
            

            canvasGroup_player1.alpha = alpha_disabled;
            canvasGroup_player2.alpha = alpha_enabled;

            autoText_niku.SetTextID(DIAL_WAITFORINPUTS);

            bool hasShownQuitButton = false;
            // The Quit button appears 4 s of unscaled time after player 1's prompt. Only after
            // that does player 0 pressing Shoot quit to the title screen.
            float delay_quitButton = Time.unscaledTime + 4f;
            bool wantsToQuit = false;

            tmpController = null;
            while (tmpController == null && !shouldReset)
            {
                if (joystickCount != ReInput.controllers.joystickCount)
                {
                    joystickCount = ReInput.controllers.joystickCount;
                    go_atLeast.SetActive(joystickCount == 0);
                }

                // Player 0 losing its controller, for example when a joystick is unplugged, forces
                // a restart. This check also keeps the .type read below from running on null.
                if (PlayerManager.S.GetPlayer(0).ActiveController == null)
                {
                    shouldReset = true;
                    break;
                }
                
                if (!hasShownQuitButton)
                {
                    if (delay_quitButton < Time.unscaledTime)
                    {
                        button_quit.SetActive(true);
                        hasShownQuitButton = true;
                    }
                }
                else if ( PlayerManager.S.GetPlayer(0).GetRewiredPlayer().GetButtonDown( RewiredConsts.Action.Shoot ) )
                {
                    wantsToQuit = true;
                    break;
                }

                // The keyboard counts for player 1 only when player 0 is not on it; otherwise only
                // unassigned joysticks count, and the loop keeps the last pressed one in list
                // order.
                if ( PlayerManager.S.GetPlayer(0).ActiveController.type != ControllerType.Keyboard && ReInput.controllers.Keyboard.GetAnyButtonDown() )
                {
                    tmpController = ReInput.controllers.Keyboard;
                    PlayerManager.S.GetPlayer(1).GetRewiredPlayer().controllers.hasKeyboard = true;
                }
                else
                {
                    for ( int i = 0; i < ReInput.controllers.Joysticks.Count; ++i )
                    {
                        if ( ReInput.controllers.Joysticks[i].GetAnyButtonDown( ) )
                        {
                            if (ReInput.controllers.IsJoystickAssigned(ReInput.controllers.Joysticks[i])) continue;
                            
                            tmpController = ReInput.controllers.Joysticks[i];
                        }
                    }
                }

                yield return 0;
            }

            if (wantsToQuit)
            {
                // Quitting while paused unpauses and sets timeScale to 1 before the title-screen
                // transition; the popup then closes as on a normal submit.
                if ( GameManager.isPausing )
                {
                    PauseManager.S.Unpause( );
                    Time.timeScale = 1f;
                }
                
                TransitionModule.S.SceneTransition_Smooth( scene_titleScreen , false , TransitionType.CIRCLE , 1.3f );
                isDone = true;
            }
            else
            {
                // A reset without quitting starts a new pass; tmpController may be null at this
                // point.
                if (shouldReset) continue;

                PlayerManager.S.GetPlayer(1).GetRewiredPlayer().controllers.AddController( tmpController , true );
                PlayerManager.S.GetPlayer(1).RefreshActiveControllerInfo( tmpController );
                PlayerManager.S.OnControllerChangedForPlayer(1);

                GameManager.SoundSystem.PlayUI_SFX(SFX_OnOK);

                autoText_niku.SetTextID(DIAL_OK);
                text_hardware_niku.text = tmpController.name;
                
                if (tmpController.type == ControllerType.Keyboard) SetControlsIcon(1, ControlType.KEYBOARD);
                else SetControlsIcon(1, ControlType.GAMEPAD);

                button_quit.SetActive(false);
                button_resume.SetActive(true);

                // Waits for player 0's Cancel to confirm both bindings; either player losing its
                // controller starts a new pass.
                bool hasConfirmed = false;
                while (!hasConfirmed && !shouldReset)
                {
                    if (PlayerManager.S.GetPlayer(0).ActiveController == null)
                    {
                        shouldReset = true;
                        break;
                    }

                    if (PlayerManager.S.GetPlayer(1).ActiveController == null)
                    {
                        shouldReset = true;
                        break;
                    }

                    hasConfirmed = PlayerManager.S.GetPlayer(0).GetRewiredPlayer().GetButtonDown(RewiredConsts.Action.Cancel);
                    yield return 0;
                }
                

                if (shouldReset) continue;
                else
                {
                    // When neither player holds the keyboard, player 0 also receives it alongside
                    // its joystick.
                    if (PlayerManager.S.GetPlayer(1).ActiveController != ReInput.controllers.Keyboard && PlayerManager.S.GetPlayer(0).ActiveController != ReInput.controllers.Keyboard)
                    {
                        PlayerManager.S.GetPlayer(0).GetRewiredPlayer().controllers.hasKeyboard = true;
                        PlayerManager.S.GetPlayer(0).GetRewiredPlayer().controllers.AddController( ReInput.controllers.Keyboard , true );
                    }

                    isDone = true;
                }
            }
        }

        GameManager.SoundSystem.PlayUI_SFX(SFX_OnSubmit);

        isRunning = false;
        isClosing = true;

        // Restores the value saved at launch through GameManager.timeScale, skipped while the game
        // is paused.
        if (!GameManager.isPausing) GameManager.timeScale = timeScaleOnStart;
        button_quit.SetActive(false);
        button_resume.SetActive(false);

        // Closing tween over 0.35 s of unscaled time, the reverse of the opening one.
        for (float t = 0; t < 0.35f; t+=Time.unscaledDeltaTime)
        {
            rect_window.localScale = Vector3.LerpUnclamped(Vector3.one, Vector3.zero, EasingFunction.EaseInBack(0f, 1f, (t/0.35f)));
            yield return 0;
        }
        rect_window.localScale = Vector3.zero;
        selfCanvas.enabled = false;
        isClosing = false;

        GameManager.OpenedMenu--;
        yield break;
    }
}
