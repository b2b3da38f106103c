// The story's opening scenes: the prologue (Event_Prologue and its sequences, whose clip events the host sends as
// the engine plays them) and Intro (the story scene with the ghost's tutorial, Event_Intro_GhostTutorial).
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Pikuniku.Event;

public static partial class Program
{
    const string Scene_Prologue = "Prologue";

    // The prologue: a text window that types each dialogue part out, and two sequences whose clip events say the
    // parts, start the music, go on to the next sequence and at last load the first story scene.
    static void BuildPrologue()
    {
        GameObject root = new GameObject("Prologue");
        Event_Prologue prologue = root.AddComponent<Event_Prologue>();
        GameObject canvas = Child(root, "Canvas");
        canvas.AddComponent<RectTransform>();
        canvas.AddComponent<Canvas>();
        prologue.textContainer = Child(canvas, "Text").AddComponent<TextMeshProUGUI>();
        prologue.InputImg = Child(canvas, "InputImage").AddComponent<Image>();
        prologue.fontSettings = Fonts();
        prologue.FirstScene = SceneAsset(Scene_FirstStory);
        prologue.dialogueSheet = DialogueSheet("prologue_1", "prologue_2", "prologue_3");
        prologue.dialogueParts = new Event_Prologue.DialoguePart[3];
        for (int i = 0; i < prologue.dialogueParts.Length; i++)
        {
            prologue.dialogueParts[i] = new Event_Prologue.DialoguePart();
            prologue.dialogueParts[i].TextID = "prologue_" + (i + 1);
        }
        prologue.musicSource = Child(root, "Music").AddComponent<WorldMusic_Source>();
        prologue.musicSource.AS = prologue.musicSource.gameObject.AddComponent<AudioSource>();
        prologue.audio_Explosion = Child(root, "Explosion").AddComponent<AudioSource>();
        prologue.audio_Airhorn = Child(root, "Airhorn").AddComponent<AudioSource>();
        prologue.audio_Jingle = Child(root, "Jingle").AddComponent<AudioSource>();

        Animator first = Child(root, "Sequence1").AddComponent<Animator>();
        Animator second = Child(root, "Sequence2").AddComponent<Animator>();
        prologue.Sequences = new[] { first, second };
        ClipEvents(first)
            .At(0f, prologue.LaunchMusic)
            .At(1f, () => prologue.WaitForDialogue(0, first))
            .At(1.1f, () => prologue.WaitForDialogue(1, first))
            .At(1.2f, () => prologue.PlayAnotherSequence(1));
        ClipEvents(second)
            .At(0.1f, () => prologue.WaitForDialogue(2, second))
            .At(0.2f, prologue.StopMusic)
            .At(0.3f, prologue.EndIt);

        HostWatch.Add(root, "prologue", () => prologue.textContainer.text);
    }

