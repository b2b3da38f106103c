/*
 * Tests the RumbleTestScene against a vibration-capable joystick added to player 0. The scene
 * selects its first object on start. Its default rumble fades over about half a second, and the
 * dialogue input selects the first object again.
 */
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class MenuRumbleTests : SaveTest
{
    [Fact]
    public void DefaultRumbleShakesTheActivePadForHalfASecondAndDialogueReselectsTheFirstButton()
    {
        MenuKit.Rig();
        Joystick pad = ReInput.controllers.AddJoystick("Pad");
        pad.supportsVibration = true;
        Player input = PlayerManager.S.GetPlayer(0).GetRewiredPlayer();
        // The pad is added to player 0, and the assert below expects it to become that player's
        // active controller.
        input.controllers.AddController(pad, true);
        var scene = Make<RumbleTestScene>();
        scene.eventSystem = EventSystem.current;
        scene.FirstSelected = new GameObject("first");
        scene.DefaultRumble = ScriptableObject.CreateInstance<RumbleAsset>();
        scene.DefaultRumble.LowMotor = 0.8f;
        scene.DefaultRumble.HighMotor = 0.4f;
        EngineLoop.Frame();
        Assert.Same(scene.FirstSelected, EventSystem.current.currentSelectedGameObject);
        Assert.Same(pad, PlayerManager.S.GetPlayer(0).ActiveController);

        scene.TestDefaultRumble();
        // At 0.25 s both motors are at about half strength: 0.8 falls to about 0.4 and 0.4 to
        // about 0.2, within the ranges checked. By 0.55 s the left motor is at 0.
        EngineLoop.Run(0.25f);
        Assert.InRange(pad.vibrationLeftMotor, 0.35f, 0.45f);
        Assert.InRange(pad.vibrationRightMotor, 0.17f, 0.23f);
        EngineLoop.Run(0.3f);
        Assert.Equal(0f, pad.vibrationLeftMotor);

        var other = new GameObject("other");
        EventSystem.current.SetSelectedGameObject(other);
        EngineLoop.Frame();
        Assert.Same(other, EventSystem.current.currentSelectedGameObject);
        // The dialogue input moves the selection from "other" back to FirstSelected.
        input.SetButton((int)InputWorld.Dialogue, true);
        EngineLoop.Frame();
        Assert.Same(scene.FirstSelected, EventSystem.current.currentSelectedGameObject);
    }
}
