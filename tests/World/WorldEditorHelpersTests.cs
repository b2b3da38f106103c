/*
 * Tests three editor helpers on their own. It covers the label formatting of ApplyValueAttribute
 * and the wrap-around clamping of EulerClamp. It checks that SortingLayer sets the layer and order
 * on a sprite or a canvas after one frame. It also checks that MassSpawner spawns at a left click
 * and clears everything on a middle click.
 */
using UnityEngine;
using Xunit;

public class WorldEditorHelpersTests : EngineTest
{
    [Fact]
    public void ButtonLabelsAndAngleClampsFollowTheirRules()
    {
        var attribute = new ApplyValueAttribute("Apply", "SetHeight_2D");
        // The underscore becomes a space, and a space goes before each capital and before a run of
        // digits: "SetHeight_2D" becomes "Set Height 2 D", while "JumpPower10" keeps "10"
        // together.
        Assert.Equal("Set Height 2 D", attribute.NicifyMethodName(attribute.methodName));
        Assert.Equal("Jump Power 10", attribute.NicifyMethodName("JumpPower10"));
        Assert.Equal(string.Empty, attribute.NicifyMethodName(""));

        // With Min above Max the allowed arc wraps through zero, covering 300–360 and 0–60. 100 is
        // 40 from 60, so it goes to 60; 250 is 50 from 300, so it goes to 300; -30 normalises to
        // 330 and 380 to 20, both inside.
        var flipped = new EulerClamp { Min = 300f, Max = 60f };
        Assert.Equal(60f, flipped.Clamp(100f));
        Assert.Equal(300f, flipped.Clamp(250f));
        Assert.Equal(330f, flipped.Clamp(-30f));
        Assert.Equal(20f, flipped.Clamp(380f));
        var fixedArc = new EulerClamp { Min = 10f, Max = 90f };
        // For the arc 10–90, 350 is only 20 degrees from 10 going past zero, so it snaps to 10
        // rather than 90.
        Assert.Equal(10f, fixedArc.Clamp(350f));
        Assert.Equal(90f, fixedArc.Clamp(120f));
        Assert.Equal(45f, new EulerClamp { Min = 45f, Max = 45f }.Clamp(200f));
    }

    [Fact]
    public void SortingLayerAppliesToTheRendererOrTheCanvasOnStart()
    {
        var sprite = Make<SpriteRenderer>();
        var onSprite = sprite.gameObject.AddComponent<SortingLayer>();
        onSprite.LayerName = "Foreground";
        onSprite.Order = 7;
        var canvas = Make<Canvas>();
        var onCanvas = canvas.gameObject.AddComponent<SortingLayer>();
        onCanvas.IsCanvas = true;
        onCanvas.LayerName = "UI";
        onCanvas.Order = 3;
        EngineLoop.Frame();
        Assert.Equal("Foreground", sprite.sortingLayerName);
        Assert.Equal(7, sprite.sortingOrder);
        Assert.Equal("UI", canvas.sortingLayerName);
        Assert.Equal(3, canvas.sortingOrder);
    }

    [Fact]
    public void MassSpawnerSpawnsAtTheClickAndAMiddleClickClearsThem()
    {
        var camGo = new GameObject("cam");
        camGo.transform.position = new Vector3(0f, 0f, -10f);
        var cam = camGo.AddComponent<Camera>();
        var spawner = Make<MassSpawner>();
        spawner.cam = cam;
        spawner.Object_RightClick = new GameObject("crate");

        // The click is at the right edge, halfway up. With the camera on the origin, that maps to
        // world x equal to half the view width, orthographicSize × aspect.
        Input.mousePosition = new Vector3(Screen.width, Screen.height / 2f, 0f);
        Input.SetMouseButton(0, true);
        EngineLoop.Frame();
        Input.SetMouseButton(0, false);
        EngineLoop.Frame();
        Assert.Single(spawner.ObjectsInScene);
        var crate = spawner.ObjectsInScene[0];
        Assert.Equal(cam.orthographicSize * cam.aspect, crate.transform.position.x, 3);
        // The crate is placed at z 0 even though the camera sits at z -10.
        Assert.Equal(0f, crate.transform.position.z);

        Input.SetMouseButton(2, true);
        EngineLoop.Frame();
        // The middle click destroys the spawned crate but leaves the source object assigned.
        Assert.True(crate == null);
        Assert.True(spawner.Object_RightClick != null);
    }
}
