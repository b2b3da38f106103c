/*
 * Tests the rhythm minigame on a stage built from bare objects: a camera without world bounds, a
 * generated song of evenly spaced pose-1 beats, a compliment text and a pool of note UI objects.
 * Dance starts the music and drives pose 1 frame by frame from the predicted track time, so the
 * score can be checked for half the beats hit, for ghost mode and for no input. The co-op test
 * uses a song with more beats than pool entries and checks that all 20 beats pass and the song
 * ends.
 */
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class WorldRhythmTests : EngineTest
{
    /// <summary>
    /// Raw action id given to the first pose button; the other three buttons take the next three
    /// ids.
    /// </summary>
    const int PoseAction = 40;

    static PikuCamera_SinglePlayer Cam()
    {
        var camGo = new GameObject("cam");
        camGo.SetActive(false);
        camGo.AddComponent<Camera>();
        var cam = camGo.AddComponent<PikuCamera_SinglePlayer>();
        cam.useWorldBounds = false;
        camGo.SetActive(true);
        return cam;
    }

    // A song at 120 BPM of count beats of pose 1, spacing seconds apart from 1 s on.
    static RhythmGameSong Song(int count, double spacing, float length)
    {
        var song = ScriptableObject.CreateInstance<RhythmGameSong>();
        song.BPM = 120;
        // At 120 BPM a quarter note lasts 0.5 s and an eighth 0.25 s; a four-quarter measure lasts
        // 2.0 s.
        song.quarterTime = 0.5;
        song.eighthTime = 0.25;
        song.measureTime = 2.0;
        song.length = length;
        song.BeatsCount = count;
        for (int i = 0; i < count; i++)
        {
            // Beat i falls at 1.0 + spacing × i. With 10 beats 0.5 s apart the last one is at 5.5
            // s, inside the 6.5 s song.
            song.beats.Add(new RhythmGameSong.Beat(0, i, 0, RhythmGameSong.InputType.POSE_1) { time = 1.0 + spacing * i });
        }
        return song;
    }

    static RhythmGame_UIText Compliment()
    {
        var textGo = new GameObject("compliment");
        textGo.SetActive(false);
        var text = textGo.AddComponent<RhythmGame_UIText>();
        text.selfRect = textGo.AddComponent<RectTransform>();
        text.textComp = textGo.AddComponent<TextMeshProUGUI>();
        text.WaveComp = textGo.AddComponent<TextFX_Wave>();
        text.WaveComp.m_TextComponent = text.textComp;
        textGo.SetActive(true);
        return text;
    }

    // The note sprites that the strip takes its notes from.
    static RhythmGame_UIInput[] Pool(int count)
    {
        var pool = new RhythmGame_UIInput[count];
        for (int i = 0; i < count; i++)
        {
            var uiGo = new GameObject("input" + i);
            var ui = uiGo.AddComponent<RhythmGame_UIInput>();
            ui.selfRect = uiGo.AddComponent<RectTransform>();
            ui.imgRect = ui.selfRect;
            ui.img = uiGo.AddComponent<Image>();
            pool[i] = ui;
        }
        return pool;
    }

    // The dance battle stage: 10 beats of pose 1 every half second from 1 s on, a 6.5 s song at 120 BPM.
    static RhythmGameManager Stage()
    {
        var soundGo = new GameObject("SoundSystem");
        soundGo.SetActive(false);
        soundGo.AddComponent<SoundSystem>().worldSFX = new GameObject("WorldSFX");
        soundGo.SetActive(true);
        new GameObject("PlayerManager").AddComponent<PlayerManager>();
        var level = Make<LevelSpecific>();

        var cam = Cam();
        level.PikuCam = cam;

        var song = Song(10, 0.5, 6.5f);

        var go = new GameObject("RhythmGame");
        go.SetActive(false);
        var game = go.AddComponent<RhythmGameManager>();
        game.Song = song;
        game.audioSource = go.AddComponent<AudioSource>();
        game.PikuAnimator = go.AddComponent<Animator>();
        game.cam = cam;
        game.camBounds = new GameObject("bounds").AddComponent<CamBounds>();
        game.starParticles = go.AddComponent<ParticleSystem>();
        game.scoreText = new GameObject("score").AddComponent<TextMeshProUGUI>();
        game.UI_StripRect = new GameObject("strip").AddComponent<RectTransform>();
        game.complimentText = Compliment();
        // The pool holds exactly as many notes as the stage song has beats.
        game.UI_InputsPool = Pool(10);
        game.KeyboardInputs.Button_1.Input = (InputWorld)PoseAction;
        game.GamepadInputs.Button_1.Input = (InputWorld)PoseAction;
        // Chained assignment gives the keyboard and the gamepad the same id for each button.
        game.KeyboardInputs.Button_2.Input = game.GamepadInputs.Button_2.Input = (InputWorld)(PoseAction + 1);
        game.KeyboardInputs.Button_3.Input = game.GamepadInputs.Button_3.Input = (InputWorld)(PoseAction + 2);
        game.KeyboardInputs.Button_4.Input = game.GamepadInputs.Button_4.Input = (InputWorld)(PoseAction + 3);
        game.Speakers = new Forest_BigSpeaker[0];
        // With launch on start off, the song begins only when Dance calls StartMusic.
        game.LaunchOnStart = false;
        go.SetActive(true);
        EngineLoop.Frame();
        return game;
    }

    // Plays the song to its end, pressing pose 1 on the frame each listed beat falls in.
    static void Dance(RhythmGameManager game, params int[] pressedBeats)
    {
        game.StartMusic();
        // The track is taken to start one second after StartMusic on the DSP clock.
        double trackStart = AudioSettings.dspTime + 1.0;
        Player player = ReInput.players.GetPlayer(0);
        int next = 0;
        // The 540-frame cap (9 s at 60 frames per second) stops the loop even if isPlaying never
        // clears.
        for (int frame = 0; frame < 60 * 9 && game.isPlaying; frame++)
        {
            // Predicts the track time at the end of the coming frame, shifted back 0.1 s. For beat
            // 0 at 1.0 s, the press is set once that end time reaches 1.1 s.
            double nextTrackTime = AudioSettings.dspTime + EngineLoop.FrameDeltaTime - trackStart - 0.1;
            bool press = next < pressedBeats.Length && nextTrackTime >= game.Song.beats[pressedBeats[next]].time;
            player.SetButton(PoseAction, press);
            EngineLoop.Frame();
            // The next beat is taken only after a pressed frame. The following frame therefore
            // normally releases, so each listed beat gets exactly one press.
            if (press)
            {
                next++;
            }
        }
        // Releasing afterwards keeps the held button from carrying over into a later Dance call.
        player.SetButton(PoseAction, false);
    }

    [Fact]
    public void HalfTheBeatsHitWithNoWrongInputScoresFifty()
    {
        var game = Stage();
        Dance(game, 0, 2, 4, 6, 8);
        Assert.False(game.isPlaying);
        // All 10 beats have passed, whether hit or missed.
        Assert.Equal(10, game.ComingBeatIndex);
        // Five hits out of ten beats give 50.
        Assert.Equal(50, game.GetFinalScore());
        Assert.Equal("x5", game.complimentText.textComp.text);
    }

    [Fact]
    public void GhostPikuHitsEveryBeatForAFullScore()
    {
        var game = Stage();
        // In ghost mode a run with no presses at all still scores full marks.
        game.EnableGhostPiku = true;
        Dance(game);
        Assert.Equal(100, game.GetFinalScore());

        game.EnableGhostPiku = false;
        // The second run starts scoring afresh; with ghost mode off and nothing pressed it scores
        // zero.
        Dance(game);
        Assert.Equal(0, game.GetFinalScore());
    }

    [Fact]
    public void CoopSongLongerThanThePoolFreesTheSecondPlayersNotesAndRunsToTheEnd()
    {
        new GameObject("PlayerManager").AddComponent<PlayerManager>();
        Make<LevelSpecific>();
        var cam = Cam();

        // 20 beats one second apart put the last one at 20 s, inside the 21.5 s song.
        var song = Song(20, 1.0, 21.5f);

        var go = new GameObject("CoopRhythmGame");
        go.SetActive(false);
        var game = go.AddComponent<COOP_RhythmGameManager>();
        game.Song = song;
        game.audioSource = go.AddComponent<AudioSource>();
        game.PikuAnimator = go.AddComponent<Animator>();
        game.NikuAnimator = new GameObject("Niku").AddComponent<Animator>();
        game.cam = cam;
        game.camBounds = new GameObject("bounds").AddComponent<CamBounds>();
        game.scoreText = new GameObject("score").AddComponent<TextMeshProUGUI>();
        game.UI_StripRect = new GameObject("strip").AddComponent<RectTransform>();
        game.complimentText = Compliment();
        // Only 16 notes serve 20 beats, so notes have to be freed and reused for the song to
        // finish.
        game.UI_InputsPool = Pool(16);
        game.Speakers = new Forest_BigSpeaker[0];
        go.SetActive(true);
        EngineLoop.Frame();

        game.StartMusic();
        // 23 s covers the 21.5 s song plus the one-second start delay.
        EngineLoop.Run(23f);
        Assert.False(game.isPlaying);
        Assert.Equal(20, game.ComingBeatIndex);
    }
}
