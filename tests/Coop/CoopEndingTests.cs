/*
 * Builds two Pikus with kick modules, plus the level's boat, ending, split camera, music,
 * fireworks and a counting achievement manager. The ending is then driven by sending trigger
 * messages to the boat, and the kick achievement by calling CollisionWithKick directly. BoardAfter
 * backdates the level start so the ending reads a chosen elapsed time. RecordingAchievements
 * overrides two achievement calls to count them, which lets the tests check how often each one is
 * reported.
 */
using Pikuniku.Achievements;
using Pikuniku.SplitCamera;
using TMPro;
using UnityEngine;
using Xunit;

// The two-player level's end: both players on the boat start _PlayEnd, which shows the level time
// and grants the quick-finish achievement; either player's 50th kick grants the kick achievement.
public class CoopEndingTests : EngineTest
{
    // Records what the game reports to the platform's achievements.
    class RecordingAchievements : AchievementManagerDummy
    {
        public int finishQuickly;
        public int kickCount;

        /// <summary>
        /// Counts every call whatever isDone is, and reports success.
        /// </summary>
        public override bool Coop_FinishQuickly(bool isDone)
        {
            finishQuickly++;
            return true;
        }

        public override bool Coop_KickCount(bool isDone)
        {
            kickCount++;
            return true;
        }
    }

    RecordingAchievements achievements;
    /// <summary>
    /// Set by Build and shared by the tests.
    /// </summary>
    TwoPlayers_Boat boat;
    TwoPlayers_Ending ending;
    Piku piku;
    Piku niku;

    void Build()
    {
        piku = PikuRig.Build(0f);
        niku = PikuRig.Legged<Piku>("Niku", new Vector2(3f, PikuRig.GroundTop + 1.6f), "Player");
        LevelSpecific.S.Niku = niku;
        // Each Piku gets a KickModule on its body, which the kick test calls directly.
        piku.kickModule = piku.bodyTransform.gameObject.AddComponent<KickModule>();
        niku.kickModule = niku.bodyTransform.gameObject.AddComponent<KickModule>();

        var music = GameManager.SoundSystem.gameObject.AddComponent<WorldMusic_Manager>();
        // Every slot of the manager's Sources array gets a source with its own AudioSource.
        for (int i = 0; i < music.Sources.Length; i++)
        {
            music.Sources[i] = new GameObject("Music" + i).AddComponent<WorldMusic_Source>();
            music.Sources[i].AS = music.Sources[i].gameObject.AddComponent<AudioSource>();
        }
        GameManager.SoundSystem.WorldMusic = music;

        var split = Make<SplitCamera>();
        split.PikuCamera1 = LevelSpecific.S.PikuCam;
        var cam2 = new GameObject("PikuCamera2");
        cam2.SetActive(false);
        split.PikuCamera2 = cam2.AddComponent<PikuCamera>();

        achievements = Make<RecordingAchievements>();

        var fireworks = Make<Fireworks>();
        fireworks.particles = fireworks.gameObject.AddComponent<ParticleSystem>();
        fireworks.colors = new[] { Color.red };

        boat = Make<TwoPlayers_Boat>("Boat");
        boat.boatTransform = boat.transform;
        boat.boatRb = boat.gameObject.AddComponent<Rigidbody2D>();
        boat.boatRb.gravityScale = 0f;
        boat.boatRenderer = boat.gameObject.AddComponent<MeshRenderer>();
        boat.sailTransform = new GameObject("Sail").transform;

        ending = Make<TwoPlayers_Ending>();
        ending.Boat = boat;
        boat.endScript = ending;
        ending.fireworks = fireworks;
        ending.camBounds = Make<CamBounds>();
        ending.rectCompleted = new GameObject("Completed", typeof(RectTransform)).GetComponent<RectTransform>();
        ending.rectTiming = new GameObject("Timing", typeof(RectTransform)).GetComponent<RectTransform>();
        ending.rectCompleted.localScale = ending.rectTiming.localScale = Vector3.zero;
        ending.textTiming = new GameObject("Time", typeof(RectTransform)).AddComponent<TextMeshProUGUI>();
        ending.PromptWrapper = new GameObject("Prompt");
        ending.PromptWrapper.SetActive(false);
        ending.go_2PlayersAnimation = new GameObject("Anim");
        ending.shadowRenderer = ending.go_2PlayersAnimation.AddComponent<MeshRenderer>();
        // Half a second lets every new component start before a test sends messages.
        EngineLoop.Run(0.5f);
    }

