/*
 * Builds, in code, the scene parts that these tests need. Scene and Services create each singleton
 * only when its S is null, so every helper can call them again. Legged assembles a body with a
 * rigidbody, a mesh and two legs, and Build and Villager add the detectors or talk modules each
 * character type uses. Objects are kept inactive while their fields are filled, so Awake and
 * OnEnable see complete data. Hold sets player 0's input for the frame that follows.
 */
using Rewired;
using UnityEngine;

// Builds what a story scene holds for a walking Piku: the scene singletons, a ground box and a
// two-legged body with its modules, set up as the scene prefab would set them.
public static class PikuRig
{
    /// <summary>
    /// Build stands characters on a ground box whose top is at this height.
    /// </summary>
    public const float GroundTop = 0f;

    // LevelSpecific, PlayerManager, TransitionModule, ScreenEffects and SoundSystem (each sets its S in Awake),
    // and a single-player PikuCamera as LevelSpecific.S.PikuCam.
    public static LevelSpecific Scene()
    {
        // Each check reuses an existing singleton, so repeated calls in one test share a single
        // scene.
        if (LevelSpecific.S == null)
        {
            new GameObject("LevelSpecific").AddComponent<LevelSpecific>();
        }
        if (PlayerManager.S == null)
        {
            new GameObject("PlayerManager").AddComponent<PlayerManager>();
        }
        Services();
        if (LevelSpecific.S.PikuCam == null)
        {
            var camGo = new GameObject("PikuCamera");
            // The camera stays inactive while it is set up, so it wakes already set to
            // orthographic, size 9 and no world bounds.
            camGo.SetActive(false);
            var camera = camGo.AddComponent<Camera>();
            camera.orthographic = true;
            camera.orthographicSize = 9f;
            var pikuCam = camGo.AddComponent<PikuCamera_SinglePlayer>();
            pikuCam.useWorldBounds = false;
            camGo.SetActive(true);
            LevelSpecific.S.PikuCam = pikuCam;
        }
        return LevelSpecific.S;
    }

    // TransitionModule, ScreenEffects and SoundSystem (with its world and UI voices), each made once.
    public static void Services()
    {
        if (TransitionModule.S == null)
        {
            new GameObject("TransitionModule").AddComponent<TransitionModule>();
        }
        if (ScreenEffects.S == null)
        {
            new GameObject("ScreenEffects").AddComponent<ScreenEffects>();
        }
        if (GameManager.SoundSystem == null)
        {
            var soundGo = new GameObject("SoundSystem");
            // The sound system wakes only after its world and UI voice objects are attached.
            soundGo.SetActive(false);
            var sound = soundGo.AddComponent<SoundSystem>();
            sound.worldSFX = new GameObject("WorldSFX");
            sound.worldSFX.transform.SetParent(soundGo.transform);
            sound.UISFX = new GameObject("UISFX");
            sound.UISFX.transform.SetParent(soundGo.transform);
            soundGo.SetActive(true);
        }
    }

    // A box on layer Ground whose top is at y = top.
    public static BoxCollider2D Ground(float top = GroundTop, float centerX = 0f, float width = 200f)
    {
        var go = new GameObject("Ground");
        go.layer = LayerMask.NameToLayer("Ground");
        // A box 2 high centred 1 below top; with top 0 it spans y from -2 to 0.
        go.transform.position = new Vector3(centerX, top - 1f, 0f);
        var box = go.AddComponent<BoxCollider2D>();
        box.size = new Vector2(width, 2f);
        return box;
    }

