/*
 * Builds the scene objects that story scripts expect around them. Dialogues sets up the level hub,
 * Piku with its action detector and dialogue module, Piku's camera, the sound system, the
 * transition module and a dialogue manager with a speech bubble and a choice bubble. Story seeds a
 * save slot and builds a main story manager with numbered segments. Npc builds a talking NPC, and
 * Face gives it eyes and a mouth. Row builds dialogue rows, while Tap and RunUntil drive input and
 * frames. Most builders keep an object inactive while its fields are wired and switch it on last,
 * so its components wake with everything set.
 */
using Rewired;
using TMPro;
using UnityEngine;

// What the story scenes hold around their scripts: the dialogue manager and its bubbles, the sound
// system, the transition module, Piku's camera, Piku and talking NPCs with a face.
public static class StoryRig
{
    public static Player Pad
    {
        // Rewired player 0; Tap and the talk tests set its buttons and axes directly.
        get { return ReInput.players.GetPlayer(0); }
    }

    // The scene hub, Piku (with its action detector), its camera, the sound system, the transition
    // module and the dialogue manager with its bubbles.
    public static DialogueManager Dialogues()
    {
        // These statics outlive a scene, so they are reset here so that no earlier test leaves a
        // dialogue flag, language listener or common sheet behind.
        GameManager.dialogueIsPlaying = false;
        GameManager.OnLanguageChanged = null;
        GameManager.Common.CommonDialogues = null;
        Pikuniku.Persistence.Settings.S.Language = languageEnum.EN;
        // An existing level hub is reused, so calling this after another rig keeps that rig's
        // Piku.
        LevelSpecific level = LevelSpecific.S != null ? LevelSpecific.S : new GameObject("Level").AddComponent<LevelSpecific>();

        var camGo = new GameObject("PikuCam");
        // The camera object stays inactive; only its fields are used.
        camGo.SetActive(false);
        level.PikuCam = camGo.AddComponent<PikuCamera>();
        level.PikuCam.camComp = camGo.AddComponent<Camera>();
        level.PikuCam.camComp.orthographic = true;

        // Piku is built only when the level has none: its rigidbody and collider sit on a child
        // body, not on the root.
        if (level.Piku == null)
        {
            var root = new GameObject("Piku");
            root.SetActive(false);
            var body = new GameObject("Body");
            body.transform.SetParent(root.transform);
            Piku piku = root.AddComponent<Piku>();
            piku.bodyTransform = body.transform;
            piku.bodyRb = body.AddComponent<Rigidbody2D>();
            piku.bodyCollider = body.AddComponent<CircleCollider2D>();
            level.Piku = piku;
        }
        // The detector and dialogue module are added only when missing, so a second call does not
        // stack duplicates. The module lives on the body and uses the body collider.
        if (level.Piku.actionDetector == null)
        {
            level.Piku.actionDetector = level.Piku.gameObject.AddComponent<ActionDetector>();
            level.Piku.actionDetector.npc = level.Piku;
        }
        if (level.Piku.dialogueModule == null)
        {
            level.Piku.dialogueModule = level.Piku.bodyTransform.gameObject.AddComponent<dialogueModule>();
            level.Piku.dialogueModule.talker = level.Piku;
            level.Piku.dialogueModule.collido = level.Piku.bodyCollider;
        }

        // Each call replaces GameManager.SoundSystem with a new one.
        Sound();

        // The transition module is made only once and its object is never switched on here.
        if (TransitionModule.S == null)
        {
            var transGo = new GameObject("Transition");
            transGo.SetActive(false);
            TransitionModule.S = transGo.AddComponent<TransitionModule>();
        }

        var canvas = new GameObject("Canvas", typeof(RectTransform));
        var go = new GameObject("DialogueManager");
        go.SetActive(false);
        DialogueManager manager = go.AddComponent<DialogueManager>();
        manager.speechBubble = Bubble<SpeechBubble>(canvas);
        manager.choiceBubble = Bubble<ChoiceBubble>(canvas);
        // The speech bubble is handed the choice bubble so that answers can be shown from it.
        manager.speechBubble.ChoiceBubble = manager.choiceBubble;
        manager.dialogueKey = go.AddComponent<DialogueKey>();
        manager.textFX_Wave = go.AddComponent<TextFX_Wave>();
        manager.textFX_Wave.m_TextComponent = manager.speechBubble.text;
        // The wave effect is aimed at the speech text but starts disabled.
        manager.textFX_Wave.enabled = false;
        manager.FontSettings = MenuKit.Fonts();
        go.SetActive(true);
        return manager;
    }

