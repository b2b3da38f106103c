/*
 * Runs one rhythm-game round, timed by the audio DSP clock. StartMusic resets all round state and
 * schedules the clip one second ahead. After that, each Update reads the track time, advances
 * Piku's animator by that time, judges any pose pressed, fires quarter-beat pulses, spawns markers
 * for upcoming beats from a shared pool and scrolls them. Markers are spawned for both players,
 * but only player 0's input is read, judged and scored; Niku's markers are only retired.
 * Controller-type changes reported by PlayerManager rebuild the cached button glyphs. StartMusic
 * relies on Start having already computed the animator hashes and UI_Bound.
 */
using Rewired;
using Sirenix.OdinInspector;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class COOP_RhythmGameManager : MonoBehaviour
{
    /// <summary>
    /// Animator parameter names. SetupAnimatorID hashes them once into the _ID fields below, and
    /// every animator call uses those hashes.
    /// </summary>
    private const string Pose1_String = "Pose1";
    private const string Pose2_String = "Pose2";
    private const string Pose3_String = "Pose3";
    private const string Pose4_String = "Pose4";

    private const string Speed_String = "Speed";

    private const string StartDancing_String = "StartDancing";
    private const string StopDancing_String = "StopDancing";
    private const string WrongPose_String = "WrongPose";

    private int Pose1_ID;
    private int Pose2_ID;
    private int Pose3_ID;
    private int Pose4_ID;

    private int Speed_ID;

    private int StartDancing_ID;
    private int StopDancing_ID;

    private int WrongPose_ID;

    //DEPENDENCIES
    public RhythmGameSong Song;
    public AudioSource audioSource;

    [ReadOnly]
    public bool isPlaying = false;
    /// <summary>
    /// DSP time at which the clip is scheduled to start. GetTrackTime subtracts it, so track time
    /// is negative during the lead-in.
    /// </summary>
    private double trackStartTime;
    /// <summary>
    /// Track time seen on the previous frame; Update uses it to get the delta it feeds to the
    /// animator.
    /// </summary>
    private double lastTime;
    /// <summary>
    /// UpdateBeat advances this once track time reaches that beat. Marker spawning is tracked
    /// separately by lastAssignedBeatIndex.
    /// </summary>
    public int ComingBeatIndex = 0; // beats that are waiting to be displayed and interacted with
    /// <summary>
    /// Set once ComingBeatIndex has passed the last beat, so UpdateBeat stops indexing Song.beats.
    /// </summary>
    private bool isDoneWithBeats = false;

    /// <summary>
    /// Player 0 counters. StartMusic resets them and GetFinalScore reads them.
    /// </summary>
    private int Score_Piku_TotalCorrect = 0;
    private int Score_Piku_TotalWrong = 0;
    private int Score_Piku_TotalInput = 0;

    //RUMBLE
    private bool isFreestyling = false;
    public RumbleAsset Rumble_Good;
    public RumbleAsset Rumble_Bad;

    //COMPLIMENT & TEXTS
    private const string Compliment_OK = "reward_ok";
    private const string Compliment_GOOD = "reward_good";
    private const string Compliment_PERFECT = "reward_perfect";
    private const string Compliment_WRONG = "reward_wrong";

    public enum ComplimentType
    {
        NONE, OK, NICE, PERFECT, WRONG
    }

    [Space]
    [Header("Gameplay parameters")]
    [ReadOnly]
    public ComplimentType CurrentCompliment = ComplimentType.NONE;

    /// <summary>
    /// Four bindings, each polled per player through GetButtonDown. One instance is for keyboard
    /// and one for gamepad.
    /// </summary>
    [Serializable]
    public class InputGroup
    {
        public InputStruct Button_1;
        public InputStruct Button_2;
        public InputStruct Button_3;
        public InputStruct Button_4;

        public bool GetInput1Down(int PlayerID)
        {
            return Button_1.GetButtonDown(PlayerID);
        }

        public bool GetInput2Down(int PlayerID)
        {
            return Button_2.GetButtonDown(PlayerID);
        }

        public bool GetInput3Down(int PlayerID)
        {
            return Button_3.GetButtonDown(PlayerID);
        }

        public bool GetInput4Down(int PlayerID)
        {
            return Button_4.GetButtonDown(PlayerID);
        }
    }

    public InputGroup KeyboardInputs;
    public InputGroup GamepadInputs;

    [Space]
    public Animator PikuAnimator;
    public Animator NikuAnimator;

    [Space]
    public PikuCamera_SinglePlayer cam;
    public CamBounds camBounds;

    public ParticleSystem starParticles;

    public Sprite Sprite_Missed;

    public NewFace PikuFace;
    public NewFace NikuFace;

    //CONTROLS
    private ControllerType CurrentControllerType_Piku;
    private ControllerType CurrentControllerType_Niku;

    [Space]
    [Header("UI")]
    //UI
    public staticDialSO dialUI;
    public RectTransform UI_StripRect;
    public RhythmGame_UIText complimentText;
    public float UI_SpeedMultiplier = 100f;

    public TextMeshProUGUI scoreText;

    /// <summary>
    /// Fixed marker pool shared by both players. GetAvailableSprite hands out entries whose
    /// isActive is false.
    /// </summary>
    public RhythmGame_UIInput[] UI_InputsPool;
    /// <summary>
    /// X position past the strip edge, where idle markers are parked and new ones start. For
    /// example, an 800-wide strip gives 400 + 100 = 500.
    /// </summary>
    private float UI_Bound;

    /// <summary>
    /// Invoked once per quarter beat with eighthTime as its argument. Start subscribes each
    /// speaker's Punch.
    /// </summary>
    public Action<float> OnBeatEvent;

    public Forest_BigSpeaker[] Speakers;

    /// <summary>
    /// Count of consecutive correct presses. A wrong press resets it to 0, and it is shown once it
    /// exceeds 1.
    /// </summary>
    int ComboCount;
    const string ComboX = "x";
    /// <summary>
    /// Reused buffer that builds combo text such as "x3" without a new string concatenation each
    /// hit.
    /// </summary>
    StringFast ComboText = new StringFast(8);

    /// <summary>
    /// beatIndex of the last marker Piku hit. CheckForActiveInput marks older markers as missed.
    /// </summary>
    int LastBeatValidated_Piku = -1;
    int LastBeatValidated_Niku = -1;

    public bool LaunchOnStart = true;

    /// <summary>
    /// Markers currently on the strip for each player, in spawn order, which is also beat order.
    /// </summary>
    List<RhythmGame_UIInput> ActiveSprites_Piku = new List<RhythmGame_UIInput>(32);
    List<RhythmGame_UIInput> ActiveSprites_Niku = new List<RhythmGame_UIInput>(32);

    private void SetupAnimatorID()
    {
        //Animator IDS
        Pose1_ID = Animator.StringToHash(Pose1_String);
        Pose2_ID = Animator.StringToHash(Pose2_String);
        Pose3_ID = Animator.StringToHash(Pose3_String);
        Pose4_ID = Animator.StringToHash(Pose4_String);

        WrongPose_ID = Animator.StringToHash(WrongPose_String);

        Speed_ID = Animator.StringToHash(Speed_String);

        StartDancing_ID = Animator.StringToHash(StartDancing_String);
        StopDancing_ID = Animator.StringToHash(StopDancing_String);
    }

    /// <summary>
    /// Half the strip width plus a 100-unit margin, so a parked marker sits outside the visible
    /// strip.
    /// </summary>
    private void CalculateUI()
    {
        UI_Bound = (UI_StripRect.rect.size.x / 2) + 100; // get the dimensions of the beat strip
    }

    /// <summary>
    /// Linear scan of the pool. Returns null when every entry is active.
    /// </summary>
    public RhythmGame_UIInput GetAvailableSprite()
    {
        for (int i = 0; i < UI_InputsPool.Length; i++)
        {
            if (UI_InputsPool[i].isActive) continue;

            return UI_InputsPool[i];
        }

        return null;
    }

    ///PlayerID: 0 = Piku || 1 = Niku
    public void SetupSprite(RhythmGame_UIInput UIInput, int BeatIndex, int PlayerID)
    {
        UIInput.missed = false;
        UIInput.beatIndex = BeatIndex;
        UIInput.isActive = true;

        UIInput.MoveOnX(UI_Bound);
        UIInput.SetSprite(GetSprite(Song.beats[BeatIndex].input, PlayerID));

        if (PlayerID == 0)
        {
            ActiveSprites_Piku.Add(UIInput);
        }
        else if (PlayerID == 1)
        {
            ActiveSprites_Niku.Add(UIInput);
        }
        
    }

    /// <summary>
    /// Works on Piku's list only. It returns the marker to the pool by deactivating, parking and
    /// un-rotating it. Because RemoveAt shifts later indices, callers iterate backward or remove
    /// only once.
    /// </summary>
    void RemoveSprite(int ActiveInputIndex)
    {
        ActiveSprites_Piku[ActiveInputIndex].isActive = false;
        ActiveSprites_Piku[ActiveInputIndex].MoveOnX(UI_Bound);
        ActiveSprites_Piku[ActiveInputIndex].ResetRotation();
        ActiveSprites_Piku.RemoveAt(ActiveInputIndex);
    }

    /// <summary>
    /// Returns every pooled marker to the parked, inactive state and empties both players' lists.
    /// </summary>
    public void ResetAllSprites()
    {
        for (int i = 0; i < UI_InputsPool.Length; i++)
        {
            UI_InputsPool[i].isActive = false;
            UI_InputsPool[i].MoveOnX(UI_Bound);
        }

        ActiveSprites_Piku.Clear();
        ActiveSprites_Niku.Clear();
    }

    void Start()
    {
        // The order matters. The controller handler is subscribed, then called once per player to
        // load the initial controller types and glyphs. CalculateUI runs before ResetAllSprites
        // because parking uses UI_Bound.
        SetupAnimatorID();
        PlayerManager.S.Event_OnControllerChanged += OnControllerTypeChanged;
        OnControllerTypeChanged(0);
        OnControllerTypeChanged(1);

        CalculateUI();
        ResetAllSprites();
        SetupSpritesImage(0);
        SetupSpritesImage(1);
        cam.InstantBounds(camBounds);

        for (int i = 0; i < Speakers.Length; i++)
        {
            OnBeatEvent += Speakers[i].Punch;
        }
    }

    /// <summary>
    /// Starts the song 
    /// </summary>
    public void StartMusic()
    {
        // Resets everything a previous round may have left: markers, beat cursors, counters and
        // combo.
        scoreText.text = string.Empty;
        ResetAllSprites();
        SetupSong();
        ComingBeatIndex = 0;
        isDoneWithBeats = false;
        lastAssignedBeatIndex = 0;
        LastBeatValidated_Piku = -1;

        // Starting one quarter before zero makes UpdateBeat's first check (LastQuarter +
        // quarterTime) come out at 0. The first pulse therefore fires exactly when track time
        // reaches 0.
        LastQuarter = -Song.quarterTime;
        lastTime = -Song.quarterTime;

        Score_Piku_TotalCorrect = 0;
        Score_Piku_TotalWrong = 0;
        Score_Piku_TotalInput = 0;
        CurrentCompliment = ComplimentType.NONE;
        ComboCount = 0;
        // Animation speed scales with tempo relative to 120 BPM. For example, a 150 BPM song plays
        // the dance at 1.25×.
        PikuAnimator.SetFloat(Speed_ID, Song.BPM / 120f);
        PikuAnimator.SetTrigger(StartDancing_ID);

        // The one-second lead-in gives PlayScheduled time to start sample-accurately. Track time
        // runs from about -1 up to 0 before the music starts.
        trackStartTime = AudioSettings.dspTime + 1d;
        audioSource.PlayScheduled(trackStartTime);

        isPlaying = true;
    }

    /// <summary>
    /// Clearing isPlaying stops Update from running the round, so this runs once per round when
    /// called from Update.
    /// </summary>
    public void OnMusicEnded()
    {
        isPlaying = false;

        Debug.Log("Song ended!");
        PikuAnimator.SetTrigger(StopDancing_ID);
        NikuAnimator.SetTrigger(StopDancing_ID);
        complimentText.ForceDisappear();
    }

    /// <summary>
    /// Multiplies coverage (hits ÷ beats) by accuracy (hits ÷ presses) and rounds to 0–100. For
    /// example, 30 hits out of 40 beats with 35 presses gives 0.75 × 0.857 ≈ 0.643, which is 64.
    /// With no presses, accuracy stays 0 and so does the score.
    /// </summary>
    public int GetFinalScore()
    {
        float correctPercent = Mathf.Clamp01(((float)Score_Piku_TotalCorrect / (float)Song.BeatsCount));
        float accuracyPercent = 0f;

        if (Score_Piku_TotalInput > 0)
            accuracyPercent += Mathf.Clamp01((float)Score_Piku_TotalCorrect / (float)Score_Piku_TotalInput);

        float FinalValue = Mathf.Clamp01(correctPercent * accuracyPercent);
        
        return Mathf.RoundToInt(FinalValue * 100);
    }

    public void DisplayScore()
    {
    }

    /// <summary>
    /// Only Piku's markers are shaken, as feedback for a wrong press.
    /// </summary>
    public void ShakeAllActiveSprites()
    {
        for (int i = 0; i < ActiveSprites_Piku.Count; i++)
        {
            ActiveSprites_Piku[i].PunchPosition();
        }
    }

    void Update()
    {
        if (!isPlaying)
            return;

        // Judgement and scrolling use track time shifted 0.1 s earlier.
        double time = GetTrackTime() - 0.1f;
        // The animator is advanced by elapsed music time rather than frame time.
        PikuAnimator.Update((float)(time - lastTime)); // update animator time manually to sync to music
        lastTime = time;

        //PLAYER INPUTS
        int inputPoseEnum_Piku = GetPlayerInputToPose(0);
        // 0 means no pose button went down this frame.
        if (inputPoseEnum_Piku != 0)
        {
            JudgeInput(inputPoseEnum_Piku, time);
        }

        // Input is judged before markers are scrolled and flagged as missed this frame.
        UpdateBeat(time);
        CheckForSpriteAssignment(time);
        UpdateSprites(time);

        // end of song
        if (time + 0.1f> Song.length)
        {
            OnMusicEnded();
        }
    }

    /// <summary>
    /// The freestyle banner punches indefinitely until other text replaces it.
    /// </summary>
    public void LaunchFreestyle()
    {
        isFreestyling = true;
        
        complimentText.SetText("FREESTYLE!");
        complimentText.PunchIndefinite(Vector3.one * 1.5f);
    }

    void JudgeInput(int input, double timePressed)
    {
        double difference = 0;
        // Hit window on each side of a beat. For example, an eighthTime of 0.3 s gives ±0.2 s.
        double tolerance = Song.eighthTime / 1.5;

        // difference comes back as the absolute offset in seconds between the press and the
        // matched beat.
        int ActiveInputIndex = CheckForActiveInput(input, timePressed, tolerance, ref difference);

        // the behaviour differs if player presses a note (and it exists) or it's just a random press
        if(ActiveInputIndex != -1) // correct input
        {
            LastBeatValidated_Piku = ActiveSprites_Piku[ActiveInputIndex].beatIndex;

            RemoveSprite(ActiveInputIndex);

            // Normalises the offset to 0–1, where 0 is dead on. For example, 0.05 s off with a 0.2
            // s window gives 0.25.
            difference = Mathf.InverseLerp(0, (float)tolerance, (float)difference);

            Congratulate((float)difference, input);
        }
        else
        {
            // Any press with no matching marker in the window counts as wrong, including presses
            // between beats.
            WrongInput();
        }
    }

    /// <summary>
    /// Handles a correct hit. difference is the normalised offset, where lower means tighter
    /// timing.
    /// </summary>
    private void Congratulate(float difference, int input)
    {
        TriggerAnimation(input);

        Score_Piku_TotalCorrect++;
        Score_Piku_TotalInput++;
        ComboCount++;

        PlayerManager.S.GetPlayer(0).Vibrate_OneShot(Rumble_Good, ((float)Song.eighthTime / 4f));

        //PARTICLES
        if (difference > 0.8f)
        {
            starParticles.Emit(3);
        }
        else if (difference > 0.3f)
        {
            starParticles.Emit(4);
        }
        else
        {
            starParticles.Emit(5);
        }

        // The combo is shown from the second consecutive hit onward.
        if (ComboCount > 1)
        {
            DisplayCombo();
        }
    }

    private void WrongInput()
    {
        // Pose 5 maps to the WrongPose trigger in TriggerAnimation.
        TriggerAnimation(5);

        Score_Piku_TotalWrong++;
        Score_Piku_TotalInput++;
        ComboCount = 0;

        // The face and rumble last half an eighth.
        PikuFace.ActWithTimer(expressionEnum.desperate, ((float)Song.eighthTime / 2f));
        PlayerManager.S.GetPlayer(0).Vibrate_OneShot(Rumble_Bad, ((float)Song.eighthTime / 2f));

        ShakeAllActiveSprites();
        cam.DeathScreenshake(0.5f, 1f);
    }

    private void DisplayCombo()
    {
        ComboText.Clear();
        ComboText.Append(ComboX);
        ComboText.Append(ComboCount);
        complimentText.SetText(ComboText.ToString());

        complimentText.Punch(Vector3.one * 1.5f);
    }

    /// <summary>
    /// Track time of the last pulse. It is advanced in fixed quarterTime steps so pulses stay on
    /// the beat grid, and at most one pulse fires per frame.
    /// </summary>
    private double LastQuarter = -1;

    private void OnQuarterBeat()
    {
        // Passes the eighth duration as a float.
        if (OnBeatEvent != null) OnBeatEvent.Invoke((float)Song.eighthTime);
    }

    /// <summary>
    /// Expects Song.beats to be non-empty, since index 0 is read on the first frame. At most one
    /// beat is consumed per frame.
    /// </summary>
    private void UpdateBeat(double currentTime)
    {
        if (currentTime >= LastQuarter + Song.quarterTime)
        {
            OnQuarterBeat();
            LastQuarter += Song.quarterTime;
        }

        if (isDoneWithBeats) return;
        
        // if it is time to process next beat
        if (currentTime >= Song.beats[ComingBeatIndex].time)
        {
            if(Song.beats[ComingBeatIndex].LaunchFreestyle)
            {
                LaunchFreestyle();
            }
            else
            {
                isFreestyling = false;
            }

            ComingBeatIndex++;
            if (ComingBeatIndex >= Song.beats.Count)
            {
                isDoneWithBeats = true;
                return;
            }
        }
    }

    /// <summary>
    /// Next beat that still needs markers spawned. StartMusic resets it.
    /// </summary>
    private int lastAssignedBeatIndex = 0;

    /// <summary>
    /// Spawns markers for a beat once it is within two measures ahead of the current time. For
    /// example, with measureTime 2 s at time 10, beats up to 14 s get markers. Only one beat is
    /// handled per frame. Freestyle beats are consumed without markers.
    /// </summary>
    private void CheckForSpriteAssignment(double CurrentTime)
    {
        if (lastAssignedBeatIndex >= Song.beats.Count) return;

        // if time current time is not contained within the next beat
        if (Song.beats[lastAssignedBeatIndex].time > CurrentTime + Song.measureTime * 2) return;

        if(!Song.beats[lastAssignedBeatIndex].LaunchFreestyle)
        {
            SetupSprite(GetAvailableSprite(), lastAssignedBeatIndex, 0);
            SetupSprite(GetAvailableSprite(), lastAssignedBeatIndex, 1);
        }

        lastAssignedBeatIndex++;
    }

    private void UpdateSprites(double CurrentTime)
    {
        //PIKU
        for (int i = ActiveSprites_Piku.Count - 1; i >= 0; i--)
        {
            double deltaTime = Song.beats[ActiveSprites_Piku[i].beatIndex].time - CurrentTime;

            // Markers are retired two seconds after their beat.
            if (deltaTime < -2f)
            {
                RemoveSprite(i);
            }
            else
            {
                // X is proportional to the time left, reaching 0 at the beat. For example, 0.5 s
                // ahead with a multiplier of 100 puts the marker at X 50.
                ActiveSprites_Piku[i].MoveOnX((float)deltaTime * UI_SpeedMultiplier);

                if (!ActiveSprites_Piku[i].missed)
                {
                    // Uses the same window as JudgeInput: once a beat is later than the window, it
                    // can no longer be hit.
                    if (deltaTime < -(Song.eighthTime / 1.5f))
                        ActiveSprites_Piku[i].SetAsMissed(Sprite_Missed);
                }
            }
        }

        //NIKU
        for (int i = ActiveSprites_Niku.Count - 1; i >= 0; i--)
        {
            // Niku's markers are not scrolled here; they are only returned to the pool after the
            // same two-second window.
            if (Song.beats[ActiveSprites_Niku[i].beatIndex].time - CurrentTime < -2f)
            {
                ActiveSprites_Niku[i].isActive = false;
                ActiveSprites_Niku[i].MoveOnX(UI_Bound);
                ActiveSprites_Niku[i].ResetRotation();
                ActiveSprites_Niku.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// 1–4 trigger the matching pose and 5 triggers the wrong pose; 0 and other values do nothing.
    /// </summary>
    public void TriggerAnimation(int input)
    {
        if (input == 0) return;

        switch (input)
        {
            case 1:
                PikuAnimator.SetTrigger(Pose1_ID);
                break;
            case 2:
                PikuAnimator.SetTrigger(Pose2_ID);
                break;
            case 3:
                PikuAnimator.SetTrigger(Pose3_ID);
                break;
            case 4:
                PikuAnimator.SetTrigger(Pose4_ID);
                break;
            case 5:
                PikuAnimator.SetTrigger(WrongPose_ID);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Picks keyboard or gamepad bindings from Piku's controller type, whatever PlayerID is passed.
    /// </summary>
    public int GetPlayerInputToPose(int PlayerID)
    {
        if (CurrentControllerType_Piku == ControllerType.Keyboard)
        {
            return GetPlayerInputToPose_KEYBOARD(PlayerID);
        }
        else
        {
            return GetPlayerInputToPose_JOYSTICK(PlayerID);
        }
    }

    /// <summary>
    /// Returns the pose number 1–4, or 0 for none. If several buttons go down in the same frame,
    /// the lowest number wins.
    /// </summary>
    public int GetPlayerInputToPose_KEYBOARD(int PlayerID)
    {
        int poseReturned = 0;

        if (KeyboardInputs.GetInput1Down(PlayerID))
        {
            poseReturned = 1;
        }
        else if (KeyboardInputs.GetInput2Down(PlayerID))
        {
            poseReturned = 2;
        }
        else if (KeyboardInputs.GetInput3Down(PlayerID))
        {
            poseReturned = 3;
        }
        else if (KeyboardInputs.GetInput4Down(PlayerID))
        {
            poseReturned = 4;
        }

        return poseReturned;
    }

    /// <summary>
    /// Same priority rule as the keyboard version, using the gamepad bindings.
    /// </summary>
    public int GetPlayerInputToPose_JOYSTICK(int PlayerID)
    {
        int poseReturned = 0;

        if (GamepadInputs.GetInput1Down(PlayerID))
        {
            poseReturned = 1;
        }
        else if (GamepadInputs.GetInput2Down(PlayerID))
        {
            poseReturned = 2;
        }
        else if (GamepadInputs.GetInput3Down(PlayerID))
        {
            poseReturned = 3;
        }
        else if (GamepadInputs.GetInput4Down(PlayerID))
        {
            poseReturned = 4;
        }

        return poseReturned;
    }

    /// <summary>
    /// Maps a beat's pose to its keyboard binding. Non-pose types get a default InputStruct.
    /// </summary>
    public InputStruct GetControllerInput_KEYBOARD(RhythmGameSong.Beat beat)
    {
        switch (beat.input)
        {
            case RhythmGameSong.InputType.POSE_1:
                return KeyboardInputs.Button_1;
            case RhythmGameSong.InputType.POSE_2:
                return KeyboardInputs.Button_2;
            case RhythmGameSong.InputType.POSE_3:
                return KeyboardInputs.Button_3;
            case RhythmGameSong.InputType.POSE_4:
                return KeyboardInputs.Button_4;
            default:
                return new InputStruct();
        }
    }

    /// <summary>
    /// Maps a beat's pose to the gamepad binding's InputWorld. Non-pose types fall back to
    /// InputWorld.Action.
    /// </summary>
    public InputWorld GetControllerInput_GAMEPAD(RhythmGameSong.Beat beat)
    {
        switch (beat.input)
        {
            case RhythmGameSong.InputType.POSE_1:
                return GamepadInputs.Button_1.Input;
            case RhythmGameSong.InputType.POSE_2:
                return GamepadInputs.Button_2.Input;
            case RhythmGameSong.InputType.POSE_3:
                return GamepadInputs.Button_3.Input;
            case RhythmGameSong.InputType.POSE_4:
                return GamepadInputs.Button_4.Input;
            default:
                return InputWorld.Action;
        }
    }

    // actual elapsed time
    private double GetTrackTime()
    {
        // Uses the audio DSP clock so timing follows the audio rather than frame time. Scaling by
        // pitch converts to song seconds: at pitch 1.5, 2 s of DSP time is 3 s of track.
        return (AudioSettings.dspTime - trackStartTime) * audioSource.pitch;
    }

    public void SetupSong()
    {
        // Only assigns the clip; StartMusic schedules playback.
        audioSource.clip = Song.clip;

    }

    /// <summary>
    /// Odin inspector button, shown only in play mode.
    /// </summary>
    [Button(ButtonSizes.Small), HideInEditorMode]
    public void DebugPlayTrack()
    {
        StartMusic();
    }

    /// <summary>
    /// Reloads the player's controller type, rebuilds that player's glyph cache and re-skins their
    /// markers already on screen.
    /// </summary>
    private void OnControllerTypeChanged(int PlayerID)
    {
        if (PlayerID == 0)
        {
            CurrentControllerType_Piku = PlayerManager.S.GetPlayer(0).CurrentControllerType;
            SetupSpritesImage(0);
            RefreshAllActiveSprites(0);
        }
        else if (PlayerID == 1)
        {
            CurrentControllerType_Niku = PlayerManager.S.GetPlayer(1).CurrentControllerType;
            SetupSpritesImage(1);
            RefreshAllActiveSprites(1);
        }
    }

    /// <summary>
    /// Per-player glyph cache filled by SetupSpritesImage, so spawning a marker does not query
    /// PlayerManager.
    /// </summary>
    Sprite Sprite_Button1_Niku;
    Sprite Sprite_Button2_Niku;
    Sprite Sprite_Button3_Niku;
    Sprite Sprite_Button4_Niku;

    Sprite Sprite_Button1_Piku;
    Sprite Sprite_Button2_Piku;
    Sprite Sprite_Button3_Piku;
    Sprite Sprite_Button4_Piku;

    /// <summary>
    /// For each of the four buttons, picks the keyboard or gamepad binding by this player's
    /// controller type and asks the player for its glyph.
    /// </summary>
    private void SetupSpritesImage(int PlayerID)
    {
        if (PlayerID == 0)
        {
            Sprite_Button1_Piku = (CurrentControllerType_Piku == ControllerType.Keyboard) ? PlayerManager.S.GetPlayer(0).GetInputSprite(KeyboardInputs.Button_1) : PlayerManager.S.GetPlayer(0).GetInputSprite(GamepadInputs.Button_1);
            Sprite_Button2_Piku = (CurrentControllerType_Piku == ControllerType.Keyboard) ? PlayerManager.S.GetPlayer(0).GetInputSprite(KeyboardInputs.Button_2) : PlayerManager.S.GetPlayer(0).GetInputSprite(GamepadInputs.Button_2);
            Sprite_Button3_Piku = (CurrentControllerType_Piku == ControllerType.Keyboard) ? PlayerManager.S.GetPlayer(0).GetInputSprite(KeyboardInputs.Button_3) : PlayerManager.S.GetPlayer(0).GetInputSprite(GamepadInputs.Button_3);
            Sprite_Button4_Piku = (CurrentControllerType_Piku == ControllerType.Keyboard) ? PlayerManager.S.GetPlayer(0).GetInputSprite(KeyboardInputs.Button_4) : PlayerManager.S.GetPlayer(0).GetInputSprite(GamepadInputs.Button_4);
        }
        else if (PlayerID == 1)
        {
            Sprite_Button1_Niku = (CurrentControllerType_Niku == ControllerType.Keyboard) ? PlayerManager.S.GetPlayer(1).GetInputSprite(KeyboardInputs.Button_1) : PlayerManager.S.GetPlayer(1).GetInputSprite(GamepadInputs.Button_1);
            Sprite_Button2_Niku = (CurrentControllerType_Niku == ControllerType.Keyboard) ? PlayerManager.S.GetPlayer(1).GetInputSprite(KeyboardInputs.Button_2) : PlayerManager.S.GetPlayer(1).GetInputSprite(GamepadInputs.Button_2);
            Sprite_Button3_Niku = (CurrentControllerType_Niku == ControllerType.Keyboard) ? PlayerManager.S.GetPlayer(1).GetInputSprite(KeyboardInputs.Button_3) : PlayerManager.S.GetPlayer(1).GetInputSprite(GamepadInputs.Button_3);
            Sprite_Button4_Niku = (CurrentControllerType_Niku == ControllerType.Keyboard) ? PlayerManager.S.GetPlayer(1).GetInputSprite(KeyboardInputs.Button_4) : PlayerManager.S.GetPlayer(1).GetInputSprite(GamepadInputs.Button_4);
        }
    }

    /// <summary>
    /// Returns null for non-pose input types or a player ID other than 0 or 1.
    /// </summary>
    private Sprite GetSprite(RhythmGameSong.InputType input, int PlayerID)
    {
        if (PlayerID == 0)
        {
            switch (input)
            {
                case RhythmGameSong.InputType.POSE_1:
                    return Sprite_Button1_Piku;
                case RhythmGameSong.InputType.POSE_2:
                    return Sprite_Button2_Piku;
                case RhythmGameSong.InputType.POSE_3:
                    return Sprite_Button3_Piku;
                case RhythmGameSong.InputType.POSE_4:
                    return Sprite_Button4_Piku;
                default:
                    return null;
            }
        }
        else if (PlayerID == 1)
        {
            switch (input)
            {
                case RhythmGameSong.InputType.POSE_1:
                    return Sprite_Button1_Niku;
                case RhythmGameSong.InputType.POSE_2:
                    return Sprite_Button2_Niku;
                case RhythmGameSong.InputType.POSE_3:
                    return Sprite_Button3_Niku;
                case RhythmGameSong.InputType.POSE_4:
                    return Sprite_Button4_Niku;
                default:
                    return null;
            }
        }
        else
        {
            return null;
        }
    }

    private void RefreshAllActiveSprites(int PlayerID)
    {
        List<RhythmGame_UIInput> activeSprites = (PlayerID == 0) ? ActiveSprites_Piku : ActiveSprites_Niku;
        for (int i = 0; i < activeSprites.Count; i++)
        {
            // Missed markers keep their missed sprite.
            if (activeSprites[i].missed) continue;

            activeSprites[i].SetSprite(GetSprite(Song.beats[activeSprites[i].beatIndex].input, PlayerID));
        }
    }

    /// <summary>
    /// Scans Piku's markers oldest first and returns the index of the first one that matches the
    /// pose within tolerance, or -1 if none does.
    /// </summary>
    private int CheckForActiveInput(int input, double timePressed, double tolerance, ref double difference)
    {
        int ActiveInputIndex = -1;

        // find active input remaining on screen that corresponds
        for (int i = 0; i < ActiveSprites_Piku.Count; i++)
        {
            if (ActiveSprites_Piku[i].missed) continue;

            // A marker older than the last hit beat was skipped over, so it is marked missed.
            if(ActiveSprites_Piku[i].beatIndex < LastBeatValidated_Piku)
            {
                if (ActiveSprites_Piku[i].missed == false)
                    ActiveSprites_Piku[i].SetAsMissed(Sprite_Missed);
                continue;
            }

            // Matches only when the enum's underlying value equals the pose number 1–4.
            if (input != (int)Song.beats[ActiveSprites_Piku[i].beatIndex].input) continue;

            // A positive value means the press came early, a negative value late.
            difference = Song.beats[ActiveSprites_Piku[i].beatIndex].time - timePressed;

            // Too late to hit, so the marker is flagged as missed. A marker that is too early is
            // skipped below without being flagged.
            if (difference < -tolerance)
            {
                ActiveSprites_Piku[i].SetAsMissed(Sprite_Missed);
                continue;
            }
            
            if (difference < 0)
            {
                difference = -difference;
            }

            if (difference > tolerance) continue;

            Debug.Log(ActiveSprites_Piku[i].beatIndex);
            ActiveInputIndex = i;
            break;
        }

        return ActiveInputIndex;
    }
}
