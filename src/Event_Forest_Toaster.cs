/*
 * Runs the forest toaster quest as a coroutine that resumes from whatever state QuestManager holds
 * for questObject. If no quest exists yet, it waits for the villager conversation or a kick on the
 * toaster, then creates and starts the quest. After that, the CheckToaster, Enter and
 * OutOfToastopia tasks each gate one stage: waiting for the kick, a cutscene where mini toasts
 * circle a spinner and merge into a giant toast, and the ending with the trophy. The kick handler
 * only raises a flag that the coroutine polls. The giant toast's dialogue module is handed a
 * prompt coroutine that can load the Toastopia scene.
 */
using Pikuniku;
using Pikuniku.Event;
using Pikuniku.Quest;
using System.Collections;
using UnityEngine;

public class Event_Forest_Toaster : Pikuniku.Event.EventScript
{
    /// <summary>
    /// Holds the references for one mini toast. Its transform is moved directly during the pop-out,
    /// then its follow component is enabled and blended in, and its renderer is hidden again when
    /// the giant toast appears.
    /// </summary>
    [System.Serializable]
    public class MiniToast
    {
        public Transform toastTransform;
        public MeshRenderer meshRenderer;
        public TransformFollowTransform tft;
    }

    private Quest quest;
    public QuestObject questObject;

    public Villager villager;
    public Piku piku;
    public KickModule toasterKm;
    public GiantToast giantToast;
    public SceneSO Scene_Toastopia;

    public GameObject Prise_On;
    public GameObject Prise_Off;

    public MiniToast[] miniToasts;

    /// <summary>
    /// Each mini toast spends 0.3 s moving to the center and then 0.7 s blending its follow
    /// influence, so the pop-out phase lasts roughly miniToasts.Length × 1 s.
    /// </summary>
    private float miniToast_ShowDuration = 0.3f;
    private float miniToast_InfluenceDuration = 0.7f;
    public ConstantTransformRotation spinner;
    private float spinnerShrink_duration = 2f;

    public MeshRenderer renderer_megaLights;
    public MeshRenderer renderer_whiteFlash;
    private Material mat_white;
    private Color color_white;
    private Material mat_weirdLights;
    private float flashDuration = 0.5f;

    /// <summary>
    /// Name of the shader float that is faded to 0 on the mega-lights material; Start caches its ID
    /// in rotID.
    /// </summary>
    private const string RotString = "_Alpha";
    private int rotID;

    public Transform pos_miniToastCenter;
    public Transform pos_miniToastHidden;

    public ParticleSystem particles_spark;

    #region Dialogues
    private static readonly dialogueSegment dial_questAsk = new dialogueSegment("toastopia_start", dialogueType.SceneSpecific);
    private static readonly dialogueSegment dial_huh = new dialogueSegment("toastopia_uh", dialogueType.SceneSpecific);
    private static readonly dialogueSegment dial_wrong = new dialogueSegment("toastopia_wrong", dialogueType.SceneSpecific);
    private static readonly dialogueSegment dial_toastAppear = new dialogueSegment("toastopia_appear", dialogueType.SceneSpecific);
    private static readonly dialogueSegment dial_enterPrompt = new dialogueSegment("toastopia_toastReminder", dialogueType.SceneSpecific);
    private static readonly dialogueSegment dial_villagerReminder = new dialogueSegment("toastopia_reminder", dialogueType.SceneSpecific);
    private static readonly dialogueSegment dial_villagerEnd = new dialogueSegment("toastopia_end", dialogueType.SceneSpecific);
    #endregion

    /// <summary>
    /// Set by OnToasterKicked and polled by EventsCoroutine.
    /// </summary>
    private bool toasterHasBeenKicked;
    public Transform pos_toasterLeft;
    public Transform pos_toasterRight;
    public AnimationCurve toasterJumpCurve;
    public AnimationCurve toasterJumpRotCurve;
    public Transform ToasterMesh_Transform;

