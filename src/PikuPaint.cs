/*
 * Runs a drawing screen over a DrawingArea, driven by player 0's input. Launch shows the UI, sizes
 * a 500-unit canvas and the cursor from the area's pixel size, and enables the component. Update
 * then moves the cursor, paints, erases, switches colour and finally calls CloseIt, which saves,
 * hides the UI and disables the component again. The cursor is kept in area pixels and is mapped
 * to canvas coordinates only in MoveCursorInstantly. Bindings come from the keyboard or joystick
 * set for the current controller type, which OnControllerChanged keeps up to date along with the
 * key prompts.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Pikuniku.Drawing;

public class PikuPaint : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; each Awake overwrites it.
    /// </summary>
    public static PikuPaint S;

    public GameObject wrapperObject;

    //Drawing infos
    public DrawingArea DebugDrawingArea;
    [ReadOnly]
    public DrawingArea CurrentDrawingArea;
    /// <summary>
    /// Cursor position in area pixels, clamped to 0 through PixelSize on each axis.
    /// </summary>
    public Vector2 cursorPosition;
    public Vector2 canvasSize;

    public Image DrawingCanvas_Img;
    public RectTransform DrawingCanvas_Rect;

    public Image Cursor_Img;
    public RectTransform Cursor_Rect;
    /// <summary>
    /// Canvas units per area pixel: with a 100-pixel-wide area, 500 / 100 = 5.
    /// </summary>
    private float ratio;
    public float cursorSize;

    /// <summary>
    /// Brush size in area pixels; one full-deflection step moves at most twice this, scaled by the
    /// curve.
    /// </summary>
    private Vector2 cursorPixelSize;

    //Inputs
    public int frameDelay = 3;
    private int currentFrameDelay;
    /// <summary>
    /// Dead zone; an axis must exceed this in either direction to move the cursor.
    /// </summary>
    public float axisMin = 0.2f;
    public AnimationCurve axisSmoothing;

    [System.Serializable]
    public class DrawingInputs
    {
        public InputWorld MoveHorizontal;
        public InputWorld MoveVertical = InputWorld.Vertical;
        public InputWorld Draw = InputWorld.Dialogue;
        public InputWorld SwitchColor = InputWorld.Jump;
        public InputWorld Reset = InputWorld.Roll;
        public InputWorld Confirm = InputWorld.Dialogue;
    }

    public Rewired.ControllerType CurrentController;
    public DrawingInputs JoystickInputs;
    public DrawingInputs KeyboardInputs;
    /// <summary>
    /// Keyboard and any controller type not listed use the keyboard set.
    /// </summary>
    public DrawingInputs GetInputForController(Rewired.ControllerType CurrentController)
    {
        switch(CurrentController)
        {
            case Rewired.ControllerType.Keyboard:
            default:
                return KeyboardInputs;
            case Rewired.ControllerType.Joystick:
                return JoystickInputs;

        }
    }

    /// INSTRUCTIONS
    public Image Key_Draw;
    public Image Key_Erase;
    public Image Key_SwitchColor;
    public Image Key_Back;

    public Image Icon_SwitchColor;
    public GameObject SwitchColorWrapper;

    //Audio
    public AudioSource as_drawLoop;
    public SFX_Object SFX_Erase;
    public SFX_Object SFX_ColorChange;

    //Mechanisms
    private bool AllowColorSwitch;
    private Vector2 precPosition;
    [Header("Cursor Smoothing")]
    [Range(0, 5)]
    public float SmoothTime = 1;
    private Vector3 CursorVelocity = Vector3.zero;

    /// <summary>
    /// Confirm is ignored until this is done, 0.5 s after Launch.
    /// </summary>
    Timer LaunchCooldown = new Timer();
    public void Awake()
    {
        S = this;
    }
    public void Start()
    {
        PlayerManager.S.Event_OnControllerChanged += OnControllerChanged;

        LaunchCooldown.duration = 0.5f;
        LaunchCooldown.startTime = -100;
        LaunchCooldown.Start();

        // Disabled at start, so Update runs only between Launch and CloseIt.
        this.enabled = false;
    }

    private void OnDestroy()
    {
        PlayerManager.S.Event_OnControllerChanged -= OnControllerChanged;
    }

    private bool wasDrawing;
    /// <summary>
    /// Call once per opening. The OpenedMenu increment is balanced by the decrement in CloseIt.
    /// </summary>
    public void Launch(DrawingArea drawingArea)
    {
        wasDrawing = false;

        LevelSpecific.S.Piku.BehaviorStart_StickTo();
        wrapperObject.SetActive(true);

        this.enabled = true;
        CurrentDrawingArea = drawingArea;
        GameManager.OpenedMenu++;

        CurrentController = PlayerManager.S.GetPlayer(0).CurrentControllerType;

        SetInstructions(0);
        //Draw Setup
        Cursor_Img.sprite = Sprite.Create(CurrentDrawingArea.Brushes[CurrentDrawingArea.BrushIndex], new Rect(0, 0, CurrentDrawingArea.Brushes[CurrentDrawingArea.BrushIndex].width, CurrentDrawingArea.Brushes[CurrentDrawingArea.BrushIndex].height), Vector2.one * 0.5f);

        cursorPixelSize.x = drawingArea.brushSize_CanvasPixel;
        cursorPixelSize.y = drawingArea.brushSize_CanvasPixel;

        canvasSize = Vector2.one * 500;
        ratio = canvasSize.x / CurrentDrawingArea.PixelSize.x;

        DrawingCanvas_Rect.sizeDelta = canvasSize;
        DrawingCanvas_Img.material = drawingArea.Material;

        // Cursor size on screen is brush pixels × ratio, for example 10 × 5 = 50 units.
        Cursor_Rect.sizeDelta = Vector2.one * drawingArea.brushSize_CanvasPixel * ratio;

        // Starts at the centre, truncated to whole pixels: a width of 101 gives 50.
        cursorPosition = new Vector2((int)(drawingArea.PixelSize.x / 2), (int)(drawingArea.PixelSize.y / 2));
        MoveCursorInstantly(cursorPosition);

        CurrentDrawingArea.SelectedColor = 0;
        Icon_SwitchColor.color = Cursor_Img.color = CurrentDrawingArea.Colors[CurrentDrawingArea.SelectedColor];
        // With a single colour, the switch input is ignored and its prompt is hidden.
        AllowColorSwitch = CurrentDrawingArea.Colors.Length > 1;
        SwitchColorWrapper.SetActive(AllowColorSwitch);

        LaunchCooldown.duration = 0.5f;
        LaunchCooldown.Start();
    }
    private void SwitchColor()
    {
        // Cycles and wraps: with 3 colours, index 2 becomes 0.
        CurrentDrawingArea.SelectedColor = (int)Mathf.Repeat(CurrentDrawingArea.SelectedColor + 1, CurrentDrawingArea.Colors.Length);
        Icon_SwitchColor.color = Cursor_Img.color = CurrentDrawingArea.Colors[CurrentDrawingArea.SelectedColor];
        GameManager.SoundSystem.PlayW_SFX(SFX_ColorChange);
    }

    private void Update()
    {
        // If the area has been destroyed, closes without saving.
        if (!CurrentDrawingArea)
        {
            CloseIt(null);
            return;
        }

        //Deplacements
        float moveX = GameManager.players(0).GetAxis((int)GetInputForController(CurrentController).MoveHorizontal);
        float moveY = GameManager.players(0).GetAxis((int)GetInputForController(CurrentController).MoveVertical);

        //Change color
        if (AllowColorSwitch)
            if (GameManager.players(0).GetButtonDown((int)GetInputForController(CurrentController).SwitchColor))
                SwitchColor();

        if (moveX > axisMin || moveX < -axisMin || moveY > axisMin || moveY < -axisMin)
        {
            if (currentFrameDelay <= 0)
            {
                Vector2 newPosition = cursorPosition;
                // Step = axis × curve(|axis|) × 2 × brush size, rounded. With axis 0.5, curve 0.5
                // and brush 10 this is 0.25 × 20 = 5 pixels.
                int moveXPixel = (int)(Mathf.RoundToInt((moveX * axisSmoothing.Evaluate(Mathf.Abs(moveX))) * (cursorPixelSize.x * 2)));
                int moveYPixel = (int)(Mathf.RoundToInt((moveY * axisSmoothing.Evaluate(Mathf.Abs(moveY))) * (cursorPixelSize.y * 2)));
                newPosition.x += moveXPixel;
                newPosition.y += moveYPixel;

                // SmoothDamp covers only part of the step each time and carries its velocity
                // across calls.
                Vector3 f = Vector3.SmoothDamp(cursorPosition, newPosition, ref CursorVelocity, SmoothTime);

                MoveCursorInstantly(f);

                // With frameDelay 3 the cursor moves once every 4 frames; releasing the stick
                // resets the count so the next press moves at once.
                currentFrameDelay = frameDelay;
            }
            else
                currentFrameDelay--;
        }
        else
            currentFrameDelay = 0;

        bool isDrawing = false;
        // Only one branch runs per frame, checked in this order. Painting needs the cursor to have
        // moved since the last stroke. With the default bindings, Draw and Confirm share Dialogue,
        // so a press while the cursor sits where it last painted reaches the Confirm check.
        if (precPosition != cursorPosition && GameManager.players(0).GetButton((int)GetInputForController(CurrentController).Draw))
        {
            DrawThere(cursorPosition);
            precPosition = cursorPosition;
            isDrawing = true;
        }
        else if (GameManager.players(0).GetButtonDown((int)GetInputForController(CurrentController).Reset))
        {
            EraseAll();
        }
        else if(LaunchCooldown.IsDone() && GameManager.players(0).GetButtonDown((int)GetInputForController(CurrentController).Confirm))
        {
            CloseIt(CurrentDrawingArea);
        }

        //Sound
        if(!wasDrawing && isDrawing)
        {
            wasDrawing = true;
            as_drawLoop.Play();
        }
        else if(wasDrawing && !isDrawing)
        {
            wasDrawing = false;
            as_drawLoop.Stop();
        }
    }

    public void EraseAll()
    {
        GameManager.SoundSystem.PlayW_SFX(SFX_Erase);
        CurrentDrawingArea.ResetCanvas();
    }

    private void DrawThere(Vector2 position)
    {
        // Flips y before painting: with height 100, cursor y 30 paints at row 70.
        position.y = CurrentDrawingArea.PixelSize.y - position.y;
        CurrentDrawingArea.DrawPixelSpace(position, CurrentDrawingArea.BrushIndex, CurrentDrawingArea.brushSize_CanvasPixel, CurrentDrawingArea.Colors[CurrentDrawingArea.SelectedColor]);
    }

    private void MoveCursorInstantly(Vector2 newPosition)
    {
        //Pixel space, empêche de sortir de l'image tenu pour compte
        newPosition.x = Mathf.Clamp(newPosition.x, 0, CurrentDrawingArea.PixelSize.x);//On empêche la position de sortir de l'image
        newPosition.y = Mathf.Clamp(newPosition.y, 0, CurrentDrawingArea.PixelSize.y);

        cursorPosition = newPosition;
        // Maps area pixels to canvas units: x 25 in a 100-pixel area gives 0.25, which is 125 on a
        // 500-unit canvas.
        float ratioX = Mathf.InverseLerp(0, CurrentDrawingArea.PixelSize.x, cursorPosition.x); //Converti X du cursor en ratio sur sa map (valeur entre 0 - 1)
        float ratioY = Mathf.InverseLerp(0, CurrentDrawingArea.PixelSize.y, cursorPosition.y);

        Cursor_Rect.anchoredPosition = new Vector2(Mathf.Lerp(0, DrawingCanvas_Rect.sizeDelta.x, ratioX), Mathf.Lerp(0, DrawingCanvas_Rect.sizeDelta.y, ratioY));
    }

    /// <summary>
    /// Picks prompt sprites from the keyboard set for keyboard players and from the joystick set
    /// otherwise.
    /// </summary>
    private void SetInstructions(int PlayerID)
    {
        if (PlayerManager.S.GetPlayer(PlayerID).CurrentControllerType == Rewired.ControllerType.Keyboard)
        {
            Key_Draw.sprite = PlayerManager.S.GetPlayer(PlayerID).GetInputSprite(KeyboardInputs.Draw);
            Key_Erase.sprite = PlayerManager.S.GetPlayer(PlayerID).GetInputSprite(KeyboardInputs.Reset);
            Key_SwitchColor.sprite = PlayerManager.S.GetPlayer(PlayerID).GetInputSprite(KeyboardInputs.SwitchColor);
            Key_Back.sprite = PlayerManager.S.GetPlayer(PlayerID).GetInputSprite(KeyboardInputs.Confirm);
        }
        else
        {
            Key_Draw.sprite = PlayerManager.S.GetPlayer(PlayerID).GetInputSprite(JoystickInputs.Draw);
            Key_Erase.sprite = PlayerManager.S.GetPlayer(PlayerID).GetInputSprite(JoystickInputs.Reset);
            Key_SwitchColor.sprite = PlayerManager.S.GetPlayer(PlayerID).GetInputSprite(JoystickInputs.SwitchColor);
            Key_Back.sprite = PlayerManager.S.GetPlayer(PlayerID).GetInputSprite(JoystickInputs.Confirm);
        }
    }

    private void CloseIt(DrawingArea drawArea)
    {
        // A null area closes the screen without saving or starting the area's cooldown.
        if (drawArea)
        {
            drawArea.Save();
            drawArea.hasBeenOpenedOnce = true;
            drawArea.actionModule.StartCooldown();
        }

        wrapperObject.SetActive(false);
        this.enabled = false;
        GameManager.OpenedMenu--;

        as_drawLoop.Stop();
        wasDrawing = false;

        // Hands control back to Piku once the screen is closed.
        LevelSpecific.S.Piku.PlayerInput();
    }

    private void OnControllerChanged(int PlayerID)
    {
        //Crash
        if (!isActiveAndEnabled)
            return;

        // Only player 0 drives this screen, so other players' changes are ignored.
        if (PlayerID != 0)
            return;

        CurrentController = PlayerManager.S.GetPlayer(PlayerID).CurrentControllerType;
        SetInstructions(PlayerID);
    }
}
