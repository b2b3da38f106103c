/*
 * Builds the scene objects that the menu tests share, in code, the way a menu scene would hold
 * them. Sheet, Fonts and Scene create ScriptableObject assets. Label and UILabel wire a text
 * component into a label that reads a static sheet. Rig creates the singletons that menus look up.
 * Panel and Popup return UI pieces with their required fields filled. Label, UILabel and Panel
 * each attach a new object per call, so tests can build as many as they need.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

// Shared scene pieces for the menu tests: text sheets, fonts and labelled texts as a scene would hold them.
public static class MenuKit
{
    /// <summary>
    /// Arguments come in id/text pairs. The loop condition i + 1 &lt; Length drops an unpaired
    /// trailing id, so Sheet("a", "A", "b") yields only "a".
    /// </summary>
    public static staticDialSO Sheet(params string[] idsAndTexts)
    {
        var sheet = ScriptableObject.CreateInstance<staticDialSO>();
        for (int i = 0; i + 1 < idsAndTexts.Length; i += 2)
        {
            // Every one of the eleven segment slots gets the same text, so the label shows that
            // text whichever slot it reads.
            var segments = new string[11];
            for (int l = 0; l < segments.Length; l++)
            {
                segments[l] = idsAndTexts[i + 1];
            }
            // Entries are stored by id through the indexer, so each id maps to its own segment.
            sheet.list[idsAndTexts[i]] = new staticDialSegment(segments, false, InputWorld.Action);
        }
        return sheet;
    }

    /// <summary>
    /// Each call makes a separate settings asset. Its Latin slot holds an empty TMP font asset,
    /// which gives text components a non-null font to apply.
    /// </summary>
    public static FontSettingsSO Fonts()
    {
        var fonts = ScriptableObject.CreateInstance<FontSettingsSO>();
        fonts.Font_Latin.Font = ScriptableObject.CreateInstance<TMP_FontAsset>();
        return fonts;
    }

    /// <summary>
    /// A null parent leaves the label at the scene root. The label reads its sheet statically and
    /// gets its own Fonts() instance.
    /// </summary>
    public static AutoText Label(staticDialSO sheet, Transform parent = null)
    {
        var go = new GameObject("label");
        if (parent != null)
        {
            go.transform.SetParent(parent);
        }
        var text = go.AddComponent<TextMeshPro>();
        var label = go.AddComponent<AutoText>();
        label.text = text;
        label.dialogueSheetType = AutoText.DialSheetType.STATIC;
        label.staticDialSheet = sheet;
        label.fontSettings = Fonts();
        return label;
    }

    // What every menu scene holds: the sound system, the player manager (with its controller applet) and an event system.
    public static void Rig()
    {
        // The SoundSystem's mixer and groups are set in code. Every group points at the same
        // MixerMAIN, so the settings tests read all volume parameters from that one mixer.
        var sound = new GameObject("SoundSystem").AddComponent<SoundSystem>();
        sound.UISFX = new GameObject("UISFX");
        sound.MixerMAIN = new UnityEngine.Audio.AudioMixer();
        sound.MixerSFX = new UnityEngine.Audio.AudioMixerGroup { audioMixer = sound.MixerMAIN };
        sound.MixerMUSIC = new UnityEngine.Audio.AudioMixerGroup { audioMixer = sound.MixerMAIN };
        sound.MixerMUSIC_WORLD = new UnityEngine.Audio.AudioMixerGroup { audioMixer = sound.MixerMAIN };
        sound.MixerMUSIC_FULL = new UnityEngine.Audio.AudioMixerGroup { audioMixer = sound.MixerMAIN };
        var players = new GameObject("PlayerManager").AddComponent<PlayerManager>();
        // The player manager also needs its wfi component set.
        players.wfi = new GameObject("wfi").AddComponent<WaitForInput>();
        new GameObject("EventSystem").AddComponent<EventSystem>();
    }

    /// <summary>
    /// The width becomes the panel's horizontal size, and the height is always 600. The panel tests
    /// expect a slide in or out to start or end at plus or minus this width, which is 800 by
    /// default.
    /// </summary>
    public static T Panel<T>(UI_PauseMenu manager, string name, float width = 800f) where T : UI_MenuPanel
    {
        var go = new GameObject(name, typeof(RectTransform));
        var panel = go.AddComponent<T>();
        panel.manager = manager;
        panel.FullGameObject = go;
        panel.selfRect = (RectTransform)go.transform;
        panel.selfRect.sizeDelta = new Vector2(width, 600f);
        panel.selfCanvas = go.AddComponent<Canvas>();
        // The canvas starts disabled, so the panel stays hidden until the menu shows it.
        panel.selfCanvas.enabled = false;
        panel.canvasGroup = go.AddComponent<CanvasGroup>();
        // This child is the object the menu selects when the panel becomes current.
        panel.toSelectFirst = new GameObject(name + "_first");
        panel.toSelectFirst.transform.SetParent(go.transform);
        return panel;
    }

    /// <summary>
    /// This is the UGUI counterpart of Label: a RectTransform object with a TextMeshProUGUI text
    /// that reads the sheet statically.
    /// </summary>
    public static AutoText_UI UILabel(staticDialSO sheet, Transform parent = null)
    {
        var go = new GameObject("uiLabel", typeof(RectTransform));
        if (parent != null)
        {
            go.transform.SetParent(parent);
        }
        var label = go.AddComponent<AutoText_UI>();
        label.text = go.AddComponent<TextMeshProUGUI>();
        label.dialogueSheetType = AutoText_UI.DialSheetType.STATIC;
        label.staticDialSheet = sheet;
        label.fontSettings = Fonts();
        return label;
    }

    /// <summary>
    /// A scene asset that carries only its name, which map points and scene loads match on.
    /// </summary>
    public static SceneSO Scene(string name)
    {
        var scene = ScriptableObject.CreateInstance<SceneSO>();
        scene.SceneName = name;
        return scene;
    }

    // A yes/no popup with its window and two buttons, woken once its fields are set, as a scene's would be.
    public static UI_PauseMenu_Popup Popup()
    {
        var go = new GameObject("popup", typeof(RectTransform));
        // Components added to an inactive object do not run Awake. The popup's fields are
        // therefore filled in before it wakes.
        go.SetActive(false);
        var popup = go.AddComponent<UI_PauseMenu_Popup>();
        popup.selfCanvas = go.AddComponent<Canvas>();
        popup.selfCanvas.enabled = false;
        popup.rect_window = (RectTransform)new GameObject("window", typeof(RectTransform)).transform;
        popup.button_yes = new GameObject("yes", typeof(RectTransform)).AddComponent<UnityEngine.UI.Button>();
        popup.button_no = new GameObject("no", typeof(RectTransform)).AddComponent<UnityEngine.UI.Button>();
        // Activating the object here runs the popup's Awake with every field already set.
        go.SetActive(true);
        return popup;
    }
}
