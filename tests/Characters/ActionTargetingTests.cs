/*
 * Checks how Piku's action detector picks an ActionModule as its target and how button 3 activates
 * it. Each lever's trigger is entered by hand through SendMessage with the detector's collider. A
 * cooldown limits how often the lever fires, and DisableAfterFirstUse turns off its trigger and
 * drops it as target after the first press.
 */
using UnityEngine;
using Xunit;

public class CharactersActionTargetingTests : EngineTest
{
    /// <summary>
    /// A lever on the Action layer with a trigger circle of radius 0.5, positioned within the
    /// action detector's 2-unit radius.
    /// </summary>
    private static ActionModule Lever(Vector2 position)
    {
        var go = new GameObject("Lever");
        go.layer = LayerMask.NameToLayer("Action");
        go.transform.position = position;
        var module = go.AddComponent<ActionModule>();
        module.TriggerCollider = go.AddComponent<CircleCollider2D>();
        module.TriggerCollider.isTrigger = true;
        module.TriggerCollider.radius = 0.5f;
        return module;
    }

    [Fact]
    public void ActionButtonNearAModuleActivatesItOnceThenWaitsForItsCooldown()
    {
        var piku = PikuRig.Build();
        var lever = Lever(new Vector2(1.5f, 0.8f));
        lever.ShouldCooldown = true;
        lever.CooldownTime = 1f;
        int activations = 0;
        // The handler also checks that the activating NPC is Piku and that the parameter passed is
        // 0.
        lever.Event_Activation += (npc, param) => { Assert.Same(piku, npc); Assert.Equal(0, param); activations++; };
        EngineLoop.Run(0.3f);
        // Sends the trigger message by hand, as if the detector's circle had entered the lever.
        lever.SendMessage("OnTriggerEnter2D", piku.actionDetector.collido, SendMessageOptions.DontRequireReceiver);
        EngineLoop.Run(0.3f);
        Assert.Null(piku.actionDetector.ActionTarget); // its Start begins a first cooldown
        EngineLoop.Run(0.5f);
        // Re-entering after 0.8 s in all makes it the target.
        lever.SendMessage("OnTriggerEnter2D", piku.actionDetector.collido, SendMessageOptions.DontRequireReceiver);
        EngineLoop.Run(0.3f);
        Assert.Same(lever, piku.actionDetector.ActionTarget);

        StoryRig.Tap(3);
        Assert.Equal(1, activations);
        Assert.True(lever.isCoolingDown());

        // A press 0.3 s into the one-second cooldown must not fire.
        EngineLoop.Run(0.3f);
        StoryRig.Tap(3);
        Assert.Equal(1, activations);

        // After the cooldown has run out, the third press fires.
        EngineLoop.Run(1f);
        StoryRig.Tap(3);
        Assert.Equal(2, activations);
    }

    [Fact]
    public void ModuleThatDisablesAfterFirstUseIgnoresTheSecondPress()
    {
        var piku = PikuRig.Build();
        var lever = Lever(new Vector2(1.5f, 0.8f));
        lever.DisableAfterFirstUse = true;
        int activations = 0;
        lever.Event_Activation += (npc, param) => activations++;
        EngineLoop.Run(0.3f);
        lever.SendMessage("OnTriggerEnter2D", piku.actionDetector.collido, SendMessageOptions.DontRequireReceiver);
        EngineLoop.Run(0.3f);

        StoryRig.Tap(3);
        Assert.Equal(1, activations);
        // The first use turns off the lever's trigger collider, and the detector then clears its
        // target.
        Assert.False(lever.TriggerCollider.enabled);
        EngineLoop.Run(0.5f);
        Assert.Null(piku.actionDetector.ActionTarget);

        StoryRig.Tap(3);
        Assert.Equal(1, activations);
    }
}
