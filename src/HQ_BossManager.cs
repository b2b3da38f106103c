/*
 * Runs the whole boss encounter as one coroutine started from Start, from the elevator arrival to
 * the hand-off to the credits scene. The phases come in a fixed order: mayor dialogue, giant robot
 * rounds, helicopter and robot cutscene, pedalboat chase, button room and rising lava, volcano
 * exterior, the kick on the boulder, the mayor in space, the ending room and the rebels' finale.
 * Each phase waits by polling flags, positions or camera visibility one frame at a time. The robot
 * and pedalboat phases and the boulder fall reset Piku behind a transition and repeat, and the
 * first two count the player's deaths in locals. The only state shared with another method is the
 * kick record, which MayorKick writes when the mayor's kick module fires and the coroutine reads.
 */
using DG.Tweening;
using Pikuniku;
using Pikuniku.Event;
using Pikuniku.Rumble;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Nearly every public field is a scene reference that only the coroutine reads, and none is
/// null-checked. An unassigned reference throws at the step that uses it, which ends the coroutine
/// and leaves the scene stuck in that phase.
/// </summary>
public class HQ_BossManager : MonoBehaviour
{
    /// <summary>
    /// Each music source plays for one phase. Part1 runs from the robot fight until Piku boards his
    /// boat, the length of Part2_INTRO times the boat launch, Part2 plays during the chase, Part3
    /// plays on the boulder, and GreenBox starts muted next to MayorInSpace.
    /// </summary>
    [Header("Audio")]
    public SimpleAudioSource MUSIC_Part1;
    public SimpleAudioSource MUSIC_Part2_INTRO;
    public SimpleAudioSource MUSIC_Part2;
    public SimpleAudioSource MUSIC_Part3;
    public SimpleAudioSource MUSIC_GreenBox;
    public SimpleAudioSource MUSIC_MayorInSpace;
    public SimpleAudioSource MUSIC_Ending;
    public SimpleAudioSource AMB_Volcano;
    public SimpleAudioSource AMB_Alarm;
    public SimpleAudioSource AMB_Rumble;
    public SFX_Object SFX_MayorFlying;
    public SFX_Object SFX_RockOnLava;
    public SFX_Object SFX_LavaRockErupt;
    public SFX_Object SFX_EruptionFromOutside;
    public SFX_Object SFX_PikuFall;
    public SFX_Object SFX_HoleOpen;
    public SFX_Object SFX_HoleClose;

    [Space]
    public Piku piku;
    public HQ_Boss_GiantRobot giantRobot;
    public HQ_Boss_HoveringPlatform helicopter;
    /// <summary>
    /// Disabled once the first helicopter dialogue ends, and nothing in this class turns it back
    /// on.
    /// </summary>
    public Collider2D helicopterCollider;
    public Worm_Ernie helicopter_ernie;
    public Transform pos_ernieTarget;
    public Transform pos_ernieTarget_onMayor;
    public Transform pos_helicoStart;
    public Transform pos_helicoEnd;
    public Transform pos_pikuWhileErnie;
    public Transform pos_mayorBeforePedalboat;
    public Transform pos_mayorOnPedalboat;
    public Villager mayor;
    public MayorRobot_NoLegs robot1;
    public MayorRobot_NoLegs robot2;
    public CamBounds camBounds_fullStage;
    public CamBounds camBounds_helicopter;
    public CamBounds camBounds_robots;
    public CamBounds camBounds_robotAndMayor;
    public PedalBoat pedalboat_piku;
    public PedalBoat pedalboat_mayor;
    public Transform transform_buttonLava;
    public EventTrigger trigger_pedalboats;
    public PedalboatCanon pedalboatCanon;
    public EventTrigger trigger_bossStart;
    public SwipeDoor door_entrance;
    /// <summary>
    /// The mayor's throttle is InverseLerp(max, min, gap), which Unity clamps to 0..1. A gap of 30
    /// or more gives 0 and 20 or less gives 1, so a gap of 25 gives 0.5 and the mayor speeds up as
    /// Piku closes in.
    /// </summary>
    public float pedalboats_minDistance = 20f;
    public float pedalboats_maxDistance = 30f;
    public HQ_Boss_Neon neonSprite;
    public HQ_Elevator elevator;
    public EventTrigger trigger_pedalboatEnd;
    public Transform pos_end_piku;
    public Transform pos_end_mayor;
    public Transform pos_lid_mayor;
    public KickModule km_redButton;
    public ParticleSystem particles_smoke;
    public ConstantTransformRotation constantRot;
    public bool skillAll;
    public bool skipGiantRobot;

    [Space]
    public SimpleAudioSource SAS_Rumble;
    public SimpleAudioSource SAS_Steam;
    public SimpleAudioSource SAS_LavaRising;
    [Space]
    public SimpleAudioSource SAS_WindLoop;
    public SimpleAudioSource SAS_LavaRumble;
    public SimpleAudioSource SAS_VolcanoRumble;
    public SFX_Object SFX_PlatformPop;
    [Space]
    public RumbleAsset rumble_Alarm;
    public SceneSO sceneToRestart;
    public Rigidbody2D rb_lid;
    public MeshRenderer meshRenderer_lid;
    public CamBounds camBounds_buttonRoom;
    public ParticleSystem particles_lavaL;
    public ParticleSystem particles_lavaR;
    public Transform transform_megaLava;
    /// <summary>
    /// Only the y scale differs between these two values. The lava column grows from flat to seven
    /// times its height, and the start value is put back before the volcano erupts.
    /// </summary>
    static Vector3 buttonLava_scaleOnStart = new Vector3(1, 0, 1);
    static Vector3 buttonLava_scaleOnEnd = new Vector3(1, 7, 1);
    public Transform pos_megalava_start;
    public Transform pos_megalava_end;

    [Header("Volcano from outside")]
    public Bird[] birds;
    public CamBounds camBounds_fullVolcano;
    public Transform pos_bigBoulder_start;
    public Transform pos_bigBoulder_end;
    public Transform transform_bigBoulder_fullVolcano;
    public ParticleSystem particles_volcanoLavaL;
    public ParticleSystem particles_volcanoLavaR;
    public AutoJuicer autoJuicer_volcano;

    [Header("Final part")]
    public Transform pos_pikuOnBoulder;
    public Transform pos_mayorOnBoulder;
    public CamBounds camBounds_boulderInSpace;
    public ParticleSystem particles_stars;
    public CamBounds camBounds_mayorInSpace;
    public Transform pos_mayorInSpace;
    /// <summary>
    /// MayorKick writes these three fields. The boulder loop polls mayorKicked and clears it to
    /// reject a kick, and the sign of kickDirection.x picks whether the mayor flies to the left or
    /// the right.
    /// </summary>
    private Vector2 kickPoint;
    private Vector2 kickDirection;
    private bool mayorKicked;
    public Transform transform_finalParticles;
    public SFX_Object SFX_Hit1;
    public SFX_Object SFX_Hit2;
    public SFX_Object SFX_Hit3;
    public SFX_Object SFX_NormalKick;
    [Space]
    public Transform wrapper_hole1;
    public Transform transform_hole1;
    public MeshRenderer renderer_hole;
    public MeshRenderer renderer_holeMask;
    public Collider2D collider_platform;

    [Space]
    public Transform transform_hole2;

    public Transform transform_hole3;
    public Ending_BigFace bigFace;
    public Ghost ghost;
    public Transform pos_beforeEndingRoom;
    public Collider2D collider_groundEndingRoom;
    public CamBounds camBounds_endingRoom;
    public Transform pos_fallLimitOnBoulder;

    [Header("Finale")]
    public Villager Rebel_Pink;
    public Villager Rebel_Green;
    public Villager Rebel_Orange;
    public Transform pos_finale_rebPink;
    public Transform pos_finale_rebGreen;
    public Transform pos_finale_rebOrange;
    public Transform pos_finale_Piku;
    public Transform pos_finale_away;
    public Transform pos_finale_inAir;
    public CamBounds camBounds_finale;
    public Transform greenButton;
    public GameObject aerialBucket_go;
    public AerialBucket aerialBucket;
    public Transform pos_finale_greenBetween;
    public SceneSO scene_credits;
    public Transform pos_lookAt_mayorL;
    public Transform pos_lookAt_mayorR;

    /// <summary>
    /// Assigned to LevelSpecific.S.Save_OnEnd just before the credits transition, after the slot
    /// fields have been written.
    /// </summary>
    private SavingParameters saveParameters_onEnd = new SavingParameters(true, true, false, false, false, false, false, false);

    #region Dialogues

