using Rewired;
using UnityEngine;
using Xunit;
using Vector3 = UnityEngine.Vector3;

public class AreasKartTests : EngineTest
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

    // The kart at this height: its body, centre of mass and four wheels, its ground rays on layer Ground.
    static PikuKart_Kart Kart(float y)
    {
        PikuRig.Scene();
        var go = new GameObject("Kart");
        go.SetActive(false);
        go.transform.position = new Vector3(0f, y, 0f);
        var kart = go.AddComponent<PikuKart_Kart>();
        kart.rb = go.AddComponent<Rigidbody>();
        kart.layer_ground = 1 << LayerMask.NameToLayer("Ground");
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
        return kart;
    }

    [Fact]
    public void ThrottleComesFromAxis33OrTheJoystickButtonsAndSteeringAddsYawTorque()
    {
        PikuKart_Kart kart = Kart(0f);
        kart.rb.useGravity = false;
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

    // On a box of ground the four wheel rays hit it: the springs hold the kart up on its wheels (its
    // centre of mass low, between them), and throttle drives it along the ground.
    [Fact]
    public void OnABoxGroundTheKartRestsOnItsWheelsAndDrives()
    {
        var ground = new GameObject("Ground");
        ground.layer = LayerMask.NameToLayer("Ground");
        ground.transform.position = new Vector3(0f, -0.5f, 0f);
        ground.AddComponent<BoxCollider>().size = new Vector3(40f, 1f, 40f);
        PikuKart_Kart kart = Kart(0.8f);
        kart.suspension_force = 20f;
        kart.suspension_drag = 3f;
        kart.transform_centerOfMass.localPosition = new Vector3(0f, -0.6f, 0f);

        EngineLoop.Run(3f);
        foreach (PikuKart_Kart.Wheel wheel in new[] { kart.wheel_FL, kart.wheel_FR, kart.wheel_BL, kart.wheel_BR })
        {
            Assert.True(wheel.isTouchingGround);
            Assert.Equal(Vector3.up, wheel.contactNormal);
            Assert.Equal(0f, wheel.contactPoint.y, 3);
        }
        // Each spring carries a quarter of the weight: 20 * (1 - d) = 9.81 / 4.
        Assert.Equal(1f - 9.81f / 80f, kart.rb.position.y, 1);
        Assert.Equal(0f, kart.rb.velocity.y, 1);
        Assert.True(kart.transform_body.up.y > 0.99f);

        PlayerManager.S.GetPlayer(0).GetRewiredPlayer().SetAxis(33, 1f);
        EngineLoop.Run(2f);
        Assert.True(kart.rb.position.z > 0.5f && kart.rb.velocity.z > 0.3f);
        Assert.True(kart.wheel_FL.isTouchingGround && kart.wheel_BR.isTouchingGround);
        Assert.Equal(1f - 9.81f / 80f, kart.rb.position.y, 1);
    }
}