    void BoardAfter(float seconds, Collider2D first, Collider2D second)
    {
        // Moving the level start back by the given seconds makes the time read at the end equal to
        // them, for example 150.25 s.
        LevelSpecific.S.timeOnStart = Time.time - seconds;
        boat.SendMessage("OnTriggerEnter2D", first, SendMessageOptions.DontRequireReceiver);
        boat.SendMessage("OnTriggerEnter2D", second, SendMessageOptions.DontRequireReceiver);
    }

    [Fact]
    public void BothPlayersOnTheBoatAtTwoThirtyShowTheTimeAndFinishQuickly()
    {
        Build();

        // Both players board after 150.25 s, and the ending starts at once.
        BoardAfter(150.25f, piku.bodyCollider, niku.bodyCollider);
        Assert.True(ending.isPlaying);
        EngineLoop.Run(6f);

        // 150.25 s is shown as 2 minutes, 30 seconds and 25 hundredths.
        Assert.Equal(" 2'30\"25", ending.textTiming.text);
        Assert.Equal(new Vector3(-1f, 1f, 1f), boat.sailTransform.localScale);
        Assert.Equal(1, achievements.finishQuickly);
        // After 6 s the prompt shows, Piku's body is out of the simulation, and Niku rides as a
        // child of the boat.
        Assert.True(ending.PromptWrapper.activeSelf);
        Assert.False(piku.bodyRb.simulated);
        Assert.Equal(boat.transform, niku.transform.parent);
    }

    [Fact]
    public void TheEndNeedsBothPlayersAndTheQuickFinishNeedsUnderThreeMinutes()
    {
        Build();
        // A collider that belongs to no Piku.
        var stranger = Make<BoxCollider2D>("Crate");

        // One player boards and leaves, a crate and the other player board: one Piku aboard, no end.
        boat.SendMessage("OnTriggerEnter2D", piku.bodyCollider, SendMessageOptions.DontRequireReceiver);
        boat.SendMessage("OnTriggerExit2D", piku.bodyCollider, SendMessageOptions.DontRequireReceiver);
        boat.SendMessage("OnTriggerEnter2D", stranger, SendMessageOptions.DontRequireReceiver);
        boat.SendMessage("OnTriggerEnter2D", niku.bodyCollider, SendMessageOptions.DontRequireReceiver);
        Assert.Equal(1, boat.PikusOnBoat);
        Assert.False(ending.isPlaying);

        // Both aboard after 3'05": the time is shown, no quick-finish achievement.
        BoardAfter(185f, piku.bodyCollider, stranger);
        Assert.True(ending.isPlaying);
        EngineLoop.Run(6f);
        // 185 s reads as 3'05"00, and at this time no quick-finish call is made.
        Assert.Equal(" 3'05\"00", ending.textTiming.text);
        Assert.Equal(0, achievements.finishQuickly);
    }

    [Fact]
    public void FiftyKicksByOnePlayerGrantTheKickAchievementOnce()
    {
        Build();
        // Niku shares the level camera, with vibrations off.
        niku.PersonnalCamera = LevelSpecific.S.PikuCam;
        niku.allowVibrations = false;
        // With ShouldAddForce off, the kicks do not push the two bodies around during the repeated
        // calls.
        piku.kickModule.ShouldAddForce = niku.kickModule.ShouldAddForce = false;
        // After 49 rounds each module has handled 49 kicks, and no achievement has been reported
        // yet.
        for (int i = 0; i < 49; i++)
        {
            piku.kickModule.CollisionWithKick(niku, niku.legSystem.legs[0], piku.bodyRb.position);
            niku.kickModule.CollisionWithKick(piku, piku.legSystem.legs[0], niku.bodyRb.position);
        }
        Assert.Equal(0, achievements.kickCount);

        // The 50th kick to one of them counts; the other's 50th no longer does.
        niku.kickModule.CollisionWithKick(piku, piku.legSystem.legs[0], niku.bodyRb.position);
        piku.kickModule.CollisionWithKick(niku, niku.legSystem.legs[0], piku.bodyRb.position);
        Assert.Equal(1, achievements.kickCount);
    }
}