    /// <summary>
    /// The static readonly segments are shared by every instance. Each one pairs a scene-specific
    /// key with the speaker chosen where it is played.
    /// </summary>
    private static readonly dialogueSegment dial_bossStart1 = new dialogueSegment("boss_start1", dialogueType.SceneSpecific);
    private static readonly dialogueSegment dial_bossStart2 = new dialogueSegment("boss_start2", dialogueType.SceneSpecific);
    private static readonly dialogueSegment dial_bossStart3 = new dialogueSegment("boss_start3", dialogueType.SceneSpecific);
    private static readonly dialogueSegment dial_bossStart4 = new dialogueSegment("boss_start4", dialogueType.SceneSpecific);
    private static readonly dialogueSegment dial_bossStart5 = new dialogueSegment("boss_start5", dialogueType.SceneSpecific);
    private static readonly dialogueSegment dial_bossStart6 = new dialogueSegment("boss_start6", dialogueType.SceneSpecific);
    private static readonly dialogueSegment dial_bossStart7 = new dialogueSegment("boss_start7", dialogueType.SceneSpecific);
    private static readonly dialogueSegment dial_bossStart8 = new dialogueSegment("boss_start8", dialogueType.SceneSpecific);
    private static readonly dialogueSegment dial_bossStart9 = new dialogueSegment("boss_start9", dialogueType.SceneSpecific);
    private static readonly dialogueSegment dial_bossStart10 = new dialogueSegment("boss_start10", dialogueType.SceneSpecific);
    private static readonly dialogueSegment dial_bossStart11 = new dialogueSegment("boss_start11", dialogueType.SceneSpecific);
    private static readonly dialogueSegment dial_bossStart12 = new dialogueSegment("boss_start12", dialogueType.SceneSpecific);
    private static readonly dialogueSegment dial_ernie1 = new dialogueSegment("boss_ernie1", dialogueType.SceneSpecific);
    private static readonly dialogueSegment dial_ernie2 = new dialogueSegment("boss_ernie2", dialogueType.SceneSpecific);
    private static readonly dialogueSegment dial_ernie3 = new dialogueSegment("boss_ernie3", dialogueType.SceneSpecific);
    private static readonly dialogueSegment dial_ernie4 = new dialogueSegment("boss_ernie4", dialogueType.SceneSpecific);
    private static readonly dialogueSegment dial_ernie5 = new dialogueSegment("boss_ernie5", dialogueType.SceneSpecific);
    private static readonly dialogueSegment dial_ernie6 = new dialogueSegment("boss_ernie6", dialogueType.SceneSpecific);
    private static readonly dialogueSegment dial_ernie7 = new dialogueSegment("boss_ernie7", dialogueType.SceneSpecific);
    private static readonly dialogueSegment dial_ernie8 = new dialogueSegment("boss_ernie8", dialogueType.SceneSpecific);
    private static readonly dialogueSegment dial_ernie9 = new dialogueSegment("boss_ernie9", dialogueType.SceneSpecific);
    private static readonly dialogueSegment dial_ernie10 = new dialogueSegment("boss_ernie10", dialogueType.SceneSpecific);
    private static readonly dialogueSegment dial_ernie11 = new dialogueSegment("boss_ernie11", dialogueType.SceneSpecific);
    private static readonly dialogueSegment dial_ernie12 = new dialogueSegment("boss_ernie12", dialogueType.SceneSpecific);
    private static readonly dialogueSegment dial_ernie13 = new dialogueSegment("boss_ernie13", dialogueType.SceneSpecific);
    private static readonly dialogueSegment dial_ernie14 = new dialogueSegment("boss_ernie14", dialogueType.SceneSpecific);
    private static readonly dialogueSegment dial_ernie15 = new dialogueSegment("boss_ernie15", dialogueType.SceneSpecific);
    private static readonly dialogueSegment dial_ernie16 = new dialogueSegment("boss_ernie16", dialogueType.SceneSpecific);
    private static readonly dialogueSegment dial_ernie17 = new dialogueSegment("boss_ernie17", dialogueType.SceneSpecific);
    private static readonly dialogueSegment dial_ernie18 = new dialogueSegment("boss_ernie18", dialogueType.SceneSpecific);
    private static readonly dialogueSegment dial_ernie19 = new dialogueSegment("boss_ernie19", dialogueType.SceneSpecific);
    private static readonly dialogueSegment dial_ernie20 = new dialogueSegment("boss_ernie20", dialogueType.SceneSpecific);
    private static readonly dialogueSegment dial_ernie21 = new dialogueSegment("boss_ernie21", dialogueType.SceneSpecific);
    private static readonly dialogueSegment dial_ernie22 = new dialogueSegment("boss_ernie22", dialogueType.SceneSpecific);
    private static readonly dialogueSegment dial_ernie23 = new dialogueSegment("boss_ernie23", dialogueType.SceneSpecific);
    private static readonly dialogueSegment dial_ernieReminder = new dialogueSegment("boss_ernieReminder", dialogueType.SceneSpecific);
    private static readonly dialogueSegment dial_beforePedalboat = new dialogueSegment("boss_pedalboat", dialogueType.SceneSpecific);
    private static readonly dialogueSegment dial_pedalBoatEnd = new dialogueSegment("boss_pedalboatEnd", dialogueType.SceneSpecific);
    private static readonly dialogueSegment dial_beforeKick1 = new dialogueSegment("boss_preEnd1", dialogueType.SceneSpecific);
    private static readonly dialogueSegment dial_afterKick1 = new dialogueSegment("bossEnd1", dialogueType.SceneSpecific);
    private static readonly dialogueSegment dial_afterKick2 = new dialogueSegment("bossEnd3", dialogueType.SceneSpecific);
    private static readonly dialogueSegment dial_afterKick3 = new dialogueSegment("bossEnd4", dialogueType.SceneSpecific);
    private static readonly dialogueSegment dial_afterKick4 = new dialogueSegment("bossEnd7", dialogueType.SceneSpecific);
    private static readonly dialogueSegment dial_ending1 = new dialogueSegment("ending1", dialogueType.SceneSpecific);
    private static readonly dialogueSegment dial_ending2 = new dialogueSegment("ending2", dialogueType.SceneSpecific);
    private static readonly dialogueSegment dial_ending3 = new dialogueSegment("ending3", dialogueType.SceneSpecific);
    private static readonly dialogueSegment dial_ending5 = new dialogueSegment("ending5", dialogueType.SceneSpecific);
    private static readonly dialogueSegment dial_ending6 = new dialogueSegment("ending6", dialogueType.SceneSpecific);
    /// <summary>
    /// One entry is picked at random for the big face's score line. Random.Range with int bounds
    /// excludes the maximum, so the index is 0 to 3 and all four entries can appear.
    /// </summary>
    private static readonly dialogueSegment[] dial_score = new dialogueSegment[]
    {
        new dialogueSegment("ending8_a", dialogueType.SceneSpecific),
        new dialogueSegment("ending8_b", dialogueType.SceneSpecific),
        new dialogueSegment("ending8_c", dialogueType.SceneSpecific),
        new dialogueSegment("ending8_d", dialogueType.SceneSpecific),
    };
    private static readonly dialogueSegment dial_ending11 = new dialogueSegment("ending11", dialogueType.SceneSpecific);
    private static readonly dialogueSegment dial_ending12 = new dialogueSegment("ending12", dialogueType.SceneSpecific);
    private static readonly dialogueSegment dial_ending13 = new dialogueSegment("ending13", dialogueType.SceneSpecific);
    private static readonly dialogueSegment dial_ending14 = new dialogueSegment("ending14", dialogueType.SceneSpecific);
    private static readonly dialogueSegment dial_ending15 = new dialogueSegment("ending15", dialogueType.SceneSpecific);
    private static readonly dialogueSegment dial_ending16 = new dialogueSegment("ending16", dialogueType.SceneSpecific);
    private static readonly dialogueSegment dial_ending17 = new dialogueSegment("ending17", dialogueType.SceneSpecific);

    #endregion

    /// <summary>
    /// Nothing else drives the sequence. Deactivating the GameObject or destroying this component
    /// stops the coroutine wherever it is, and nothing here resumes it.
    /// </summary>
    private void Start()
    {
        StartCoroutine(_LaunchPart1());
    }

