// The console start: fills the stand-in engine's scene build list with the scenes the start path names, builds
// their objects with blank placeholders for art, loads scene 0 and runs frames, turning typed lines into
// Rewired presses of player 0 and printing the game's log and each scene change.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static partial class Program
{
    // Rewired action ids the game reads (Piku.PlayerInputUpdate, UI_MenuPanel, UI_PauseMenu_Popup, RewiredConsts).
    public const int Act_Horizontal = (int)InputWorld.Horizontal;
    public const int Act_Vertical = (int)InputWorld.Vertical;
    public const int Act_Jump = (int)InputWorld.Jump;
    public const int Act_Action = (int)InputWorld.Action;
    public const int Act_Talk = (int)InputWorld.Dialogue;
    /// <summary>
    /// Confirm and Back take their ids from RewiredConsts rather than InputWorld, and
    /// HostInputModule turns a press of either into a submit or a cancel on the selected menu item.
    /// </summary>
    public const int Act_Confirm = RewiredConsts.Action.Shoot;
    public const int Act_Back = RewiredConsts.Action.Cancel;
    // The pause button is whatever the scene's PauseManager.input_pause names; this start gives it an id no other code reads.
    public const int Act_Pause = 12;

    /// <summary>
    /// Splash is added to the build list first, and the comments number it scene 0, the scene Main
    /// loads with LoadScene(0) before the first frame.
    /// </summary>
    const string Scene_Splash = "Splash";
    const string Scene_Title = "TitleScreen";
    const string Scene_PauseMenu = "PauseMenu_SinglePlayer";
    const string Scene_FirstStory = "Intro";

    /// <summary>
    /// The hold and pause lengths are in seconds of Time.unscaledTime, measured by Run. A "jump"
    /// holds the button for 0.1 s and then waits 0.4 s, so it takes about 0.5 s of game time. A
    /// "left" holds the axis for 0.5 s and waits 0.4 s, about 0.9 s in all.
    /// </summary>
    const float PressTime = 0.1f;
    const float AfterPressTime = 0.4f;
    const float MoveTime = 0.5f;

    /// <summary>
    /// SetUpInput assigns both fields, and Move and Press use both. SetUpInput must therefore run
    /// before the first typed line is handled.
    /// </summary>
    static Player player;
    static Keyboard keyboard;

    public static int Main(string[] args)
    {
        // A non-empty UNITY_PERSISTENT_DATA_PATH chooses the save folder. Otherwise the folder is
        // "saves" under the working directory.
        string saves = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
        if (string.IsNullOrEmpty(saves))
        {
            saves = Path.Combine(Directory.GetCurrentDirectory(), "saves");
        }
        // CreateDirectory leaves an existing folder as it is. Setting persistentDataPath before
        // any scene loads means the first save or load already uses this folder.
        Directory.CreateDirectory(saves);
        Application.persistentDataPath = saves;

        // The log sink and both scene handlers are attached before LoadScene(0), so the splash
        // scene's own log lines and its load are printed as well.
        Debug.Sink = PrintLog;
        SceneManager.activeSceneChanged += (from, to) => Console.WriteLine("[scene] active scene: " + to.name);
        SceneManager.sceneLoaded += (scene, mode) => Console.WriteLine("[scene] loaded " + scene.name + " (" + mode + ")");

        // This must come before any Command call, because Move and Press use the player and
        // keyboard fields that SetUpInput fills.
        SetUpInput();

        SceneManager.AddToBuild(Scene_Splash, BuildSplash);
        SceneManager.AddToBuild(Scene_Title, BuildTitle);
        SceneManager.AddToBuild(Scene_Prologue, BuildPrologue);
        SceneManager.AddToBuild(Scene_FirstStory, BuildIntro);
        SceneManager.AddToBuild(Scene_PauseMenu, BuildPauseMenu);
        SceneManager.AddToBuild(Scene_Credits, BuildCredits);
        foreach (string level in Scene_CoopLevels)
        {
            SceneManager.AddToBuild(level, BuildCoopLevel);
        }

        Console.WriteLine("Saves in " + saves);
        Console.WriteLine("Inputs: left, right, up, down, jump, kick/action, talk, ok/confirm, back, pause, wait N, quit");
        SceneManager.LoadScene(0);

        // Console.In.ReadLine blocks, so a separate thread feeds lines into this queue and the
        // main loop can keep running frames between lines. When input ends, CompleteAdding lets
        // the loop see that no more lines will come.
        BlockingCollection<string> lines = new BlockingCollection<string>();
        Thread reader = new Thread(() =>
        {
            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                lines.Add(line);
            }
            lines.CompleteAdding();
        });
        // As a background thread, the reader does not keep the process alive when Main returns
        // while a ReadLine is still waiting.
        reader.IsBackground = true;
        reader.Start();

        // While no line waits, the game runs in real time; a line runs at once, as fast as the machine goes.
        while (!EngineLoop.QuitRequested)
        {
            string line;
            // The wait is one frame's length in whole milliseconds. For example, a FrameDeltaTime
            // of 0.0166 s gives 16 ms. A line that arrives in time runs at once, and its own Run
            // calls step the frames. A timeout leads to a single frame below.
            if (lines.TryTake(out line, (int)(EngineLoop.FrameDeltaTime * 1000f)))
            {
                // Command returns false only for "quit" and "exit", and that ends the loop.
                if (!Command(line.Trim()))
                {
                    break;
                }
            }
            else if (lines.IsCompleted)
            {
                break;
            }
            else
            {
                EngineLoop.Frame();
                PrintMenu();
            }
        }
        Console.WriteLine("Bye.");
        return 0;
    }

    /// <summary>
    /// PrintLog and FlushLog share these two fields. PrintMenu and PrintState call FlushLog before
    /// they write, so a pending repeat count appears before their output, and the same message
    /// afterwards is printed in full again.
    /// </summary>
    static string lastLog;
    static int lastLogRepeats;

    // The game's log, a line repeated frame after frame being told once with its count.
    static void PrintLog(LogType type, string message)
    {
        // A LogType.Log message gets "[log] ", and any other type gets its lower-cased name, so a
        // warning reads "[warning] message".
        string line = (type == LogType.Log ? "[log] " : "[" + type.ToString().ToLowerInvariant() + "] ") + message;
        // Only an exact repeat of the whole formatted line is counted. Example: the same message
        // three times prints once, the next two raise lastLogRepeats to 2, and the next different
        // line first prints "(the line above 2 more times)".
        if (line == lastLog)
        {
            lastLogRepeats++;
            return;
        }
        FlushLog();
        Console.WriteLine(line);
        lastLog = line;
    }

    static void FlushLog()
    {
        if (lastLogRepeats > 0)
        {
            Console.WriteLine("  (the line above " + lastLogRepeats + " more times)");
        }
        // Clearing lastLog means that, after a flush, the next message is printed even if it
        // equals the one before.
        lastLog = null;
        lastLogRepeats = 0;
    }

    #region Input

    static void SetUpInput()
    {
        // Horizontal and Vertical are registered as axes, because Move sets them with SetAxis and
        // HostInputModule reads them with GetAxis. The other actions use AddAction's default type
        // and are driven by SetButton in Press.
        ReInput.mapping.AddAction(Act_Horizontal, "Horizontal", InputActionType.Axis);
        ReInput.mapping.AddAction(Act_Jump, "Jump");
        ReInput.mapping.AddAction(Act_Action, "Action");
        ReInput.mapping.AddAction(Act_Talk, "Dialogue");
        ReInput.mapping.AddAction(Act_Pause, "Pause");
        ReInput.mapping.AddAction(Act_Vertical, "Vertical", InputActionType.Axis);
        ReInput.mapping.AddAction(Act_Confirm, "UI_Confirm");
        ReInput.mapping.AddAction(Act_Back, "UI_Back");
        player = ReInput.players.GetPlayer(0);
        keyboard = ReInput.controllers.Keyboard;
        player.controllers.AddController(keyboard, true);
    }

    // One typed line; false ends the program.
    static bool Command(string line)
    {
        // The line is split on spaces and tabs with empty entries removed. A blank line returns at
        // once without being echoed and without a state line.
        string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return true;
        }
        Console.WriteLine("> " + line);
        // Only the first word picks the input, lower-cased so that "JUMP" also works. Any further
        // words are ignored except by "wait".
        switch (words[0].ToLowerInvariant())
        {
            case "left":
                Move(Act_Horizontal, -1f);
                break;
            case "right":
                Move(Act_Horizontal, 1f);
                break;
            case "up":
                Move(Act_Vertical, 1f);
                break;
            case "down":
                Move(Act_Vertical, -1f);
                break;
            case "jump":
                Press(Act_Jump);
                break;
            case "kick":
            case "action":
                Press(Act_Action);
                break;
            case "talk":
                Press(Act_Talk);
                break;
            case "ok":
            case "confirm":
                Press(Act_Confirm);
                break;
            case "back":
                Press(Act_Back);
                break;
            case "pause":
                Press(Act_Pause);
                break;
            case "wait":
                float seconds;
                // The seconds must parse as a non-negative invariant-culture float. "wait 1.5"
                // runs 1.5 s. "wait 1,5", "wait -1" and a bare "wait" are reported and skipped
                // with no state line.
                if (words.Length < 2 || !float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds) || seconds < 0f)
                {
                    Console.WriteLine("'wait' needs a number of seconds, e.g. 'wait 2': ignored.");
                    return true;
                }
                // A wait of 0 runs no frames, because Run's loop condition already fails.
                Run(seconds);
                break;
            case "quit":
            case "exit":
                // Quit returns before PrintState, so no state line follows it.
                return false;
            default:
                Console.WriteLine("Unknown input '" + line + "': ignored (try left, right, up, down, jump, kick, talk, ok, back, pause, wait N, quit).");
                return true;
        }
        // Each input that ran, and each valid wait, is followed by one state line, printed after
        // all the frames that input stepped.
        PrintState();
        return true;
    }

    // Holds an axis (the keyboard key of the same index with it), then lets go.
    static void Move(int actionId, float value)
    {
        // The axis and the keyboard button with the same index are held together for MoveTime and
        // then both released. The axis stays past 0.5 for the whole hold, yet HostInputModule
        // moves the menu selection only on the frame it first crosses, so one "up" or "down" is
        // one menu step.
        player.SetAxis(actionId, value);
        keyboard.SetButton(actionId, true);
        Run(MoveTime);
        player.SetAxis(actionId, 0f);
        keyboard.SetButton(actionId, false);
        Run(AfterPressTime);
    }

    static void Press(int actionId)
    {
        // Press sets the player's button and the keyboard's button together, like Move. After the
        // 0.1 s hold, both are released and 0.4 s more frames run, so the game sees the release
        // before the next input.
        player.SetButton(actionId, true);
        keyboard.SetButton(actionId, true);
        Run(PressTime);
        player.SetButton(actionId, false);
        keyboard.SetButton(actionId, false);
        Run(AfterPressTime);
    }

    // Runs frames for this much time, telling each menu the player comes to.
    static void Run(float seconds)
    {
        // The end time is taken from unscaledTime, so a paused game still advances and the wait
        // ends. The 1e-6 margin stops the loop once the clock is within a microsecond of the end,
        // so float rounding cannot add an extra frame. With 1/60 s frames, a 0.1 s press runs
        // about 6 frames.
        double end = Time.unscaledTime + seconds;
        while (Time.unscaledTime + 1e-6 < end && !EngineLoop.QuitRequested)
        {
            EngineLoop.Frame();
            PrintMenu();
        }
    }

    static string lastMenu;

    // The items of the menu that holds the selection, the selected one in brackets, each with the value it shows;
    // told whenever that changes.
    static void PrintMenu()
    {
        // When nothing is selected, or the selection has no parent, lastMenu is cleared. The same
        // menu is then printed again when it comes back.
        EventSystem events = EventSystem.current;
        GameObject selected = events != null ? events.currentSelectedGameObject : null;
        if (selected == null || selected.transform.parent == null)
        {
            lastMenu = null;
            return;
        }
        string menu = "[menu] " + selected.transform.parent.name + ":";
        // GetComponentsInChildren also finds deeper descendants, so the parent check keeps only
        // the selection's direct, active siblings. The result is a line such as "[menu]
        // Panel_Main: [Adventure] Co-op Settings".
        foreach (Selectable item in selected.transform.parent.GetComponentsInChildren<Selectable>())
        {
            if (item.transform.parent == selected.transform.parent && item.gameObject.activeInHierarchy)
            {
                string label = item.name + MenuValue(item);
                menu += item.gameObject == selected ? " [" + label + "]" : " " + label;
            }
        }
        // Because the printed line includes each item's shown value, a slider moving changes the
        // line and reprints the menu even when the selection stays the same.
        if (menu == lastMenu)
        {
            return;
        }
        lastMenu = menu;
        FlushLog();
        Console.WriteLine(menu);
    }

    // What a menu item shows beside its name: a slider's value, or the texts it holds below its label.
    static string MenuValue(Selectable item)
    {
        Slider slider = item as Slider;
        if (slider != null)
        {
            // The slider's value is shown with one decimal in invariant culture, so a value of 1
            // reads "=1.0".
            return "=" + slider.value.ToString("0.0", CultureInfo.InvariantCulture);
        }
        string value = "";
        // Texts on the item's own object are skipped. Buttons from MenuButton keep their label
        // there, so a plain button adds nothing to its name. Child texts that are not empty are
        // joined with the first prefixed by "=": two texts "On" and "Off" give "=On, Off".
        foreach (TextMeshProUGUI text in item.GetComponentsInChildren<TextMeshProUGUI>())
        {
            if (text.gameObject != item.gameObject && !string.IsNullOrEmpty(text.text))
            {
                value += (value.Length > 0 ? ", " : "=") + text.text;
            }
        }
        return value;
    }

    static void PrintState()
    {
        FlushLog();
        // The state line starts with the unscaled time to two decimals and the active scene's
        // name, for example "  t=3.25s scene=TitleScreen".
        string state = "  t=" + Time.unscaledTime.ToString("0.00", CultureInfo.InvariantCulture) + "s scene=" + SceneManager.GetActiveScene().name;
        // GetSceneByName gives a valid scene only while a scene of that name is loaded, so
        // "+PauseMenu_SinglePlayer" appears while the pause menu sits over the active scene.
        Scene pauseMenu = SceneManager.GetSceneByName(Scene_PauseMenu);
        if (pauseMenu.IsValid())
        {
            state += " +" + Scene_PauseMenu;
        }
        // The transition flag is shown while a transition plays and also while it stays closed.
        if (TransitionModule.S != null && (TransitionModule.S.isPlaying || TransitionModule.S.isClosed))
        {
            state += " (transition)";
        }
        state += OpenWindows();
        EventSystem events = EventSystem.current;
        if (events != null && events.currentSelectedGameObject != null)
        {
            state += " selected=\"" + events.currentSelectedGameObject.name + "\"";
        }
        // Piku's position and movement state appear only when the scene's LevelSpecific has a
        // Piku. The title's LevelSpecific gets none in BuildTitle, so title lines stop after the
        // selection.
        if (LevelSpecific.S != null && LevelSpecific.S.Piku != null)
        {
            Vector2 p = LevelSpecific.S.Piku.bodyRb.position;
            state += " piku=(" + p.x.ToString("0.00", CultureInfo.InvariantCulture) + ", " + p.y.ToString("0.00", CultureInfo.InvariantCulture) + ") " + LevelSpecific.S.Piku.state_Movement;
        }
        Console.WriteLine(state);
    }

    #endregion

    #region Scenes

    // Scene 0: the logos, the autosave notice, and the managers that live across scenes.
    static void BuildSplash()
    {
        // BuildManagers is called only from the splash build. The PlayerManager and EventSystem
        // objects it makes through Persistent are marked DontDestroyOnLoad and outlive later scene
        // loads.
        BuildManagers();

        SplashScreenManager splash = new GameObject("SplashScreenManager").AddComponent<SplashScreenManager>();
        // Both logos show for 2 s. The second has a fade delay of 3 s against the first's 0.5 s.
        splash.logo1 = Logo("Logo1", 0.5f, 2f);
        splash.logo2 = Logo("Logo2", 3f, 2f);
        splash.AutoSaveObject = new GameObject("AutoSave");
        splash.autoText_autosave = Child(splash.AutoSaveObject, "AutoSaveText").AddComponent<AutoText>();
        // The AutoText draws into a TextMeshPro added to its own object. Its static sheet holds
        // two ids, and each id reads as itself in every language.
        splash.autoText_autosave.text = splash.autoText_autosave.gameObject.AddComponent<TextMeshPro>();
        splash.autoText_autosave.dialogueSheetType = AutoText.DialSheetType.STATIC;
        splash.autoText_autosave.staticDialSheet = TextSheet("dontTurnOff_pc", "dontTurnOff_console");
        splash.autoText_autosave.fontSettings = Fonts();
        splash.AutoSaveDisplayDuration = 2f;
    }

    static SplashScreenManager.Logo Logo(string name, float delay, float duration)
    {
        // Each logo gets its own object with an empty SpriteRenderer, plus the fade values passed
        // in.
        SplashScreenManager.Logo logo = new SplashScreenManager.Logo();
        logo.image = new GameObject(name).AddComponent<SpriteRenderer>();
        logo.fadeRate = 1f;
        logo.fadeDelay = delay;
        logo.duration = duration;
        return logo;
    }

    static void BuildManagers()
    {
        GameObject sound = new GameObject("SoundSystem");
        SoundSystem soundSystem = sound.AddComponent<SoundSystem>();
        soundSystem.worldSFX = Child(sound, "WorldSFX");
        soundSystem.UISFX = Child(sound, "UISFX");
        soundSystem.WorldMusic = Child(sound, "WorldMusic").AddComponent<WorldMusic_Manager>();
        Mixers(soundSystem);

        // PlayerManager is created with Persistent, so it and its WaitForInput child survive scene
        // loads. The title's and pause menu's Controllers buttons reach that child through
        // PlayerManager.S.wfi.
        GameObject players = Persistent("PlayerManager");
        PlayerManager playerManager = players.AddComponent<PlayerManager>();
        playerManager.wfi = Child(players, "WaitForInput").AddComponent<WaitForInput>();
        ControllersWindow(playerManager.wfi);

        GameObject transition = new GameObject("TransitionModule");
        TransitionModule transitionModule = transition.AddComponent<TransitionModule>();
        transitionModule.cam = Child(transition, "TransitionCamera").AddComponent<Camera>();
        GameObject canvas = Child(transition, "Canvas");
        canvas.AddComponent<RectTransform>();
        canvas.AddComponent<Canvas>();
        // One TransitionFX_LeftPanel, with a Panel and a RefPanel inside it, is assigned to all
        // seven effect fields below. Whichever effect the module picks, this same panel runs.
        TransitionFX_LeftPanel panel = Child(canvas, "TFX_LeftPanel").AddComponent<TransitionFX_LeftPanel>();
        panel.Panel = Child(panel.gameObject, "Panel").AddComponent<RectTransform>();
        panel.RefPanel = Child(panel.gameObject, "RefPanel").AddComponent<RectTransform>();
        panel.Panel_Img = panel.Panel.gameObject.AddComponent<Image>();
        transitionModule.TFX_Circle = panel;
        transitionModule.TFX_PrettyLittleCircles = panel;
        transitionModule.TFX_HorizontalDoors = panel;
        transitionModule.TFX_SwipeUp = panel;
        transitionModule.TFX_SwipeDown = panel;
        transitionModule.TFX_SwipeLeft = panel;
        transitionModule.TFX_SwipeRight = panel;

        // The save icon shares the transition's camera and canvas; the start tells when it shows and hides.
        GameObject icon = Child(canvas, "SavingLogo");
        RectTransform iconRect = icon.AddComponent<RectTransform>();
        SavingLogo savingLogo = icon.AddComponent<SavingLogo>();
        savingLogo.transitionModule = transitionModule;
        savingLogo.cam = transitionModule.cam;
        savingLogo.recto = iconRect;
        savingLogo.img = icon.AddComponent<Image>();
        // The hide position is 100 units below the origin and the show position 50 above it. The
        // watch line reports "shown" or "hidden" from savingLogo.isUsingCamera.
        savingLogo.positionOnHide = new Vector2(0f, -100f);
        savingLogo.positionOnShow = new Vector2(0f, 50f);
        HostWatch.Add(transition, "save icon", () => savingLogo.isUsingCamera ? "shown" : "hidden");

        GameObject slots = new GameObject("SlotManager");
        // SlotManager and DataManager share one object.
        slots.AddComponent<Pikuniku.Persistence.SlotManager>();
        slots.AddComponent<Pikuniku.Persistence.DataManager>();

        // The menus' input module: moves the selection and submits the selected button, as the engine's would.
        GameObject events = Persistent("EventSystem");
        // HostInputModule looks up the EventSystem with GetComponent on its own object every
        // frame, so the two components must stay on this one object.
        events.AddComponent<EventSystem>();
        events.AddComponent<HostInputModule>();
    }

    // Scene 1: the title menu (main panel, adventure panel with continue / new game, and its warning popup).
    static void BuildTitle()
    {
        // The title's LevelSpecific is of type OTHER and has no Piku. Its camera is built with a
        // null target, so it follows nothing.
        LevelSpecific level = new GameObject("LevelSpecific").AddComponent<LevelSpecific>();
        level.SceneType = PlayMode.OTHER;
        level.SceneAsset = SceneAsset(Scene_Title);
        level.PikuCam = BuildCamera(null);

        TrophyViewer trophies = BuildTrophyViewer();
        GameObject menuRoot = new GameObject("TitleMenu");
        menuRoot.AddComponent<RectTransform>();
        menuRoot.AddComponent<Canvas>();
        UI_PauseMenu menu = menuRoot.AddComponent<UI_PauseMenu>();
        menu.isTitleScreen = true;
        menu.StartWithScene = true;
        menu.titleScreen_music = Child(menuRoot, "TitleMusic").AddComponent<AudioSource>();
        menu.logoFade = Child(menuRoot, "Logo").AddComponent<UI_TitleScreen_LogoFade>();
        menu.logoFade.canvasGroup = menu.logoFade.gameObject.AddComponent<CanvasGroup>();
        // The logo fade is disabled and the "press any button" prompt is made inactive at build
        // time.
        menu.logoFade.enabled = false;
        menu.logo_animator = menu.logoFade.gameObject.AddComponent<Animator>();
        menu.logo_inputPrompt = Child(menuRoot, "PressAnyButton");
        menu.logo_inputPrompt.SetActive(false);
        menu.logo_cameraNormalPosition = Child(menuRoot, "CameraNormalPosition").transform;
        menu.logo_cameraAnimationPosition = Child(menuRoot, "CameraLogoPosition").transform;
        menu.controlsPopup = ControlsWindow(menuRoot);
        UI_PauseMenu_Popup popup = BuildPopup(menuRoot);

        UI_MenuPanel_Main main = Panel<UI_MenuPanel_Main>(menu, "Panel_Main");
        UI_MenuPanel_Aventure adventure = Panel<UI_MenuPanel_Aventure>(menu, "Panel_Adventure");
        UI_MenuPanel_Coop coop = CoopPanel(menu, main, false);
        UI_MenuPanel_Settings settings = SettingsPanel(menu, popup, main);

        main.popup = popup;
        main.trophiesManager = trophies;
        // MenuButton names each button object after its label, so these labels are the names that
        // PrintMenu and the state line's selected= show.
        Button toAdventure = MenuButton(main, "Adventure", () => menu.SwitchToPanel(adventure));
        Button toCoop = MenuButton(main, "Co-op", () => menu.SwitchToPanel(coop));
        Button toSettings = MenuButton(main, "Settings", () => menu.SwitchToPanel(settings));
        Button controls = MenuButton(main, "Controls", menu.LaunchControls);
        Button controllers = MenuButton(main, "Controllers", () => PlayerManager.S.wfi.LaunchApplet_SinglePlayer(false));
        Button toTrophies = MenuButton(main, "Trophies", main.LaunchTrophies);
        Button quit = MenuButton(main, "Quit", main.CheckForQuit);
        main.button_quit = quit.gameObject;
        main.button_Trophies = toTrophies.gameObject;
        // CheckForTrophiesButton is registered on the panel's pre-enable event, so it runs each
        // time the main panel is about to show.
        main.OnPreEnableEvent.AddListener(main.CheckForTrophiesButton);
        ChainShown(toAdventure, toCoop, toSettings, controls, controllers, toTrophies, quit);
        main.toSelectFirst = toAdventure.gameObject;

        adventure.popup = popup;
        // The adventure panel's first scene is the prologue scene asset, and Continue and New game
        // are chained in that order, with Continue on top.
        adventure.adventure_firstScene = SceneAsset(Scene_Prologue);
        Button continueGame = MenuButton(adventure, "Continue", adventure.ContinueGame);
        Button newGame = MenuButton(adventure, "New game", adventure.ConfirmNewGame);
        adventure.button_continue = continueGame.gameObject;
        adventure.button_newGame = newGame.gameObject;
        Chain(continueGame, newGame);
        adventure.OnPreEnableEvent.AddListener(adventure.CheckMainStory);
        BackTo(menu, adventure, main);

        // Opening starts from the main panel, and its toSelectFirst makes Adventure the first
        // selection.
        menu.firstPanel = main;
    }

    // The pause menu, loaded over a story or co-op scene by PauseManager.
    static void BuildPauseMenu()
    {
        TrophyViewer trophies = BuildTrophyViewer();
        GameObject menuRoot = new GameObject("PauseMenu");
        menuRoot.AddComponent<RectTransform>();
        menuRoot.AddComponent<Canvas>();
        UI_PauseMenu menu = menuRoot.AddComponent<UI_PauseMenu>();
        menu.isTitleScreen = false;
        menu.StartWithScene = true;
        UI_PauseMenu_Popup popup = BuildPopup(menuRoot);

        // The pause panel's Back to title leads to the TitleScreen scene asset. Its Trophies entry
        // uses the TrophyViewer built for this scene.
        UI_MenuPanel_MainSinglePlayer main = Panel<UI_MenuPanel_MainSinglePlayer>(menu, "Panel_Pause");
        UI_MenuPanel_Objectives objectivesPanel = ObjectivesPanel(menu, main);
        UI_MenuPanel_Coop coop = CoopPanel(menu, main, true);
        UI_MenuPanel_Settings settings = SettingsPanel(menu, popup, main);
        main.popup = popup;
        main.scene_titleScreen = SceneAsset(Scene_Title);
        main.trophies = trophies;
        Button resume = MenuButton(main, "Resume", main.CloseMenu);
        Button objectives = MenuButton(main, "Objectives", () => menu.SwitchToPanel(objectivesPanel));
        Button levels = MenuButton(main, "Level selection", () => menu.SwitchToPanel(coop));
        Button toSettings = MenuButton(main, "Settings", () => menu.SwitchToPanel(settings));
        // The controllers window waits for the pause to end: the button closes the menu too.
        Button controllers = MenuButton(main, "Controllers", () =>
        {
            PlayerManager.S.wfi.LaunchApplet_SinglePlayer(true);
            main.CloseMenu();
        });
        Button toTrophies = MenuButton(main, "Trophies", main.LaunchTrophies);
        Button backToTitle = MenuButton(main, "Back to title", main.CheckForQuit);
        main.button_objectives = objectives.gameObject;
        main.button_lvlSelection = levels.gameObject;
        main.button_trophies = toTrophies.gameObject;
        main.OnPreEnableEvent.AddListener(main.CheckForTrophiesButton);
        // The LastSave object holds the TextMeshProUGUI that text_lastSaveDate points to.
        main.GO_lastSave = Child(main.gameObject, "LastSave");
        main.text_lastSaveDate = main.GO_lastSave.AddComponent<TextMeshProUGUI>();
        ChainShown(resume, objectives, levels, toSettings, controllers, toTrophies, backToTitle);
        main.toSelectFirst = resume.gameObject;
        // The back input is allowed here and runs CloseMenu, the same call as Resume.
        main.allowBackButton = true;
        main.OnBackButton.AddListener(main.CloseMenu);

        menu.firstPanel = main;
    }

    // A story scene: what every one holds (its LevelSpecific, the main story, the pause manager, Piku on the
    // ground and the camera that follows it).
    static LevelSpecific BuildStoryScene()
    {
        // The active scene's name becomes this scene's SceneAsset, and the runtime autosave keeps
        // that scene. This method must therefore run while the scene being built is the active
        // one.
        string sceneName = SceneManager.GetActiveScene().name;

        GameObject ground = new GameObject("Ground");
        ground.layer = LayerMask.NameToLayer("Ground");
        // The box is centred at y = -1 and is 2 high, so the ground's top is at y = 0. Piku starts
        // at y = 1.6, its hips sit 0.4 lower at 1.2, and each foot sits 1 below the hips at 0.2.
        // The feet therefore start 0.2 above the ground.
        ground.transform.position = new Vector3(0f, -1f, 0f);
        ground.AddComponent<BoxCollider2D>().size = new Vector2(400f, 2f);

        Piku piku = BuildPiku(new Vector2(0f, 1.6f));

        LevelSpecific level = new GameObject("LevelSpecific").AddComponent<LevelSpecific>();
        level.SceneType = PlayMode.STORY;
        level.SceneAsset = SceneAsset(sceneName);
        level.Piku = piku;
        // The camera follows Piku's body transform, and Piku's PersonnalCamera is set to that same
        // camera.
        level.PikuCam = BuildCamera(piku.bodyTransform);
        piku.PersonnalCamera = level.PikuCam;
        // The runtime autosave keeps the scene and where Piku stands, so that the title's continue comes back here.
        level.Save_AtRuntime = new SavingParameters(true, true, true, true, true, true, false, false);

        MainStory_Manager story = level.gameObject.AddComponent<MainStory_Manager>();
        story.ShowNotificationOnStart = false;
        story.MainStory_Obj = ScriptableObject.CreateInstance<MainStory_SO>();
        // The story holds a single segment named "Start" in white, and its notification on start
        // is turned off.
        story.MainStory_Obj.Segments.Add(new MainStory_Segment("Start", Color.white));

        ScreenEffects effects = new GameObject("ScreenEffects").AddComponent<ScreenEffects>();
        // Blank gives each of these particle fields on ScreenEffects, where it is still empty, a
        // child object holding a component of the field's type.
        Blank(effects, "puffParticles", "smallPuffParticles", "jumpParticles", "kickParticles", "altKickParticles", "waterParticles");

        BuildPauseManager();
        return level;
    }

    // The pause manager of a story or co-op scene: the pause button loads the pause menu over the scene.
    static void BuildPauseManager()
    {
        PauseManager pause = new GameObject("PauseManager").AddComponent<PauseManager>();
        InputStruct pauseInput = new InputStruct();
        // The pause input is action 12, the same id SetUpInput registers as "Pause", so typing
        // "pause" presses the button this PauseManager reads.
        pauseInput.Input = (InputWorld)Act_Pause;
        pause.input_pause = pauseInput;
        pause.scene_SinglePlayerMenu = SceneAsset(Scene_PauseMenu);
    }

    #endregion

    #region Characters and cameras

    static Piku BuildPiku(Vector2 position)
    {
        GameObject root = new GameObject("Piku");
        root.layer = LayerMask.NameToLayer("Player");
        root.transform.position = position;
        Rigidbody2D body = root.AddComponent<Rigidbody2D>();
        CircleCollider2D collider = root.AddComponent<CircleCollider2D>();
        // The body circle's radius of 0.5 makes it 1 unit wide, the same as the size-1 quad that
        // BodyMesh puts on the mesh child.
        collider.radius = 0.5f;
        Piku piku = root.AddComponent<Piku>();
        piku.behaviourState = NPC.behaviourEnum.PlayerInput;
        piku.bodyRb = body;
        piku.bodyCollider = collider;
        piku.bodyTransform = root.transform;

        GameObject mesh = Child(root, "Mesh");
        BodyMesh(piku, mesh, 1f);
        piku.autoJuicer = mesh.AddComponent<AutoJuicer>();

        // Blank must run before the next lines, which set fields on the detectors it creates. It
        // fills only fields that are still empty and leaves any already set alone.
        Blank(piku, "actionDetector", "kickDetector", "hookDetector", "particles_visualSleep", "KillParticles");

        piku.actionDetector.npc = piku;
        // The action and kick detectors each get their own trigger circle of radius 2 around Piku,
        // four times the body's radius.
        CircleCollider2D reach = piku.actionDetector.gameObject.AddComponent<CircleCollider2D>();
        reach.isTrigger = true;
        reach.radius = 2f;
        piku.actionDetector.collido = reach;
        piku.hookDetector.piku = piku;
        piku.kickDetector.npc = piku;
        piku.kickDetector.collido = piku.kickDetector.gameObject.AddComponent<CircleCollider2D>();
        piku.kickDetector.collido.isTrigger = true;
        piku.kickDetector.collido.radius = 2f;

        GameObject hips = Child(root, "Legs");
        hips.transform.localPosition = new Vector3(0f, -0.4f, 0f);
        LegSystem legs = hips.AddComponent<LegSystem>();
        legs.npc = piku;
        // The two legs sit 0.25 to either side of the hips.
        legs.legs = new Leg[] { BuildLeg(legs, -0.25f), BuildLeg(legs, 0.25f) };
        piku.legSystem = legs;
        return piku;
    }

    // A character's body mesh: a blank quad of this size.
    static void BodyMesh(NPC npc, GameObject mesh, float size)
    {
        npc.meshTransform = mesh.transform;
        npc.bodyMesh = mesh.AddComponent<MeshFilter>();
        npc.bodyMesh.sharedMesh = Quad(size);
        npc.bodyRenderer = mesh.AddComponent<MeshRenderer>();
        // Each body gets a new material built from the shader that Shader.Find("Standard")
        // returns.
        npc.bodyRenderer.sharedMaterial = new Material(Shader.Find("Standard"));
    }

    static Leg BuildLeg(LegSystem legs, float x)
    {
        GameObject go = Child(legs.gameObject, "Leg");
        go.transform.localPosition = new Vector3(x, 0f, 0f);
        Leg leg = go.AddComponent<Leg>();
        leg.legSystem = legs;
        leg.selfTransform = go.transform;
        leg.height = 1f;
        leg.width = 0.2f;
        leg.meshFilter = go.AddComponent<MeshFilter>();
        leg.meshRenderer = go.AddComponent<MeshRenderer>();
        leg.baseTransform = Child(go, "Base").transform;
        leg.baseRb = leg.baseTransform.gameObject.AddComponent<Rigidbody2D>();
        // The base rigidbody is kinematic, and the foot rigidbody has no gravity. The spring joint
        // added to the foot gets no further settings here.
        leg.baseRb.bodyType = RigidbodyType2D.Kinematic;
        leg.kneeTransform = Child(go, "Knee").transform;
        // The knee is placed halfway down, at -0.5, and the foot at -1, which matches the leg
        // height of 1. Both start positions are recorded only after these positions are set, so
        // they hold these values.
        leg.kneeTransform.localPosition = new Vector3(0f, -0.5f, 0f);
        leg.kneeLineTransform = Child(leg.kneeTransform.gameObject, "KneeLine").transform;
        leg.footTransform = Child(go, "Foot").transform;
        leg.footTransform.localPosition = new Vector3(0f, -1f, 0f);
        leg.footPosOnStart = leg.footTransform.localPosition;
        leg.kneePosOnStart = leg.kneeTransform.localPosition;
        leg.footLineTransform = Child(leg.footTransform.gameObject, "FootLine").transform;
        leg.toesTransform = Child(leg.footTransform.gameObject, "Toes").transform;
        leg.toesTransform.localPosition = new Vector3(0.15f, 0f, 0f);
        leg.toesLineTransform = Child(leg.toesTransform.gameObject, "ToesLine").transform;
        leg.footTargetTransform = Child(go, "FootTarget").transform;
        leg.footRb = leg.footTransform.gameObject.AddComponent<Rigidbody2D>();
        leg.footRb.gravityScale = 0f;
        leg.footJoint = leg.footTransform.gameObject.AddComponent<SpringJoint2D>();
        return leg;
    }

    static PikuCamera BuildCamera(Transform target)
    {
        GameObject go = new GameObject("PikuCamera");
        // The camera sits at z = -10 and y = 2.5. An orthographic size of 9 shows 18 units of
        // height, from y = -6.5 to 11.5.
        go.transform.position = new Vector3(0f, 2.5f, -10f);
        Camera camera = go.AddComponent<Camera>();
        camera.orthographic = true;
        camera.orthographicSize = 9f;
        PikuCamera_SinglePlayer pikuCam = go.AddComponent<PikuCamera_SinglePlayer>();
        pikuCam.TargetToFollow = target;
        pikuCam.useWorldBounds = false;
        return pikuCam;
    }

    #endregion

    #region Menus

    static T Panel<T>(UI_PauseMenu menu, string name) where T : UI_MenuPanel
    {
        GameObject go = Child(menu.gameObject, name);
        RectTransform rect = go.AddComponent<RectTransform>();
        // Each panel is 1920 by 1080. Its canvas starts disabled and its canvas group
        // non-interactable, so every panel is built hidden and cannot be used until it is switched
        // to.
        rect.sizeDelta = new Vector2(1920f, 1080f);
        T panel = go.AddComponent<T>();
        panel.manager = menu;
        panel.FullGameObject = go;
        panel.selfRect = rect;
        panel.selfCanvas = go.AddComponent<Canvas>();
        panel.selfCanvas.enabled = false;
        panel.canvasGroup = go.AddComponent<CanvasGroup>();
        panel.canvasGroup.interactable = false;
        return panel;
    }

    // A button whose onClick calls the panel's method, as the scene's persistent listener would.
    static Button MenuButton(Component parent, string label, UnityAction onClick)
    {
        GameObject go = Child(parent.gameObject, label);
        go.AddComponent<RectTransform>();
        go.AddComponent<Image>();
        Button button = go.AddComponent<Button>();
        // AddListener adds a runtime listener to onClick. The same label becomes the object's name
        // and the TextMeshProUGUI on the button's own object, which MenuValue skips.
        button.onClick.AddListener(onClick);
        go.AddComponent<TextMeshProUGUI>().text = label;
        return button;
    }

    // Up/down navigation between the buttons in this order.
    static void Chain(params Selectable[] buttons)
    {
        // Explicit navigation gives the buttons no wrap-around and no left or right neighbours.
        // For buttons (a, b, c), a has no up and c has no down, so a horizontal move on these
        // buttons reaches no other button.
        for (int i = 0; i < buttons.Length; i++)
        {
            Navigation nav = new Navigation();
            nav.mode = Navigation.Mode.Explicit;
            nav.selectOnUp = i > 0 ? buttons[i - 1] : null;
            nav.selectOnDown = i < buttons.Length - 1 ? buttons[i + 1] : null;
            buttons[i].navigation = nav;
        }
    }

    static UI_PauseMenu_Popup BuildPopup(GameObject menuRoot)
    {
        GameObject go = Child(menuRoot, "Popup");
        go.AddComponent<RectTransform>();
        UI_PauseMenu_Popup popup = go.AddComponent<UI_PauseMenu_Popup>();
        popup.selfCanvas = go.AddComponent<Canvas>();
        popup.selfCanvas.enabled = false;
        popup.rect_window = Child(go, "Popup window").AddComponent<RectTransform>();
        // Yes and No each get an empty onClick listener here and are chained with Yes above No.
        popup.button_yes = MenuButton(popup.rect_window, "Yes", () => { });
        popup.button_no = MenuButton(popup.rect_window, "No", () => { });
        Chain(popup.button_yes, popup.button_no);
        return popup;
    }

    #endregion

    #region Helpers

    static GameObject Child(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        // With worldPositionStays set to false, the child starts at its parent's origin, so
        // positions set on it afterwards are local to the parent.
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    static GameObject Persistent(string name)
    {
        GameObject go = new GameObject(name);
        UnityEngine.Object.DontDestroyOnLoad(go);
        return go;
    }

    static SceneSO SceneAsset(string name)
    {
        // Each call makes a new SceneSO. Its object name is "Scene_" plus the scene name, and
        // SceneName holds the plain name, so two calls for the same scene give two separate
        // objects.
        SceneSO scene = ScriptableObject.CreateInstance<SceneSO>();
        scene.name = "Scene_" + name;
        scene.SceneName = name;
        return scene;
    }

    // A blank text sheet: each line reads as its own id, in every language.
    static staticDialSO TextSheet(params string[] ids)
    {
        staticDialSO sheet = ScriptableObject.CreateInstance<staticDialSO>();
        // The number of languages is the count of languageEnum values, and each id's array has
        // that many slots, all holding the id. Assigning through the indexer means a repeated id
        // replaces the earlier entry.
        int languages = Enum.GetValues(typeof(languageEnum)).Length;
        foreach (string id in ids)
        {
            string[] segment = new string[languages];
            for (int i = 0; i < languages; i++)
            {
                segment[i] = id;
            }
            sheet.list[id] = new staticDialSegment(segment, false, InputWorld.Action);
        }
        return sheet;
    }

    static FontSettingsSO Fonts()
    {
        FontSettingsSO fonts = ScriptableObject.CreateInstance<FontSettingsSO>();
        // One empty font asset is shared by all five script slots.
        TMP_FontAsset font = ScriptableObject.CreateInstance<TMP_FontAsset>();
        fonts.Font_Latin.Font = font;
        fonts.Font_Japanese.Font = font;
        fonts.Font_Cyrillic.Font = font;
        fonts.Font_Korean.Font = font;
        fonts.Font_Chinese.Font = font;
        return fonts;
    }

    static Mesh Quad(float size)
    {
        float h = size * 0.5f;
        Mesh mesh = new Mesh();
        // For size 1 the corners are at ±0.5. Triangles (0, 2, 1) and (2, 3, 1) run clockwise as
        // seen from negative z, the side the cameras stand on. No normals or UVs are set, and only
        // the bounds are recalculated.
        mesh.vertices = new[] { new Vector3(-h, -h, 0f), new Vector3(h, -h, 0f), new Vector3(-h, h, 0f), new Vector3(h, h, 0f) };
        mesh.triangles = new[] { 0, 2, 1, 2, 3, 1 };
        mesh.RecalculateBounds();
        return mesh;
    }

    // Blank placeholders for the named reference fields still empty: a child object holding a component of the
    // field's type (a box collider for a Collider2D, a mesh renderer for a Renderer), as a scene object without art.
    static void Blank(Component owner, params string[] fields)
    {
        foreach (string name in fields)
        {
            FieldInfo field = owner.GetType().GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            if (field == null)
            {
                // A name that matches no field of the owner's type is reported and skipped, so the
                // other names are still filled.
                Console.WriteLine("[host] no field " + owner.GetType().Name + "." + name);
                continue;
            }
            if (field.GetValue(owner) as UnityEngine.Object != null)
            {
                continue;
            }
            // The child is named after the field. A GameObject field gets the child itself, and a
            // Transform field gets the child's transform.
            GameObject go = Child(owner.gameObject, name);
            Type type = field.FieldType;
            if (type == typeof(GameObject))
            {
                field.SetValue(owner, go);
            }
            else if (type == typeof(Transform))
            {
                field.SetValue(owner, go.transform);
            }
            else
            {
                // Collider2D and Renderer fields get BoxCollider2D and MeshRenderer instead. Any
                // other field type is added as it is, through AddComponent(Type).
                if (type == typeof(Collider2D))
                {
                    type = typeof(BoxCollider2D);
                }
                else if (type == typeof(Renderer))
                {
                    type = typeof(MeshRenderer);
                }
                field.SetValue(owner, go.AddComponent(type));
            }
        }
    }

    #endregion
}