    // The player's Piku standing on a ground at y 0, driven by player 0's input, registered as LevelSpecific.S.Piku.
    public static Piku Build(float x = 0f, bool withGround = true)
    {
        Scene();
        if (withGround)
        {
            Ground();
        }
        // The hips sit 1.6 above the ground, and the feet hang 1.3 below them, 0.3 above the
        // ground.
        var piku = Legged<Piku>("Piku", new Vector2(x, GroundTop + 1.6f), "Player");
        piku.allowVibrations = false;
        piku.behaviourState = NPC.behaviourEnum.PlayerInput;
        piku.movementOnStart = NPC.movementEnum.Walk;

        var kickGo = new GameObject("KickDetector");
        kickGo.transform.SetParent(piku.bodyTransform, false);
        piku.kickDetector = kickGo.AddComponent<KickDetector>();
        piku.kickDetector.npc = piku;
        piku.kickDetector.collido = kickGo.AddComponent<CircleCollider2D>();
        piku.kickDetector.collido.isTrigger = true;
        // Detector radii: kick 2.5, action 2 and hook 9. The hook detector starts disabled, and
        // its script is given no reference to its circle.
        piku.kickDetector.collido.radius = 2.5f;

        var actionGo = new GameObject("ActionDetector");
        actionGo.transform.SetParent(piku.bodyTransform, false);
        piku.actionDetector = actionGo.AddComponent<ActionDetector>();
        piku.actionDetector.npc = piku;
        var actionCircle = actionGo.AddComponent<CircleCollider2D>();
        actionCircle.isTrigger = true;
        actionCircle.radius = 2f;
        piku.actionDetector.collido = actionCircle;
        piku.actionDetector.ShouldHaveTrackUI = false;

        var hookGo = new GameObject("HookDetector");
        hookGo.transform.SetParent(piku.bodyTransform, false);
        piku.hookDetector = hookGo.AddComponent<HookDetector>();
        piku.hookDetector.piku = piku;
        var hookCircle = hookGo.AddComponent<CircleCollider2D>();
        hookCircle.isTrigger = true;
        hookCircle.radius = 9f;
        piku.hookDetector.enabled = false;

        piku.KillParticles = piku.bodyTransform.gameObject.AddComponent<ParticleSystem>();
        piku.KillMaterial = new Material(Shader.Find("Standard"));
        piku.PersonnalCamera = LevelSpecific.S.PikuCam;
        ((PikuCamera_SinglePlayer)LevelSpecific.S.PikuCam).TargetToFollow = piku.bodyTransform;
        LevelSpecific.S.Piku = piku;
        return piku;
    }

    // A villager standing on the ground at x, with the dialogue and action modules its Start hooks into.
    public static Villager Villager(float x = 0f)
    {
        Scene();
        var villager = Legged<Villager>("Villager", new Vector2(x, GroundTop + 1.6f), "NPC");
        // The root is deactivated again while the talk modules are added. The dialogue module
        // reuses the body collider, and its action module also serves as villager.actionModule.
        villager.gameObject.SetActive(false);
        villager.movementOnStart = NPC.movementEnum.Walk;
        villager.behaviourState = NPC.behaviourEnum.StickToPos;
        var talkGo = new GameObject("Talk");
        talkGo.transform.SetParent(villager.bodyTransform, false);
        villager.dialogueModule = talkGo.AddComponent<dialogueModule>();
        villager.dialogueModule.talker = villager;
        villager.dialogueModule.collido = villager.bodyCollider;
        villager.dialogueModule.actionModule = talkGo.AddComponent<ActionModule>();
        villager.actionModule = villager.dialogueModule.actionModule;
        villager.gameObject.SetActive(true);
        return villager;
    }

