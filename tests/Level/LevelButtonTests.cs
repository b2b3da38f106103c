/*
 * Tests four switch mechanisms: the kickable lever, the base button, the timed button and the
 * trigger button. Each test calls the mechanism's entry point directly
 * (KickModule.CollisionWithKick, TurnIt_ON or OnTriggerExit2D) and then steps EngineLoop by set
 * amounts of time. For the kicked objects, KickModule.ShouldAddForce is turned off, so a kick
 * changes their state without pushing their bodies. Counting Event_ON and Event_OFF calls checks
 * that each switch fires exactly as often as expected.
 */
using UnityEngine;
using Xunit;

public class LevelButtonTests : EngineTest
{
    // A bare leg for KickModule.CollisionWithKick: its base body and transform.
    static Leg KickingLeg()
    {
        var legGo = new GameObject("Leg");
        var leg = legGo.AddComponent<Leg>();
        leg.baseRb = legGo.AddComponent<Rigidbody2D>();
        leg.baseTransform = legGo.transform;
        return leg;
    }

    /// <summary>
    /// Builds a lever at x = 2.5 with gravity off, so it stays at angle_OFF 0 until kicked. It
    /// shares one Rigidbody2D between the lever and its KickModule, and expects a full switch to
    /// end at angle_ON 90. One frame runs after setup; the first test then expects the lever
    /// component to be disabled, idling until a kick.
    /// </summary>
    static Lever MakeLever(out KickModule km, out Leg leg)
    {
        Level();
        var go = new GameObject("Lever");
        go.transform.position = new Vector3(2.5f, 0f, 0f);
        var lever = go.AddComponent<Lever>();
        lever.rb = go.AddComponent<Rigidbody2D>();
        lever.rb.gravityScale = 0f;
        lever.collido = go.AddComponent<BoxCollider2D>();
        km = go.AddComponent<KickModule>();
        km.rb = lever.rb;
        km.ShouldAddForce = false;
        lever.km = km;
        lever.angle_OFF = 0f;
        lever.angle_ON = 90f;
        leg = KickingLeg();
        EngineLoop.Frame();
        return lever;
    }

    [Fact]
    public void LeverKickedFromTheLeftEasesToAngleOnAndTurnsOnAtThreeQuarters()
    {
        var lever = MakeLever(out var km, out var leg);
        int ons = 0;
        lever.Event_ON += instant => ons++;
        Assert.False(lever.enabled);
        var piku = PikuIdentity(new Vector2(1f, 0f));

        // Piku stands at x = 1, left of the lever at 2.5, so this kick counts and enables the
        // lever. The later checks expect Event_ON once, three quarters through the ease, between
        // 0.5 s and 0.65 s. They expect the ease to finish at 90° within 0.95 s.
        km.CollisionWithKick(piku, leg, new Vector2(2f, 0f));
        Assert.True(lever.enabled);
        EngineLoop.Run(0.5f);
        Assert.False(lever.isOn);
        Assert.Equal(0, ons);
        EngineLoop.Run(0.15f);
        Assert.True(lever.isOn);
        Assert.Equal(1, ons);
        EngineLoop.Run(0.3f);
        Assert.False(lever.enabled);
        Assert.Equal(90f, lever.rb.rotation, 3);
        Assert.Equal(1, ons);
    }

    [Fact]
    public void LeverIgnoresKicksFromTheWrongSideAndDuringItsAnimation()
    {
        var lever = MakeLever(out var km, out var leg);
        // At x = 2.6 Piku is right of the lever's x = 2.5 while the lever is off, so this kick is
        // ignored.
        var right = PikuIdentity(new Vector2(2.6f, 0f));
        km.CollisionWithKick(right, leg, new Vector2(2.5f, 0f));
        Assert.False(lever.enabled);

        // Moving Piku to x = 1 puts it on the left, so the next kick starts the swing toward on.
        right.bodyRb.position = new Vector2(1f, 0f);
        km.CollisionWithKick(right, leg, new Vector2(2f, 0f));
        EngineLoop.Run(0.2f);
        // A second kick mid-way does not restart the animation.
        km.CollisionWithKick(right, leg, new Vector2(2f, 0f));
        EngineLoop.Run(0.6f);
        Assert.True(lever.isOn);
        Assert.False(lever.enabled);

        // On: a kick from the left does nothing, one from the right of the max edge switches it off.
        km.CollisionWithKick(right, leg, new Vector2(2f, 0f));
        Assert.False(lever.enabled);
        // Piku at x = 4 is past the lever's right side, so this kick switches it back; after 1 s
        // the lever is off at rotation 0.
        right.bodyRb.position = new Vector2(4f, 0f);
        km.CollisionWithKick(right, leg, new Vector2(3f, 0f));
        EngineLoop.Run(1f);
        Assert.False(lever.isOn);
        // DeltaAngle measures the rotation as an angle, so a result of 360 would count the same as
        // 0.
        Assert.Equal(0f, Mathf.DeltaAngle(0f, lever.rb.rotation), 3);
    }

