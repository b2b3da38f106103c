/*
 * Runs a single-player rhythm round. StartMusic schedules the song clip on the DSP clock, and each
 * Update turns that clock into track time, judges the frame's button press against upcoming beats,
 * fires quarter-beat events and scripted opponent poses, and scrolls pooled UI markers toward the
 * hit point. Beats are read from Song.beats in order. CheckForSpriteAssignment hands each
 * non-freestyle beat a pooled marker about two measures ahead, and ActiveSprites keeps those
 * markers in beat order so the earliest matching one is judged first. Hits and wrong presses
 * update counters, combo, poses, rumble and feedback, and GetFinalScore turns the counters into
 * 0–100.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class RhythmGameManager : MonoBehaviour
{
    public RhythmGameSong Song;
    public AudioSource audioSource;
    [ReadOnly]
    public bool isPlaying = false;
    /// <summary>
    /// DSP time the clip is scheduled to start at; GetTrackTime measures from it, so track time is
    /// negative during the one-second lead-in.
    /// </summary>
    double trackStartTime;
    /// <summary>
    /// Track time of the previous frame, used to step both animators by the track-time delta.
    /// </summary>
    double lastTime;

    /// <summary>
    /// Next beat in Song.beats that UpdateBeat has not reached yet; it only moves forward, by at
    /// most one beat per frame.
    /// </summary>
    public int ComingBeatIndex = 0;
    bool isDoneWithBeats = false;

    public enum ComplimentType
    {
        NONE,
        OK,
        NICE,
        PERFECT,
        WRONG
    }

    const string Pose1_String = "Pose1";
    const string Pose2_String = "Pose2";
    const string Pose3_String = "Pose3";
    const string Pose4_String = "Pose4";
    const string Speed_String = "Speed";
    const string StartDancing_String = "StartDancing";
    const string StopDancing_String = "StopDancing";
    const string WrongPose_String = "WrongPose";
    const string WIN_String = "WIN";
    const string LOOSE_String = "LOOSE";

    const string Compliment_OK = "reward_ok";
    const string Compliment_GOOD = "reward_good";
    const string Compliment_PERFECT = "reward_perfect";
    const string Compliment_WRONG = "reward_wrong";

    /// <summary>
    /// Hashes of the parameter names above, filled by SetupAnimatorID in Start so triggers do not
    /// hash strings on every call.
    /// </summary>
    int Pose1_ID;
    int Pose2_ID;
    int Pose3_ID;
    int Pose4_ID;
    int Speed_ID;
    int StartDancing_ID;
    int StopDancing_ID;
    int WrongPose_ID;
    int WIN_ID;
    int LOOSE_ID;

    /// <summary>
    /// Reset by StartMusic; every hit and every wrong press also adds one to TotalInput, so
    /// TotalInput is their sum and feeds GetFinalScore.
    /// </summary>
    int Score_TotalCorrect;
    int Score_TotalWrong;
    int Score_TotalInput;

    bool isFreestyling = false;

    public RumbleAsset Rumble_Good;
    public RumbleAsset Rumble_Bad;

    [System.Serializable]
    public class InputGroup
    {
        public int PlayerID;
        public InputStruct Button_1;
        public InputStruct Button_2;
        public InputStruct Button_3;
        public InputStruct Button_4;

        public bool GetInput1Down() => Button_1.GetButtonDown(PlayerID);
        public bool GetInput2Down() => Button_2.GetButtonDown(PlayerID);
        public bool GetInput3Down() => Button_3.GetButtonDown(PlayerID);
        public bool GetInput4Down() => Button_4.GetButtonDown(PlayerID);
    }

    [Space]
    [Header("Gameplay parameters")]

    [ReadOnly]
    public ComplimentType CurrentCompliment = ComplimentType.NONE;
    public InputGroup KeyboardInputs;
    public InputGroup GamepadInputs;

    [Space]

    public Animator PikuAnimator;
    public Animator OpponentAnimator;

    [Space]

    public PikuCamera_SinglePlayer cam;
    public CamBounds camBounds;
    public ParticleSystem starParticles;

    public Sprite Sprite_Missed;

    public NewFace PikuFace;

    public SFX_Object SFX_Hit;
    public SFX_Object SFX_Miss;

    Rewired.ControllerType CurrentControllerType;

    public bool EnableGhostPiku = false;

    [Header("UI")]
    [Space]
    public staticDialSO dialUI;
    public RectTransform UI_StripRect;

    public RhythmGame_UIText complimentText;
    public TMPro.TextMeshProUGUI scoreText;

    [Range(0.0f, 1.0f)]
    public float opponentAccuracy = 0.6f;

    // UI Sprites
    Sprite Sprite_Button1;
    Sprite Sprite_Button2;
    Sprite Sprite_Button3;
    Sprite Sprite_Button4;

    public RhythmGame_UIInput[] UI_InputsPool;

    /// <summary>
    /// Markers on the strip in the order their beats were assigned, which is ascending beat index;
    /// RemoveAt keeps that order, and CheckForActiveInput relies on it to reach the earliest
    /// matching beat first.
    /// </summary>
    List<RhythmGame_UIInput> ActiveSprites = new List<RhythmGame_UIInput>(32);

    public float UI_SpeedMultiplier = 100f;
    public bool LaunchOnStart = true;
    /// <summary>
    /// Off-strip x position where idle and newly assigned markers are parked.
    /// </summary>
    float UI_Bound;

    void SetupAnimatorID()
    {
        Pose1_ID = Animator.StringToHash(Pose1_String);
        Pose2_ID = Animator.StringToHash(Pose2_String);
        Pose3_ID = Animator.StringToHash(Pose3_String);
        Pose4_ID = Animator.StringToHash(Pose4_String);
        WrongPose_ID = Animator.StringToHash(WrongPose_String);
        Speed_ID = Animator.StringToHash(Speed_String);
        StartDancing_ID = Animator.StringToHash(StartDancing_String);
        StopDancing_ID = Animator.StringToHash(StopDancing_String);
        WIN_ID = Animator.StringToHash(WIN_String);
        LOOSE_ID = Animator.StringToHash(LOOSE_String);
    }

    public void LaunchWIN_Player()
    {
        OpponentAnimator.SetTrigger(LOOSE_ID);
        PikuAnimator.SetTrigger(WIN_ID);
    }

    public void LaunchLOOSE_Player()
    {
        OpponentAnimator.SetTrigger(WIN_ID);
        PikuAnimator.SetTrigger(LOOSE_ID);
    }

    void CalculateUI()
    {
        // Half the strip width plus a 100-unit margin, e.g. an 800-wide strip gives 500.
        UI_Bound = UI_StripRect.rect.size.x / 2f + 100f;
    }

    /// <summary>
    /// Linear scan for the first inactive pooled marker; returns null when all are in use.
    /// </summary>
    public RhythmGame_UIInput GetAvailableSprite()
    {
        for (int i = 0; i < UI_InputsPool.Length; i++)
        {
            if (UI_InputsPool[i].isActive == false)
            {
                return UI_InputsPool[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Clears the missed flag, parks the marker at UI_Bound until UpdateSprites places it, shows
    /// the icon for the beat's input, and appends it to ActiveSprites.
    /// </summary>
    public void SetupSprite(RhythmGame_UIInput UIInput, int BeatIndex)
    {
        UIInput.missed = false;
        UIInput.beatIndex = BeatIndex;
        UIInput.isActive = true;
        UIInput.MoveOnX(UI_Bound);
        UIInput.SetSprite(GetSprite(Song.beats[BeatIndex].input));

        ActiveSprites.Add(UIInput);
    }

    /// <summary>
    /// Takes an index into ActiveSprites, not into the pool; parking and un-rotating the marker
    /// first means it is clean when reused.
    /// </summary>
    void RemoveSprite(int ActiveInputIndex)
    {
        ActiveSprites[ActiveInputIndex].isActive = false;
        ActiveSprites[ActiveInputIndex].MoveOnX(UI_Bound);
        ActiveSprites[ActiveInputIndex].ResetRotation();
        ActiveSprites.RemoveAt(ActiveInputIndex);
    }

    public void ResetAllSprites()
    {
        for (int i = 0; i < UI_InputsPool.Length; i++)
        {
            UI_InputsPool[i].isActive = false;
            UI_InputsPool[i].MoveOnX(UI_Bound);
        }
        ActiveSprites.Clear();
    }

    void Start()
    {
        // CalculateUI must run before ResetAllSprites, because resetting parks every marker at
        // UI_Bound.
        SetupAnimatorID();

        PlayerManager.S.Event_OnControllerChanged += OnControllerTypeChanged;
        // Called once by hand so CurrentControllerType and the button icons are set before any
        // controller-change event arrives.
        OnControllerTypeChanged(0);

        CalculateUI();
        ResetAllSprites();
        SetupSpritesImage();

        cam.InstantBounds(camBounds);

        // Each speaker's Punch then receives Song.eighthTime on every quarter beat through
        // OnBeatEvent.
        for (int i = 0; i < Speakers.Length; i++)
        {
            OnBeatEvent += Speakers[i].Punch;
        }
    }

    public void StartMusic()
    {
        scoreText.text = string.Empty;
        ResetAllSprites();
        SetupSong();

        shouldStopDancing = false;
        timeOnLastBeat = Mathf.Infinity;

        ComingBeatIndex = 0;
        isDoneWithBeats = false;

        lastAssignedBeatIndex = 0;
        // -1 lets every beat pass the already-validated check until the first hit.
        LastBeatValidated = -1;

        // Starting one quarter below zero makes UpdateBeat fire the first quarter beat when track
        // time reaches 0.
        LastQuarter = -Song.quarterTime;
        lastTime = -Song.quarterTime;

        Score_TotalCorrect = 0;
        Score_TotalWrong = 0;
        Score_TotalInput = 0;

        CurrentCompliment = ComplimentType.NONE;
        ComboCount = 0;

        // Dance speed scales with tempo relative to 120 BPM, e.g. 150 BPM plays at 1.25.
        PikuAnimator.SetFloat(Speed_ID, Song.BPM / 120f);
        PikuAnimator.SetTrigger(StartDancing_ID);

        if (OpponentAnimator)
        {
            OpponentAnimator.SetFloat(Speed_ID, Song.BPM / 120f);
            OpponentAnimator.SetTrigger(StartDancing_ID);
        }

        // Scheduled one second ahead on the DSP clock so playback starts exactly at
        // trackStartTime, the zero point of GetTrackTime.
        trackStartTime = AudioSettings.dspTime + 1.0f;
        audioSource.PlayScheduled(trackStartTime);
        isPlaying = true;
    }

    public void OnMusicEnded()
    {
        isPlaying = false;
        PikuAnimator.SetTrigger(StopDancing_ID);
        if (OpponentAnimator)
        {
            OpponentAnimator.SetTrigger(StopDancing_ID);
        }

        complimentText.ForceDisappear();
    }

    public int GetFinalScore()
    {
        // Multiplies coverage (hits over song beats) by precision (hits over all presses), each
        // clamped to 0–1, then rounds up to a percentage: 30 hits in a 40-beat song from 36
        // presses gives 0.75 × 0.833 = 0.625, reported as 63. With no presses precision stays 0,
        // so the score is 0.
        float correctWeight = Mathf.Clamp01((float)Score_TotalCorrect / (float)Song.BeatsCount);
        float goodInputWeight = 0.0f;
        if (Score_TotalInput > 0)
            goodInputWeight += Mathf.Clamp01((float)Score_TotalCorrect / (float)Score_TotalInput);

        float finalScore = Mathf.Clamp01(correctWeight * goodInputWeight);

        return Mathf.CeilToInt(finalScore * 100f);
    }

    public void DisplayScore()
    {
    }

    [Sirenix.OdinInspector.HideInEditorMode, Sirenix.OdinInspector.Button]
    public void DebugPlayTrack()
    {
        StartMusic();
    }

    void OnControllerTypeChanged(int PlayerID)
    {
        // The PlayerID argument is not used; the controller type is always read from player 0,
        // then icons are rebuilt and re-applied to markers still in play.
        CurrentControllerType = PlayerManager.S.GetPlayer(0).CurrentControllerType;

        SetupSpritesImage();
        RefreshAllActiveSprites();
    }

    /// <summary>
    /// Keyboard icons are used only for the keyboard type; any other controller type gets the
    /// gamepad group's icons.
    /// </summary>
    void SetupSpritesImage()
    {
        if (CurrentControllerType == Rewired.ControllerType.Keyboard)
        {
            Sprite_Button1 = PlayerManager.S.GetPlayer(0).GetInputSprite(KeyboardInputs.Button_1);
            Sprite_Button2 = PlayerManager.S.GetPlayer(0).GetInputSprite(KeyboardInputs.Button_2);
            Sprite_Button3 = PlayerManager.S.GetPlayer(0).GetInputSprite(KeyboardInputs.Button_3);
            Sprite_Button4 = PlayerManager.S.GetPlayer(0).GetInputSprite(KeyboardInputs.Button_4);
        }
        else
        {
            Sprite_Button1 = PlayerManager.S.GetPlayer(0).GetInputSprite(GamepadInputs.Button_1);
            Sprite_Button2 = PlayerManager.S.GetPlayer(0).GetInputSprite(GamepadInputs.Button_2);
            Sprite_Button3 = PlayerManager.S.GetPlayer(0).GetInputSprite(GamepadInputs.Button_3);
            Sprite_Button4 = PlayerManager.S.GetPlayer(0).GetInputSprite(GamepadInputs.Button_4);
        }
    }

    /// <summary>
    /// Maps a beat's input type to the current button icon; any other type yields null.
    /// </summary>
    Sprite GetSprite(RhythmGameSong.InputType input)
    {
        switch (input)
        {
            case RhythmGameSong.InputType.POSE_1:
                return Sprite_Button1;
            case RhythmGameSong.InputType.POSE_2:
                return Sprite_Button2;
            case RhythmGameSong.InputType.POSE_3:
                return Sprite_Button3;
            case RhythmGameSong.InputType.POSE_4:
                return Sprite_Button4;
        }

        return null;
    }

    void RefreshAllActiveSprites()
    {
        for (int i = 0; i < ActiveSprites.Count; i++)
        {
            // Missed markers keep the missed icon, so only unmissed ones are redrawn.
            if (ActiveSprites[i].missed == true)
                continue;

            ActiveSprites[i].SetSprite(GetSprite(Song.beats[ActiveSprites[i].beatIndex].input));
        }
    }

    /// <summary>
    /// Beat index of the latest hit; waiting markers for earlier beats count as missed once a later
    /// beat has been hit.
    /// </summary>
    int LastBeatValidated = -1;

    /// <summary>
    /// Returns the ActiveSprites index of the first unmissed marker whose beat input equals input
    /// and whose beat time lies within tolerance of timePressed, or -1. While scanning it marks as
    /// missed any marker for a beat before LastBeatValidated and any matching marker more than
    /// tolerance late. On a hit, difference holds the absolute gap in seconds.
    /// </summary>
    int CheckForActiveInput(int input, double timePressed, double tolerance, ref double difference)
    {
        for(int i = 0; i < ActiveSprites.Count; i++)
        {
            if (ActiveSprites[i].missed == true)
                continue;

            if (ActiveSprites[i].beatIndex < LastBeatValidated)
            {
                if(ActiveSprites[i].missed == false)
                {
                    ActiveSprites[i].SetAsMissed(Sprite_Missed);
                }
                continue;
            }

            // Press numbers 1–4 are compared with the beat's InputType cast to int, so a press
            // only matches a beat whose type casts to the same number.
            if (input != (int)(Song.beats[ActiveSprites[i].beatIndex].input))
                continue;

            // Positive when the press is early, negative when it is late.
            difference = (Song.beats[ActiveSprites[i].beatIndex].time - timePressed);

            if (difference < -tolerance)
            {
                ActiveSprites[i].SetAsMissed(Sprite_Missed);
                continue;
            }

            if (difference < 0)
            {
                difference = -difference;
            }
            // Too early for this marker, so the scan moves on to later ones.
            if (difference > tolerance)
            {
                continue;
            }

            return i;
        }

        return -1;
    }

    void JudgeInput(int input, double timePressed)
    {
        double difference = 0;
        // The hit window is two-thirds of an eighth note on each side, e.g. an eighth of 0.25 s
        // gives about ±0.167 s.
        double Tolerance = Song.eighthTime / 1.5;
        int index = CheckForActiveInput(input, timePressed, Tolerance, ref difference);

        if (index != -1)
        {
            // Stored before removal so the next CheckForActiveInput marks leftover markers for
            // older beats as missed.
            LastBeatValidated = ActiveSprites[index].beatIndex;
            RemoveSprite(index);

            // Normalises the gap to 0 (exact) through 1 (edge of window), e.g. 0.1 s in a 0.167 s
            // window gives 0.6.
            difference = Mathf.InverseLerp(0, (float)Tolerance, (float)difference);
            Congratulate((float)difference, input);
            GameManager.SoundSystem.PlayW_SFX(SFX_Hit, 1f);
        }
        else
        {
            // A press that matches no marker inside its window, including a press between beats,
            // counts as wrong.
            WrongInput();
            GameManager.SoundSystem.PlayW_SFX(SFX_Miss, 1f);
        }
    }

    int ComboCount = 0;
    const string ComboX = "x";
    StringFast ComboText = new StringFast(8);

    void Congratulate(float difference, int input)
    {
        TriggerAnimation(input);

        Score_TotalCorrect++;
        Score_TotalInput++;

        ComboCount++;

        PlayerManager.S.GetPlayer(0).Vibrate_OneShot(Rumble_Good, (float)Song.eighthTime / 4.0f);

        // Looser timing emits fewer stars: above 0.8 of the window gives 3, above 0.3 gives 4,
        // otherwise 5, so 0.6 gives 4.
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

        // Combo text appears only from the second hit in a row.
        if (ComboCount > 1)
        {
            DisplayCombo();
        }
    }

    public Forest_BigSpeaker[] Speakers;

    void WrongInput()
    {
        // 5 is the wrong-pose code in TriggerAnimation.
        TriggerAnimation(5);

        Score_TotalWrong++;
        Score_TotalInput++;

        ComboCount = 0;

        PikuFace.ActWithTimer(expressionEnum.desperate, (float)Song.eighthTime / 2.0f);

        PlayerManager.S.GetPlayer(0).Vibrate_OneShot(Rumble_Bad, (float)Song.eighthTime / 2f);
        ShakeAllActiveSprites();
        cam.DeathScreenshake(.5f, 1);
    }

    void DisplayCombo()
    {
        // Builds "x" plus the count, e.g. x7, in a reused StringFast buffer before handing the
        // string to the popup.
        ComboText.Clear();
        ComboText.Append(ComboX);
        ComboText.Append(ComboCount);
        complimentText.SetText(ComboText.ToString());
        complimentText.Punch(Vector3.one * 1.5f, 1.0f, false);
    }

    public void ShakeAllActiveSprites()
    {
        for(int i = 0; i < ActiveSprites.Count; i++)
        {
            ActiveSprites[i].PunchPosition();
        }
    }

    /// <summary>
    /// Raised on each quarter beat with Song.eighthTime as the argument.
    /// </summary>
    public System.Action<float> OnBeatEvent;

    void OnQuarterBeat()
    {
        // No more quarter-beat events once the last song beat has been reached.
        if (isDoneWithBeats)
            return;

        if (OnBeatEvent != null)
            OnBeatEvent((float)Song.eighthTime);
    }

    /// <summary>
    /// Track time of the latest quarter beat; it advances by one quarter each time a quarter beat
    /// fires.
    /// </summary>
    double LastQuarter = -1;

    void Update()
    {
        if (isPlaying)
        {
            // Judging and drawing run 0.1 s behind the audio clock; the end check below adds the
            // 0.1 s back.
            double trackTime = GetTrackTime() - 0.1f;

            // Animators are stepped by the track-time delta so dance pacing follows the audio
            // clock.
            PikuAnimator.Update((float)(trackTime - lastTime));
            if (OpponentAnimator)
            {
                OpponentAnimator.Update((float)(trackTime - lastTime));
            }
            lastTime = trackTime;

            // At most one press is judged per frame: if several buttons go down together the
            // lowest-numbered wins, and 0 means none.
            int playerInput = GetPlayerInputToPose();

            if (playerInput != 0)
            {
                JudgeInput(playerInput, trackTime);
            }

            UpdateBeat(trackTime);
            CheckForSpriteAssignment(trackTime);
            UpdateSprites(trackTime);

            if (shouldStopDancing)
            {
                // timeOnLastBeat is in Time.time, so dancing stops 0.6 s of game time after the
                // last beat is reached.
                if (timeOnLastBeat + 0.6f < Time.time)
                {
                    shouldStopDancing = false;
                    PikuAnimator.SetTrigger(StopDancing_ID);
                    if (OpponentAnimator)
                    {
                        OpponentAnimator.SetTrigger(StopDancing_ID);
                    }
                }
            }

            // Compares raw track time with the song length; OnMusicEnded clears isPlaying, so this
            // runs only once per song.
            if ((trackTime + 0.1f) > Song.length)
            {
                OnMusicEnded();
            }
        }

        // The refresh flag is read here and cleared in LateUpdate, which runs after this frame's
        // Update.
        if(PlayerManager.S.UI_InputRefreshRequired)
        {
            OnControllerTypeChanged(0);
        }
    }

    public void LateUpdate()
    {
        if (PlayerManager.S.UI_InputRefreshRequired)
        {
            PlayerManager.S.UI_InputRefreshRequired = false;
        }
    }

    /// <summary>
    /// The banner is shown with no timeout, so it stays until another punch or ForceDisappear
    /// replaces it.
    /// </summary>
    public void LaunchFreestyle()
    {
        isFreestyling = true;

        complimentText.SetText("FREESTYLE!");
        complimentText.PunchIndefinite(Vector3.one * 1.5f, true);
    }

    bool shouldStopDancing;
    float timeOnLastBeat;

    /// <summary>
    /// Handles at most one quarter beat and one song beat per frame. When the track reaches the
    /// next beat, Ghost Piku auto-judges a non-freestyle beat with its own input, the opponent
    /// poses correctly or takes the wrong pose according to opponentChances, and a freestyle beat
    /// shows the banner. After the last beat it stops processing beats and quarter events and arms
    /// the delayed stop-dancing trigger.
    /// </summary>
    void UpdateBeat(double currentTime)
    {
        if (currentTime >= (LastQuarter + Song.quarterTime))
        {
            OnQuarterBeat();
            LastQuarter += Song.quarterTime;
        }

        if (isDoneWithBeats)
            return;

        if (currentTime >= Song.beats[ComingBeatIndex].time)
        {
            if (Song.beats[ComingBeatIndex].LaunchFreestyle == false && EnableGhostPiku)
            {
                // Judged at the current time, which is at or just after the beat time, so the auto
                // press falls inside the window.
                JudgeInput((int)Song.beats[ComingBeatIndex].input, currentTime);

                TriggerAnimation((int)Song.beats[ComingBeatIndex].input);
            }

            if(OpponentAnimator && Song.beats[ComingBeatIndex].LaunchFreestyle == false)
            {
                if (opponentChances[ComingBeatIndex])
                {
                    TriggerAnimationForOpponent((int)Song.beats[ComingBeatIndex].input);
                }
                else
                {
                    TriggerAnimationForOpponent(5);
                }
            }

            if (Song.beats[ComingBeatIndex].LaunchFreestyle == true)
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
                timeOnLastBeat = Time.time;
                shouldStopDancing = true;
                return;
            }
        }
    }

    /// <summary>
    /// Next beat that still needs a marker; it runs up to two measures ahead of ComingBeatIndex.
    /// </summary>
    int lastAssignedBeatIndex = 0;

    /// <summary>
    /// Assigns at most one marker per frame, to the next beat once it is within two measures of the
    /// current time. Freestyle beats get no marker but still advance the index.
    /// </summary>
    void CheckForSpriteAssignment(double CurrentTime)
    {
        if (lastAssignedBeatIndex >= Song.beats.Count)
            return;

        if (Song.beats[lastAssignedBeatIndex].time > (CurrentTime + Song.measureTime * 2))
        {
            return;
        }
        if (Song.beats[lastAssignedBeatIndex].LaunchFreestyle == false)
        {
            SetupSprite(GetAvailableSprite(), lastAssignedBeatIndex);
        }

        lastAssignedBeatIndex++;
    }

    /// <summary>
    /// Places each marker at (beat time − now) × UI_SpeedMultiplier, so a beat 1.5 s ahead at 100
    /// sits at x = 150 and reaches 0 on its beat. Markers later than the hit window turn missed,
    /// and any more than 2 s past their beat go back to the pool.
    /// </summary>
    void UpdateSprites(double CurrentTime)
    {
        // Loop from last to first, as sprites get removed while iterating
        // And don't mess with the order of assignment, otherwise you will have a nasty surprise
        // The Judge Input will be really mad too

        for (int i = ActiveSprites.Count - 1; i >= 0; i--)
        {
            double difference = Song.beats[ActiveSprites[i].beatIndex].time - CurrentTime;

            if (difference < -2)
            {
                RemoveSprite(i);
                continue;
            }

            ActiveSprites[i].MoveOnX((float)difference * UI_SpeedMultiplier);
            if (ActiveSprites[i].missed == false)
            {
                if (difference < -(Song.eighthTime/1.5))
                {
                    ActiveSprites[i].SetAsMissed(Sprite_Missed);
                }
            }
        }
    }

    /// <summary>
    /// 1–4 trigger the matching pose and 5 the wrong pose; 0 and any other value do nothing.
    /// </summary>
    public void TriggerAnimation(int input)
    {
        if (input == 0)
            return;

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
        }
    }

    /// <summary>
    /// One entry per song beat, filled by SetupSong; true means the opponent poses correctly on
    /// that beat.
    /// </summary>
    public bool[] opponentChances;
    public void TriggerAnimationForOpponent(int input)
    {
        if (input == 0)
            return;

        switch (input)
        {
            case 1:
                OpponentAnimator.SetTrigger(Pose1_ID);
                break;
            case 2:
                OpponentAnimator.SetTrigger(Pose2_ID);
                break;
            case 3:
                OpponentAnimator.SetTrigger(Pose3_ID);
                break;
            case 4:
                OpponentAnimator.SetTrigger(Pose4_ID);
                break;
            case 5:
                OpponentAnimator.SetTrigger(WrongPose_ID);
                break;
        }
    }

    /// <summary>
    /// Reads the keyboard group only for the keyboard type; every other controller type reads the
    /// gamepad group.
    /// </summary>
    public int GetPlayerInputToPose()
    {
        if (CurrentControllerType == Rewired.ControllerType.Keyboard)
        {
            return GetPlayerInputToPose_KEYBOARD();
        }
        else
        {
            return GetPlayerInputToPose_JOYSTICK();
        }
    }

    public int GetPlayerInputToPose_KEYBOARD()
    {
        int returnValue = 0;

        if (KeyboardInputs.GetInput1Down())
        {
            returnValue = 1;
        }
        else if (KeyboardInputs.GetInput2Down())
        {
            returnValue = 2;
        }
        else if (KeyboardInputs.GetInput3Down())
        {
            returnValue = 3;
        }
        else if (KeyboardInputs.GetInput4Down())
        {
            returnValue = 4;
        }

        return returnValue;
    }

    public int GetPlayerInputToPose_JOYSTICK()
    {
        int returnValue = 0;

        if (GamepadInputs.GetInput1Down())
        {
            returnValue = 1;
        }
        else if (GamepadInputs.GetInput2Down())
        {
            returnValue = 2;
        }
        else if (GamepadInputs.GetInput3Down())
        {
            returnValue = 3;
        }
        else if (GamepadInputs.GetInput4Down())
        {
            returnValue = 4;
        }

        return returnValue;
    }

    /// <summary>
    /// Returns the keyboard button bound to a beat's pose, or a default InputStruct for any other
    /// input type.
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
        }

        return new InputStruct();
    }

    /// <summary>
    /// Gamepad counterpart that returns only the bound InputWorld; unmapped types fall back to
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
        }

        return InputWorld.Action;
    }

    /// <summary>
    /// Seconds since the scheduled start on the DSP clock, multiplied by the source's pitch so that
    /// faster or slower playback scales track time to match.
    /// </summary>
    private double GetTrackTime()
    {
        return (AudioSettings.dspTime - trackStartTime) * audioSource.pitch;
    }

    public void SetupSong()
    {
        audioSource.clip = Song.clip;

        opponentChances = new bool[Song.beats.Count];
        // The count is floored, e.g. 25 beats at 0.6 gives 15; the first TrueCount entries are
        // true and the rest false before the array goes to PribezaHelpers.Shuffle.
        int TrueCount = Mathf.FloorToInt(Song.beats.Count * opponentAccuracy);
        for (int i = 0; i < opponentChances.Length; i++)
        {
            opponentChances[i] = i < TrueCount ? true : false;
        }
        PribezaHelpers.Shuffle(opponentChances);
    }
}