    public SFX_Object SFX_PopOut;
    public SFX_Object SFX_Formation;
    public SFX_Object SFX_Appear;
    /// <summary>
    /// Reading .material gives each renderer its own material instance, and assigning it back to
    /// sharedMaterial keeps the renderer on that instance. Later colour and float writes through
    /// mat_white and mat_weirdLights therefore go to these instances, not to the asset. The flash
    /// colour is cached so the fade only rewrites alpha.
    /// </summary>
    public override void Start()
    {
        base.Start();
        mat_white = renderer_whiteFlash.material;
        renderer_whiteFlash.sharedMaterial = mat_white;
        color_white = mat_white.color;

        mat_weirdLights = renderer_megaLights.material;
        renderer_megaLights.sharedMaterial = mat_weirdLights;
        rotID = Shader.PropertyToID(RotString);
    }

    public GameObject gameobject_trophy;

    public override IEnumerator EventsCoroutine()
    {
        // Local to this run. It is set once a stage has done its scene setup, so later branches
        // skip repeating it, and it is checked at the end to choose the fallback dialogue.
        bool hasBeenSetup = false;

        // A null result means the quest has not been started on this save.
        quest = QuestManager.S[questObject];
        #region Quest Init
        if (quest == null)
        {
            // Quest isn't started : first time the player interact with something related to the Toaster Quest

            if (!hasBeenSetup)
            {
                hasBeenSetup = true;
                villager.SetDialogues(dial_questAsk);
                villager.canTalk = true;
                toasterKm.Event_Kicked += OnToasterKicked;
                particles_spark.Play();
            }

            // Either talking to the villager once or kicking the toaster starts the quest. The
            // kick handler stays subscribed, so a kick that happened first is still seen by the
            // next stage.
            while (!villager.dialogueModule.alreadyTalkedOnce && !toasterHasBeenKicked)
                yield return null;

            quest = questObject.InstantiateQuest();
            QuestManager.S.StartQuest(quest);
        }
        #endregion

        if (!QuestManager.S.IsQuestComplete(quest))
        {
            Task Task_Check = quest["CheckToaster"];
            #region 1st part : part before the kick
            if (!Task_Check.IsComplete())
            {
                // Skipped when the quest-init branch above already subscribed, which would
                // otherwise add the kick handler twice.
                if (!hasBeenSetup)
                {
                    particles_spark.Play();
                    hasBeenSetup = true;
                    villager.SetDialogues(dial_questAsk);
                    villager.canTalk = true;
                    toasterKm.Event_Kicked += OnToasterKicked;
                }
                if (!Task_Check.Launched)
                    Task_Check.Launch(!toasterHasBeenKicked, !toasterHasBeenKicked);

                // If the kick already happened, the task completes here. Otherwise the coroutine
                // only waits for the kick, and the task is completed just before Enter is
                // launched.
                if (toasterHasBeenKicked)
                    Task_Check.Complete();
                else
                    while (!toasterHasBeenKicked)
                        yield return null;

                // The flag is already set at this point, so the handler is removed.
                toasterKm.Event_Kicked -= OnToasterKicked;
            }
            #endregion
            #region 2nd part : part before the entering
            Task Task_Enter = quest["Enter"];
            if (!Task_Enter.IsComplete())
            {
                if (!Task_Enter.Launched)
                {
                    // The cutscene plays only while Enter has not been launched; a later run takes
                    // the else-if branch instead.
                    particles_spark.Stop();

                    // Piku walks to the side of the toaster it is already on and faces it. For
                    // example, Piku at x=5 with the toaster at x=3 goes to pos_toasterRight
                    // looking left.
                    if (piku.bodyRb.position.x > toasterKm.rb.position.x)
                        piku.WalkTo(pos_toasterRight, direction.left);
                    else
                        piku.WalkTo(pos_toasterLeft, direction.right);

                    villager.BehaviorStart_StickToWithOrientation(pos_miniToastHidden);

                    piku.LookIntenselyAt(toasterKm.rb.transform);
                    villager.LookIntenselyAt(toasterKm.rb.transform);

                    // A half-second hop: i/0.5 runs from 0 to 1, the curve gives the upward
                    // offset, and the spring eases the z tilt from 15 to 0 degrees. The position
                    // is snapped back to zero afterwards because the last frame can stop short of
                    // 1.
                    for (float i = 0; i < 0.5f; i += Time.deltaTime)
                    {
                        ToasterMesh_Transform.localPosition = Vector3.up * toasterJumpCurve.Evaluate(i / 0.5f);
                        ToasterMesh_Transform.localEulerAngles = Vector3.forward * EasingFunction.Spring(15, 0, i / 0.5f);
                        yield return null;
                    }
                    ToasterMesh_Transform.localPosition = Vector3.zero;

                    spinner.enabled = true;

                    // The toasts appear one after another, and each one finishes its full move and
                    // blend before the next begins.
                    for (int i = 0; i < miniToasts.Length; i++)
                    {
                        piku.LookIntenselyAt(miniToasts[i].toastTransform);
                        villager.LookIntenselyAt(miniToasts[i].toastTransform);

                        miniToasts[i].meshRenderer.enabled = true;

                        GameManager.SoundSystem.PlayW_SFX(SFX_PopOut, pos_miniToastHidden.position);

                        // EaseOutQuart makes the move from the hidden spot to the center fast at
                        // first, then slowing down. The follow component is only enabled after
                        // this move.
                        for (float t = 0; t <= miniToast_ShowDuration; t += Time.deltaTime)
                        {
                            miniToasts[i].toastTransform.position = Vector3.LerpUnclamped(pos_miniToastHidden.position, pos_miniToastCenter.position, EasingFunction.EaseOutQuart(0, 1, t / miniToast_ShowDuration));
                            yield return null;
                        }

                        miniToasts[i].tft.enabled = true;
                        // The influence ramps from 0 to 1 with EaseInQuint, so the blend starts
                        // slowly and ends fast. It is forced to 1 afterwards because the last
                        // value evaluated is usually below 1.
                        for (float t = 0; t <= miniToast_InfluenceDuration; t += Time.deltaTime)
                        {
                            miniToasts[i].tft.influence = EasingFunction.EaseInQuint(0, 1, t / miniToast_InfluenceDuration);
                            yield return null;
                        }
                        miniToasts[i].tft.influence = 1f;
                    }

                    yield return villager._WaitForDialogue(dial_huh, piku);

                    GameManager.SoundSystem.PlayW_SFX(SFX_Formation, spinner.selfTransform.position);

                    yield return Yields.WaitForASec;

                    // The scale is captured once so the 2 s lerp runs from the starting size to
                    // zero, then forced to zero for the same reason as the influence.
                    Vector3 spinnerScaleOnStart = spinner.selfTransform.localScale;

                    for (float t = 0; t <= spinnerShrink_duration; t += Time.deltaTime)
                    {
                        spinner.selfTransform.localScale = Vector3.Lerp(spinnerScaleOnStart, Vector3.zero, EasingFunction.EaseInQuart(0, 1, t / spinnerShrink_duration));
                        yield return null;
                    }
                    spinner.selfTransform.localScale = Vector3.zero;

                    yield return Yields.WaitForASemiSec;

                    for(int c = 0; c < miniToasts.Length; c++)
                    {
                        miniToasts[c].tft.enabled = false;
                        miniToasts[c].meshRenderer.enabled = false;
                    }
                    spinner.enabled = false;
                    renderer_megaLights.enabled = true;
                    renderer_whiteFlash.enabled = true;
                    giantToast.gameObject.SetActive(true);
                    giantToast.OpenMouth();
                    giantToast.Shake();


                    GameManager.SoundSystem.PlayW_SFX(SFX_Appear, giantToast.bodyTransform.position);

                    // Alpha follows 1 - t/0.5, so at t=0.25 the flash is half transparent. The
                    // renderer is switched off afterwards rather than relying on alpha reaching
                    // exactly 0.
                    for (float t = 0; t < flashDuration; t += Time.deltaTime)
                    {
                        color_white.a = 1f-t/ flashDuration;
                        mat_white.color = color_white;
                        yield return null;
                    }
                    renderer_whiteFlash.enabled = false;

                    piku.LookIntenselyAt(giantToast.bodyRb.transform);
                    villager.LookIntenselyAt(giantToast.bodyRb.transform);

                    yield return Yields.WaitForASemiSec;

                    giantToast.CloseMouth();

                    yield return Yields.WaitForASemiSec;

                    
                    // The dialogue is launched without waiting, so the light fade below runs while
                    // it plays; the wait on isPlaying comes after the fade.
                    DialogueManager.S.LaunchDialogue(dial_toastAppear, giantToast.dm,piku);

                    // Fades _Alpha from its current value to 0 over about 1 s.
                    float alphaOnStart = mat_weirdLights.GetFloat(rotID);

                    for (float i = 0; i < 1f; i+=Time.deltaTime)
                    {
                        mat_weirdLights.SetFloat(rotID, Mathf.Lerp(alphaOnStart, 0f, i / 1f));
                        yield return null;
                    }

                    while (DialogueManager.S.isPlaying)
                        yield return null;
                    
                    yield return Yields.WaitForASec;

                    yield return villager._WaitForDialogue(dial_wrong, piku);

                    villager.LookStopIntense(giantToast.bodyRb.transform);
                    piku.LookStopIntense(giantToast.bodyRb.transform);
                    piku.PlayerInput();
                    villager.BehaviorStart_StickTo();
                    
                    // Completes Check on the run where the coroutine only waited for the kick.
                    if (!Task_Check.IsComplete())
                        Task_Check.Complete();

                    // Enter is launched only after the cutscene, so any later run finds it
                    // launched and skips the cutscene.
                    Task_Enter.Launch(true, true);
                    hasBeenSetup = true;
                }
                else if(!hasBeenSetup)
                {
                    giantToast.gameObject.SetActive(true);
                    hasBeenSetup = true;
                }

                villager.SetDialogues(dial_villagerReminder);
                villager.canTalk = true;

                // Talking to the giant toast now runs _ToastEnterPrompt instead of a plain
                // dialogue.
                giantToast.dm.customCoroutineDial = _ToastEnterPrompt;
                giantToast.dm.isEnabled = true;
            }
            #endregion
            #region 3nd part : part after exiting
            else
            {
                // Reached once Enter is complete; nothing happens here until OutOfToastopia is
                // complete too.
                Task Task_Exit = quest["OutOfToastopia"];
                if (Task_Exit.IsComplete())
                {
                    Prise_Off.SetActive(true);
                    Prise_On.SetActive(false);

                    // Waits for the scene transition to finish before the closing dialogue plays.
                    while (TransitionModule.S.isPlaying)
                        yield return null;

                    yield return villager._WaitForDialogue(dial_villagerEnd, piku);

                    // Keeps the closing line as the villager's repeat dialogue.
                    villager.SetDialogues(dial_villagerEnd);
                    villager.canTalk = true;
                    
                    gameobject_trophy.SetActive(true);
                    // Later runs then take the completed-quest branch below.
                    QuestManager.S.MarkQuestAsComplete(quest);
                    hasBeenSetup = true;
                }
            }
            #endregion
        }
        else
        {
            // The quest is already finished, so the end state is restored without any dialogue.
            gameobject_trophy.SetActive(true);
            villager.SetDialogues(dial_villagerEnd);
            villager.canTalk = true;
            Prise_Off.SetActive(true);
            Prise_On.SetActive(false);
            hasBeenSetup = true;
        }
        // hasBeenSetup is still false here only when Enter is complete but OutOfToastopia is not.
        if (!hasBeenSetup)
        {
            villager.SetDialogues(dial_villagerEnd);
            villager.canTalk = true;
        }
    }

    /// <summary>
    /// The hit arguments are ignored; only the fact that a kick happened matters.
    /// </summary>
    private void OnToasterKicked(NPC arg1, Vector2 arg2, Vector2 arg3)
    {
        toasterHasBeenKicked = true;
    }

    /// <summary>
    /// Runs with the NPC that started the talk. Choosing option 0 of the prompt loads Toastopia,
    /// and any other choice ends the coroutine without a transition.
    /// </summary>
    private IEnumerator _ToastEnterPrompt(NPC listener)
    {
        DialogueManager.S.LaunchDialogue(dial_enterPrompt, giantToast.dm, listener);

        while (DialogueManager.S.isPlaying)
            yield return null;

        if (DialogueManager.S.LastChoice == 0)
            TransitionModule.S.SceneTransition_Smooth(Scene_Toastopia.SceneName);
    }
}