    [Fact]
    public void BaseButtonOneUseDropsItsListenersAndResetRestoresTheStartState()
    {
        var button = Make<BaseButton>();
        button.OneUseOnly = true;
        EngineLoop.Frame();
        int ons = 0;
        button.Event_ON += instant => ons++;
        // With OneUseOnly set, the second TurnIt_ON raises no second Event_ON, so the count stays
        // at 1.
        button.TurnIt_ON();
        button.TurnIt_ON();
        Assert.Equal(1, ons);
        bool resetInstant = false;
        // This handler is added after the first switch, so it only hears Reset, which is expected
        // to leave isOn false and pass instant = true.
        button.Event_OFF += instant => resetInstant = instant;
        button.Reset();
        Assert.False(button.isOn);
        Assert.True(resetInstant);
        // With canBeActivated false, TurnIt_ON leaves the button off even after Reset.
        button.canBeActivated = false;
        button.TurnIt_ON();
        Assert.False(button.isOn);
    }

    [Fact]
    public void TimedButtonTakesAKickRightAfterStartThenTurnsOffAfterItsIntervals()
    {
        Level();
        var go = new GameObject("TimedButton");
        var button = go.AddComponent<ButtonTimed>();
        button.selfTransform = go.transform;
        button.rb = go.AddComponent<Rigidbody2D>();
        button.rb.gravityScale = 0f;
        var km = button.km = go.AddComponent<KickModule>();
        km.rb = button.rb;
        km.ShouldAddForce = false;
        button.IntervalDuration = 1f;
        button.IntervalCount = 2;
        int ons = 0, offs = 0;
        button.Event_ON += instant => ons++;
        button.Event_OFF += instant => offs++;
        var leg = KickingLeg();
        // Running 0.2 s first lets the button start before the kick arrives.
        EngineLoop.Run(0.2f);

        km.CollisionWithKick(PikuIdentity(new Vector2(-1f, 0f)), leg, Vector2.zero);
        Assert.True(button.isOn);
        Assert.Equal(1, ons);
        // IntervalDuration 1 times IntervalCount 2 keeps the button on for 2 s. At 1.9 s it is
        // still on; by 2.2 s it is off, with exactly one Event_OFF.
        EngineLoop.Run(1.9f);
        Assert.True(button.isOn);
        Assert.Equal(0, offs);
        EngineLoop.Run(0.3f);
        Assert.False(button.isOn);
        Assert.Equal(1, offs);
    }

    // A trigger button on its left side turns on when its target leaves through the left edge, not the right.
    [Fact]
    public void TriggerButtonOnExitTurnsOnOnlyThroughItsSide()
    {
        var button = Make<TriggerAsButton>();
        button.boxCollider = button.gameObject.AddComponent<BoxCollider2D>();
        button.boxCollider.size = new Vector2(2f, 2f);
        button.WhichSide = TriggerAsButton.SideEnum.LEFT;
        button.CustomTarget = Make<BoxCollider2D>("Target");
        EngineLoop.Frame();

        // At x = 3 the target is right of the 2-wide box centred at 0, so its exit counts as the
        // right side and the LEFT button stays off.
        button.CustomTarget.transform.position = new Vector3(3f, 0f, 0f);
        button.OnTriggerExit2D(button.CustomTarget);
        Assert.False(button.isOn);
        // At x = −3 the target leaves through the left side, which turns the button on.
        button.CustomTarget.transform.position = new Vector3(-3f, 0f, 0f);
        button.OnTriggerExit2D(button.CustomTarget);
        Assert.True(button.isOn);
    }
}
