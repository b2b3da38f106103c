/*
 * Builds the insect setup from three helpers. Music registers a sound system whose world music has
 * one playing source. Manager makes the insect window, hidden at zero scale, with a disabled
 * camera and its own audio source. Trigger places an insect scene and its action trigger at a
 * given x. The first test follows one insect from action to save and reload; the second feeds
 * sightings straight to the manager and checks the count and the full set.
 */
using Pikuniku.Achievements;
using Pikuniku.Persistence;
using UnityEngine;
using Vector2 = UnityEngine.Vector2;
using Vector3 = UnityEngine.Vector3;
using Xunit;

// Acting on the hidden insect walks Piku up, plays its little scene over paused world music, then records and saves it.
public class SavingInsectTests : SaveTest
{
    static WorldMusic_Manager Music()
    {
        var soundGo = new GameObject("SoundSystem");
        soundGo.SetActive(false);
        var sound = soundGo.AddComponent<SoundSystem>();
        sound.worldSFX = new GameObject("WorldSFX");
        sound.UISFX = new GameObject("UISFX");
        var music = soundGo.AddComponent<WorldMusic_Manager>();
        music.Sources = new WorldMusic_Source[1];
        music.Sources[0] = new GameObject("Track").AddComponent<WorldMusic_Source>();
        music.Sources[0].AS = music.Sources[0].gameObject.AddComponent<AudioSource>();
        music.Sources[0].Play(0f);
        // The source is started and TrueIsPlaying is set by hand so the world music starts out as
        // playing.
        music.Sources[0].TrueIsPlaying = true;
        sound.WorldMusic = music;
        soundGo.SetActive(true);
        GameManager.SoundSystem = sound;
        return music;
    }

    static InsectManager Manager()
    {
        var go = new GameObject("InsectManager", typeof(RectTransform));
        go.SetActive(false);
        var manager = go.AddComponent<InsectManager>();
        manager.canvas = (RectTransform)new GameObject("Canvas", typeof(RectTransform)).transform;
        manager.canvas.sizeDelta = new Vector2(1920f, 1080f);
        manager.rectTran = (RectTransform)go.transform;
        manager.rectTran.localScale = Vector3.zero;
        manager.Arrow = (RectTransform)new GameObject("Arrow", typeof(RectTransform)).transform;
        var camGo = new GameObject("InsectCam");
        manager.camComponent = camGo.AddComponent<Camera>();
        manager.camComponent.enabled = false;
        manager.camTransform = camGo.transform;
        manager.audios = go.AddComponent<AudioSource>();
        go.SetActive(true);
        return manager;
    }

    static Insect_Trigger Trigger(Insect id, float x)
    {
        var sceneGo = new GameObject("InsectScene");
        sceneGo.SetActive(false);
        var scene = sceneGo.AddComponent<Insect_Scene>();
        scene.animator = sceneGo.AddComponent<Animator>();
        scene.clip = new AnimationClip { name = "BugDance", length = 2f };
        // 44100 × 3 samples at 44100 Hz make a 3 s mono clip; the animation clip lasts 2 s.
        scene.music = AudioClip.Create("BugSong", 44100 * 3, 1, 44100, false);
        scene.camBounds = new GameObject("Bounds").AddComponent<CamBounds>();
        // The insect camera is expected at these bounds' x and y, which is (6, 20) for the first
        // insect.
        scene.camBounds.transform.position = new Vector3(x, 20f, 0f);
        sceneGo.SetActive(true);

        var go = new GameObject("Insect");
        go.SetActive(false);
        go.transform.position = new Vector3(x, 1f, 0f);
        var trigger = go.AddComponent<Insect_Trigger>();
        trigger.InsectID = id;
        trigger.scene = scene;
        trigger.particlesObj = new GameObject("Sparkles");
        trigger.actionModule = go.AddComponent<ActionModule>();
        trigger.actionModule.TriggerCollider = go.AddComponent<CircleCollider2D>();
        trigger.actionModule.TriggerCollider.isTrigger = true;
        go.SetActive(true);
        return trigger;
    }

