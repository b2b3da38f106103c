/*
 * Tests TeleportAtStart with one entry for arrivals from scene "A", which holds two points keyed
 * by main story index. Teleport picks the point for the current slot and moves Piku's rigidbody
 * and camera rig to it. It sets Piku's facing and returns the transition panel for the point's
 * type. The second test runs a full smooth transition from A to B, building Piku and the
 * teleporter when B loads, and checks the arrival spot and the transition's final state.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class WorldTeleportTests : EngineTest
{
    // A scene's teleporter: arriving from "A" puts Piku at x 20 before segment 10, at x 40 from segment 10 on.
    static TeleportAtStart Teleporter()
    {
        var early = new GameObject("early").transform;
        early.position = new Vector3(20f, 1f, 0f);
        var late = new GameObject("late").transform;
        late.position = new Vector3(40f, 1f, 0f);
        var tp = Make<TeleportAtStart>();
        var fromA = new TeleportPoint();
        fromA.Scenes = new[] { MenuKit.Scene("A") };
        fromA.Points = new[]
        {
            new TeleportPoint.Point { MainStoryIndex = 0, teleportationPoint = early, transitionType = TransitionType.CIRCLE, startDirection = direction.left },
            new TeleportPoint.Point { MainStoryIndex = 10, teleportationPoint = late, transitionType = TransitionType.SWIPE_LEFT, startDirection = direction.left },
        };
        tp.tpPoints = new[] { fromA };
        // The frog list is empty, so a Teleport call with its second argument true finds no point.
        tp.frog_tpPoints = new TeleportPoint[0];
        return tp;
    }


    [Fact]
    public void TeleportPicksTheLatestPointTheStoryHasReached()
    {
        var transitions = WorldKit.Transitions();
        var piku = PikuRig.Build();
        var tp = Teleporter();
        EngineLoop.Run(0.2f);

        WorldKit.Slot(12);
        // SWIPE_LEFT maps to the one panel WorldKit builds separately; CIRCLE returns the shared
        // wipe assigned to TFX_Circle.
        Assert.Same(transitions.TFX_SwipeLeft, tp.Teleport("A", false));
        Assert.Equal(40f, piku.bodyRb.position.x, 2);
        // A start direction of left leaves the last horizontal axis at -1.
        Assert.Equal(-1, piku.lastAxisHorizontal);
        Assert.Equal(40f, LevelSpecific.S.PikuCam.camRig.position.x, 2);

        WorldKit.Slot(5);
        Assert.Same(transitions.TFX_Circle, tp.Teleport("A", false));
        Assert.Equal(20f, piku.bodyRb.position.x, 2);

        // An empty or unknown scene name, or the frog flag set, returns null and leaves Piku at x
        // 20.
        Assert.Null(tp.Teleport("", false));
        Assert.Null(tp.Teleport("Elsewhere", false));
        Assert.Null(tp.Teleport("A", true));
        Assert.Equal(20f, piku.bodyRb.position.x, 2);
    }

    [Fact]
    public void SceneTransitionLoadsTheSceneTeleportsByTheSceneLeftAndOpens()
    {
        Piku arrived = null;
        bool done = false;
        SceneManager.ClearBuild();
        SceneManager.AddToBuild("A");
        SceneManager.AddToBuild("B");
        SceneManager.LoadScene("A");
        // Builds Piku and the teleporter only when B loads, as B's own contents.
        SceneManager.sceneLoaded += (scene, mode) =>
        {
            if (scene.name == "B")
            {
                arrived = PikuRig.Build();
                Teleporter();
            }
        };
        var transitions = WorldKit.Transitions();
        // Slot 12 makes the arrival use the x 40 point with the swipe-left panel.
        WorldKit.Slot(12);
        // Created in A to show that leaving A destroys its objects.
        var sign = new GameObject("sign in A");

        transitions.SceneTransition_Smooth("B", false, 0.5f, null, () => done = true);
        Assert.True(transitions.isPlaying);
        EngineLoop.Run(0.3f);
        Assert.Equal("A", SceneManager.GetActiveScene().name);
        // 0.3 s in, the transition is still under way in A and has its camera in use.
        Assert.True(transitions.isUsingCamera);

        EngineLoop.Run(2f);
        Assert.Equal("B", SceneManager.GetActiveScene().name);
        Assert.True(sign == null);
        Assert.False(transitions.isPlaying);
        Assert.False(transitions.isClosed);
        Assert.True(done);
        Assert.Equal(40f, arrived.bodyRb.position.x, 1);
        // The swipe-left panel from the chosen point finished opening, so it is disabled with its
        // image off.
        var fx = (TransitionFX_LeftPanel)transitions.TFX_SwipeLeft;
        Assert.False(fx.enabled);
        Assert.False(fx.Panel_Img.enabled);
    }
}
