/*
 * Checks grabbing a hook in mid-air with button 3. The hook detector is fed each hook by hand
 * through SendMessage. A hook 10 units away is refused, while one 5 units away is grabbed. The
 * hook's first spring joint connects to Piku's body at about the current distance and shrinks to
 * 4.5. Releasing the button disables the spring and resets the hook's OnHook count to 0.
 */
using UnityEngine;
using Rewired;
using Xunit;

public class CharactersHookTests : EngineTest
{
    /// <summary>
    /// A hook with two spring joints, a trigger circle of radius 0.3, a rotating transform and a
    /// child circle mesh.
    /// </summary>
    private static Hook MakeHook(Vector2 position)
    {
        var go = new GameObject("Hook");
        go.transform.position = position;
        var hook = go.AddComponent<Hook>();
        hook.selfT = go.transform;
        hook.FirstSpringJoint = go.AddComponent<SpringJoint2D>();
        hook.SecondSpringJoint = go.AddComponent<SpringJoint2D>();
        hook.collido = go.AddComponent<CircleCollider2D>();
        hook.collido.isTrigger = true;
        hook.collido.radius = 0.3f;
        hook.ctr = go.AddComponent<ConstantTransformRotation>();
        var circle = new GameObject("Circle");
        circle.transform.SetParent(go.transform, false);
        hook.meshRenderer_circle = circle.AddComponent<MeshRenderer>();
        return hook;
    }

    [Fact]
    public void ActionInTheAirGrabsAHookWithinNineUnitsAndShrinksTheSpringToFourAndAHalf()
    {
        var piku = PikuRig.Build();
        // Both hooks start far away so neither is detected until moved next to Piku.
        var far = MakeHook(new Vector2(100f, 100f));
        var near = MakeHook(new Vector2(100f, 100f));
        EngineLoop.Run(0.5f);
        Player player = ReInput.players.GetPlayer(0);

        // Button 1 makes Piku jump, since the grab is tested in the air.
        StoryRig.Tap(1);
        Assert.Equal(NPC.movementEnum.Jump, piku.state_Movement);
        // The offset (6, 8) puts this hook exactly 10 units away, beyond the nine-unit reach, so
        // the press must not grab it.
        far.transform.position = (Vector2)piku.bodyTransform.position + new Vector2(6f, 8f);
        piku.hookDetector.SendMessage("OnTriggerEnter2D", far.collido, SendMessageOptions.DontRequireReceiver);
        player.SetButton(3, true);
        EngineLoop.Frame();
        Assert.False(piku.isHooked);
        Assert.False(far.FirstSpringJoint.enabled);
        // Releasing the button for a frame lets the next press count as a new one.
        player.SetButton(3, false);
        EngineLoop.Frame();

        Vector2 body = piku.bodyTransform.position;
        // The offset (3, 4) is 5 units away, so the spring starts near 5 and the check allows for
        // the frame's movement.
        near.transform.position = body + new Vector2(3f, 4f);
        piku.hookDetector.SendMessage("OnTriggerEnter2D", near.collido, SendMessageOptions.DontRequireReceiver);
        player.SetButton(3, true);
        EngineLoop.Frame();
        Assert.True(piku.isHooked);
        SpringJoint2D spring = near.FirstSpringJoint;
        Assert.True(spring.enabled);
        Assert.Same(piku.bodyRb, spring.connectedBody);
        Assert.InRange(spring.distance, 4.6f, 5.2f);
        Assert.Equal(1, near.OnHook);

        EngineLoop.Run(0.1f);
        Assert.True(piku.isHooked);
        // Within 0.1 s the spring has shrunk to exactly 4.5.
        Assert.Equal(4.5f, spring.distance);

        player.SetButton(3, false);
        EngineLoop.Run(0.1f);
        Assert.False(piku.isHooked);
        Assert.False(spring.enabled);
        Assert.Equal(0, near.OnHook);
    }
}
