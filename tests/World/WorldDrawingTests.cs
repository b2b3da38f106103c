/*
 * Tests the drawing minigame. A PikuPaint UI and a DrawingArea are assembled inactive and then
 * activated; the area has a blank 150-pixel white page and one 8-pixel brush. The first test opens
 * painting through the area's action module, presses Dialogue to draw at the cursor, and presses
 * it again to confirm. It then decodes the base64 PNG stored in DataManager under the area's name,
 * and checks that a new area with that name loads the drawing and that ResetCanvas blanks it. The
 * second test draws at a normalised position and checks where the pixel lands.
 */
using Pikuniku.Drawing;
using Rewired;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class WorldDrawingTests : EngineTest
{
    /// <summary>
    /// Used for both the blank page and the brush. White in a saved image therefore means a pixel
    /// that was never drawn on.
    /// </summary>
    static Texture2D Filled(int size, Color color)
    {
        var tex = new Texture2D(size, size);
        var pixels = new Color[size * size];
        for (int i = 0; i < pixels.Length; i++)
        {
            pixels[i] = color;
        }
        tex.SetPixels(pixels);
        tex.Apply();
        return tex;
    }

    static Image Img(Transform parent, string name)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent);
        return go.AddComponent<Image>();
    }

    static PikuPaint Paint()
    {
        var go = new GameObject("PikuPaint");
        // Kept inactive until all UI references are assigned, so its startup code runs with every
        // reference in place.
        go.SetActive(false);
        var paint = go.AddComponent<PikuPaint>();
        paint.wrapperObject = new GameObject("wrapper");
        // The wrapper starts hidden; the test expects opening the area to show it and confirming
        // to hide it.
        paint.wrapperObject.SetActive(false);
        var t = paint.wrapperObject.transform;
        paint.DrawingCanvas_Img = Img(t, "canvas");
        paint.DrawingCanvas_Rect = paint.DrawingCanvas_Img.rectTransform;
        paint.Cursor_Img = Img(t, "cursor");
        paint.Cursor_Rect = paint.Cursor_Img.rectTransform;
        paint.Key_Draw = Img(t, "draw");
        paint.Key_Erase = Img(t, "erase");
        paint.Key_SwitchColor = Img(t, "switch");
        paint.Key_Back = Img(t, "back");
        paint.Icon_SwitchColor = Img(t, "icon");
        paint.SwitchColorWrapper = new GameObject("switchWrapper");
        paint.as_drawLoop = go.AddComponent<AudioSource>();
        paint.axisSmoothing = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        go.SetActive(true);
        return paint;
    }

    static DrawingArea Area(string name)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        var area = go.AddComponent<DrawingArea>();
        // A 150×150 page puts the centre at (75, 75), where the cursor is expected to start.
        area.EmptyTexture = Filled(150, Color.white);
        area.Material = new Material(Shader.Find("Unlit/Texture"));
        area.BrushMaterial = new Material(Shader.Find("Unlit/Texture"));
        area.Brushes = new Texture2D[] { Filled(8, Color.white) };
        area.actionModule = go.AddComponent<ActionModule>();
        go.SetActive(true);
        return area;
    }

    [Fact]
    public void DrawingOnTheCanvasThenConfirmingSavesItAsPngUnderTheAreaName()
    {
        PikuRig.Build();
        WorldKit.Slot(0);
        var paint = Paint();
        var area = Area("Drawing_Forest");
        EngineLoop.Frame();
        Assert.True(area.IsEmpty());

        area.actionModule.Event_Activation(LevelSpecific.S.Piku, 0);
        Assert.True(paint.enabled);
        Assert.True(paint.wrapperObject.activeSelf);
        Assert.Equal(1, GameManager.OpenedMenu);
        Assert.Equal(new Vector2(75f, 75f), paint.cursorPosition);

        Player player = ReInput.players.GetPlayer(0);
        // A press on one frame and a release on the next makes a single Dialogue press, which
        // draws at the cursor.
        player.SetButton((int)InputWorld.Dialogue, true);
        EngineLoop.Frame();
        player.SetButton((int)InputWorld.Dialogue, false);
        EngineLoop.Frame();
        Assert.False(area.IsEmpty());
        // Drawing alone stores nothing; the drawing is only stored after the confirming press.
        Assert.Null(Pikuniku.Persistence.DataManager.Get<string>("Drawing_Forest"));

        EngineLoop.Run(0.6f);
        player.SetButton((int)InputWorld.Dialogue, true);
        EngineLoop.Frame();
        player.SetButton((int)InputWorld.Dialogue, false);
        Assert.False(paint.enabled);
        Assert.False(paint.wrapperObject.activeSelf);
        Assert.Equal(0, GameManager.OpenedMenu);
        Assert.True(area.hasBeenOpenedOnce);

        var saved = new Texture2D(1, 1);
        // The stored string is a base64 PNG. LoadImage replaces the 1×1 placeholder with the
        // decoded size, which should be 150.
        Assert.True(saved.LoadImage(System.Convert.FromBase64String(Pikuniku.Persistence.DataManager.Get<string>("Drawing_Forest"))));
        Assert.Equal(150, saved.width);
        Color centre = saved.GetPixel(75, 75);
        // The centre, where the cursor drew, is near black, while (5, 5) is far from the 8-pixel
        // brush and stays white.
        Assert.True(centre.r < 0.1f && centre.g < 0.1f && centre.b < 0.1f);
        Assert.Equal(Color.white, saved.GetPixel(5, 5));

        // The same area in a later visit starts from the saved drawing; erasing goes back to the blank page.
        Object.DestroyImmediate(area.gameObject);
        // A new area with the same name reads the stored drawing when it starts, so it is not
        // empty.
        var again = Area("Drawing_Forest");
        EngineLoop.Frame();
        Assert.False(again.IsEmpty());
        again.ResetCanvas();
        Assert.True(again.IsEmpty());
    }

    // A position between zero and one is drawn at that fraction of the canvas.
    [Fact]
    public void DrawingInNormalisedSpaceScalesThePositionToTheCanvas()
    {
        WorldKit.Slot(0);
        var area = Area("Drawing_Village");
        EngineLoop.Frame();
        // On a 150-pixel page, (0.25, 0.5) maps to (37.5, 75), so pixel (37, 75) should be dark; 0
        // selects the only brush.
        area.DrawNormalisedSpace(new Vector2(0.25f, 0.5f), 0, 8, Color.black);
        // Save writes the drawing to DataManager under the area's name, "Drawing_Village".
        area.Save();

        var saved = new Texture2D(1, 1);
        Assert.True(saved.LoadImage(System.Convert.FromBase64String(Pikuniku.Persistence.DataManager.Get<string>("Drawing_Village"))));
        Assert.True(saved.GetPixel(37, 75).r < 0.1f);
        Assert.Equal(Color.white, saved.GetPixel(2, 2));
    }
}