    // Intro: the story scene with the ghost who teaches Piku to walk and kick, the rock to break, the places the
    // ghost goes to, the three triggers on the way, the dialogue bubbles and the objective notice.
    static void BuildIntro()
    {
        LevelSpecific level = BuildStoryScene();
        Piku piku = level.Piku;
        level.SceneDialogues = DialogueSheet("ghost1", "ghost2", "ghost3", "ghostReminder", "ghost_RockBreak", "ghost_afterRock", "ghost_GroundBreak", "ghost_End");
        MainStory_SO story = level.GetComponent<MainStory_Manager>().MainStory_Obj;
        story.Segments.Add(new MainStory_Segment("Ghost in range", Color.white));
        story.DS = TextSheet("MainObjective", "objective_wakeUp", "objective_followGhost");
        story.Segments[0].LocalizationID = "objective_wakeUp";
        story.Segments[1].LocalizationID = "objective_followGhost";

        // The key shown over what Piku can talk to is left out of this scene.
        piku.actionDetector.ShouldHaveTrackUI = false;
        HostGround ground = piku.gameObject.AddComponent<HostGround>();
        ground.body = piku.bodyRb;
        ground.collido = piku.bodyCollider;
        SpeechBubble bubble = BuildDialogues();
        NotificationUI notice = BuildNotice();

        GameObject root = new GameObject("Event_Intro_GhostTutorial");
        Event_Intro_GhostTutorial tutorial = root.AddComponent<Event_Intro_GhostTutorial>();
        tutorial.piku = piku;
        tutorial.ghost = BuildGhost(new Vector2(5f, 0f));
        HostTrigger reach = tutorial.ghost.gameObject.AddComponent<HostTrigger>();
        reach.self = tutorial.ghost.actionModule.TriggerCollider;
        reach.other = piku.actionDetector.collido;
        tutorial.PikuStartPosition = Place(root, "PikuStartPosition", 0f);
        tutorial.Ghost_AfterMovePosition = Place(root, "Ghost_AfterMovePosition", 14f);
        tutorial.Ghost_BreakRockPosition = Place(root, "Ghost_BreakRockPosition", 43.5f);
        tutorial.Ghost_BreakGroundPosition = Place(root, "Ghost_BreakGroundPosition", 66f);
        tutorial.Ghost_EndPosition = Place(root, "Ghost_EndPosition", 92f);
        tutorial.Trigger_Ghost1 = Trigger(root, "Trigger_Ghost1", 12f);
        tutorial.Trigger_BeforeEnd = Trigger(root, "Trigger_BeforeEnd", 70f);
        tutorial.Trigger_End = Trigger(root, "Trigger_End", 90f);
        tutorial.ghost_vd = tutorial.ghost.bodyRenderer.gameObject.AddComponent<VisibilityDetector>();
        tutorial.ghost.bodyRenderer.gameObject.AddComponent<HostVisibility>().rendo = tutorial.ghost.bodyRenderer;
        tutorial.breakRock = BuildRock(piku, new Vector2(41.5f, 0.75f));

        HostWatch.Add(root, "story", () => "segment " + MainStory_Manager.S.CurrentSegment);
        HostWatch.Add(root, "objective", () => notice.enabled ? notice.le_title.text + ": " + notice.le_description.text : null);
        HostWatch.Add(root, "piku", () => piku.ForceRoll ? "rolled up, held still" : "free to walk");
        HostWatch.Add(root, "say", () => bubble.target != null ? bubble.target.talker.name + ": " + bubble.text.text : null);
        HostWatch.Add(root, "ghost", () => !tutorial.ghost.gameObject.activeInHierarchy ? "gone" : tutorial.ghost_vd.isVisible ? "in view" : "out of view");
        HostWatch.Add(root, "rock", () => tutorial.breakRock.isDestroyed ? "broken" : "kicked " + tutorial.breakRock.kickCount + " times");
    }

    // The dialogue manager with its speech and choice bubbles on a canvas.
    static SpeechBubble BuildDialogues()
    {
        GameObject canvas = new GameObject("DialogueCanvas");
        canvas.AddComponent<RectTransform>().sizeDelta = new Vector2(1920f, 1080f);
        canvas.AddComponent<Canvas>();
        GameObject go = new GameObject("DialogueManager");
        DialogueManager manager = go.AddComponent<DialogueManager>();
        manager.speechBubble = Bubble<SpeechBubble>(canvas);
        manager.choiceBubble = Bubble<ChoiceBubble>(canvas);
        manager.speechBubble.ChoiceBubble = manager.choiceBubble;
        manager.dialogueKey = go.AddComponent<DialogueKey>();
        manager.dialogueKey.keyImage = Child(canvas, "DialogueKey").AddComponent<Image>();
        manager.textFX_Wave = go.AddComponent<TextFX_Wave>();
        manager.textFX_Wave.m_TextComponent = manager.speechBubble.text;
        manager.textFX_Wave.enabled = false;
        manager.FontSettings = Fonts();
        return manager.speechBubble;
    }

    static T Bubble<T>(GameObject canvas) where T : SpeechBubble
    {
        GameObject go = Child(canvas, typeof(T).Name);
        T bubble = go.AddComponent<T>();
        bubble.rectTran = go.AddComponent<RectTransform>();
        bubble.canvasRect = canvas.GetComponent<RectTransform>();
        bubble.backgroundRect = bubble.rectTran;
        bubble.phyla = Child(go, "Phyla").AddComponent<RectTransform>();
        bubble.text = Child(go, "Text").AddComponent<TextMeshProUGUI>();
        bubble.enabled = false;
        return bubble;
    }

    // The corner notice that tells each new objective.
    static NotificationUI BuildNotice()
    {
        GameObject canvas = new GameObject("NoticeCanvas");
        canvas.AddComponent<RectTransform>();
        canvas.AddComponent<Canvas>();
        GameObject go = Child(canvas, "Notification");
        NotificationUI notice = go.AddComponent<NotificationUI>();
        notice.enabled = false;
        notice.rect_background = go.AddComponent<RectTransform>();
        notice.img_background = go.AddComponent<Image>();
        notice.autoTitle = Child(go, "Title").AddComponent<AutoText_UI>();
        notice.autoText = Child(go, "Description").AddComponent<AutoText_UI>();
        foreach (AutoText_UI autoText in new[] { notice.autoTitle, notice.autoText })
        {
            autoText.gameObject.AddComponent<RectTransform>();
            autoText.text = autoText.gameObject.AddComponent<TextMeshProUGUI>();
            autoText.fontSettings = Fonts();
        }
        notice.rect_title = (RectTransform)notice.autoTitle.transform;
        notice.rect_description = (RectTransform)notice.autoText.transform;
        notice.le_title = notice.autoTitle.text;
        notice.le_description = notice.autoText.text;
        new GameObject("NotificationsManager").AddComponent<NotificationsManager>().notificationUI = notice;
        return notice;
    }

