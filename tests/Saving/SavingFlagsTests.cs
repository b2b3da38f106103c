/*
 * Tests the save-backed switches of a scene. StateManager builds a SaveBool_StateManager with one
 * check block on an inactive GameObject and activates it, so the check runs as it wakes.
 * ShouldIExist records a switched-off object in the saved slot. A scene exit that follows the main
 * story is tried once below its segment index and once at it.
 */
using Pikuniku.Persistence;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class SavingFlagsTests : SaveTest
{
    static SaveBool_StateManager StateManager(SaveBool flag, bool toCheck, System.Action onMatch, System.Action onDefault)
    {
        var go = new GameObject("States");
        go.SetActive(false);
        var states = go.AddComponent<SaveBool_StateManager>();
        var check = new SaveBool_StateManager.CheckState { saveBool = flag, toCheck = toCheck, Event = new UnityEngine.Events.UnityEvent() };
        // The UnityEvent listeners wrap the given actions, so the test's counters record which
        // event fired.
        check.Event.AddListener(() => onMatch());
        states.CheckBlock.Add(check);
        states.DefaultInitializationEvent.AddListener(() => onDefault());
        go.SetActive(true);
        return states;
    }

    // A saved flag picks its block's event as the scene wakes; no match runs the default event.
    [Fact]
    public void SaveBoolStateManagerPicksTheMatchingBlock()
    {
        Slots();
        Make<DataManager>();
        var flag = ScriptableObject.CreateInstance<SaveBool>();
        flag.ID = "x";
        flag.Set(true);

        int matched = 0, defaulted = 0;
        var states = StateManager(flag, true, () => matched++, () => defaulted++);
        // LaunchedEvent is the index of the block that ran: 0 for the single block, and -1 when
        // the default event ran instead.
        Assert.Equal(0, states.LaunchedEvent);
        Assert.Equal((1, 0), (matched, defaulted));

        flag.Set(false);
        states = StateManager(flag, true, () => matched++, () => defaulted++);
        Assert.Equal(-1, states.LaunchedEvent);
        Assert.Equal((1, 1), (matched, defaulted));

        // Unset, the flag reads its default value.
        var other = ScriptableObject.CreateInstance<SaveBool>();
        other.ID = "never";
        other.DefaultValue = true;
        Assert.True(other.Get());
        // Assert.True(other) compiles only through an implicit conversion of SaveBool to bool,
        // which here also gives true.
        Assert.True(other);
    }

    // ShouldIExist: an object switched off and saved stays off when the scene is woken again from the slot.
    [Fact]
    public void GoneObjectStaysGoneAfterReload()
    {
        var slots = Slots();
        var go = new GameObject("Rock");
        go.AddComponent<ShouldIExist>();
        EngineLoop.Frame();
        go.SetActive(false);
        slots.Save(new SavingParameters { Objects = true, CurrentSlot = true });

        slots.LoadSlot(0);
        var again = new GameObject("Rock");
        again.AddComponent<ShouldIExist>();
        // AddComponent on an active GameObject wakes the component at once, so the object is
        // already off when the call returns; the Tree, which differs from the Rock only by name,
        // stays on.
        Assert.False(again.activeSelf);
        var other = new GameObject("Tree");
        other.AddComponent<ShouldIExist>();
        Assert.True(other.activeSelf);
    }

    static SwitchScene Exit(int mainStoryIndex)
    {
        Make<TransitionModule>();
        var camGo = new GameObject("PikuCam");
        camGo.SetActive(false);
        // Level()'s PikuCam is the camera whose shouldFollow the test reads after each touch.
        Level().PikuCam = camGo.AddComponent<PikuCamera>();
        var exit = Make<SwitchScene>();
        exit.NextScene = ScriptableObject.CreateInstance<SceneSO>();
        exit.NextScene.SceneName = "Forest";
        exit.TransitionType = TransitionType.CIRCLE;
        exit.FollowMainStory = true;
        exit.MainStoryIndex = mainStoryIndex;
        return exit;
    }

    // An exit that follows the main story opens only once the slot has reached its segment.
    [Fact]
    public void SceneExitWaitsForTheMainStory()
    {
        SceneManager.ClearBuild();
        SceneManager.AddToBuild("Start");
        SceneManager.AddToBuild("Forest");
        SceneManager.LoadScene("Start");
        EngineLoop.Frame();

        var slots = Slots();
        var piku = PikuIdentity(new UnityEngine.Vector2(-3f, 0f));
        var exit = Exit(10);
        EngineLoop.Frame();
        // After a frame the exit component is expected to be disabled, yet it still answers the
        // trigger message.
        Assert.False(exit.enabled);

        slots.currentSlot.MainStoryIndex = 9;
        // A story index of 9 is below the exit's 10, so the touch starts no transition and the
        // camera keeps following.
        exit.SendMessage("OnTriggerEnter2D", piku.bodyCollider, SendMessageOptions.DontRequireReceiver);
        Assert.False(TransitionModule.S.isPlaying);
        Assert.True(Level().PikuCam.shouldFollow);

        slots.currentSlot.MainStoryIndex = 10;
        exit.SendMessage("OnTriggerEnter2D", piku.bodyCollider, SendMessageOptions.DontRequireReceiver);
        Assert.True(TransitionModule.S.isPlaying);
        Assert.False(Level().PikuCam.shouldFollow);
        EngineLoop.Frame();
        // One frame after the exit opens, Piku's horizontal input is expected at 0.5.
        Assert.Equal(0.5f, piku.axisHorizontal);

        EngineLoop.Run(4f);
        Assert.Equal("Forest", SceneManager.GetActiveScene().name);
        Assert.False(TransitionModule.S.isPlaying);
    }
}