// The engine's UI input module for the menus: the vertical/horizontal axes move the selection, confirm submits
// the selected object and back sends it a cancel.
public class HostInputModule : MonoBehaviour
{
    /// <summary>
    /// The previous frame's axis values let a move fire only on the frame an axis crosses past
    /// ±0.5. An axis held at 1 therefore moves the selection once. While nothing is selected, the
    /// method returns before these values are updated.
    /// </summary>
    private float lastVertical;
    private float lastHorizontal;

    void Update()
    {
        EventSystem events = GetComponent<EventSystem>();
        Player player = ReInput.players.GetPlayer(0);
        GameObject selected = events.currentSelectedGameObject;
        if (selected == null || !selected.activeInHierarchy)
        {
            return;
        }

        float vertical = player.GetAxis(Program.Act_Vertical);
        float horizontal = player.GetAxis(Program.Act_Horizontal);
        MoveDirection direction = MoveDirection.None;
        // At most one direction fires per frame, checked in the order up, down, right, left.
        // Example: vertical goes from 0 to 1, so the first frame moves up, and later frames see
        // lastVertical = 1 and do nothing.
        if (vertical > 0.5f && lastVertical <= 0.5f)
        {
            direction = MoveDirection.Up;
        }
        else if (vertical < -0.5f && lastVertical >= -0.5f)
        {
            direction = MoveDirection.Down;
        }
        else if (horizontal > 0.5f && lastHorizontal <= 0.5f)
        {
            direction = MoveDirection.Right;
        }
        else if (horizontal < -0.5f && lastHorizontal >= -0.5f)
        {
            direction = MoveDirection.Left;
        }
        lastVertical = vertical;
        lastHorizontal = horizontal;

        if (direction != MoveDirection.None)
        {
            AxisEventData move = new AxisEventData(events);
            move.moveDir = direction;
            move.moveVector = new Vector2(horizontal, vertical);
            move.selectedObject = selected;
            // The move goes to the selected object's move handler. If that handler set a different
            // selectedObject, that object becomes the EventSystem's selection.
            ExecuteEvents.Execute(selected, move, ExecuteEvents.moveHandler);
            if (move.selectedObject != selected)
            {
                events.SetSelectedGameObject(move.selectedObject);
            }
            // A frame that moves the selection does not also check confirm or back.
            return;
        }

        // Confirm is checked before back, so if both go down on the same frame, only the submit is
        // sent. The submit reaches a Button's onClick through Unity's submit handler.
        if (player.GetButtonDown(Program.Act_Confirm))
        {
            ExecuteEvents.Execute(selected, new BaseEventData(events), ExecuteEvents.submitHandler);
        }
        else if (player.GetButtonDown(Program.Act_Back))
        {
            ExecuteEvents.Execute(selected, new BaseEventData(events), ExecuteEvents.cancelHandler);
        }
    }
}
