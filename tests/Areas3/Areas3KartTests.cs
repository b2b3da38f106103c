using Rewired;
using UnityEngine;
using Xunit;
using Vector3 = UnityEngine.Vector3;

public class Areas3KartTests : EngineTest
{
    static PikuKart_Kart.Wheel Wheel(Transform kart, float x, float z)
    {
        var wheel = new PikuKart_Kart.Wheel();
        wheel.origin = new GameObject("Origin").transform;
        wheel.origin.SetParent(kart, false);
        wheel.origin.localPosition = new Vector3(x, 0f, z);
        wheel.transform = new GameObject("Wheel").transform;
        wheel.transform.SetParent(wheel.origin, false);
        return wheel;
    }

    // A frame reads the pad; then, from rest, a few physics steps with that input. Returns the body.
    static Rigidbody Step(PikuKart_Kart kart)
    {
        EngineLoop.Frame();
        kart.rb.velocity = Vector3.zero;
        kart.rb.angularVelocity = Vector3.zero;
        EngineLoop.Run(0.05f);
        return kart.rb;
    }

    [Fact]
    public void ThrottleComesFromAxis33OrTheJoystickButtonsAndSteeringAddsYawTorque()
    {
        PikuRig.Scene();
        var go = new GameObject("Kart");
        go.SetActive(false);
        var kart = go.AddComponent<PikuKart_Kart>();
        kart.rb = go.AddComponent<Rigidbody>();
        kart.rb.useGravity = false;
        kart.transform_body = go.transform;
        kart.transform_rb = go.transform;
        kart.transform_centerOfMass = new GameObject("CenterOfMass").transform;
        kart.transform_centerOfMass.SetParent(go.transform, false);
        // Wheels around the centre: their air forces cancel out in torque.
        kart.wheel_FL = Wheel(go.transform, -0.5f, 0.5f);
        kart.wheel_FR = Wheel(go.transform, 0.5f, 0.5f);
        kart.wheel_BL = Wheel(go.transform, -0.5f, -0.5f);
        kart.wheel_BR = Wheel(go.transform, 0.5f, -0.5f);
        kart.debug = false;
        go.SetActive(true);
        Player pad = PlayerManager.S.GetPlayer(0).GetRewiredPlayer();

        // No joystick: throttle is axis 33; steering right while going forward yaws right.
        pad.SetAxis(33, 0.5f);
        pad.SetAxis(0, 1f);
        Rigidbody rb = Step(kart);
        Assert.Equal(0.5f, kart.axis_vertical);
        Assert.Equal(1f, kart.axis_horizontal);
        Assert.True(rb.velocity.z > 0f);
        Assert.True(rb.angularVelocity.y > 0f);
        Assert.False(kart.wheel_FL.isTouchingGround);

        // No throttle: no yaw, whatever the steering.
        pad.SetAxis(33, 0f);
        rb = Step(kart);
        Assert.Equal(0f, rb.angularVelocity.y, 4);

        // On a joystick, axis 33 is ignored: button 1 gives +1, button 4 gives -1, both cancel.
        Joystick joystick = ReInput.controllers.AddJoystick("Pad");
        pad.controllers.AddController(joystick, true);
        EngineLoop.Frame();
        pad.SetAxis(33, -0.5f);
        pad.SetButton(1, true);
        Step(kart);
        Assert.Equal(1f, kart.axis_vertical);
        pad.SetButton(4, true);
        Step(kart);
        Assert.Equal(0f, kart.axis_vertical);

        // Reverse (button 4 alone) with right steering: backward, and the yaw flips.
        pad.SetButton(1, false);
        rb = Step(kart);
        Assert.Equal(-1f, kart.axis_vertical);
        Assert.True(rb.velocity.z < 0f);
        Assert.True(rb.angularVelocity.y < 0f);
    }
}