    // The ghost: a floating body that fades, with the modules it talks and looks with, and a face.
    static Ghost BuildGhost(Vector2 position)
    {
        GameObject root = new GameObject("Ghost");
        root.layer = LayerMask.NameToLayer("NPC");
        ActionModule actionModule = root.AddComponent<ActionModule>();
        actionModule.ActionType = ActionTypeEnum.DIALOGUE;
        actionModule.TriggerCollider = root.AddComponent<CircleCollider2D>();
        actionModule.TriggerCollider.isTrigger = true;
        actionModule.TriggerCollider.radius = 2.5f;
        dialogueModule talk = root.AddComponent<dialogueModule>();
        Ghost ghost = root.AddComponent<Ghost>();
        ghost.behaviourState = NPC.behaviourEnum.None;
        ghost.floatHeight = 2f;
        root.transform.position = position + Vector2.up * ghost.floatHeight;
        ghost.bodyRb = root.AddComponent<Rigidbody2D>();
        ghost.bodyRb.gravityScale = 0f;
        ghost.bodyCollider = root.AddComponent<BoxCollider2D>();
        ghost.actionModule = actionModule;
        ghost.dialogueModule = talk;
        talk.actionModule = actionModule;
        talk.talker = ghost;
        talk.collido = ghost.bodyCollider;

        GameObject body = Child(root, "Body");
        ghost.bodyTransform = body.transform;
        BodyMesh(ghost, body, 1.5f);
        ghost.SMR = body.AddComponent<SkinnedMeshRenderer>();
        ghost.expressionModule = root.AddComponent<ExpressionModule>();
        NewFace face = Child(body, "Face").AddComponent<NewFace>();
        face.selfTransform = face.transform;
        Blank(face, "wrapper");
        face.eyes = Child(face.wrapper.gameObject, "Eyes").AddComponent<Eyes>();
        face.eyes.wrapper = face.eyes.transform;
        face.eyes.Eyes_Object = ScriptableObject.CreateInstance<EyesAsset>();
        Blank(face.eyes, "EyeLeft_Filter", "EyeLeft_Renderer", "EyeLeft_Transform", "EyeRight_Filter", "EyeRight_Renderer", "EyeRight_Transform");
        ghost.expressionModule.face = face;
        return ghost;
    }

    // The rock that breaks at the second kick.
    static BreakableRock BuildRock(Piku piku, Vector2 position)
    {
        GameObject go = new GameObject("BreakableRock");
        go.layer = LayerMask.NameToLayer("RigidbodyWalkable");
        go.transform.position = position;
        Rigidbody2D body = go.AddComponent<Rigidbody2D>();
        body.bodyType = RigidbodyType2D.Static;
        KickModule km = go.AddComponent<KickModule>();
        km.selfTransform = go.transform;
        km.rb = body;
        km.moduleCollider = go.AddComponent<CircleCollider2D>();
        km.moduleCollider.radius = 0.75f;
        km.ShouldAddForce = false;
        BreakableRock rock = go.AddComponent<BreakableRock>();
        rock.km = km;
        rock.collido = km.moduleCollider;
        GameObject mesh = Child(go, "Mesh");
        rock.meshTransform = mesh.transform;
        rock.meshFilter = mesh.AddComponent<MeshFilter>();
        rock.meshRenderer = mesh.AddComponent<MeshRenderer>();
        rock.meshes = new[] { Quad(1.5f), Quad(1.4f) };
        rock.meshFilter.sharedMesh = rock.meshes[0];
        Blank(rock, "particles", "kickParticles_Transform", "kickParticles", "particles_exploded");
        HostTrigger touch = go.AddComponent<HostTrigger>();
        touch.self = km.moduleCollider;
        touch.other = piku.kickDetector.collido;
        return rock;
    }

    static Transform Place(GameObject parent, string name, float x)
    {
        Transform place = Child(parent, name).transform;
        place.position = new Vector3(x, 0f, 0f);
        return place;
    }

    static EventTrigger Trigger(GameObject parent, string name, float x)
    {
        EventTrigger trigger = Child(parent, name).AddComponent<EventTrigger>();
        trigger.transform.position = new Vector3(x, 2f, 0f);
        trigger.size = new Vector2(4f, 8f);
        return trigger;
    }

