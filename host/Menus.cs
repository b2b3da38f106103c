// The menus' other panels and windows, built as the title and pause scenes would hold them: co-op level selection,
// settings (and the credits scene it leads to), the controls window, the controllers window, the trophy viewer and
// the objectives map. Each button calls the game's methods, as the scene's persistent listener would.
using System;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static partial class Program
{
    /// <summary>
    /// Builds scene objects and menu panels by adding components to new GameObjects and filling in
    /// their fields, with shared helpers creating the children, buttons and sheets. Each panel
    /// builder takes the pause menu and the panel to return to; BackTo wires the back button, and
    /// OnEvent adds EventTrigger entries for select and move callbacks. Several builders deactivate
    /// the root first and reactivate it last, so the engine runs the added components' Awake,
    /// OnEnable and Start only once every field is set. OpenWindows reads the built windows back to
    /// describe which ones are open.
    /// </summary>
    const string Scene_Credits = "Credits";
    /// <summary>
    /// One entry per co-op level; CoopPanel makes one button and one Coop_Level per entry, in this
    /// order.
    /// </summary>
    static readonly string[] Scene_CoopLevels = { "CoopLevel1", "CoopLevel2" };

    // A co-op level scene: what the pause manager needs, in a scene of the co-op play mode.
    static void BuildCoopLevel()
    {
        // A co-op scene holds only a level object, a camera and the pause manager, with no Piku or
        // story.
        LevelSpecific level = new GameObject("LevelSpecific").AddComponent<LevelSpecific>();
        level.SceneType = PlayMode.COOP;
        // The asset is named after whichever scene is active, so the one builder serves every
        // co-op level.
        level.SceneAsset = SceneAsset(SceneManager.GetActiveScene().name);
        level.PikuCam = BuildCamera(null);

        // Built after the level object and its camera exist, so the pause manager can find them
        // when it is set up.
        BuildPauseManager();
    }

    // The credits scene: the credits block scrolls up from the start; back (when not coming from the boss) or its
    // end leaves for the next scene, the title.
    static void BuildCredits()
    {
        // The credits scene gets the same level object as other scenes, with its own scene type
        // and asset.
        LevelSpecific level = new GameObject("LevelSpecific").AddComponent<LevelSpecific>();
        level.SceneType = PlayMode.OTHER;
        level.SceneAsset = SceneAsset(Scene_Credits);
        level.PikuCam = BuildCamera(null);
        MainStory_Manager story = level.gameObject.AddComponent<MainStory_Manager>();
        // The story object is blank and no objective notice appears on start, so the credits show
        // no objective.
        story.ShowNotificationOnStart = false;
        story.MainStory_Obj = ScriptableObject.CreateInstance<MainStory_SO>();

        GameObject go = new GameObject("Credits");
        // While the root is inactive, Credits and CreditsOpening get no Awake or Start, so nothing
        // reads a field before it is set.
        go.SetActive(false);
        Credits credits = go.AddComponent<Credits>();
        credits.rect_wrapper = go.AddComponent<RectTransform>();
        credits.rect_wrapper.sizeDelta = new Vector2(1920f, 1080f);
        credits.rect_creditsBlock = Child(go, "CreditsBlock").AddComponent<RectTransform>();
        // The block is far taller than the 1920 by 1080 wrapper, so there is room for it to scroll
        // before its end is reached.
        credits.rect_creditsBlock.sizeDelta = new Vector2(1920f, 4000f);
        credits.speed = 100f;
        credits.nextScene = SceneAsset(Scene_Title);
        // Credits gets both the boss scene and the first story scene as assets, alongside the
        // title scene it leaves for next.
        credits.scene_HQBoss = SceneAsset("HQBoss");
        credits.restartScene = SceneAsset(Scene_FirstStory);
        credits.music = Music(go);
        credits.mayor = Child(go, "Mayor");
        // The mayor, the thanks and the background start hidden.
        credits.mayor.SetActive(false);
        credits.thanks = Child(go, "Thanks");
        credits.thanks.SetActive(false);
        credits.meshRenderer_background = Child(go, "Background").AddComponent<MeshRenderer>();
        credits.meshRenderer_background.enabled = false;
        credits.go_backButton = Child(go, "BackButton");
        go.AddComponent<CreditsOpening>();
        // Reactivating runs Awake on every component, then CreditsOpening's Start, which launches
        // the roll.
        go.SetActive(true);
    }

    // Co-op level selection: a button a level, whose selection shows the level's screenshot and whose click goes there.
    static UI_MenuPanel_Coop CoopPanel(UI_PauseMenu menu, UI_MenuPanel back, bool closePauseMenu)
    {
        // The panel is built under the menu; a true closePauseMenu is stored on the panel for its
        // level change.
        UI_MenuPanel_Coop coop = Panel<UI_MenuPanel_Coop>(menu, "Panel_Coop");
        coop.closePauseMenu = closePauseMenu;
        coop.Screenshot_Rect = Child(coop.gameObject, "Screenshot").AddComponent<RectTransform>();
        coop.Screenshot_Image = coop.Screenshot_Rect.gameObject.AddComponent<Image>();
        coop.Levels = new UI_MenuPanel_Coop.Coop_Level[Scene_CoopLevels.Length];
        Selectable[] buttons = new Selectable[Scene_CoopLevels.Length];
        for (int i = 0; i < buttons.Length; i++)
        {
            // A fresh copy for each pass: a C# for loop shares one i, so the lambdas below would
            // otherwise all see its final value, 2.
            int index = i;
            coop.Levels[i] = new UI_MenuPanel_Coop.Coop_Level();
            coop.Levels[i].sceneAsset = SceneAsset(Scene_CoopLevels[i]);
            // A 4 by 4 blank texture stands in for each screenshot; selecting a button passes its
            // index to OnButtonSelected.
            coop.Levels[i].screenshot = Sprite.Create(new Texture2D(4, 4), new Rect(0f, 0f, 4f, 4f), Vector2.zero);
            buttons[i] = MenuButton(coop, Scene_CoopLevels[i], () => coop.GoToLevel(index));
            OnEvent(buttons[i], EventTriggerType.Select, data => coop.OnButtonSelected(index));
        }
        Chain(buttons);
        // Needs at least one level, since buttons[0] is read; with the two levels, the first
        // button gets focus on opening.
        coop.toSelectFirst = buttons[0].gameObject;
        BackTo(menu, coop, back);
        return coop;
    }

    // Settings: the volume sliders, the language, rumble and antialiasing options, credits, back, and Apply once
    // something changed. Leaving with changes not applied asks first.
    static UI_MenuPanel_Settings SettingsPanel(UI_PauseMenu menu, UI_PauseMenu_Popup popup, UI_MenuPanel back)
    {
        UI_MenuPanel_Settings settings = Panel<UI_MenuPanel_Settings>(menu, "Panel_Settings");
        settings.popup = popup;
        settings.scene_credits = SceneAsset(Scene_Credits);
        // The eight flags are passed as they stand to the panel's save of the settings.
        settings.SaveParams_Settings = new SavingParameters(true, false, false, false, false, false, false, true);
        settings.Slider_Music = Volume(settings, "Music", settings.UpdateVolume_Music);
        settings.Slider_SFX = Volume(settings, "SFX", settings.UpdateVolume_SFX);

        // The lambda reads settings.LanguageOptions only when a move happens, so the field can be
        // filled in on the next line.
        Button language = Option(settings, "Language", dir => settings.LanguageOptions.OnSelectionChanged(dir));
        settings.LanguageOptions = language.gameObject.AddComponent<UI_PauseMenu_TextOptions>();
        settings.LanguageOptions.text = Value(language);
        // Only language changes go through UpdateLanguage; rumble and antialiasing changes call
        // CheckForModifications.
        settings.LanguageOptions.OnValueChanged.AddListener(settings.UpdateLanguage);
        Button rumble = Option(settings, "Rumble", dir => settings.button_rumble.OnSelectionChanged(dir));
        settings.button_rumble = rumble.gameObject.AddComponent<UI_PauseMenu_BoolButton>();
        settings.button_rumble.autoText = Label(rumble.gameObject, "Value", "on", "off");
        settings.button_rumble.OnValueChanged.AddListener(settings.CheckForModifications);
        Button antialiasing = Option(settings, "Antialiasing", dir => settings.button_antialiasing.OnSelectionChanged(dir));
        settings.button_antialiasing = antialiasing.gameObject.AddComponent<UI_PauseMenu_Antialiasing>();
        settings.button_antialiasing.text = Value(antialiasing);
        settings.button_antialiasing.OnValueChanged.AddListener(settings.CheckForModifications);

        Button credits = MenuButton(settings, "Credits", settings.CheckForCredits);
        Button backButton = MenuButton(settings, "Back", settings.CheckForApply);
        Button apply = MenuButton(settings, "Apply", settings.ApplySettings);
        settings.button_back = backButton.gameObject;
        settings.ApplyButton = apply.gameObject;
        // Apply starts hidden; per the header, it shows once something has changed.
        settings.ApplyButton.SetActive(false);
        Blank(settings, "button_fullscreen", "button_vsync", "button_screenshake", "button_resolutions", "scrollView",
            "AS_SFX", "AS_MUSIC", "punch_MUSIC_left", "punch_MUSIC_right", "punch_SFX_left", "punch_SFX_right");
        // Navigation runs top to bottom in this order, from the music slider to Apply.
        Chain(settings.Slider_Music, settings.Slider_SFX, language, rumble, antialiasing, credits, backButton, apply);
        settings.toSelectFirst = settings.Slider_Music.gameObject;
        // Opening the panel opens a settings session and disabling it closes that session.
        settings.OnPreEnableEvent.AddListener(settings.OpenSettingsSession);
        settings.OnDisableEvent.AddListener(settings.CloseSettingsSession);
        settings.allowBackButton = true;
        settings.panelOnBack = back;
        // Back, from the button or the back input, goes through CheckForApply; per the header,
        // leaving with unapplied changes asks first.
        settings.OnBackButton.AddListener(settings.CheckForApply);
        return settings;
    }

    static Slider Volume(Component parent, string name, UnityAction onChange)
    {
        GameObject go = Child(parent.gameObject, name);
        go.AddComponent<RectTransform>();
        Slider slider = go.AddComponent<Slider>();
        // The slider's new value is dropped; the callback gets no argument, as in
        // settings.UpdateVolume_Music.
        slider.onValueChanged.AddListener(value => onChange());
        return slider;
    }

    // An option ("< value >"): a selectable row whose left and right moves step the option, its value in a child text.
    static Button Option(Component parent, string label, UnityAction<int> step)
    {
        // Clicking does nothing; only horizontal moves change the value.
        Button button = MenuButton(parent, label, () => { });
        OnEvent(button, EventTriggerType.Move, data =>
        {
            // A Move entry carries AxisEventData; left steps by -1 and right by +1, while up and
            // down reach no step call.
            MoveDirection dir = ((AxisEventData)data).moveDir;
            if (dir == MoveDirection.Left || dir == MoveDirection.Right)
            {
                step(dir == MoveDirection.Left ? -1 : 1);
            }
        });
        return button;
    }

    static TextMeshProUGUI Value(Component option)
    {
        // The value text is a child named Value on the given object, used by options, controller
        // labels and trophy cells.
        GameObject go = Child(option.gameObject, "Value");
        go.AddComponent<RectTransform>();
        return go.AddComponent<TextMeshProUGUI>();
    }

    // A text of the menus that reads its id from a blank sheet.
    static AutoText_UI Label(GameObject parent, string name, params string[] ids)
    {
        GameObject go = Child(parent, name);
        go.AddComponent<RectTransform>();
        AutoText_UI label = go.AddComponent<AutoText_UI>();
        label.text = go.AddComponent<TextMeshProUGUI>();
        // The STATIC type makes the label read from staticDialSheet, made here from the given ids.
        label.dialogueSheetType = AutoText_UI.DialSheetType.STATIC;
        label.staticDialSheet = TextSheet(ids);
        label.fontSettings = Fonts();
        return label;
    }

    // The scene's event trigger entry on a selectable: the callback runs on that event.
    static void OnEvent(Selectable target, EventTriggerType type, UnityAction<BaseEventData> callback)
    {
        // One EventTrigger per selectable: a later call reuses the existing one and adds a further
        // entry to its list.
        EventTrigger trigger = target.GetComponent<EventTrigger>();
        if (trigger == null)
        {
            trigger = target.gameObject.AddComponent<EventTrigger>();
        }
        EventTrigger.Entry entry = new EventTrigger.Entry();
        entry.eventID = type;
        entry.callback.AddListener(callback);
        trigger.triggers.Add(entry);
    }

    static void BackTo(UI_PauseMenu menu, UI_MenuPanel panel, UI_MenuPanel back)
    {
        panel.allowBackButton = true;
        panel.panelOnBack = back;
        // Passing the panel itself lets the menu go from it back to the panel set as panelOnBack.
        panel.OnBackButton.AddListener(() => menu.SwitchToPanelFromBack(panel));
    }

    // Up/down navigation between those of the buttons that show, set again whenever one is selected, as the
    // scene's automatic navigation passes over hidden buttons.
    static void ChainShown(params Selectable[] buttons)
    {
        foreach (Selectable button in buttons)
        {
            // Each Select rechains only the buttons whose own object is active, so with A, hidden
            // B and C, selecting any of them links A straight to C.
            OnEvent(button, EventTriggerType.Select, data => Chain(Array.FindAll(buttons, b => b.gameObject.activeSelf)));
        }
    }

    // The windows open over the menus, for the state line.
    static string OpenWindows()
    {
        // Returns an empty string when nothing is open; otherwise each open window adds one
        // bracketed part.
        string windows = "";
        foreach (UI_PauseMenu_Popup popup in UnityEngine.Object.FindObjectsOfType<UI_PauseMenu_Popup>())
        {
            if (popup.isOpen)
            {
                windows += " (" + popup.name + " window)";
            }
        }
        // The controllers window is read only when the player manager exists and its canvas is
        // built and enabled.
        WaitForInput wfi = PlayerManager.S != null ? PlayerManager.S.wfi : null;
        if (wfi != null && wfi.selfCanvas != null && wfi.selfCanvas.enabled)
        {
            // Shows the window title, then Piku's prompt and hardware text.
            windows += " (controllers window: " + wfi.autoText_title.text.text + ", " + wfi.autoText_piku.text.text + " " + wfi.text_hardware_piku.text + ")";
        }
        foreach (TrophyViewer viewer in UnityEngine.Object.FindObjectsOfType<TrophyViewer>())
        {
            if (viewer.canvas.enabled)
            {
                windows += " (trophy viewer: " + viewer.text_trophyName.text.text + ")";
            }
        }
        return windows;
    }

    // The window that shows the controls; confirm, back or its close button closes it.
    static UI_PauseMenu_ControlsPopup ControlsWindow(GameObject menuRoot)
    {
        GameObject go = Child(menuRoot, "Controls");
        go.SetActive(false);
        go.AddComponent<RectTransform>();
        UI_PauseMenu_ControlsPopup controls = go.AddComponent<UI_PauseMenu_ControlsPopup>();
        controls.selfCanvas = go.AddComponent<Canvas>();
        // The popup's canvas starts disabled, hidden until opened.
        controls.selfCanvas.enabled = false;
        controls.rect_window = Child(go, "Controls window").AddComponent<RectTransform>();
        // The close button's listener is empty; the button is handed to the popup with the rest of
        // the window.
        controls.button_close = MenuButton(controls.rect_window, "Close", () => { });
        go.SetActive(true);
        return controls;
    }

    // The sound system's mixers, which the volume settings drive.
    static void Mixers(SoundSystem sound)
    {
        sound.MixerMAIN = new UnityEngine.Audio.AudioMixer();
        // The four groups all point at the one main mixer.
        sound.MixerSFX = new UnityEngine.Audio.AudioMixerGroup { audioMixer = sound.MixerMAIN };
        sound.MixerMUSIC = new UnityEngine.Audio.AudioMixerGroup { audioMixer = sound.MixerMAIN };
        sound.MixerMUSIC_WORLD = new UnityEngine.Audio.AudioMixerGroup { audioMixer = sound.MixerMAIN };
        sound.MixerMUSIC_FULL = new UnityEngine.Audio.AudioMixerGroup { audioMixer = sound.MixerMAIN };
    }

    // The controllers window of the player manager.
    static void ControllersWindow(WaitForInput wfi)
    {
        // Fills in the player manager's WaitForInput on its own object, with the canvas disabled
        // so the window starts hidden.
        GameObject go = wfi.gameObject;
        wfi.selfCanvas = go.AddComponent<Canvas>();
        wfi.selfCanvas.enabled = false;
        wfi.rect_window = Child(go, "Controllers window").AddComponent<RectTransform>();
        GameObject window = wfi.rect_window.gameObject;
        // Each label gets two ids, the texts its sheet holds for that column or title.
        wfi.autoText_title = Label(window, "Title", "settings_configureControllers", "twoPlayersMode");
        wfi.autoText_piku = Label(window, "Piku", "pressAny", "ok");
        wfi.autoText_niku = Label(window, "Niku", "pressAny", "ok");
        wfi.text_hardware_piku = Value(wfi.autoText_piku);
        wfi.text_hardware_niku = Value(wfi.autoText_niku);
        wfi.animator_Piku = wfi.autoText_piku.gameObject.AddComponent<Animator>();
        wfi.animator_Niku = wfi.autoText_niku.gameObject.AddComponent<Animator>();
        // The whole Niku label object serves as the second player's column.
        wfi.GO_NikuColumn = wfi.autoText_niku.gameObject;
        wfi.canvasGroup_player1 = wfi.autoText_piku.gameObject.AddComponent<CanvasGroup>();
        wfi.canvasGroup_player2 = wfi.autoText_niku.gameObject.AddComponent<CanvasGroup>();
        wfi.button_quit = Child(window, "Quit");
        wfi.button_resume = Child(window, "Resume");
        wfi.go_atLeast = Child(window, "AtLeastOneController");
        wfi.scene_titleScreen = SceneAsset(Scene_Title);
    }

    // The trophy viewer: the trophies as blank models, a cell each in its scrolling bar; left/right go through the
    // found ones, back closes it.
    static TrophyViewer BuildTrophyViewer()
    {
        GameObject go = new GameObject("TrophyViewer");
        go.SetActive(false);
        TrophyViewer viewer = go.AddComponent<TrophyViewer>();
        viewer.trophiesList = ScriptableObject.CreateInstance<Trophy_List>();
        // One trophy, cell and name per value of the Trophies enum, all in enum order.
        Array ids = Enum.GetValues(typeof(Pikuniku.Achievements.Trophies));
        viewer.trophiesList.trophies = new Trophy_List.TrophyItem[ids.Length];
        viewer.UI_scrollingBar = Child(go, "ScrollingBar").AddComponent<TrophyViewer_ScrollingBar>();
        viewer.UI_scrollingBar.selfRect = viewer.UI_scrollingBar.gameObject.AddComponent<RectTransform>();
        viewer.UI_scrollingBar.cells = new TrophyViewer_Cell[ids.Length];
        string[] names = new string[ids.Length];
        for (int i = 0; i < ids.Length; i++)
        {
            Trophy trophy = ScriptableObject.CreateInstance<Trophy>();
            trophy.achievementID = (Pikuniku.Achievements.Trophies)ids.GetValue(i);
            // The enum name serves as the trophy's ID and as its entry in the name label's sheet.
            trophy.ID = names[i] = trophy.achievementID.ToString();
            trophy.mesh = Quad(1f);
            viewer.trophiesList.trophies[i] = new Trophy_List.TrophyItem();
            viewer.trophiesList.trophies[i].asset = trophy;

            TrophyViewer_Cell cell = Child(viewer.UI_scrollingBar.gameObject, "Cell" + i).AddComponent<TrophyViewer_Cell>();
            cell.selfTransform = cell.gameObject.AddComponent<RectTransform>();
            // Cells sit 100 apart along x: cell 0 at 0 and cell 3 at 300.
            cell.selfTransform.anchoredPosition = new Vector2(i * 100f, 0f);
            cell.img_notViewed = Child(cell.gameObject, "NotViewed").AddComponent<Image>();
            cell.img_notDiscovered = Child(cell.gameObject, "NotDiscovered").AddComponent<Image>();
            cell.text_index = Value(cell);
            viewer.UI_scrollingBar.cells[i] = cell;
        }
        viewer.worldCamera = Child(go, "WorldCamera").AddComponent<Camera>();
        viewer.worldCamera.enabled = false;
        viewer.UICamera = Child(go, "UICamera").AddComponent<Camera>();
        viewer.UICamera.enabled = false;
        viewer.canvas = go.AddComponent<Canvas>();
        // The cameras and the canvas start disabled; OpenWindows reports the viewer only once its
        // canvas is enabled.
        viewer.canvas.enabled = false;
        viewer.rectWrapper = go.AddComponent<RectTransform>();
        viewer.rectWrapper.sizeDelta = new Vector2(1920f, 1080f);
        viewer.wrapper = Child(go, "Wrapper").transform;
        viewer.rotator = Child(viewer.wrapper.gameObject, "Rotator").transform;
        viewer.meshFilter = viewer.rotator.gameObject.AddComponent<MeshFilter>();
        viewer.meshRenderer = viewer.rotator.gameObject.AddComponent<MeshRenderer>();
        viewer.autoJuicer = viewer.rotator.gameObject.AddComponent<AutoJuicer>();
        viewer.meshFilter_Base = Child(viewer.wrapper.gameObject, "Base").AddComponent<MeshFilter>();
        viewer.meshRenderer_Base = viewer.meshFilter_Base.gameObject.AddComponent<MeshRenderer>();
        viewer.mesh_baseSmall = Quad(1f);
        viewer.mesh_baseLarge = Quad(2f);
        viewer.input_nextModel = TrophyInput(InputWorld.Horizontal, Pole.Positive);
        viewer.input_previousModel = TrophyInput(InputWorld.Horizontal, Pole.Negative);
        // The back action constant is cast to InputWorld so it fits the same struct as the
        // horizontal and action inputs.
        viewer.input_back = TrophyInput((InputWorld)Act_Back, Pole.Positive);
        viewer.input_wiggle = TrophyInput(InputWorld.Action, Pole.Positive);
        viewer.text_trophyName = Label(go, "TrophyName", names);
        viewer.music = Music(go);
        go.SetActive(true);
        return viewer;
    }

    // A music source with a blank clip of a minute.
    static SimpleAudioSource Music(GameObject parent)
    {
        SimpleAudioSource music = Child(parent, "Music").AddComponent<SimpleAudioSource>();
        music.AS = music.gameObject.AddComponent<AudioSource>();
        // 44100 times 60 samples on one channel at 44100 Hz gives a clip of exactly 60 seconds.
        music.AS.clip = AudioClip.Create("Music", 44100 * 60, 1, 44100, false);
        return music;
    }

    static InputStruct TrophyInput(InputWorld action, Pole pole)
    {
        InputStruct input = new InputStruct();
        input.Input = action;
        input.Pole = pole;
        return input;
    }

    // The objectives map: the current segment's objective (its text read from the story's own ids), Piku's place
    // on the map and the flag on the segment's target scene.
    static UI_MenuPanel_Objectives ObjectivesPanel(UI_PauseMenu menu, UI_MenuPanel back)
    {
        UI_MenuPanel_Objectives objectives = Panel<UI_MenuPanel_Objectives>(menu, "Panel_Objectives");
        objectives.icon_Piku_rectTransform = Child(objectives.gameObject, "PikuIcon").AddComponent<RectTransform>();
        objectives.icon_Piku_img = objectives.icon_Piku_rectTransform.gameObject.AddComponent<Image>();
        objectives.icon_flag_rectTransform = Child(objectives.gameObject, "Flag").AddComponent<RectTransform>();
        objectives.icon_flag_img = objectives.icon_flag_rectTransform.gameObject.AddComponent<Image>();
        objectives.flagRotation = objectives.icon_flag_rectTransform.gameObject.AddComponent<UI_ConstantRotation>();
        objectives.flagRotation.rectTransform = objectives.icon_flag_rectTransform;
        objectives.flagRotation.enabled = false;
        // The first point is the current level's scene, so a LevelSpecific must already exist; the
        // second is the title scene.
        objectives.mapPoints = new[] { MapPoint(objectives, LevelSpecific.S.SceneAsset, new Vector2(-300f, 100f)), MapPoint(objectives, SceneAsset(Scene_Title), new Vector2(300f, -100f)) };

        Button mainObjective = MenuButton(objectives, "Main objective", () => { });
        // Selecting the main objective passes capsule index 0 to the panel.
        OnEvent(mainObjective, EventTriggerType.Select, data => objectives.OnCapsuleSelected(0));
        objectives.cell_mainObj = new UI_MenuPanel_Objectives.ObjectiveCell();
        objectives.cell_mainObj.go = mainObjective.gameObject;
        objectives.cell_mainObj.autoText_Title = Label(mainObjective.gameObject, "Title", "MainObjective");
        objectives.cell_mainObj.autoText_Title.TextID = "MainObjective";
        // Without a story manager the description sheet is empty; otherwise it holds each
        // segment's localization id, in segment order.
        string[] segments = MainStory_Manager.S != null ? MainStory_Manager.S.MainStory_Obj.Segments.ConvertAll(s => s.LocalizationID).ToArray() : new string[0];
        objectives.cell_mainObj.autoTexte_Description = Label(mainObjective.gameObject, "Description", segments);
        objectives.toSelectFirst = mainObjective.gameObject;
        // The panel sets itself up before each opening and cleans up through OnClose when
        // disabled.
        objectives.OnPreEnableEvent.AddListener(objectives.Setup);
        objectives.OnDisableEvent.AddListener(objectives.OnClose);
        BackTo(menu, objectives, back);
        return objectives;
    }

    static UI_MenuPanel_Objectives.MapPoint MapPoint(UI_MenuPanel_Objectives objectives, SceneSO scene, Vector2 position)
    {
        UI_MenuPanel_Objectives.MapPoint point = new UI_MenuPanel_Objectives.MapPoint();
        point.scenes = new[] { scene };
        // Each point's child is named after its scene, so the same scene twice would give two
        // children with one name.
        point.point = Child(objectives.gameObject, "Point_" + scene.SceneName).AddComponent<RectTransform>();
        point.point.anchoredPosition = position;
        return point;
    }
}

// The credits scene's opening, as the scene's start event would run it: the credits start rolling.
public class CreditsOpening : MonoBehaviour
{
    /// <summary>
    /// Start runs once the credits root is active, after BuildCredits has wired every field.
    /// </summary>
    void Start()
    {
        GetComponent<Credits>().Launch();
    }
}
