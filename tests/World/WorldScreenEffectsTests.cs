/*
 * Tests a left-panel wipe by stepping time and reading its pivot and horizontal scale through
 * close and open. It then checks that the fading component sets a global shader keyword and colour
 * for its duration. Last, it checks that UICamera gives its camera to root canvases that have
 * none.
 */
using UnityEngine;
using Xunit;

public class WorldScreenEffectsTests : EngineTest
{
    [Fact]
    public void LeftPanelWipeGrowsAcrossTheScreenOnCloseAndHidesWhenOpened()
    {
        var wipe = WorldKit.Panel(new GameObject("Canvas"), "Wipe");
        Assert.False(wipe.enabled);

        wipe.Close(1f, AnimationCurve.Linear(0f, 0f, 1f, 1f));
        Assert.True(wipe.Panel_Img.enabled);
        // Closing pivots on the right edge and opening on the left, so the panel grows and shrinks
        // from opposite sides.
        Assert.Equal(new Vector2(1f, 0.5f), wipe.Panel.pivot);
        EngineLoop.Run(0.5f);
        // With a linear curve over 1 s, the scale is about 0.5 halfway through.
        Assert.InRange(wipe.Panel.localScale.x, 0.45f, 0.55f);
        EngineLoop.Run(0.6f);
        Assert.True(wipe.isDone);
        Assert.Equal(1f, wipe.Panel.localScale.x, 3);

        // A null curve is accepted for opening.
        wipe.Open(0.5f, null);
        Assert.Equal(new Vector2(0f, 0.5f), wipe.Panel.pivot);
        EngineLoop.Run(0.7f);
        Assert.Equal(0f, wipe.Panel.localScale.x, 3);
        Assert.False(wipe.Panel_Img.enabled);
        Assert.False(wipe.enabled);
    }

    [Fact]
    public void FadeKeywordLastsItsDurationAndUiCameraTakesOnlyRootCanvasesWithoutCamera()
    {
        var fading = Make<FadingPiku>();
        fading.ToBlack(0.5f);
        EngineLoop.Frame();
        Assert.True(Shader.IsKeywordEnabled("_FADING"));
        Assert.Equal(Color.black, Shader.GetGlobalColor("_FadingTo"));
        // 0.6 s is past the 0.5 s fade, so the keyword has been cleared.
        EngineLoop.Run(0.6f);
        Assert.False(Shader.IsKeywordEnabled("_FADING"));

        var root = Make<Canvas>("root");
        var nested = new GameObject("nested").AddComponent<Canvas>();
        nested.transform.SetParent(root.transform);
        var other = Make<Canvas>("other");
        var otherCam = Make<Camera>("otherCam");
        other.worldCamera = otherCam;
        var ui = Make<UICamera>();
        ui.selfCam = ui.gameObject.AddComponent<Camera>();
        EngineLoop.Frame();
        Assert.Same(ui, UICamera.S);
        Assert.Same(ui.selfCam, root.worldCamera);
        // The nested canvas is skipped because it is not a root, and the other canvas keeps its
        // own camera.
        Assert.Null(nested.worldCamera);
        Assert.Same(otherCam, other.worldCamera);
    }
}
