/*
 * Each test steps EngineLoop through timed motion and checks state at chosen times. AutoButton
 * switches on its two intervals, Wardrobe scales its doors while its ActionModule is held off, and
 * Pikuverse places its children on a turning ring. The Wardrobe and Pikuverse are assembled on
 * inactive GameObjects and activated only once their fields are set.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Three gadgets: the self-timed button, the wardrobe and the ring of spheres.
public class LevelGadgetTests : EngineTest
{
    [Fact]
    public void AutoButtonAlternatesOnItsTwoIntervalsAfterTheStartOffset()
    {
        var button = Make<AutoButton>();
        button.Interval_Closed = 1f;
        button.Interval_Open = 2f;
        button.StartTimeOffset = 0.5f;
        int on = 0, off = 0;
        button.Event_ON += instant => on++;
        button.Event_OFF += instant => off++;

        // StartTimeOffset 0.5 plus Interval_Closed 1 gives the first switch on at 1.5 s (off at
        // 1.4, on at 1.6). Interval_Open 2 keeps it on until 3.5 s (on at 3.4, off at 3.6). One
        // more closed second brings it on again by 4.6 s, giving 2 ons and 1 off.
        EngineLoop.Run(1.4f);
        Assert.False(button.isOn);
        EngineLoop.Run(0.2f);
        Assert.True(button.isOn);
        EngineLoop.Run(1.8f);
        Assert.True(button.isOn);
        EngineLoop.Run(0.2f);
        Assert.False(button.isOn);
        EngineLoop.Run(1.0f);
        Assert.True(button.isOn);
        Assert.Equal(2, on);
        Assert.Equal(1, off);
    }

    [Fact]
    public void WardrobeOpensAndClosesItsDoorsWhileItsActionWaits()
    {
        var go = new GameObject("Wardrobe");
        go.SetActive(false);
        var am = go.AddComponent<ActionModule>();
        am.TriggerCollider = go.AddComponent<CircleCollider2D>();
        var wardrobe = go.AddComponent<Wardrobe>();
        wardrobe.am = am;
        wardrobe.LeftDoor = new GameObject("Left").transform;
        wardrobe.RightDoor = new GameObject("Right").transform;
        // The right door is mirrored with scale x −1, so its expected scales are the negatives of
        // the left door's.
        wardrobe.RightDoor.localScale = new Vector3(-1f, 1f, 1f);
        go.SetActive(true);
        EngineLoop.Run(0.6f);
        Assert.False(wardrobe.enabled);
        Assert.Equal(1f, wardrobe.LeftDoor.localScale.x, 3);

        // Opening disables the ActionModule and its trigger while the doors ease from scale 1 to
        // 0.2. The doors are partway at 0.2 s and done by 0.6 s, when the module and its trigger
        // are re-enabled.
        am.LaunchAction(null, 0);
        Assert.Equal(Wardrobe.WardrobeState.OPEN, wardrobe.CurrentState);
        Assert.False(am.isEnabled);
        Assert.False(am.TriggerCollider.enabled);
        EngineLoop.Run(0.2f);
        Assert.InRange(wardrobe.LeftDoor.localScale.x, 0.21f, 0.99f);
        EngineLoop.Run(0.4f);
        Assert.Equal(0.2f, wardrobe.LeftDoor.localScale.x, 3);
        Assert.Equal(-0.2f, wardrobe.RightDoor.localScale.x, 3);
        Assert.True(am.isEnabled);
        Assert.True(am.TriggerCollider.enabled);
        Assert.False(wardrobe.enabled);

        // A second action switches the state to CLOSED and eases the doors back to scale 1 and −1.
        am.LaunchAction(null, 0);
        Assert.Equal(Wardrobe.WardrobeState.CLOSED, wardrobe.CurrentState);
        EngineLoop.Run(0.6f);
        Assert.Equal(1f, wardrobe.LeftDoor.localScale.x, 3);
        Assert.Equal(-1f, wardrobe.RightDoor.localScale.x, 3);
        Assert.True(am.isEnabled);
    }

    [Fact]
    public void PikuverseSpreadsItsChildrenOnARingThatTurns()
    {
        var verse = new GameObject("Pikuverse");
        verse.SetActive(false);
        var ring = verse.AddComponent<Pikuverse>();
        for (int i = 0; i < 4; i++)
        {
            new GameObject("Sphere" + i).transform.SetParent(verse.transform);
        }
        // Spheres starts empty and holds the four children after running, so Pikuverse fills the
        // list itself.
        ring.Spheres = new List<Transform>();
        ring.Distance = 10f;
        ring.DistanceOverT = AnimationCurve.Linear(0f, 1f, 100f, 1f);
        // DistanceOverI rises from 1 to 2, so sphere 1 at index fraction 0.25 gets 1.25 · 10 =
        // 12.5. Rotation speed is a constant 90°/s and the angle offset is 0.
        ring.DistanceOverI = AnimationCurve.Linear(0f, 1f, 1f, 2f);
        ring.AngleOffsetOverI = AnimationCurve.Linear(0f, 0f, 1f, 0f);
        ring.RotationSpeedOverT = AnimationCurve.Linear(0f, 90f, 100f, 90f);
        ring.RotationSpeedOverI = AnimationCurve.Linear(0f, 0f, 1f, 0f);
        verse.SetActive(true);

        EngineLoop.Run(1f);
        Assert.Equal(4, ring.Spheres.Count);
        // A quarter turn in one second: sphere 0 (0° + 90°, radius 10) on top, sphere 1 (90° + 90°, radius 12.5) on the left.
        Vector3 first = ring.Spheres[0].localPosition;
        Vector3 second = ring.Spheres[1].localPosition;
        Assert.Equal(0f, first.x, 2);
        Assert.Equal(10f, first.y, 2);
        Assert.Equal(-12.5f, second.x, 2);
        Assert.Equal(0f, second.y, 2);
    }
}