    // The sound system (its object left asleep) with its UI and world voices, the dialogue voice and the world music.
    public static SoundSystem Sound()
    {
        var soundGo = new GameObject("Sound");
        // The sound object is never activated here, so its components only hold references.
        soundGo.SetActive(false);
        GameManager.SoundSystem = soundGo.AddComponent<SoundSystem>();
        GameManager.SoundSystem.UISFX = new GameObject("UISFX");
        GameManager.SoundSystem.worldSFX = new GameObject("WorldSFX");
        GameManager.SoundSystem.AS_DIAL = soundGo.AddComponent<AudioSource>();
        GameManager.SoundSystem.WorldMusic = soundGo.AddComponent<WorldMusic_Manager>();
        return GameManager.SoundSystem;
    }

    // The story's save slot (in the test's own save folder) at this segment, the notifications and the story manager
    // with that many segments.
    public static MainStory_Manager Story(int segment, int segmentCount = 50)
    {
        // The sound system is built only when there is none or it lacks world music, so one made
        // by Dialogues is kept.
        if (GameManager.SoundSystem == null || GameManager.SoundSystem.WorldMusic == null)
        {
            Sound();
        }
        if (LevelSpecific.S == null)
        {
            new GameObject("Level").AddComponent<LevelSpecific>();
        }
        // The slot manager's current slot starts at the given segment, which the story manager
        // reads on start.
        var slots = new GameObject("Slots").AddComponent<Pikuniku.Persistence.SlotManager>();
        slots.currentSlot.MainStoryIndex = segment;
        new GameObject("Notifications").AddComponent<NotificationsManager>();
        var story = ScriptableObject.CreateInstance<MainStory_SO>();
        story.DS = ScriptableObject.CreateInstance<staticDialSO>();
        for (int i = 0; i < segmentCount; i++)
        {
            // Segment i gets name "seg"+i, ID i and key "obj"+i; for example index 2 gives "seg2",
            // 2, "obj2".
            story.Segments.Add(new MainStory_Segment("seg" + i, Color.white) { ID = i, LocalizationID = "obj" + i });
        }
        var go = new GameObject("MainStory");
        go.SetActive(false);
        MainStory_Manager manager = go.AddComponent<MainStory_Manager>();
        manager.MainStory_Obj = story;
        // Set while inactive, so no notification is shown when the manager starts.
        manager.ShowNotificationOnStart = false;
        go.SetActive(true);
        return manager;
    }

    /// <summary>
    /// Bubbles start disabled; background and bubble share one rect, and the phyla and text are
    /// children of it.
    /// </summary>
    static T Bubble<T>(GameObject canvas) where T : SpeechBubble
    {
        var go = new GameObject(typeof(T).Name, typeof(RectTransform));
        go.transform.SetParent(canvas.transform);
        T bubble = go.AddComponent<T>();
        bubble.rectTran = (RectTransform)go.transform;
        bubble.canvasRect = (RectTransform)canvas.transform;
        bubble.backgroundRect = bubble.rectTran;
        bubble.phyla = (RectTransform)new GameObject("Phyla", typeof(RectTransform)).transform;
        bubble.phyla.SetParent(go.transform);
        bubble.text = new GameObject("Text", typeof(RectTransform)).AddComponent<TextMeshProUGUI>();
        bubble.text.transform.SetParent(go.transform);
        bubble.enabled = false;
        return bubble;
    }

    // A talking NPC of the given class standing at x, with its body, an action module, a dialogue
    // module and a face whose eyes and mouth take a mesh of their own per expression.
    public static T Npc<T>(string name, float x, bool active = true) where T : NPC
    {
        var root = new GameObject(name);
        // The root stays inactive until wiring is done; the x position is set on the body, not the
        // root.
        root.SetActive(false);
        var body = new GameObject("Body");
        body.transform.SetParent(root.transform);
        body.transform.position = new Vector3(x, 0f, 0f);
        // The modules come first, so that they start before the NPC adds its own checks to them.
        var actionModule = root.AddComponent<ActionModule>();
        var dialogue = root.AddComponent<dialogueModule>();
        T npc = root.AddComponent<T>();
        npc.bodyTransform = body.transform;
        npc.bodyRb = body.AddComponent<Rigidbody2D>();
        // Zero gravity keeps the body from falling, since nothing is shown here for it to stand
        // on.
        npc.bodyRb.gravityScale = 0f;
        npc.bodyCollider = body.AddComponent<BoxCollider2D>();
        npc.bodyMesh = body.AddComponent<MeshFilter>();
        npc.meshTransform = body.transform;
        npc.bodyRenderer = body.AddComponent<MeshRenderer>();

        npc.actionModule = actionModule;
        npc.dialogueModule = dialogue;
        npc.dialogueModule.actionModule = npc.actionModule;
        npc.dialogueModule.talker = npc;
        npc.dialogueModule.collido = npc.bodyCollider;

        npc.expressionModule = root.AddComponent<ExpressionModule>();
        npc.expressionModule.face = Face(body.transform);
        // With active false the caller can add more parts before waking it.
        root.SetActive(active);
        return npc;
    }

