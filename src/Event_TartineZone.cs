/*
 * Runs the scripted escape from a giant toast as a single coroutine. It has four similar stages.
 * In each stage Piku walks into a trigger, a door closes behind Piku, Piku and the toast lock
 * eyes, the stage's camera bounds take over, and a dialogue plays. After that the toast moves on
 * to its next position and the player gets control back. After the last dialogue the coroutine
 * waits for the kick handler to set a shared flag. It then plays the collapse effects, fades in a
 * white panel, completes the quest and achievement, and moves to the forest scene.
 */
using System.Collections;
using Pikuniku;
using Pikuniku.Achievements;
using Pikuniku.Event;
using Pikuniku.Quest;
using Pikuniku.Rumble;
using UnityEngine;

public class Event_TartineZone : EventScript
{
    public QuestObject questObject;
    public Quest quest;
    public Piku piku;
    public GiantToast giantToast;
    public Transform Pos_StartPos;
    public CamBounds CamBounds_Start;
    public Transform Pos_SecondPos;
    public CamBounds CamBounds_SecondPos;
    public EventTrigger Trigger_SecondTrigger;
    public Transform Pos_ThirdPos;
    public CamBounds CamBounds_ThirdPos;
    public EventTrigger Trigger_ThirdPos;
    public Transform Pos_FinalPos;
    public EventTrigger Trigger_FinalPos;
    public CamBounds CamBounds_FinalPos;

    public KickModule km_prise;
    public Rigidbody2D rb_prise;
    public ParticleSystem particles_prise;
    public ParticleSystem particles_roof;

    public FollowToast_Manager followToastManager;

    public SwipeDoor Door_SecondPart;
    public SwipeDoor Door_ThirdPart;
    public SwipeDoor Door_FinalPart;
    public MeshRenderer renderer_whitePanel;
    /// <summary>
    /// Per-instance material of the white panel, whose alpha is animated by the ending fade.
    /// </summary>
    private Material whiteMat;

    static readonly dialogueSegment dial_Start = new dialogueSegment("toastZone1", dialogueType.SceneSpecific);
    static readonly dialogueSegment dial_Second = new dialogueSegment("toastZone2", dialogueType.SceneSpecific);
    static readonly dialogueSegment dial_Third = new dialogueSegment("toastZone3", dialogueType.SceneSpecific);
    static readonly dialogueSegment dial_FinalPart = new dialogueSegment("toastZone4", dialogueType.SceneSpecific);
    static readonly dialogueSegment dial_Ending = new dialogueSegment("toastZone5", dialogueType.SceneSpecific);
    static readonly dialogueSegment dial_finalScream = new dialogueSegment("toastZone6", dialogueType.SceneSpecific);

    public SceneSO Scene_Forest;

    public SFX_Object SFX_Unplug;
    public SFX_Object SFX_Rumble;
    public SFX_Object SFX_Death;

    public RumbleAsset rumble_OnDeath;

    /// <summary>
    /// Written only by OnPriseKicked and polled each frame by EventsCoroutine, this is the one link
    /// between the kick and the ending.
    /// </summary>
    private bool hasKickedPrise = false;

    /// <summary>
    /// Working copy of the panel colour: its alpha is set to 0 in Start and raised to 1 during the
    /// ending.
    /// </summary>
    private Color whiteColor = Color.white;

    public override void Start()
    {
        base.Start();
        // Reading material gives a material instance, and assigning it back as sharedMaterial
        // keeps the renderer on that same instance, so later colour writes reach what is drawn.
        whiteMat = renderer_whitePanel.material;
        renderer_whitePanel.sharedMaterial = whiteMat;
        whiteColor = whiteMat.color;
        whiteColor.a = 0;
        whiteMat.color = whiteColor;
        // Subscribing here lets a kick raise the flag however early it comes; the coroutine only
        // looks at the flag after the final dialogue.
        km_prise.Event_Kicked += OnPriseKicked;
    }