    // A two-legged character (Piku, Villager, ...) with its body on the given layer, hips at bodyPosition.
    public static T Legged<T>(string name, Vector2 bodyPosition, string layer) where T : TwoLeggedNPC
    {
        var root = new GameObject(name);
        // The root stays inactive until the end, so T's Awake runs only after the body, mesh and
        // legs are assigned.
        root.SetActive(false);

        var body = new GameObject("Body");
        body.layer = LayerMask.NameToLayer(layer);
        body.transform.SetParent(root.transform);
        body.transform.position = bodyPosition;
        var rb = body.AddComponent<Rigidbody2D>();
        var circle = body.AddComponent<CircleCollider2D>();
        circle.radius = 0.5f;

        var meshGo = new GameObject("Mesh");
        meshGo.transform.SetParent(body.transform, false);
        var meshFilter = meshGo.AddComponent<MeshFilter>();
        meshFilter.sharedMesh = new Mesh();
        var renderer = meshGo.AddComponent<MeshRenderer>();
        renderer.sharedMaterial = new Material(Shader.Find("Standard"));
        var juicer = meshGo.AddComponent<AutoJuicer>();

        var npc = root.AddComponent<T>();
        npc.bodyRb = rb;
        npc.bodyCollider = circle;
        npc.bodyTransform = body.transform;
        npc.meshTransform = meshGo.transform;
        npc.bodyMesh = meshFilter;
        npc.bodyRenderer = renderer;
        npc.autoJuicer = juicer;
        npc.height = 1.1f;

        var legsGo = new GameObject("Legs");
        legsGo.transform.SetParent(body.transform, false);
        var legSystem = legsGo.AddComponent<LegSystem>();
        legSystem.selfTransform = legsGo.transform;
        legSystem.npc = npc;
        // Two legs 0.2 to either side of the hips share the body's material.
        legSystem.legs = new[] { MakeLeg(legSystem, -0.2f, renderer.sharedMaterial), MakeLeg(legSystem, 0.2f, renderer.sharedMaterial) };
        npc.legSystem = legSystem;

        root.SetActive(true);
        return npc;
    }

    private static Leg MakeLeg(LegSystem legSystem, float offsetX, Material material)
    {
        var go = new GameObject("Leg");
        go.transform.SetParent(legSystem.transform, false);
        var leg = go.AddComponent<Leg>();
        leg.legSystem = legSystem;
        leg.selfTransform = go.transform;
        leg.meshFilter = go.AddComponent<MeshFilter>();
        leg.meshRenderer = go.AddComponent<MeshRenderer>();
        leg.meshRenderer.sharedMaterial = material;
        leg.material = material;
        leg.height = 1f;
        leg.width = 0.15f;
        leg.orientation = 1;

        // Each leg hangs below the hips: base at -0.3, knee at -0.8 and foot at -1.3. The base is
        // kinematic, and the foot is a gravity-free rigidbody.
        leg.baseTransform = Child(go.transform, "Base", new Vector2(offsetX, -0.3f));
        leg.baseRb = leg.baseTransform.gameObject.AddComponent<Rigidbody2D>();
        leg.baseRb.bodyType = RigidbodyType2D.Kinematic;
        leg.kneeTransform = Child(go.transform, "Knee", new Vector2(offsetX, -0.8f));
        leg.kneeLineTransform = Child(leg.kneeTransform, "KneeLine", Vector2.zero);
        leg.footTransform = Child(go.transform, "Foot", new Vector2(offsetX, -1.3f));
        leg.footRb = leg.footTransform.gameObject.AddComponent<Rigidbody2D>();
        leg.footRb.gravityScale = 0f;
        leg.footLineTransform = Child(leg.footTransform, "FootLine", Vector2.zero);
        leg.toesTransform = Child(leg.footTransform, "Toes", new Vector2(0.15f, 0f));
        leg.toesLineTransform = Child(leg.toesTransform, "ToesLine", Vector2.zero);
        // The knee and foot starting positions are stored as the leg's rest pose.
        leg.kneePosOnStart = leg.kneeTransform.localPosition;
        leg.footPosOnStart = leg.footTransform.localPosition;
        return leg;
    }

    /// <summary>
    /// Creates a named child at a local position, keeping the parent's space.
    /// </summary>
    private static Transform Child(Transform parent, string name, Vector2 localPosition)
    {
        var t = new GameObject(name).transform;
        t.SetParent(parent, false);
        t.localPosition = localPosition;
        return t;
    }

    // Player 0's controls, as Rewired would report them this frame.
    public static void Hold(float axis, bool jump = false, bool kick = false)
    {
        // Axis 0 is horizontal movement, button 1 jump and button 3 kick. The values stay set
        // until the next Hold call, so a held button must be released explicitly.
        Player player = ReInput.players.GetPlayer(0);
        player.SetAxis(0, axis);
        player.SetButton(1, jump);
        player.SetButton(3, kick);
    }
}