    public static NewFace Face(Transform parent)
    {
        var go = new GameObject("Face");
        // Parenting with worldPositionStays false keeps the face at the parent's origin.
        go.transform.SetParent(parent, false);
        NewFace face = go.AddComponent<NewFace>();
        face.selfTransform = go.transform;
        face.wrapper = new GameObject("Wrapper").transform;
        face.wrapper.SetParent(go.transform, false);
        face.WithMouth = true;

        var eyesGo = new GameObject("Eyes");
        eyesGo.transform.SetParent(face.wrapper, false);
        Eyes eyes = eyesGo.AddComponent<Eyes>();
        eyes.wrapper = eyesGo.transform;
        // Blinking is off so the eye meshes only change with expressions.
        eyes.CanBlink = false;
        eyes.Eyes_Object = ScriptableObject.CreateInstance<EyesAsset>();
        // Each EyesClass field of the asset gets its own mesh named after the field, so which
        // expression is shown can be read from the mesh.
        foreach (var field in typeof(EyesAsset).GetFields())
        {
            if (field.FieldType == typeof(EyesClass))
            {
                ((EyesClass)field.GetValue(eyes.Eyes_Object)).Mesh = new Mesh { name = field.Name };
            }
        }
        eyes.EyeLeft_Filter = new GameObject("EyeL").AddComponent<MeshFilter>();
        eyes.EyeLeft_Renderer = eyes.EyeLeft_Filter.gameObject.AddComponent<MeshRenderer>();
        eyes.EyeLeft_Transform = eyes.EyeLeft_Filter.transform;
        eyes.EyeRight_Filter = new GameObject("EyeR").AddComponent<MeshFilter>();
        eyes.EyeRight_Renderer = eyes.EyeRight_Filter.gameObject.AddComponent<MeshRenderer>();
        eyes.EyeRight_Transform = eyes.EyeRight_Filter.transform;
        eyes.EyeLeft_Transform.SetParent(eyesGo.transform, false);
        eyes.EyeRight_Transform.SetParent(eyesGo.transform, false);
        face.eyes = eyes;

        var mouthGo = new GameObject("Mouth");
        mouthGo.transform.SetParent(face.wrapper, false);
        NewMouth mouth = mouthGo.AddComponent<NewMouth>();
        mouth.wrapper = mouthGo.transform;
        mouth.SMR = mouthGo.AddComponent<SkinnedMeshRenderer>();
        // Blend shape 0 is set to full weight (100).
        mouth.SMR.SetBlendShapeWeight(0, 100f);
        mouth.MouthObject = ScriptableObject.CreateInstance<MouthSO>();
        mouth.MouthObject.MouthNeutral.mesh = new Mesh { name = "MouthNeutral" };
        mouth.MouthObject.MouthHappy.mesh = new Mesh { name = "MouthHappy" };
        mouth.MouthObject.MouthSad.mesh = new Mesh { name = "MouthSad" };
        face.mouth = mouth;
        return face;
    }

    // A dialogue row with these lines (in English) and these answers (answer text, result row ID).
    public static DialObject Row(DialExpression expression, string[] lines, params (string text, string result)[] choices)
    {
        var row = new DialRow { expression = expression };
        var dialLines = new DialLine[lines.Length];
        for (int i = 0; i < lines.Length; i++)
        {
            dialLines[i] = new DialLine { cleanLine = lines[i] };
        }
        // All lines go into one locale entry; each answer becomes a one-line choice pointing at
        // its result row, and no answers give an empty array.
        row.LOCALS = new[] { new DialLocal { LINES = dialLines } };
        row.CHOICES = new DialChoice[choices.Length];
        for (int i = 0; i < choices.Length; i++)
        {
            row.CHOICES[i] = new DialChoice { choiceLines = new[] { choices[i].text }, resultSegment = choices[i].result };
        }
        return new DialObject { row = row };
    }

    // Presses the dialogue button for one frame, then releases it for one.
    public static void Tap(int button = 5)
    {
        // Takes two frames in all: one with the button down and one with it released, so a
        // following press is seen as new.
        Pad.SetButton(button, true);
        EngineLoop.Frame();
        Pad.SetButton(button, false);
        EngineLoop.Frame();
    }

    // Runs frames until the condition holds (at most the given seconds); whether it held.
    public static bool RunUntil(System.Func<bool> condition, float seconds = 5f)
    {
        // At 60 frames a second, 5 s gives 300 frames. The condition is checked before every frame
        // and once more at the end, so it returns true without running a frame when it already
        // holds.
        int frames = Mathf.CeilToInt(seconds * 60f);
        for (int i = 0; i < frames && !condition(); i++)
        {
            EngineLoop.Frame();
        }
        return condition();
    }
}