    [Fact]
    public void ForestInsectPausesWorldMusicPlaysItsSceneThenIsSeenAndSaved()
    {
        var slots = Slots();
        Achievements();
        var music = Music();
        var piku = PikuRig.Build(0f);
        var manager = Manager();
        var trigger = Trigger(Insect.INSECT_FOREST, 6f);
        EngineLoop.Run(0.5f);
        Assert.Equal(0, manager.TotalDiscovered);

        // LaunchAction starts the insect sequence for Piku; one frame later the world music is
        // paused, the trigger is off, the sparkles are destroyed and the insect camera is on.
        trigger.actionModule.LaunchAction(piku, 0);
        EngineLoop.Frame();
        Assert.True(music.isPaused);
        Assert.False(trigger.enabled);
        // == null is used because Unity's overloaded equality reports a destroyed object as null,
        // which Assert.Null would not see.
        Assert.True(trigger.particlesObj == null);
        Assert.True(manager.camComponent.enabled);
        Assert.Equal(new Vector2(6f, 20f), (Vector2)manager.camTransform.position);

        // Piku walks to the insect's left (it came from the left) and faces it; then the window opens and the scene plays.
        Assert.True(StoryRig.RunUntil(() => piku.onTarget, 4f));
        // Piku starts at x 0, left of the insect at 6, and is expected to stop between 4 and 5.
        Assert.InRange(piku.bodyRb.position.x, 4f, 5f);
        Assert.True(StoryRig.RunUntil(() => manager.audios.isPlaying, 3f));
        Assert.Equal(Vector3.one, manager.rectTran.localScale);
        Assert.Same(trigger.scene.music, manager.audios.clip);
        // The insect's song plays at pitch 1.5 through the manager's audio source.
        Assert.Equal(1.5f, manager.audios.pitch, 3);
        Assert.False(manager.HasAlreadyBeenCollected(Insect.INSECT_FOREST));

        Assert.True(StoryRig.RunUntil(() => !manager.camComponent.enabled, 5f));
        Assert.False(music.isPaused);
        Assert.Equal(Vector3.zero, manager.rectTran.localScale);
        Assert.Equal(NPC.behaviourEnum.PlayerInput, piku.behaviourState);
        Assert.True(manager.HasAlreadyBeenCollected(Insect.INSECT_FOREST));
        // The saved flag's key is the insect's enum name.
        Assert.True(DataManager.Get("INSECT_FOREST", false));
        Assert.Equal(1, manager.TotalDiscovered);
        Assert.False(manager.HasCollectedEveryInsect());

        // It was saved: the reloaded slot still holds it, and a second insect scene skips the found insect.
        slots.LoadSlot(0);
        Assert.True(DataManager.Get("INSECT_FOREST", false));
        // A second trigger for the same insect, placed elsewhere, switches itself and its action
        // module off after a frame.
        var again = Trigger(Insect.INSECT_FOREST, 20f);
        EngineLoop.Frame();
        Assert.False(again.enabled);
        Assert.False(again.actionModule.enabled);
    }

    [Fact]
    public void SeeingAnInsectTwiceCountsItOnceAndAllFiveCompleteTheSet()
    {
        LevelKit.Scene();
        Slots();
        Achievements();
        var manager = Manager();
        EngineLoop.Frame();
        manager.OnInsectSeen(Insect.INSECT_HQ);
        manager.OnInsectSeen(Insect.INSECT_HQ);
        // The repeated sighting of the same insect adds nothing.
        Assert.Equal(1, manager.TotalDiscovered);
        foreach (Insect id in new[] { Insect.INSECT_FOREST, Insect.INSECT_MINE, Insect.INSECT_MOUNTAIN })
        {
            manager.OnInsectSeen(id);
        }
        Assert.False(manager.HasCollectedEveryInsect());
        manager.OnInsectSeen(Insect.INSECT_SWAMP);
        // Four sightings are not the full set; the fifth completes it.
        Assert.Equal(5, manager.TotalDiscovered);
        Assert.True(manager.HasCollectedEveryInsect());

        // A manager woken later reads the five back from the slot.
        var later = Manager();
        EngineLoop.Frame();
        Assert.Equal(5, later.TotalDiscovered);
    }
}