    public override IEnumerator EventsCoroutine()
    {
        // Both tasks are looked up by string key on the quest fetched for questObject.
        quest = QuestManager.S[questObject];
        Task task_Enter = quest["Enter"];
        Task task_GetOut = quest["OutOfToastopia"];
        piku.BehaviorStart_StickToWithOrientation(giantToast.bodyTransform);
        piku.LookIntenselyAt(giantToast.bodyTransform);
        giantToast.face.LookIntense(piku.bodyTransform);
        CamBounds_Start.ForceRegister();
        yield return Yields.WaitForASemiSec;
        DialogueManager.S.LaunchDialogue(dial_Start, giantToast.dm, piku);
        while (DialogueManager.S.isPlaying)
            yield return null;

        giantToast.MoveTo(Pos_SecondPos.position);
        giantToast.face.StopLooking_Intense();
        CamBounds_Start.ForceUnregister();
        piku.PlayerInput();

        piku.LookStopIntense();
        // The completion and launch guards keep a replay of this event from completing or
        // launching a task twice.
        if (!task_Enter.IsComplete())
            task_Enter.Complete();
        if(!task_GetOut.Launched)
            task_GetOut.Launch();
        // From here each stage repeats the same pattern: wait for the trigger, close the door,
        // stare, register bounds, half-second pause, dialogue, move the toast, unregister bounds
        // and restore input.
        yield return Trigger_SecondTrigger.WaitUntilInside(piku);
        Door_SecondPart.Close();
        giantToast.face.LookIntense(piku.bodyTransform);
        piku.BehaviorStart_StickToWithOrientation(giantToast.bodyTransform);
        piku.LookIntenselyAt(giantToast.bodyTransform);
        CamBounds_SecondPos.ForceRegister();
        yield return Yields.WaitForASemiSec;
        DialogueManager.S.LaunchDialogue(dial_Second, giantToast.dm, piku);
        while (DialogueManager.S.isPlaying)
            yield return null;

        giantToast.MoveTo(Pos_ThirdPos.position);
        giantToast.face.StopLooking_Intense();
        CamBounds_SecondPos.ForceUnregister();
        piku.PlayerInput();

        piku.LookStopIntense();
        yield return Trigger_ThirdPos.WaitUntilInside(piku);
        Door_ThirdPart.Close();
        piku.BehaviorStart_StickToWithOrientation(giantToast.bodyTransform);
        piku.LookIntenselyAt(giantToast.bodyTransform);
        giantToast.face.LookIntense(piku.bodyTransform);
        CamBounds_ThirdPos.ForceRegister();
        yield return Yields.WaitForASemiSec;
        DialogueManager.S.LaunchDialogue(dial_Third, giantToast.dm, piku);
        while (DialogueManager.S.isPlaying)
            yield return null;

        giantToast.MoveTo(Pos_FinalPos.position);
        giantToast.face.StopLooking_Intense();
        CamBounds_ThirdPos.ForceUnregister();
        piku.PlayerInput();

        piku.LookStopIntense();

        // The follow-toast manager runs only while Piku walks to the final trigger and is stopped
        // as soon as Piku arrives.
        followToastManager.Launch();
        yield return Trigger_FinalPos.WaitUntilInside(piku);
        followToastManager.Stop();
        Door_FinalPart.Close();
        piku.BehaviorStart_StickToWithOrientation(giantToast.bodyTransform);
        piku.LookIntenselyAt(giantToast.bodyTransform);
        giantToast.face.LookIntense(piku.bodyTransform);
        CamBounds_FinalPos.ForceRegister();
        yield return Yields.WaitForASemiSec;
        DialogueManager.S.LaunchDialogue(dial_FinalPart, giantToast.dm, piku);
        while (DialogueManager.S.isPlaying)
            yield return null;
        piku.LookStopIntense();
        piku.PlayerInput();

        // Piku has control here, so the ending starts only once the player kicks the prise.
        while (!hasKickedPrise)
            yield return null;
        LevelSpecific.S.StopWorldMusic();
        // The rumble handle is kept so the fade loop can scale its strength down and stop it at
        // the end.
        var Ri_Rumble = PlayerManager.S.GetPlayer(0).Vibrate_Loop(rumble_OnDeath);
        GameManager.SoundSystem.PlayW_SFX(SFX_Unplug);
        var SP_Rumble = GameManager.SoundSystem.PlayW_LoopingSFX(SFX_Rumble);
        LevelSpecific.S.PikuCam.StartShake(1);
        particles_roof.Play();
        giantToast.OpenMouth();
        yield return Yields.WaitForASec;

        DialogueManager.S.LaunchDialogue(dial_Ending, giantToast.dm, piku);
        while (DialogueManager.S.isPlaying)
            yield return null;


        GameManager.SoundSystem.PlayW_SFX(SFX_Death);
        giantToast.face.StopLooking_Intense();
        giantToast.OpenMouth();
        yield return Yields.WaitForASec;

        yield return Yields.WaitForASec;

        renderer_whitePanel.enabled = true;
        // i counts seconds from 0 to 2: alpha is i/2 and the rumble multiplier is 1 - i/2, so at i
        // = 1 the panel is half opaque and the rumble runs at half strength.
        for (float i = 0; i < 2; i += Time.deltaTime)
        {
            whiteColor.a = i / 2f;
            whiteMat.color = whiteColor;
            Ri_Rumble.multiplier = 1 - (i / 2f);
            yield return null;
        }
        Ri_Rumble.Stop();
        // The loop can exit with i just under 2, so alpha is forced to exactly 1 here.
        whiteColor.a = 1;
        whiteMat.color = whiteColor;
        AchievementManager.S.EscapeToastopia();
        task_GetOut.Complete();
        yield return Yields.WaitForASemiSec;

        TransitionModule.S.SceneTransition_Smooth(Scene_Forest.SceneName, true, TransitionType.PRETTY_LITTLE_CIRCLES, 1.3f);
    }
    /// <summary>
    /// Kick handler: it ignores its arguments, sets the flag, frees the rigidbody and spins it at
    /// 15 when Piku is to its right (Piku x 3, prise x 1 gives 15) or at -15 otherwise. It then
    /// disables the kick module and moves the object to a no-collision layer.
    /// </summary>
    private void OnPriseKicked(NPC npc, Vector2 v1, Vector2 v2)
    {
        hasKickedPrise = true;
        particles_prise.Stop();
        rb_prise.isKinematic = false;
        rb_prise.angularVelocity = piku.bodyRb.position.x > rb_prise.position.x ? 15 : -15;
        km_prise.enabled = false;
        rb_prise.gameObject.layer = Layers.Integer.RigidbodyNoCollision;
    }
}