    // A blank dialogue sheet: each row says one line, its own id, in every language.
    static dialogueSO DialogueSheet(params string[] ids)
    {
        dialogueSO sheet = ScriptableObject.CreateInstance<dialogueSO>();
        foreach (string id in ids)
        {
            DialLine line = new DialLine();
            line.cleanLine = id;
            DialLocal local = new DialLocal();
            local.LINES = new[] { line };
            DialObject dialObject = new DialObject();
            dialObject.row = new DialRow();
            dialObject.row.LOCALS = new[] { local };
            sheet.list[id] = dialObject;
        }
        return sheet;
    }

    static HostClipEvents ClipEvents(Animator animator)
    {
        HostClipEvents clip = animator.gameObject.AddComponent<HostClipEvents>();
        clip.animator = animator;
        clip.stateHash = Animator.StringToHash("MainSequence");
        return clip;
    }

    // A line on the console between the game's log lines.
    public static void Tell(string line)
    {
        FlushLog();
        Console.WriteLine(line);
    }
}

// The engine's part for an animator's clip: once the animator plays the clip's state, the clip's events are sent at
// their times, the clip's time running with the animator's speed (so not at all while its speed is 0).
public class HostClipEvents : MonoBehaviour
{
    public Animator animator;
    public int stateHash;
    private readonly List<float> times = new List<float>();
    private readonly List<Action> events = new List<Action>();
    private float time;
    private int next;

    public HostClipEvents At(float at, Action clipEvent)
    {
        times.Add(at);
        events.Add(clipEvent);
        return this;
    }

    void Update()
    {
        if (animator.GetCurrentAnimatorStateInfo(0).shortNameHash != stateHash)
        {
            return;
        }
        time += Time.deltaTime * animator.speed;
        while (next < events.Count && times[next] <= time && animator.speed != 0f)
        {
            events[next++]();
        }
    }
}

// The engine's visibility messages for a renderer: OnBecameVisible / OnBecameInvisible to its object when its bounds
// come into or leave the view of the scene's camera.
public class HostVisibility : MonoBehaviour
{
    public Renderer rendo;

    void LateUpdate()
    {
        Camera cam = LevelSpecific.S.PikuCam.camComp;
        Bounds bounds = rendo.bounds;
        Vector3 min = cam.WorldToViewportPoint(bounds.min);
        Vector3 max = cam.WorldToViewportPoint(bounds.max);
        bool visible = rendo.enabled && max.x > 0f && min.x < 1f && max.y > 0f && min.y < 1f;
        if (visible != rendo.isVisible)
        {
            rendo.isVisible = visible;
            SendMessage(visible ? "OnBecameVisible" : "OnBecameInvisible", SendMessageOptions.DontRequireReceiver);
        }
    }
}

// The engine's trigger messages: OnTriggerEnter2D / OnTriggerExit2D to this object, with the other collider, when the
// two colliders start or stop touching.
public class HostTrigger : MonoBehaviour
{
    public Collider2D self;
    public Collider2D other;
    private bool touching;

    void FixedUpdate()
    {
        bool now = self.IsTouching(other);
        if (now != touching)
        {
            touching = now;
            SendMessage(now ? "OnTriggerEnter2D" : "OnTriggerExit2D", other, SendMessageOptions.DontRequireReceiver);
        }
    }
}

// What the screen shows, told on the console: a watched value, each time it changes to something to show.
public class HostWatch : MonoBehaviour
{
    private string label;
    private Func<string> read;
    private string shown;

    public static void Add(GameObject go, string label, Func<string> read)
    {
        HostWatch watch = go.AddComponent<HostWatch>();
        watch.label = label;
        watch.read = read;
    }

    void LateUpdate()
    {
        string now = read();
        if (now != shown)
        {
            shown = now;
            if (!string.IsNullOrEmpty(now))
            {
                Program.Tell("[" + label + "] " + now);
            }
        }
    }
}

// The engine's contact of a body with the ground under it, as the stand-in solves no collisions: the body rests on
// the ground's top instead of sinking into it (a rolling Piku, whose legs don't hold it up).
public class HostGround : MonoBehaviour
{
    public Rigidbody2D body;
    public Collider2D collido;

    void FixedUpdate()
    {
        RaycastHit2D hit = Physics2D.Raycast(body.position, Vector2.down, Mathf.Infinity, LayerMask.GetMask("Ground"));
        float sink = hit.collider != null ? hit.point.y - collido.bounds.min.y : 0f;
        if (sink > 0f)
        {
            body.position += Vector2.up * sink;
            body.velocity = new Vector2(body.velocity.x, Mathf.Max(body.velocity.y, 0f));
        }
    }
}