    /// <summary>
    /// Despite its name, this coroutine runs every phase through to the credits. Most waits are
    /// frame-by-frame polls, but the robot and helicopter slides and the boat launch step in fixed
    /// time so the physics sees every intermediate position.
    /// </summary>
    IEnumerator _LaunchPart1()
    {
        AMB_Volcano.Play(3);

        // The elevator cache is shown fully opaque while Piku is placed at the walk position and
        // given that position's depth. _Open and _Close are awaited only once the scene transition
        // has finished.
        elevator.meshRenderer_cache.enabled = true;
        elevator.SetCacheAlpha(1);

        piku.Teleport(elevator.walkPos, true, true);

        // Moves the camera instantly to the teleported body, so the first visible frame does not
        // pan from the camera's previous spot.
        LevelSpecific.S.PikuCam.InstantMove(piku.bodyTransform.position, true);
        piku.SetDepth(elevator.walkPos.position.z);
        piku.BehaviorStart_StickTo(direction.right);

        // Waits until the scene transition has finished, so the elevator opening is not hidden
        // under it.
        while (TransitionModule.S.isPlaying)
            yield return null;

        yield return elevator._Open();

        // Depth goes back to 0 between opening and closing, so Piku is on the gameplay plane
        // before the door shuts and control returns.
        piku.SetDepth(0);

        yield return elevator._Close();
        piku.PlayerInput();

        bool skipToTheEnd = false;

        if (!skipToTheEnd)
        {

            mayor.BehaviorStart_StickTo(direction.right);
            mayor.Act();
            mayor.LookIntenselyAt(pedalboat_mayor.limit_end);

            // Blocks until Piku enters the start trigger. The entrance door closes right after,
            // which shuts Piku in for the fight.
            yield return trigger_bossStart.WaitUntilInside(piku);

            door_entrance.Close(false);

            piku.LookIntenselyAt(mayor);
            piku.WalkTo(pos_pikuWhileErnie);
            // Waits for Piku to arrive before the mayor turns to face him.
            while (!piku.onTarget)
                yield return null;

            mayor.BehaviorStart_StickTo(direction.left);
            mayor.LookIntenselyAt(piku);

            yield return mayor._WaitForDialogue(dial_bossStart1, piku, DialMove.NoneAndNoDirection);

            yield return Yields.WaitForASec;

            mayor.Act(expressionEnum.mad);
            mayor.Jump(speedFactor: 1.1f);

            // Launched directly instead of through _WaitForDialogue so the coroutine can follow
            // the choice bubble. It waits for the bubble to appear and then to close, starts the
            // first neon while the rest of the segment plays, and waits for the dialogue to end.
            // The segment must show a choice, or the first loop never exits.
            DialogueManager.S.LaunchDialogue(dial_bossStart2, mayor, piku);

            while (!DialogueManager.S.choiceBubble.enabled)
                yield return null;
            while (DialogueManager.S.choiceBubble.enabled)
                yield return null;

            neonSprite.Launch(0);

            while (DialogueManager.S.isPlaying)
                yield return null;

            // Neon steps 1 to 3 each begin as the next mayor line starts, and Stop runs before
            // boss_start9.
            neonSprite.Launch(1);
            yield return mayor._WaitForDialogue(dial_bossStart5, piku);

            neonSprite.Launch(2);
            yield return mayor._WaitForDialogue(dial_bossStart6, piku);

            neonSprite.Launch(3);
            yield return mayor._WaitForDialogue(dial_bossStart7, piku);

            neonSprite.Stop();
            yield return mayor._WaitForDialogue(dial_bossStart9, piku);

            // Slides the robot to its centre mark over two seconds of physics time. i grows by
            // fixedDeltaTime on each fixed step, so with a step of 0.02 there are 100 steps and
            // the last eased input is 1.98 / 2 = 0.99. The assignment after the loop snaps the
            // robot exactly onto the mark.
            Vector2 giantRobot_startPos = giantRobot.desiredPosition;
            for (float i = 0; i < 2; i += Time.fixedDeltaTime)
            {
                giantRobot.desiredPosition = Vector2.LerpUnclamped(
                    giantRobot_startPos,
                    giantRobot.pos_centerRobot.position,
                    EasingFunction.EaseOutSine(0, 1, i / 2f));
                yield return Yields.WaitForFixedUpdate;
            }
            giantRobot.desiredPosition = giantRobot.pos_centerRobot.position;

            yield return mayor._WaitForDialogue(dial_bossStart12, piku);

            MUSIC_Part1.Play();

            piku.LookStopIntense();
            piku.PlayerInput();

            // Counts deaths over the whole robot phase. It is never reset, so later attempts keep
            // the reduced difficulty.
            bool giantRobot_isDone = false;
            int giantRobot_retries = 0;
            while (!giantRobot_isDone)
            {
                // Declared inside the outer loop, so a death restarts the attempt from round 0.
                int giantRobot_attackCount = 0;

                // Round n runs up to n bridge destructions before its laser. With no deaths the
                // rounds have 0, 1 and 2 destructions. Once retries reaches 5, round 2 drops its
                // second destruction and has only one. Surviving the third laser ends the phase.
                while (true)
                {
                    if (giantRobot_attackCount >= 1)
                    {
                        if (!piku.isDead)
                            yield return giantRobot._LaunchBridgeDestruction();
                    }
                    if (giantRobot_attackCount >= 2)
                    {
                        if (!piku.isDead && giantRobot_retries < 5)
                            yield return giantRobot._LaunchBridgeDestruction();
                    }
                    if (giantRobot_attackCount >= 3)
                    {
                        if (!piku.isDead && giantRobot_retries < 3)
                            yield return giantRobot._LaunchBridgeDestruction();
                    }

                    // Piku's death is checked after every awaited step, so a death during a laser
                    // or a pause leaves the round without counting it.
                    if (piku.isDead)
                        break;
                    yield return giantRobot._LaunchLaser();
                    if (piku.isDead)
                        break;
                    // Repaired after each laser, so the next round's destructions start from an
                    // intact bridge.
                    giantRobot.RepairBridge();

                    yield return Yields.WaitForASec;
                    yield return Yields.WaitForASemiSec;

                    if (piku.isDead)
                        break;

                    giantRobot_attackCount++;

                    if (giantRobot_attackCount >= 3 && !piku.isDead)
                    {
                        giantRobot_isDone = true;
                        break;
                    }

                    if (piku.isDead)
                        break;
                    yield return null;
                }

                // The death path runs behind a closed transition: count the retry, repair the
                // bridge and reset Piku out of view, wait one frame so the reset applies, then
                // reopen. Replaying boss_start12 before PlayerInput gives the player a beat before
                // the next attempt.
                if (piku.isDead)
                {
                    TransitionModule.S.Close(1, TransitionModule.S.TFX_PrettyLittleCircles);
                    giantRobot_retries++;

                    while (TransitionModule.S.isPlaying)
                        yield return null;

                    giantRobot.RepairBridge();
                    yield return Yields.WaitForASemiSec;

                    piku.ResetAfterKill(pos_pikuWhileErnie);
                    yield return null;

                    TransitionModule.S.Open(1, TransitionModule.S.TFX_PrettyLittleCircles);
                    while (TransitionModule.S.isPlaying)
                        yield return null;

                    piku.WalkTo(pos_pikuWhileErnie, direction.right);
                    piku.LookIntenselyAt(mayor);
                    mayor.LookIntenselyAt(piku);
                    yield return mayor._WaitForDialogue(dial_bossStart12, piku);

                    piku.PlayerInput();
                }
            }

            // Both characters are pinned facing each other and turned toward Ernie while the
            // helicopter slides in over 1.95 seconds. Vector2.Lerp clamps its input, so the
            // helicopter does not overshoot its end point.
            mayor.BehaviorStart_StickTo(direction.left);
            mayor.LookIntenselyAt(helicopter_ernie);
            piku.BehaviorStart_StickTo(direction.right);
            piku.LookIntenselyAt(helicopter_ernie);

            camBounds_helicopter.ForceRegister();
            for (float i = 0; i < 1.95f; i += Time.fixedDeltaTime)
            {
                helicopter.desiredPosition = Vector2.Lerp(
                    pos_helicoStart.position,
                    pos_helicoEnd.position,
                    EasingFunction.EaseInOutSine(0, 1, i / 1.95f));
                yield return Yields.WaitForFixedUpdate;
            }
            // Piku is teleported and then sent to walk to the same point facing right, which
            // places him exactly and sets his facing for the dialogue.
            piku.Teleport(pos_pikuWhileErnie, true, true);
            piku.WalkTo(pos_pikuWhileErnie, direction.right);
            helicopter.desiredPosition = pos_helicoEnd.position;

            yield return helicopter_ernie._WaitForDialogue(dial_ernie1, piku);

            yield return Yields.WaitForASemiSec;

            // Camera bounds are swapped in pairs throughout: each ForceRegister is matched later
            // by a ForceUnregister before the next set of bounds takes over.
            helicopterCollider.enabled = false;
            camBounds_helicopter.ForceUnregister();
            camBounds_fullStage.ForceRegister();

            helicopter_ernie.MoveStart_Walk(helicopter_ernie.state_Movement);
            helicopter_ernie.WalkTo(pos_ernieTarget_onMayor, direction.none);

            // With the mayor's X frozen he cannot step out from under Ernie's descent. The loop
            // waits until the bottom of Ernie's bounds drops below the top of the mayor's bounds.
            mayor.bodyRb.constraints = RigidbodyConstraints2D.FreezePositionX;
            while (helicopter_ernie.bodyBounds.min.y > mayor.bodyBounds.max.y)
                yield return null;
            // Ernie is retargeted and the coroutine waits until his bottom is within one unit
            // above the target before the next line.
            mayor.Dance();
            helicopter_ernie.WalkTo(pos_ernieTarget, direction.none);
            while (helicopter_ernie.bodyBounds.min.y > pos_ernieTarget.position.y + 1f)
                yield return null;

            yield return Yields.WaitForASemiSec;

            yield return helicopter_ernie._WaitForDialogue(dial_ernie2);

            // Ernie heads to a point four units right of Piku's spot while the helicopter pulls
            // back to its start over half a second.
            helicopter_ernie.WalkTo(pos_pikuWhileErnie.position + Vector3.right * 4f, direction.none);
            for (float i = 0; i < 0.5f; i += Time.fixedDeltaTime)
            {
                helicopter.desiredPosition = Vector2.Lerp(
                    pos_helicoEnd.position,
                    pos_helicoStart.position,
                    EasingFunction.EaseInOutSine(0, 1, i / 0.5f));
                yield return Yields.WaitForFixedUpdate;
            }

            while (!helicopter_ernie.onTarget)
                yield return null;

            yield return helicopter_ernie._WaitForDialogue(dial_ernie3, piku);

            helicopter_ernie.WalkTo(pos_ernieTarget, direction.none);

            yield return mayor._WaitForDialogue(dial_ernie4, helicopter_ernie);
            mayor.LookIntenselyAt(robot1);

            // Assigning None clears every constraint on the mayor's body, not only the X freeze
            // set above.
            mayor.bodyRb.constraints = RigidbodyConstraints2D.None;

            // From here the camera bounds follow whoever is speaking: mayor and robots, then
            // robots only, then mayor and robots again, then the full stage.
            camBounds_fullStage.ForceUnregister();
            camBounds_robotAndMayor.ForceRegister();

            yield return Yields.WaitForASec;

            yield return robot1._WaitForDialogue(dial_ernie5, mayor);
            mayor.Act(expressionEnum.mad);
            yield return mayor._WaitForDialogue(dial_ernie6, robot1);

            camBounds_robotAndMayor.ForceUnregister();
            camBounds_robots.ForceRegister();

            yield return Yields.WaitForThreeThirdSec;
            yield return robot2._WaitForDialogue(dial_ernie7, robot1);
            yield return robot1._WaitForDialogue(dial_ernie8, robot2);
            yield return robot2._WaitForDialogue(dial_ernie9, robot1);
            yield return robot1._WaitForDialogue(dial_ernie10, robot2);
            yield return robot2._WaitForDialogue(dial_ernie11, robot1);

            mayor.Act();
            camBounds_robots.ForceUnregister();
            camBounds_robotAndMayor.ForceRegister();

            yield return robot2._WaitForDialogue(dial_ernie12, mayor);
            yield return mayor._WaitForDialogue(dial_ernie13, robot2);
            yield return robot2._WaitForDialogue(dial_ernie14, mayor);
            yield return robot1._WaitForDialogue(dial_ernie15, robot2);
            yield return robot2._WaitForDialogue(dial_ernie16, mayor);
            yield return mayor._WaitForDialogue(dial_ernie17, robot2);
            yield return robot2._WaitForDialogue(dial_ernie18, mayor);
            yield return mayor._WaitForDialogue(dial_ernie19, robot2);
            yield return robot2._WaitForDialogue(dial_ernie20, mayor);
            yield return robot1._WaitForDialogue(dial_ernie21, mayor);
            mayor.Act(expressionEnum.mad);
            mayor.Dance(true);

            camBounds_robotAndMayor.ForceUnregister();
            camBounds_fullStage.ForceRegister();

            yield return mayor._WaitForDialogue(dial_ernie22, robot2);

            mayor.Dance();
            mayor.LookStopIntense();
            mayor.WalkTo(pos_mayorBeforePedalboat);

            // Waits until the mayor has walked fully out of the camera view before Ernie's closing
            // line.
            while (LevelSpecific.S.PikuCam.Contains(mayor.BoundsWithLegs))
                yield return null;

            yield return helicopter_ernie._WaitForDialogue(dial_ernie23, piku);
            // After the scene, Ernie can be talked to and only repeats the reminder segment.
            helicopter_ernie.SetDialogues(dial_ernieReminder);
            helicopter_ernie.canTalk = true;
            piku.PlayerInput();
            piku.LookStopIntense();

            // The mayor is teleported straight onto his boat, and one frame passes before the boat
            // takes him as passenger.
            mayor.Teleport(pos_mayorOnPedalboat, true, false);
            yield return null;
            pedalboat_mayor.ActionOn(mayor);

            // Three gates in order: Piku enters the pedalboat area, the mayor's line plays, and
            // Piku boards his boat (passenger is set).
            yield return trigger_pedalboats.WaitUntilInside(piku);

            yield return mayor._WaitForDialogue(dial_beforePedalboat, piku);

            while (!pedalboat_piku.passenger)
                yield return null;

            MUSIC_Part1.Stop();

            // The launch keeps the boat's x and only moves it up or down to line up with the
            // mayor's boat.
            pedalboat_piku.canBeControlled = false;
            Vector2 pb_startPos = pedalboat_piku.rb.position;
            Vector2 pb_endPos = pb_startPos;
            pb_endPos.y = pedalboat_mayor.rb.position.y;

            MUSIC_Part1.Stop();
            MUSIC_Part2_INTRO.Play();

            // Held true for the whole launch and cleared once the boat is back under control.
            GameManager.dialogueIsPlaying = true;

            pedalboat_piku.autoJuicer.Launch_ConstantShake(0.075f, 0.075f);

            // Times the launch so it ends as the intro clip does. Example with a 6 s clip: the
            // target is 5.15 s, the wait stops once clip time plus four frames reaches it, and the
            // two 0.425 s moves below add up to the 0.85 s left, so Part2 starts as the boat
            // lands.
            float part2launchtime = MUSIC_Part2_INTRO.AS.clip.length - 0.85f;
            while (MUSIC_Part2_INTRO.AS.time + Time.deltaTime * 4 < part2launchtime)
                yield return Yields.WaitForFixedUpdate;

            pedalboat_piku.autoJuicer.Kill_ConstantShake();

            // The move has two halves. EaseInSine covers the first half of the path, then
            // EaseOutBack covers the second. With LerpUnclamped the second half can pass pb_endPos
            // before settling.
            for (float i = 0; i < 0.425f; i += Time.fixedDeltaTime)
            {
                pedalboat_piku.rb.MovePosition(Vector2.LerpUnclamped(
                    pb_startPos,
                    pb_endPos,
                    EasingFunction.EaseInSine(0, 0.5f, i / 0.425f)));
                yield return Yields.WaitForFixedUpdate;
            }
            for (float i = 0; i < 0.425f; i += Time.fixedDeltaTime)
            {
                pedalboat_piku.rb.MovePosition(Vector2.LerpUnclamped(
                    pb_startPos,
                    pb_endPos,
                    EasingFunction.EaseOutBack(0.5f, 1f, i / 0.425f)));
                yield return Yields.WaitForFixedUpdate;
            }

            MUSIC_Part2.Play();
            GameManager.dialogueIsPlaying = false;

            // Snaps the boat to the end point and overwrites startPos, so a respawn later puts the
            // boat at the launched spot and not where it was boarded.
            pedalboat_piku.rb.position = pb_endPos;
            pedalboat_piku.startPos = pb_endPos;
            pedalboat_piku.canBeControlled = true;
            pedalboatCanon.enabled = true;
            Destroy(helicopter_ernie.gameObject);

            // The chase repeats until the mayor reaches the end trigger. Each death resets both
            // boats and replays the pre-chase line.
            bool pedalboat_Done = false;
            while (!pedalboat_Done)
            {
                bool pedalboat_onLava = true;
                while (pedalboat_onLava)
                {
                    // After a respawn the cannon stays off until the player pushes right. Its
                    // Start is called by hand before it is re-enabled.
                    if (!pedalboatCanon.enabled && pedalboat_piku.axisHorizontal > 0.05f)
                    {
                        pedalboatCanon.Start();
                        pedalboatCanon.enabled = true;
                    }

                    // The gap is the mayor's x minus Piku's x, so the mayor keeps his lead once
                    // Piku falls behind by 30 units.
                    float distance = pedalboat_mayor.rb.position.x - pedalboat_piku.rb.position.x;
                    float mayorAxis = Mathf.InverseLerp(pedalboats_maxDistance, pedalboats_minDistance, distance);
                    pedalboat_mayor.axisHorizontal = mayorAxis;

                    // Dying, leaving the boat, or the mayor reaching the end trigger all end one
                    // pass of the chase.
                    if (piku.isDead || piku.CurrentVehicle == null)
                    {
                        pedalboat_onLava = false;
                        break;
                    }
                    if (trigger_pedalboatEnd.IsInside(mayor))
                    {
                        pedalboat_onLava = false;
                        break;
                    }

                    yield return null;
                }

                // Leaving the boat alive is not an exit: the coroutine waits here until Piku dies
                // and then takes the respawn path.
                if (piku.CurrentVehicle == null)
                    while (!piku.isDead)
                        yield return null;

                if (piku.isDead)
                {
                    // The cannon is switched off during the two-second wait so it does not fire
                    // while the transition closes.
                    pedalboatCanon.enabled = false;
                    yield return Yields.WaitFor2Secs;
                    TransitionModule.S.Close(1, TransitionModule.S.TFX_PrettyLittleCircles);
                    while (TransitionModule.S.isPlaying)
                        yield return null;

                    pedalboatCanon.ResetProjectiles();

                    // Throttles are zeroed and both boats are put back at startPos. Piku's boat
                    // collider is turned back on because it may have been disabled when he died.
                    pedalboat_mayor.axisHorizontal = 0;
                    pedalboat_piku.axisHorizontal = 0;
                    pedalboat_piku.rb.position = pedalboat_piku.startPos;
                    pedalboat_mayor.rb.position = pedalboat_mayor.startPos;
                    pedalboat_piku.selfCollider.enabled = true;

                    yield return null;

                    // One frame before and after the reset lets each change apply before Piku is
                    // put back on the boat, which is locked until the line has replayed.
                    piku.ResetAfterKill(pedalboat_piku.rb.position + Vector2.up * 2);

                    yield return null;

                    pedalboat_piku.ActionOn(piku);
                    pedalboat_piku.canBeControlled = false;
                    pedalboat_piku.isHit = false;
                    yield return null;
                    LevelSpecific.S.PikuCam.InstantMove(piku.bodyTransform.position);

                    TransitionModule.S.Open(1, TransitionModule.S.TFX_PrettyLittleCircles);
                    while (TransitionModule.S.isPlaying)
                        yield return null;

                    yield return mayor._WaitForDialogue(dial_beforePedalboat, piku);
                    pedalboat_piku.canBeControlled = true;
                }
                else
                {
                    // Reached only when the mayor got to the end trigger with Piku still alive and
                    // aboard.
                    pedalboat_Done = true;
                    break;
                }
            }

            // isHit is set and NPC inputs are turned off here, before both boats are driven at
            // full throttle until the mayor's boat is within 0.05 of its end limit.
            pedalboat_piku.isHit = true;
            pedalboatCanon.enabled = false;

            pedalboat_piku.useNPCInputs = false;

            while (pedalboat_mayor.rb.position.x < pedalboat_mayor.limit_end.position.x - 0.05f)
            {
                pedalboat_piku.axisHorizontal = pedalboat_mayor.axisHorizontal = 1;
                yield return null;
            }

            pedalboat_mayor.axisHorizontal = 0;
            pedalboat_mayor.Eject();

            // The mayor's speed is matched to Piku's, and leg anticipation is set to a fifth of
            // it, so a max speed of 10 gives 2.
            mayor.WalkTo(pos_end_mayor);
            mayor.maxSpeed = piku.maxSpeed;
            mayor.legSystem.anticipation = mayor.maxSpeed / 5f;

            // Piku's boat keeps going alone to its own limit and then ejects him.
            while (pedalboat_piku.rb.position.x < pedalboat_piku.limit_end.position.x - 0.05f)
            {
                pedalboat_piku.axisHorizontal = 1;
                yield return null;
            }

            pedalboat_piku.axisHorizontal = 0;
            pedalboat_piku.Eject();
        }

        if (skipToTheEnd)
        {
            piku.Teleport(pos_end_piku, true, false);
            mayor.Teleport(pos_end_mayor, true, false);
        }

        MUSIC_Part2.Stop(5);

        piku.WalkTo(pos_end_piku);
        mayor.WalkTo(pos_end_mayor);
        piku.LookIntenselyAt(mayor);
        mayor.LookIntenselyAt(piku);

        // Both characters must arrive before the line plays, whichever gets there first.
        while (!piku.onTarget)
            yield return null;
        while (!mayor.onTarget)
            yield return null;

        yield return mayor._WaitForDialogue(dial_pedalBoatEnd, piku);

        camBounds_buttonRoom.ForScriptOnly = true;

        mayor.LookIntenselyAt(km_redButton.selfTransform);
        mayor.WalkTo(pos_end_mayor);
        while (!mayor.onTarget)
            yield return null;
        // The wait is on the button's kick count and not on the kick animation, so the alarm
        // starts on the actual hit.
        mayor.Kick(km_redButton);
        while (km_redButton.kickedCount <= 0)
            yield return null;

        AMB_Alarm.Play();
        yield return Yields.WaitForThreeThirdSec;

        // Loops on player 0. Its multiplier is changed later instead of restarting it: 0 at the
        // cut, 0.3, then 1, then a fade before Stop.
        RumbleInstance RI_Alarm = PlayerManager.S.GetPlayer(0).Vibrate_Loop(rumble_Alarm);

        SAS_Rumble.Play();
        SAS_Steam.Play();
        mayor.LookStopIntense();

        mayor.WalkTo(pos_lid_mayor, direction.left);

        LevelSpecific.S.PikuCam.StartShake(3.5f);
        piku.Act(expressionEnum.surprised);

        particles_smoke.Play();
        // The rotation axis is zeroed before the component is enabled so it does not start
        // spinning from an old value. Over 2.5 seconds the y spin eases from 0 to 650 while the
        // lava scale grows linearly, for example (1, 3.5, 1) at 1.25 seconds.
        constantRot.axis = Vector3.zero;
        constantRot.enabled = true;

        for (float i = 0; i < 2.5f; i += Time.deltaTime)
        {
            transform_buttonLava.localScale = Vector3.Lerp(buttonLava_scaleOnStart, buttonLava_scaleOnEnd, i / 2.5f);
            constantRot.axis.y = Mathf.Lerp(0f, 650f, EasingFunction.EaseInSine(0, 1f, i / 2.5f));
            yield return null;
        }
        transform_buttonLava.localScale = buttonLava_scaleOnEnd;

        yield return Yields.WaitFor2Secs;

        particles_lavaL.Play();
        particles_lavaR.Play();

        SAS_LavaRising.Play();

        // The lid's start position is kept so it can be put back after the cut. It is launched at
        // 30 units per second until no camera renders it; in the editor the Scene view counts as a
        // camera for isVisible.
        Vector2 lidPosOnStart = rb_lid.position;
        rb_lid.velocity = Vector2.up * 30;

        while (meshRenderer_lid.isVisible)
            yield return null;

        rb_lid.velocity = Vector2.zero;

        // The lava moves linearly over three seconds and is moved back to its start once the view
        // has cut away.
        for (float i = 0; i < 3; i += Time.deltaTime)
        {
            transform_megaLava.position = Vector3.Lerp(pos_megalava_start.position, pos_megalava_end.position, i / 3);
            yield return null;
        }

        // Everything from here to the one-second wait swaps the scene for the volcano exterior in
        // a single frame: sounds stop, the alarm rumble is silenced but kept, the bounds change,
        // the actors move onto the boulder, and the room props are reset out of view.
        LevelSpecific.S.PikuCam.StopShake(false);

        yield return Yields.WaitForASemiSec;
        camBounds_buttonRoom.ForceUnregister();

        AMB_Alarm.Stop();
        RI_Alarm.multiplier = 0;
        AMB_Volcano.Stop();
        SAS_Rumble.Stop();
        SAS_Steam.Stop();
        SAS_LavaRising.Stop();
        LevelSpecific.S.PikuCam.InstantBounds(camBounds_fullVolcano);
        SAS_WindLoop.Play();

        piku.Teleport(pos_pikuOnBoulder, true, true);
        piku.WalkTo(pos_pikuOnBoulder, direction.right);
        mayor.Teleport(pos_mayorOnBoulder, true, true);
        mayor.WalkTo(pos_mayorOnBoulder, direction.left);
        piku.LookIntenselyAt(mayor);
        mayor.LookIntenselyAt(piku);
        piku.Act();
        mayor.Act();
        particles_lavaL.Stop();
        particles_lavaR.Stop();
        constantRot.enabled = false;
        rb_lid.velocity = Vector2.zero;
        rb_lid.position = lidPosOnStart;
        rb_lid.rotation = 0f;
        transform_megaLava.position = pos_megalava_start.position;

        yield return Yields.WaitForASec;

        SAS_VolcanoRumble.Play(0.5f);
        RI_Alarm.multiplier = 0.3f;
        LevelSpecific.S.PikuCam.StartShake(0.75f);

        yield return Yields.WaitForASemiSec;

        // Birds leave one after another with a short gap each; an empty array skips straight on.
        for (int i = 0; i < birds.Length; i++)
        {
            birds[i].FlyAway();
            yield return Yields.WaitFor0_2Sec;
        }

        yield return Yields.WaitForASemiSec;

        GameManager.SoundSystem.PlayW_SFX(SFX_PlatformPop, transform_bigBoulder_fullVolcano);

        yield return Yields.WaitForAQuarterSec;

        // The shake is stopped and restarted at a higher value, and the alarm rumble goes back to
        // full as the eruption starts.
        LevelSpecific.S.PikuCam.StopShake(false);
        LevelSpecific.S.PikuCam.StartShake(4f);

        RI_Alarm.multiplier = 1;

        SAS_LavaRumble.Play(0.15f);

        autoJuicer_volcano.Launch_ConstantShake(0.2f);

        // Restores the button lava's flat scale from the earlier room.
        transform_buttonLava.localScale = buttonLava_scaleOnStart;
        particles_volcanoLavaL.Play();
        particles_volcanoLavaR.Play();

        // The boulder rises from start to end over 0.75 seconds. The finale plays the same path in
        // reverse.
        for (float i = 0; i < 0.75f; i += Time.deltaTime)
        {
            transform_bigBoulder_fullVolcano.position = Vector3.Lerp(pos_bigBoulder_start.position, pos_bigBoulder_end.position, i / 0.75f);
            yield return null;
        }

        yield return Yields.WaitFor2Secs;

        SAS_LavaRumble.Stop(1);
        SAS_WindLoop.Stop(1);
        SAS_VolcanoRumble.Stop(1);
        // The rumble fades with the 0.4-second swipe: 1 - i / 0.4 gives 0.75 at 0.1 seconds and 0
        // at the end, and the rumble is then stopped.
        TransitionModule.S.Close(0.4f, TransitionModule.S.TFX_SwipeUp);
        for (float i = 0; i < 0.4f; i += Time.deltaTime)
        {
            RI_Alarm.multiplier = 1 - (i / 0.4f);
            yield return null;
        }
        RI_Alarm.Stop();

        while (TransitionModule.S.isPlaying)
            yield return null;

        // The shake, camera bounds and volcano shake are switched while the screen is covered, so
        // the boulder-in-space view appears already set.
        LevelSpecific.S.PikuCam.StopShake();
        camBounds_fullVolcano.ForceUnregister();
        LevelSpecific.S.PikuCam.InstantBounds(camBounds_boulderInSpace);

        yield return Yields.WaitForAQuarterSec;

        autoJuicer_volcano.Kill_ConstantShake();

        AMB_Rumble.Play(0.4f);
        MUSIC_Part3.Play(1);

        TransitionModule.S.Open(0.4f, TransitionModule.S.TFX_SwipeDown);
        while (TransitionModule.S.isPlaying)
            yield return null;

        yield return Yields.WaitFor2Secs;

        mayor.Act(expressionEnum.mad);

        yield return mayor._WaitForDialogue(dial_beforeKick1, piku);

        piku.PlayerInput();
        // Sets a flag on the shared ScreenEffects singleton; nothing in this class sets it back.
        ScreenEffects.S.useAltKickParticles = true;

        // From here any kick the mayor's kick module reports goes through MayorKick.
        mayor.kickModule.Event_Kicked += MayorKick;
        bool hasBeenKicked = false;

        // Waits for a kick. If Piku falls below the limit first, he is returned to the boulder
        // behind a transition. A kick only counts when Piku's x is outside the mayor's horizontal
        // bounds: with bounds 10 to 12, a kick from x 11 is cleared and ignored, while one from x
        // 9 is accepted.
        while (!hasBeenKicked)
        {
            while (!mayorKicked)
            {
                if (piku.bodyTransform.position.y <= pos_fallLimitOnBoulder.position.y)
                {
                    piku.BehaviorStart_StickTo(direction.right);
                    TransitionModule.S.Close(1, TransitionModule.S.TFX_PrettyLittleCircles);
                    while (TransitionModule.S.isPlaying)
                        yield return null;
                    piku.Teleport(pos_pikuOnBoulder, true, true);
                    yield return Yields.WaitForThreeThirdSec;
                    TransitionModule.S.Open(1, TransitionModule.S.TFX_PrettyLittleCircles);
                    while (TransitionModule.S.isPlaying)
                        yield return null;
                    piku.PlayerInput();
                }
                yield return null;
            }

            if (piku.bodyRb.position.x > mayor.bodyBounds.min.x)
                if (piku.bodyRb.position.x < mayor.bodyBounds.max.x)
                {
                    mayorKicked = false;
                    continue;
                }

            hasBeenKicked = true;
        }

        AMB_Rumble.Stop();
        MUSIC_Part3.Stop();

        // Cancels the mayor's movement states and bends and flips his legs for the hit pose. A
        // kinematic Rigidbody2D ignores gravity but still moves by the velocity set after the
        // freeze.
        mayor.MoveStart_Fall(NPC.movementEnum.None);
        mayor.MoveStart_Custom(NPC.movementEnum.None);

        mayor.legSystem.SetBend();
        mayor.legSystem.ShouldBendKnees = true;
        mayor.legSystem.Flip_Opposite();

        mayor.bodyRb.isKinematic = true;

        mayor.Face.eyes.ForceOpen();
        piku.Face.eyes.ForceOpen();

        // With timeScale at 0, the zoom loops run on unscaled time and yield one frame at a time;
        // scaled waits such as WaitForSeconds would never end.
        Time.timeScale = 0;
        LevelSpecific.S.PikuCam.isManual = true;
        // Frames both characters. Bounds.Expand(3) grows the size by 3, which adds 1.5 on each
        // side. The rig keeps its z.
        Bounds pikuAndMayorBounds = piku.BoundsWithLegs;
        pikuAndMayorBounds.Encapsulate(mayor.BoundsWithLegs);
        pikuAndMayorBounds.Expand(3);

        Vector3 desiredCamPosition = pikuAndMayorBounds.center;
        desiredCamPosition.z = LevelSpecific.S.PikuCam.camRig.position.z;

        LevelSpecific.S.PikuCam.InstantMove(desiredCamPosition);

        GameManager.dialogueIsPlaying = true;

        GameManager.SoundSystem.PlayW_SFX(SFX_Hit1);

        // Three hit beats, each with a sound, a tilt (15, -15, 0), a quick eased zoom (5 to 6, 3
        // to 4, 1 to 2) over 0.25 seconds and a 0.7-second hold. A beat does not advance while the
        // game is paused.
        LevelSpecific.S.PikuCam.InstantResize(5);
        LevelSpecific.S.PikuCam.camRig.localEulerAngles = Vector3.forward * 15;

        for (float i = 0; i < 0.25f; i += Time.unscaledDeltaTime)
        {
            LevelSpecific.S.PikuCam.InstantResize(Mathf.Lerp(5, 6, EasingFunction.EaseOutSine(0, 1, i / 0.25f)));
            yield return 0;
        }
        LevelSpecific.S.PikuCam.InstantResize(6);

        float nextZoom = Time.unscaledTime + 0.7f;
        while (Time.unscaledTime < nextZoom) { yield return 0; }

        while (GameManager.isPausing) { yield return 0; }

        GameManager.SoundSystem.PlayW_SFX(SFX_Hit2);

        LevelSpecific.S.PikuCam.camRig.localEulerAngles = Vector3.forward * -15f;

        LevelSpecific.S.PikuCam.InstantResize(3);
        for (float i = 0; i < 0.25f; i += Time.unscaledDeltaTime)
        {
            LevelSpecific.S.PikuCam.InstantResize(Mathf.Lerp(3, 4, EasingFunction.EaseOutSine(0, 1, i / 0.25f)));
            yield return 0;
        }
        LevelSpecific.S.PikuCam.InstantResize(4);

        nextZoom = Time.unscaledTime + 0.7f;
        while (Time.unscaledTime < nextZoom) { yield return 0; }

        while (GameManager.isPausing) { yield return 0; }

        GameManager.SoundSystem.PlayW_SFX(SFX_Hit3);

        LevelSpecific.S.PikuCam.camRig.localEulerAngles = Vector3.zero;

        LevelSpecific.S.PikuCam.InstantResize(1);
        for (float i = 0; i < 0.25f; i += Time.unscaledDeltaTime)
        {
            LevelSpecific.S.PikuCam.InstantResize(Mathf.Lerp(1, 2, EasingFunction.EaseOutSine(0, 1, i / 0.25f)));
            yield return 0;
        }
        LevelSpecific.S.PikuCam.InstantResize(2);

        nextZoom = Time.unscaledTime + 0.7f;
        while (Time.unscaledTime < nextZoom) { yield return 0; }

        while (GameManager.isPausing) { yield return 0; }

        GameManager.SoundSystem.PlayW_SFX(SFX_NormalKick, 0.7f);

        // Scaled time comes back before the launch velocity is set.
        Time.timeScale = 1;

        GameManager.SoundSystem.PlayW_SFX(SFX_MayorFlying);
        GameManager.dialogueIsPlaying = false;
        // Lerp(up, right, 0.6) is (0.6, 0.4), so the launch is (4.2, 2.8) for a rightward kick and
        // (-4.2, 2.8) for a leftward one. The particles are rotated to the opposite angle for each
        // side.
        transform_finalParticles.localEulerAngles = Vector3.forward * (kickDirection.x > 0 ? -60 : 60);
        mayor.bodyRb.velocity = Vector2.Lerp(Vector2.up, kickDirection.x > 0 ? Vector2.right : Vector2.left, 0.6f) * 7;
        mayor.bodyRb.angularVelocity = -23;
        mayor.Act();
        piku.BehaviorStart_StickToWithOrientation(mayor.bodyTransform);
        piku.LookIntenselyAt(mayor);
        mayor.LookStopIntense();
        LevelSpecific.S.PikuCam.InstantBounds(camBounds_boulderInSpace);
        LevelSpecific.S.PikuCam.isManual = false;
        // Pause(true) also pauses the child systems.
        particles_stars.Pause(true);

        yield return Yields.WaitForASec;

        // Waits at least a second and then until the mayor is fully off camera before cutting to
        // his space shot.
        while (LevelSpecific.S.PikuCam.Contains(mayor.BoundsWithLegs))
            yield return null;

        mayor.bodyRb.velocity = Vector2.zero;
        mayor.Teleport(pos_mayorInSpace, false, false);
        camBounds_boulderInSpace.ForceUnregister();
        LevelSpecific.S.PikuCam.InstantBounds(camBounds_mayorInSpace);

        // GreenBox starts muted at full volume together with MayorInSpace and is only unmuted in
        // the ending room.
        MUSIC_GreenBox.AS.mute = true;
        MUSIC_GreenBox.desiredVolume = 1;
        MUSIC_GreenBox.Play();
        MUSIC_MayorInSpace.Play();

        yield return Yields.WaitFor3Secs;

        // Piku looks toward the side the mayor was sent, taken from the same sign of
        // kickDirection.x.
        if (kickDirection.x > 0)
        {
            piku.BehaviorStart_StickToWithOrientation(pos_lookAt_mayorR);
            piku.LookIntenselyAt(pos_lookAt_mayorR);
        }
        else
        {
            piku.BehaviorStart_StickToWithOrientation(pos_lookAt_mayorL);
            piku.LookIntenselyAt(pos_lookAt_mayorL);
        }

        // The mayor's lines have no listener, so they play with no partner to face.
        yield return mayor._WaitForDialogue(dial_afterKick1, null, DialMove.NoneAndNoDirection);

        yield return Yields.WaitForASec;

        yield return mayor._WaitForDialogue(dial_afterKick2, null, DialMove.NoneAndNoDirection);

        yield return Yields.WaitForASec;

        mayor.Act(expressionEnum.excited);

        yield return mayor._WaitForDialogue(dial_afterKick3, null, DialMove.NoneAndNoDirection);

        yield return Yields.WaitFor3Secs;

        mayor.Act();

        yield return mayor._WaitForDialogue(dial_afterKick4, null, DialMove.NoneAndNoDirection);

        // A slower drift in the same direction: (0.6, 0.4) × 3 = (1.8, 1.2).
        mayor.bodyRb.velocity = Vector2.Lerp(Vector2.up, kickDirection.x > 0 ? Vector2.right : Vector2.left, 0.6f) * 3f;

        yield return Yields.WaitFor2Secs;

        camBounds_mayorInSpace.ForceUnregister();
        LevelSpecific.S.PikuCam.InstantBounds(camBounds_boulderInSpace);

        Pikuniku.Achievements.AchievementManager.S.LaunchedMayorIntoSpace(true);

        // The mayor stops once the view is back on the boulder.
        mayor.bodyRb.velocity = Vector2.zero;
        mayor.bodyRb.angularVelocity = 0;
        camBounds_boulderInSpace.ForScriptOnly = true;

        yield return Yields.WaitForASec;

        piku.LookStopIntense();

        yield return Yields.WaitForASec;
        // Puts the hole under Piku by converting his world position into the wrapper's parent
        // space and changing only the x.
        Vector3 holePosition = wrapper_hole1.localPosition;
        holePosition.x = wrapper_hole1.parent.InverseTransformPoint(piku.bodyRb.position).x;
        wrapper_hole1.localPosition = holePosition;
        renderer_hole.enabled = true;
        bool pikuFell = false;

        GameManager.SoundSystem.PlayW_SFX(SFX_HoleOpen, transform_hole1.position);
        // The hole opens over 0.4 seconds with EaseOutBack, so it briefly grows past full size.
        // Past 0.3 seconds the platform collider is turned off and the mask shown, once only
        // thanks to pikuFell, so Piku drops through.
        for (float i = 0; i < 0.4f; i += Time.deltaTime)
        {
            transform_hole1.localScale = Vector3.LerpUnclamped(Vector3.zero, Vector3.one, EasingFunction.EaseOutBack(0, 1, i / 0.4f));
            if (!pikuFell && i > 0.3f)
            {
                pikuFell = true;
                piku.Act(expressionEnum.surprised);
                renderer_holeMask.enabled = true;
                collider_platform.enabled = false;
            }
            yield return null;
        }
        transform_hole1.localScale = Vector3.one;

        // Waits until the top of Piku's bounds is below the bottom of the hole before it closes.
        while (piku.bodyBounds.max.y > renderer_hole.bounds.min.y)
            yield return null;

        GameManager.SoundSystem.PlayW_SFX(SFX_HoleClose, transform_hole1.position);
        for (float i = 0; i < 0.4f; i += Time.deltaTime)
        {
            transform_hole1.localScale = Vector3.LerpUnclamped(Vector3.one, Vector3.zero, EasingFunction.EaseInBack(0, 1, i / 0.4f));
            yield return null;
        }
        transform_hole1.localScale = Vector3.zero;

        yield return Yields.WaitForThreeThirdSec;

        // Bounds switch to the ending room before the boulder bounds are unregistered, and
        // GreenBox is unmuted as MayorInSpace stops.
        LevelSpecific.S.PikuCam.InstantBounds(camBounds_endingRoom);
        camBounds_boulderInSpace.ForceUnregister();
        MUSIC_MayorInSpace.Stop();
        MUSIC_GreenBox.AS.mute = false;

        yield return Yields.WaitForThreeThirdSec;

        GameManager.SoundSystem.PlayW_SFX(SFX_HoleOpen, transform_hole2.position);
        for (float i = 0; i < 0.4f; i += Time.deltaTime)
        {
            transform_hole2.localScale = Vector3.LerpUnclamped(Vector3.zero, Vector3.one, EasingFunction.EaseOutBack(0, 1, i / 0.4f));
            yield return null;
        }
        transform_hole2.localScale = Vector3.one;

        // Piku is placed at the ending-room spot while the second hole is open. The hole closes
        // once his movement state reads Walk.
        piku.Teleport(pos_beforeEndingRoom, false, false);
        piku.WalkTo(pos_beforeEndingRoom, direction.right);
        ghost.LookIntenselyAt(piku);

        while (piku.state_Movement != NPC.movementEnum.Walk)
            yield return null;

        GameManager.SoundSystem.PlayW_SFX(SFX_HoleClose, transform_hole2.position);
        for (float i = 0; i < 0.4f; i += Time.deltaTime)
        {
            transform_hole2.localScale = Vector3.LerpUnclamped(Vector3.one, Vector3.zero, EasingFunction.EaseInBack(0, 1, i / 0.4f));
            yield return null;
        }
        transform_hole2.localScale = Vector3.zero;

        piku.Act();
        piku.LookIntenselyAt(ghost);

        yield return Yields.WaitForASemiSec;

        yield return ghost._WaitForDialogue(dial_ending1, piku);

        yield return Yields.WaitForASemiSec;

        // The ghost glides to the big face's eyes over two seconds of physics time and is snapped
        // exactly there afterwards.
        Vector2 ghostPosOnStart = ghost.bodyRb.position;
        for (float i = 0; i < 2; i += Time.fixedDeltaTime)
        {
            ghost.bodyRb.position = Vector2.Lerp(
                ghostPosOnStart,
                bigFace.transform_eyesParent.position,
                EasingFunction.EaseInOutSine(0, 1, i / 2f));
            yield return Yields.WaitForFixedUpdate;
        }
        ghost.bodyRb.position = bigFace.transform_eyesParent.position;

        // Waits until the ghost's fade has finished before the big face opens.
        ghost.Disappear(false);
        while (ghost.isUpdatingTransparency)
            yield return null;

        yield return Yields.WaitForASemiSec;

        bigFace.Open();

        yield return Yields.WaitForASemiSec;

        piku.LookIntenselyAt(bigFace.eyesWrapper);

        yield return Yields.WaitForASemiSec;

        bigFace.LookAt(piku.bodyTransform);

        yield return Yields.WaitForASemiSec;

        // These lines are launched directly with the big face's dialogue component as speaker, so
        // the coroutine polls isPlaying instead of using an NPC's _WaitForDialogue.
        DialogueManager.S.LaunchDialogue(dial_ending2, bigFace.dm, piku, DialMove.NoneAndNoDirection);
        while (DialogueManager.S.isPlaying)
            yield return null;

        yield return Yields.WaitForASec;

        DialogueManager.S.LaunchDialogue(dial_ending5, bigFace.dm, piku, DialMove.NoneAndNoDirection);
        while (DialogueManager.S.isPlaying)
            yield return null;

        // The face closes for three seconds and reopens before the random score line.
        bigFace.Close();
        piku.LookStopIntense();
        yield return Yields.WaitFor3Secs;
        piku.LookIntenselyAt(bigFace.eyesWrapper);
        bigFace.Open();

        DialogueManager.S.LaunchDialogue(dial_score[UnityEngine.Random.Range(0, dial_score.Length)], bigFace.dm, piku, DialMove.NoneAndNoDirection);
        while (DialogueManager.S.isPlaying)
            yield return null;

        yield return Yields.WaitForASemiSec;

        // pikuFell is reused as the once-only guard for the third hole. Past 0.3 seconds the
        // ending-room ground is turned off.
        pikuFell = false;
        piku.LookStopIntense();
        GameManager.SoundSystem.PlayW_SFX(SFX_HoleOpen, transform_hole3.position);

        for (float i = 0; i < 0.4f; i += Time.deltaTime)
        {
            transform_hole3.localScale = Vector3.LerpUnclamped(Vector3.zero, Vector3.one, EasingFunction.EaseOutBack(0, 1, i / 0.4f));
            if (!pikuFell && i > 0.3f)
            {
                pikuFell = true;
                piku.Act(expressionEnum.surprised);
                collider_groundEndingRoom.enabled = false;
            }
            yield return null;
        }
        transform_hole3.localScale = Vector3.one;

        yield return Yields.WaitForASemiSec;

        GameManager.SoundSystem.PlayW_SFX(SFX_HoleClose, transform_hole3.position);
        for (float i = 0; i < 0.4f; i += Time.deltaTime)
        {
            transform_hole3.localScale = Vector3.LerpUnclamped(Vector3.one, Vector3.zero, EasingFunction.EaseInBack(0, 1, i / 0.4f));
            yield return null;
        }
        transform_hole3.localScale = Vector3.zero;

        // Stops every particle system used earlier before the view returns to the volcano.
        particles_volcanoLavaL.Stop();
        particles_volcanoLavaR.Stop();
        particles_lavaL.Stop();
        particles_lavaR.Stop();
        particles_stars.Stop();
        particles_smoke.Stop();

        greenButton.transform.localPosition = new Vector3(0.1f, 0, 0.1f);
        MUSIC_GreenBox.Stop(1);

        yield return Yields.WaitForASec;

        // The new bounds are set before the ending-room bounds are unregistered, as at the other
        // cuts.
        LevelSpecific.S.PikuCam.InstantBounds(camBounds_fullVolcano);
        GameManager.SoundSystem.PlayW_SFX(SFX_PikuFall);
        camBounds_endingRoom.ForceUnregister();

        yield return Yields.WaitForThreeThirdSec;

        // Runs the boulder path in reverse over 1.35 seconds.
        for (float i = 0; i < 1.35f; i += Time.deltaTime)
        {
            transform_bigBoulder_fullVolcano.position = Vector3.Lerp(pos_bigBoulder_end.position, pos_bigBoulder_start.position, i / 1.35f);
            yield return null;
        }

        // The rebels and the aerial bucket are switched on only now. Piku is dropped at the
        // boulder end point with a small downward velocity and no spin.
        Rebel_Orange.Enable();
        Rebel_Pink.Enable();
        Rebel_Green.Enable();
        aerialBucket_go.SetActive(true);

        piku.Teleport(pos_bigBoulder_end, false, false);
        piku.WalkTo(pos_bigBoulder_end, direction.none);
        piku.bodyRb.velocity = Vector2.down;
        piku.bodyRb.angularVelocity = 0;

        // Waits until Piku's renderer has become visible and then invisible again, meaning he has
        // fallen through the view.
        while (!piku.bodyRenderer.isVisible)
            yield return null;

        while (piku.bodyRenderer.isVisible)
            yield return null;

        Rebel_Green.LookIntenselyAt(greenButton);
        Rebel_Orange.LookIntenselyAt(Rebel_Green);
        Rebel_Pink.LookIntenselyAt(Rebel_Green);

        yield return Yields.WaitForASec;

        // The camera is put in manual mode before the finale bounds take over, and the volcano
        // ambience starts again.
        LevelSpecific.S.PikuCam.isManual = true;
        LevelSpecific.S.PikuCam.InstantBounds(camBounds_finale);
        AMB_Volcano.Play();
        camBounds_fullVolcano.ForceUnregister();

        yield return Yields.WaitForASec;

        yield return Rebel_Green._WaitForDialogue(dial_ending11, null, DialMove.NoneAndNoDirection);

        Rebel_Green.LookStopIntense();
        Rebel_Green.WalkTo(pos_finale_greenBetween, direction.left);
        Rebel_Orange.BehaviorStart_StickTo(direction.left);

        // Piku is placed in the air at the finale point, and the coroutine waits until Green has
        // arrived and Piku's state reads Walk.
        piku.Teleport(pos_finale_inAir, false, true);
        piku.WalkTo(pos_finale_inAir, direction.right);

        yield return Yields.WaitForThreeThirdSec;

        Rebel_Green.LookIntenselyAt(piku);
        Rebel_Pink.LookIntenselyAt(piku);
        Rebel_Orange.LookIntenselyAt(piku);
        Rebel_Pink.BehaviorStart_StickToWithOrientation(piku.bodyTransform);
        Rebel_Orange.BehaviorStart_StickToWithOrientation(piku.bodyTransform);
        Rebel_Green.BehaviorStart_StickToWithOrientation(piku.bodyTransform);

        while (!Rebel_Green.onTarget)
            yield return null;
        while (piku.state_Movement != NPC.movementEnum.Walk)
            yield return null;

        piku.LookIntenselyAt(Rebel_Pink);

        yield return Rebel_Pink._WaitForDialogue(dial_ending12, piku);
        yield return Rebel_Green._WaitForDialogue(dial_ending13, piku);
        yield return Rebel_Orange._WaitForDialogue(dial_ending14, piku);

        yield return Yields.WaitForASec;

        yield return Rebel_Pink._WaitForDialogue(dial_ending15, piku);
        yield return Rebel_Green._WaitForDialogue(dial_ending16, piku);

        Rebel_Pink.LookStopIntense();
        Rebel_Green.LookStopIntense();
        Rebel_Orange.LookStopIntense();

        Rebel_Pink.WalkTo(pos_finale_rebPink, direction.left);
        Rebel_Green.WalkTo(pos_finale_rebGreen, direction.left);
        Rebel_Orange.WalkTo(pos_finale_rebOrange, direction.left);

        // Piku turns left only once Pink is more than one unit to his left.
        while (Rebel_Pink.bodyRb.position.x >= piku.bodyRb.position.x - 1)
            yield return null;

        piku.BehaviorStart_StickTo(direction.left);

        // All three rebels must reach their marks before they turn to Piku for the last line.
        while (!Rebel_Pink.onTarget)
            yield return null;
        while (!Rebel_Green.onTarget)
            yield return null;
        while (!Rebel_Orange.onTarget)
            yield return null;

        Rebel_Green.BehaviorStart_StickToWithOrientation(piku.bodyTransform);
        Rebel_Orange.BehaviorStart_StickToWithOrientation(piku.bodyTransform);
        Rebel_Pink.BehaviorStart_StickToWithOrientation(piku.bodyTransform);

        Rebel_Green.LookIntenselyAt(piku);
        Rebel_Pink.LookIntenselyAt(piku);
        Rebel_Orange.LookIntenselyAt(piku);

        yield return Rebel_Green._WaitForDialogue(dial_ending17, piku);

        yield return Yields.WaitForASemiSec;

        // After the jump and the walk, each wait on the Walk state makes sure Piku is grounded
        // before the next step.
        piku.Jump(2f);
        while (piku.state_Movement != NPC.movementEnum.Walk)
            yield return null;

        piku.WalkTo(pos_finale_Piku, direction.left);

        while (!piku.onTarget)
            yield return null;
        while (piku.state_Movement != NPC.movementEnum.Walk)
            yield return null;

        // The bucket sequence runs on its own, and the coroutine resumes once the bucket disables
        // itself.
        aerialBucket.OnActivation(piku);
        while (aerialBucket.enabled)
            yield return null;

        Rebel_Pink.LookIntenselyAt(pos_finale_away);
        Rebel_Green.LookIntenselyAt(pos_finale_away);
        Rebel_Orange.LookIntenselyAt(pos_finale_away);
        piku.LookIntenselyAt(pos_finale_away);

        // Forms a chain out of the scene: Pink walks away, Orange follows Pink, Green follows
        // Orange and Piku follows Green.
        Rebel_Pink.WalkTo(pos_finale_away, direction.left);
        Rebel_Green.BehaviorStart_Follow(Rebel_Orange);
        Rebel_Orange.BehaviorStart_Follow(Rebel_Pink);
        piku.BehaviorStart_Follow(Rebel_Green);

        // Waits until Piku leaves the view or five seconds pass, whichever comes first.
        float timeBeforeT = Time.time + 5;
        while (LevelSpecific.S.PikuCam.Contains(piku.BoundsWithLegs) && Time.time < timeBeforeT)
            yield return null;

        yield return Yields.WaitForThreeThirdSec;

        // The slot gets a fixed restart scene, position and story index, and the same index is set
        // on the story manager before the save parameters and the credits transition.
        GameManager.CurrentSlot.LastScene = sceneToRestart.SceneName;
        GameManager.CurrentSlot.PikuPosition = new Pikuniku.Persistence.Vector2(636.9f, 642.27f);
        GameManager.CurrentSlot.MainStoryIndex = 47;
        MainStory_Manager.S.CurrentSegment = 47;
        LevelSpecific.S.Save_OnEnd = saveParameters_onEnd;
        TransitionModule.S.SceneTransition_Smooth(scene_credits, true, TransitionType.CIRCLE, 1.3f);

    }

    /// <summary>
    /// Only records the kick. Whether it counts is decided by the boulder loop, which clears
    /// mayorKicked to reject one.
    /// </summary>
    void MayorKick(NPC kicker, Vector2 point, Vector2 direction)
    {
        kickPoint = point;
        kickDirection = direction;
        mayorKicked = true;
    }
}
