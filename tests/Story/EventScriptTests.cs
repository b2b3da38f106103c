/*
 * Tests EventScript state handling with a subclass whose coroutine counts its runs and waits until
 * a walker stands inside a 4 × 2 EventTrigger zone centred at x 10. A manual StartEvent moves the
 * state from NOT_STARTED to IN_PROGRESS, and to COMPLETED once the walker enters. A second start
 * does nothing unless CanRestart is set. An event with StartsWithScene starts by itself, and
 * WaitUntilDone lets another coroutine wait for it.
 */
using System.Collections;
using Pikuniku.Event;
using UnityEngine;
using Xunit;

public class StoryEventScriptTests : EngineTest
{
    // A scene's event: waits until the walker stands in the trigger zone.
    class WalkInEvent : EventScript
    {
        public Pikuniku.Event.EventTrigger zone;
        public Transform walker;
        public int runs;

        public override IEnumerator EventsCoroutine()
        {
            runs++;
            // Completion comes only from this wait ending; runs counts how many times the
            // coroutine has been entered.
            yield return zone.WaitUntilInside(walker);
        }
    }

    /// <summary>
    /// Builds the event inactive so zone, walker and StartsWithScene are set before it wakes. The
    /// walker starts at the origin, outside the zone.
    /// </summary>
    static WalkInEvent Make(bool startsWithScene, out Transform walker)
    {
        var zone = new GameObject("Zone").AddComponent<Pikuniku.Event.EventTrigger>();
        zone.transform.position = new Vector3(10f, 0f, 0f);
        zone.size = new Vector2(4f, 2f);
        walker = new GameObject("Walker").transform;
        var go = new GameObject("Event");
        go.SetActive(false);
        WalkInEvent ev = go.AddComponent<WalkInEvent>();
        ev.zone = zone;
        ev.walker = walker;
        ev.StartsWithScene = startsWithScene;
        go.SetActive(true);
        return ev;
    }

    [Fact]
    public void StartEventRunsToCompletionAndRerunsOnlyWhenRestartable()
    {
        WalkInEvent ev = Make(false, out Transform walker);
        EngineLoop.Run(0.1f);
        Assert.Equal(EventState.NOT_STARTED, ev.State);

        ev.StartEvent();
        EngineLoop.Run(0.1f);
        Assert.Equal(EventState.IN_PROGRESS, ev.State);
        Assert.False(ev.IsDone());

        // (11.9, 0.9) is just inside a half-size of 2 by 1 around (10, 0), so the event completes.
        walker.position = new Vector3(11.9f, 0.9f, 0f);
        EngineLoop.Run(0.1f);
        Assert.Equal(EventState.COMPLETED, ev.State);

        // A completed event without CanRestart ignores StartEvent, so runs stays 1.
        ev.StartEvent();
        EngineLoop.Frame();
        Assert.Equal(1, ev.runs);
        Assert.Equal(EventState.COMPLETED, ev.State);

        ev.CanRestart = true;
        // At x 12.1 the walker is just outside, so the restarted run stays IN_PROGRESS while runs
        // reaches 2.
        walker.position = new Vector3(12.1f, 0f, 0f);
        ev.StartEvent();
        EngineLoop.Run(0.1f);
        Assert.Equal(2, ev.runs);
        Assert.Equal(EventState.IN_PROGRESS, ev.State);
    }

    [Fact]
    public void EventStartingWithSceneRunsFromStartAndWaitUntilDoneFollowsIt()
    {
        WalkInEvent ev = Make(true, out Transform walker);
        bool waiterDone = false;
        // The EventTrigger here serves only as a MonoBehaviour to host the waiting coroutine.
        var host = new GameObject("Waiter").AddComponent<Pikuniku.Event.EventTrigger>();
        host.StartCoroutine(Wait(ev, () => waiterDone = true));
        // One frame is enough for StartsWithScene to start the event without any StartEvent call.
        EngineLoop.Frame();
        Assert.Equal(EventState.IN_PROGRESS, ev.State);
        Assert.False(waiterDone);
        walker.position = new Vector3(10f, 0f, 0f);
        EngineLoop.Run(0.1f);
        Assert.True(ev.IsDone());
        Assert.True(waiterDone);
    }

    /// <summary>
    /// done runs only after WaitUntilDone finishes, so waiterDone shows when the event completed.
    /// </summary>
    static IEnumerator Wait(EventScript ev, System.Action done)
    {
        yield return ev.WaitUntilDone();
        done();
    }
}
