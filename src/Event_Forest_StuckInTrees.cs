/*
 * Runs the forest story sequence as a single coroutine, made of consecutive blocks keyed on
 * MainStory_Manager.S.CurrentSegment: below 12, then 12, 13, 14 and 15. Each block waits on
 * triggers, player actions or object states, scripts Piku, the villagers, camera bounds, sound and
 * rumble, hands control back with piku.PlayerInput(), and calls StartNewSegment with the next
 * number, which the following block tests for. A local hasBeenSetup flag lets only the first block
 * entered place objects for a resume; later blocks skip their setup, and guarded Destroy calls
 * remove props of sections that were already passed when the event starts at a later segment. Once
 * the blocks are done, the three resistance villagers are destroyed and Event_Disco is started. A
 * nested BezierJump struct stores a three-point arc whose middle point is raised by the
 * start-to-end distance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;
using Pikuniku.Event;
using Pikuniku.Rumble;

public class Event_Forest_StuckInTrees : EventScript
{
    /// <summary>
    /// Robot cutscene shown after the tree falls; the wrapper is destroyed once the director stops,
    /// or straight away when the event resumes at segment 12 or later.
    /// </summary>
    public GameObject GiantRobotAnimationWrapper;
    public PlayableDirector GiantRobotDirector;
    /// <summary>
    /// Only its 2D rotation is driven, from 0 to 90 degrees, during the fall in the first block.
    /// </summary>
    public Rigidbody2D FallingTree;
    public Villager VillagerInTree;
    public Villager VillagerResistance_1;
    public Villager VillagerResistance_2;
    public Villager VillagerResistance_3;
    /// <summary>
    /// Each EventTrigger here is awaited with WaitUntilInside(piku), so a block pauses until Piku
    /// enters that area.
    /// </summary>
    public EventTrigger Trigger_TreeFall;
    public EventTrigger Trigger_BeforeBoulder;

    public ParticleSystem TreeFall_Particles_Smoke;
    public ParticleSystem TreeFall_Particles_Leaves;

    /// <summary>
    /// The player character; it is locked into scripted behaviours during cutscenes and released
    /// with PlayerInput() at the end of each part.
    /// </summary>
    public Piku piku;

    /// <summary>
    /// Registered with ForceRegister, faded in through Influence while the robot timeline plays,
    /// faded out, then unregistered and its component destroyed.
    /// </summary>
    public CamBounds GiantRobotCamBounds;
    public Transform FallTree_ShowVillagerPos;
    public Transform RobotLookPoint;

    // FOREST
    [Header("Part: BIG BOULDER")]
    public Transform Pos_NPCBeforeRock;
    public Transform Pos_PikuBeforeRock;
    public Transform Pos_PineConeBeforeRock;
    public Forest_BigStone BigStone;
    public ExplosivePineCone PineCone;
    public PathBase PineConePath;

    public CamBounds CamBounds_BeforeBoulder1;
    public CamBounds CamBounds_BeforeBoulder2;
    public CamBounds CamBounds_Pinecone;

    public Transform BigBoulderLookTarget;

    /// <summary>
    /// All three curves are sampled with the same normalised time (0 to 1) over the 3.25 s pinecone
    /// throw: one drives the path position and spin, one the music pitch, one the camera bounds
    /// influence.
    /// </summary>
    public AnimationCurve PineconeCurve;
    public AnimationCurve PineconeMusicPitchCurve;
    public AnimationCurve PineconeCamBoundsInfluenceCurve;

    public Transform Pos_NpcAfterRock;

    [Header("Part: PUZZLES")]
    public UnlockByKick NPC1_UBK;
    public UnlockByKick NPC2_UBK;

    public EventTrigger Trigger_Help1;
    public EventTrigger Trigger_Help2;

    public CamBounds CamBounds_Help1;
    public CamBounds CamBounds_Help2;
    public GameObject CamBounds_Puzzle1;
    public GameObject CamBounds_Puzzle2;

    /// <summary>
    /// Registered once a puzzle is solved so the camera frames the freed villager, and unregistered
    /// after that villager has left the screen.
    /// </summary>
    public CamBounds CamBounds_Rotator1;
    public CamBounds CamBounds_Rotator2;




    [Header("Part: GO TO VILLAGE")]
    public EventTrigger Trigger_BeforeVillage;
    public Transform Pos_End1;
    public Transform Pos_End2;
    public Transform Pos_End3;
    public Transform Pos_EndPiku;


    /// <summary>
    /// Spot the end pinecone is tossed to before the player must kick it.
    /// </summary>
    public Transform Pos_PineConeToKick;
    public ExplosivePineCone EndPineCone;

    public GameObject GiantRobotEnd_Wrapper;
    public GameObject CutTreeEnd_Wrapper;
    public PlayableDirector GiantRobotEnd_Director;

    public CamBounds CamBounds_VillagerGroupEnd;
    public CamBounds CamBounds_VillagerGroupEndWithPiku;
    public CamBounds CamBounds_RobotEnd;

    /// <summary>
    /// Idle is played looping while the robot is on screen; GetOut is played with Hold, and its
    /// duration sets how long the script waits before the cut tree is shown.
    /// </summary>
    public PlayableAsset Anim_GiantRobot_Idle;
    public PlayableAsset Anim_GiantRobot_GetOut;
    public Transform GiantRobotEnd_LookTarget;

    public AnimationCurve Curve_PineconeBounce;

    /// <summary>
    /// Landing points of the three pinecone bounces; Bp_1 to Bp_3 are the raised control points of
    /// the arcs between them.
    /// </summary>
    public Transform BouncePos_NPC1;
    public Transform BouncePos_NPC2;
    public Transform BouncePos_NPC3;

    public Transform Bp_1;
    public Transform Bp_2;
    public Transform Bp_3;

    public CamBounds CamBounds_EndRobotFocus;
    public Transform Pos_PineconeExplosion;
    public Transform Pos_Away;

    /// <summary>
    /// Enabled for the final walk-off and its GameObject destroyed once all three villagers have
    /// left the camera.
    /// </summary>
    public Collider2D End_AIHelper;

    public ParticleSystem SawParticles;





    public EventScript Event_Disco;


    [Header("Audio")]
    public SFX_Object SFX_TreeFall;
    public SFX_Object SFX_TreeFallLeaves;
    public SFX_Object SFX_HeadBounce1;
    public SFX_Object SFX_HeadBounce2;
    public SFX_Object SFX_HeadBounce3;
    public SFX_Object SFX_RobotExplode;
    public SFX_Object SFX_Saw;
    public SFX_Object SFX_PineconeKick;
    public SFX_Object SFX_PineconeThrow;
    public SFX_Object SFX_PineconePitch;
    public SFX_Object SFX_PineconePop;
    public SFX_Object SFX_BoulderExplode;
    public SFX_Object SFX_BigNoise;

    /// <summary>
    /// The saw loop's volume is capped when the last part starts and the loop is stopped when the
    /// pinecone explodes; the helix loop is stopped after the robot leaves.
    /// </summary>
    public LoopingAudioSource las_endRobot_helix;
    public LoopingAudioSource las_endRobot_saw;
    public Transform target_sawLoop;

    /// <summary>
    /// Rumble assets are played on player 0; the tree fall one loops and is kept as a
    /// RumbleInstance so it can be stopped when the tree lands.
    /// </summary>
    public RumbleAsset rumble_boulderExplosion;
    public RumbleAsset rumble_robotExplode;
    public SFX_Object SFX_RumbleTree;
    public RumbleAsset rumble_treeFall;

    /// <summary>
    /// Dialogue keys of type SceneSpecific, shared by every instance as static readonly values; the
    /// reminder one replaces the trapped villager's dialogue list once the first part is over.
    /// </summary>
    static readonly dialogueSegment dial_AfterFallTree = new dialogueSegment("villagerInTree1", dialogueType.SceneSpecific);
    static readonly dialogueSegment dial_AfterFallTree2 = new dialogueSegment("villagerInTree2", dialogueType.SceneSpecific);
    static readonly dialogueSegment dial_AfterFallTreeReminder = new dialogueSegment("villagerInTreeReminder", dialogueType.SceneSpecific);

    // FOREST
    static readonly dialogueSegment dial_AfterFirstRotator = new dialogueSegment("villagerTreeFound1", dialogueType.SceneSpecific);
    static readonly dialogueSegment dial_AfterSecondRotator = new dialogueSegment("villagerTreeFound2", dialogueType.SceneSpecific);

    static readonly dialogueSegment dial_villagerBeforeRock1 = new dialogueSegment("villagerBeforeRock1", dialogueType.SceneSpecific);
    static readonly dialogueSegment dial_villagerBeforeRock2 = new dialogueSegment("villagerBeforeRock2", dialogueType.SceneSpecific);
    static readonly dialogueSegment dial_villagerAfterRock = new dialogueSegment("villagerAfterRock1", dialogueType.SceneSpecific);




    static readonly dialogueSegment dial_villagerOneToGo1 = new dialogueSegment("villagerOneToGo1", dialogueType.SceneSpecific);
    static readonly dialogueSegment dial_villagerOneToGo2 = new dialogueSegment("villagerOneToGo2", dialogueType.SceneSpecific);

    static readonly dialogueSegment dial_villagerHelp1 = new dialogueSegment("villagerHelp1", dialogueType.SceneSpecific);
    static readonly dialogueSegment dial_villagerHelp2 = new dialogueSegment("villagerHelp2", dialogueType.SceneSpecific);


    // GO TO VILLAGE
    static readonly dialogueSegment dial_beforeVillage1 = new dialogueSegment("villagerBeforeVillage1", dialogueType.SceneSpecific);
    static readonly dialogueSegment dial_beforeVillage2 = new dialogueSegment("villagerBeforeVillage2", dialogueType.SceneSpecific);
    static readonly dialogueSegment dial_beforeVillage3 = new dialogueSegment("villagerBeforeVillage3", dialogueType.SceneSpecific);
    static readonly dialogueSegment dial_beforeVillage4 = new dialogueSegment("villagerBeforeVillage4", dialogueType.SceneSpecific);
    static readonly dialogueSegment dial_beforeVillage5 = new dialogueSegment("villagerBeforeVillage5", dialogueType.SceneSpecific);
    static readonly dialogueSegment dial_beforeVillage6 = new dialogueSegment("villagerBeforeVillage6", dialogueType.SceneSpecific);
    static readonly dialogueSegment dial_beforeVillage6_1 = new dialogueSegment("villagerBeforeVillage6.1", dialogueType.SceneSpecific);
    static readonly dialogueSegment dial_beforeVillage_wrongKick = new dialogueSegment("villagerBeforeVillage_wrongkick", dialogueType.SceneSpecific);

    static readonly dialogueSegment dial_beforeVillage7 = new dialogueSegment("villagerBeforeVillage7", dialogueType.SceneSpecific);
    static readonly dialogueSegment dial_beforeVillage8 = new dialogueSegment("villagerBeforeVillage8", dialogueType.SceneSpecific);
    static readonly dialogueSegment dial_beforeVillage9 = new dialogueSegment("villagerBeforeVillage9", dialogueType.SceneSpecific);
    static readonly dialogueSegment dial_beforeVillage10 = new dialogueSegment("villagerBeforeVillage10", dialogueType.SceneSpecific);
    static readonly dialogueSegment dial_beforeVillage11 = new dialogueSegment("villagerBeforeVillage11", dialogueType.SceneSpecific);
    static readonly dialogueSegment dial_beforeVillage12 = new dialogueSegment("villagerBeforeVillage12", dialogueType.SceneSpecific);
    static readonly dialogueSegment dial_beforeVillage13 = new dialogueSegment("villagerBeforeVillage13", dialogueType.SceneSpecific);
    static readonly dialogueSegment dial_beforeVillage14 = new dialogueSegment("villagerBeforeVillage14", dialogueType.SceneSpecific);


    /// <summary>
    /// Length in seconds of the scripted tree fall; the fall loop divides elapsed time by it to get
    /// the 0 to 1 easing input.
    /// </summary>
    float TreeFallingDuration = 0.8f;

    // IVENT LOGIC
    public override IEnumerator EventsCoroutine()
    {
        // Starts false and is set true by the first block that runs, so only that block places
        // objects; the later `!hasBeenSetup` guards are therefore true only when every earlier
        // block was skipped.
        bool hasBeenSetup = false;

        // Part before segment 12: the tree falls, the villager inside is revealed and the robot
        // timeline plays.
        if (MainStory_Manager.S.CurrentSegment < 12)
        {
            // Reset for a fresh start: third villager hidden, tree upright, cut tree of the ending
            // hidden.
            if (!hasBeenSetup)
            {
                VillagerResistance_3.gameObject.SetActive(false);

                FallingTree.rotation = 0f;


                CutTreeEnd_Wrapper.SetActive(false);

                hasBeenSetup = true;
            }

            yield return Trigger_TreeFall.WaitUntilInside(piku);

            piku.LookIntenselyAt(VillagerInTree);

            LevelSpecific.S.PikuCam.StartShake(1f);

            // The looping sound and looping vibration are kept in locals because they must be
            // stopped by hand when the tree lands.
            SoundSystem_SFXPlayer SP_Rumble = GameManager.SoundSystem.PlayW_LoopingSFX(SFX_RumbleTree);

            RumbleInstance RI_TreeFall = PlayerManager.S.GetPlayer(0).Vibrate_Loop(rumble_treeFall);




            // Piku is held in the stick-to behaviour facing right for the cutscene; PlayerInput()
            // near the end of the block hands control back.
            piku.BehaviorStart_StickTo(direction.right);

            // Frame-driven fall. Assuming the usual quintic ease-in (t to the fifth), at i = 0.4 s
            // the ratio is 0.5 and the angle is 90 × 0.03125 ≈ 2.8 degrees, so the tree stays
            // nearly upright and then drops quickly.
            for (float i = 0f; i < TreeFallingDuration; i += Time.deltaTime)
            {
                float lerpRatio = i / TreeFallingDuration;

                FallingTree.rotation = 90 * EasingFunction.EaseInQuint(0f, 1f, lerpRatio);
                yield return null;
            }
            // The loop exits as soon as i passes 0.8 s, before the ratio reaches 1, so the final
            // angle is set exactly here.
            FallingTree.rotation = 90;
            piku.Jump(3f, false, NPC.movementEnum.None);
            piku.Act(expressionEnum.surprised, 0.5f);
            piku.FX_Shake(0.075f, 0.075f, 0.5f);

            SP_Rumble.Stop();
            RI_TreeFall.Stop();

            GameManager.SoundSystem.PlayW_SFX(SFX_TreeFall, TreeFall_Particles_Leaves.transform.position);
            PlayerManager.S.GetPlayer(0).Vibrate_OneShot(rumble_boulderExplosion, 0.1f);

            TreeFall_Particles_Leaves.Play();
            TreeFall_Particles_Smoke.Play();


            // The looping shake is stopped and replaced by a short burst to mark the landing, and
            // the villager is added as a camera target until its dialogue is over.
            LevelSpecific.S.PikuCam.StopShake(false);
            LevelSpecific.S.PikuCam.Shake(0.25f, 5);
            PikuCamera_SinglePlayer.S.AddTarget(VillagerInTree.transform);

            yield return Yields.WaitForASec;


            // Start point of the reveal lerp; read once so each step interpolates from a fixed
            // origin and not from the moving body.
            Vector2 positionOnStart = VillagerInTree.bodyRb.position;

            GameManager.SoundSystem.PlayW_SFX(SFX_TreeFallLeaves, TreeFall_Particles_Leaves.transform.position);

            // Steps with fixedDeltaTime and yields WaitForFixedUpdate so the Rigidbody2D position
            // is set once per physics step. EaseOutBack runs past the target before settling back.
            for (float i = 0f; i < 0.75f; i += Time.fixedDeltaTime)
            {
                VillagerInTree.bodyRb.position = Vector2.Lerp(positionOnStart, FallTree_ShowVillagerPos.position, EasingFunction.EaseOutBack(0f, 1f, i / 0.75f));

                yield return Yields.WaitForFixedUpdate;
            }



            // Snapped to the target because the loop ends before the ratio reaches 1.
            VillagerInTree.bodyRb.position = FallTree_ShowVillagerPos.position;

            yield return Yields.WaitForAQuarterSec;
            VillagerInTree.FX_Shake(0.075f, 0.075f, 0.4f);


            yield return VillagerInTree._WaitForDialogue(dial_AfterFallTree, piku, DialMove.NoneAndNoDirection);

            yield return Yields.WaitForAQuarterSec;
            piku.LookIntenselyAt(RobotLookPoint);
            VillagerInTree.LookIntenselyAt(RobotLookPoint);


            // The bounds are registered with zero influence first and then raised from 0 to 1 over
            // roughly one second of frames, so the camera blends toward the robot framing instead
            // of jumping.
            GiantRobotCamBounds.ForceRegister();

            GiantRobotDirector.Play();

            for (float i = 0f; i < 1f; i += Time.deltaTime)
            {
                GiantRobotCamBounds.Influence = i;

                yield return null;
            }


            GiantRobotCamBounds.Influence = 1f;


            // Wait for the thing to end
            while (GiantRobotDirector.state == PlayState.Playing)
            {
                yield return null;
            }

            Destroy(GiantRobotAnimationWrapper);

            piku.LookIntenselyAt(VillagerInTree);
            VillagerInTree.LookIntenselyAt(piku);

            // Mirrors the fade-in. Influence is set to 0 before unregistering so the last frame is
            // not left partly blended; Destroy here removes only the CamBounds component.
            for (float i = 0f; i < 1f; i += Time.deltaTime)
            {
                GiantRobotCamBounds.Influence = 1 - i;
                yield return null;
            }
            GiantRobotCamBounds.Influence = 0;
            GiantRobotCamBounds.ForceUnregister();
            Destroy(GiantRobotCamBounds);
            yield return VillagerInTree._WaitForDialogue(dial_AfterFallTree2, piku, DialMove.None);


            PikuCamera_SinglePlayer.S.RemoveTarget(VillagerInTree.transform);

            VillagerInTree.LookStopIntense(piku);
            piku.LookStopIntense(VillagerInTree);

            // Replaces the villager's dialogue list with the single reminder line and makes it
            // talkable, so the player can speak to it again after control is returned.
            VillagerInTree.SetDialogues(new dialogueSegment[] { dial_AfterFallTreeReminder });

            VillagerInTree.canTalk = true;
            piku.PlayerInput();
            MainStory_Manager.S.StartNewSegment(12, true);
        }
        // segment 12
        if (!hasBeenSetup)
        {

            Destroy(GiantRobotAnimationWrapper);
            Destroy(GiantRobotCamBounds);
        }
        // Segment 12: the trapped villager disappears once it is off screen, then the first rescue
        // puzzle runs.
        if (MainStory_Manager.S.CurrentSegment == 12)
        {
            // Used when the event resumes directly at this segment.
            if (!hasBeenSetup)
            {


                VillagerResistance_3.gameObject.SetActive(false);
                CutTreeEnd_Wrapper.SetActive(false);


                hasBeenSetup = true;
            }

            // Waits until the villager's renderer is no longer visible, so the object is removed
            // while off screen.
            while (VillagerInTree.bodyRenderer.isVisible)
            {
                yield return null;
            }

            Destroy(VillagerInTree.gameObject);

            yield return Trigger_Help1.WaitUntilInside(piku);

            piku.BehaviorStart_StickTo(direction.none);
            CamBounds_Help1.ForceRegister();
            // i / 1f is just i; the 1 is the fade length in seconds. Influence climbs from 0
            // toward 1 frame by frame, and the reverse loop below brings it back down.
            for (float i = 0f; i < 1f; i += Time.deltaTime)
            {
                CamBounds_Help1.Influence = i / 1f;
                yield return null;
            }
            yield return Yields.WaitForASemiSec;
            yield return VillagerResistance_1._WaitForDialogue(dial_villagerHelp1, piku, DialMove.None);
            yield return Yields.WaitForASemiSec;

            for (float i = 0f; i < 1f; i += Time.deltaTime)
            {
                CamBounds_Help1.Influence = (1 - i / 1f);
                yield return null;
            }
            CamBounds_Help1.ForceUnregister();
            // Puzzle camera bounds turn on only after the intro fade has been unregistered, so the
            // two framings do not overlap.
            CamBounds_Puzzle1.SetActive(true);

            piku.PlayerInput();



            // Polled each frame until the puzzle is solved; Piku is then locked facing the freed
            // villager.
            while (NPC1_UBK.activated == false)
            {
                yield return null;
            }
            CamBounds_Rotator1.ForceRegister();
            piku.BehaviorStart_StickToWithOrientation(VillagerResistance_1.bodyTransform);
            piku.LookIntenselyAt(VillagerResistance_1);


            // Dialogue waits for the release animation to finish.
            while (NPC1_UBK.isAnimating == true)
            {
                yield return null;
            }

            yield return VillagerResistance_1._WaitForDialogue(dial_AfterFirstRotator, piku, DialMove.Talker);

            // Piku turns right only once the villager's x has passed Piku's x, so it keeps facing
            // the villager while the villager walks past.
            VillagerResistance_1.WalkTo(Pos_NPCBeforeRock);

            while (VillagerResistance_1.bodyRb.position.x < piku.bodyRb.position.x)
            {
                yield return null;
            }
            piku.BehaviorStart_StickTo(direction.right);

            // Once the villager has left the camera, it is teleported to the boulder spot so it is
            // there regardless of where the walk stopped.
            while (LevelSpecific.S.PikuCam.IsVisible(VillagerResistance_1.BoundsWithLegs))
            {
                yield return null;
            }

            VillagerResistance_1.Teleport(Pos_NPCBeforeRock, true, true);

            yield return Yields.WaitForASec;

            // Rotator bounds are unregistered and the puzzle bounds object destroyed after the
            // one-second wait.
            CamBounds_Rotator1.ForceUnregister();

            Destroy(CamBounds_Puzzle1);
            piku.LookStopIntense();

            piku.PlayerInput();



            MainStory_Manager.S.StartNewSegment(13, true);

        }

        // Segment 13: boulder scene, pinecone throw and explosion.
        if (MainStory_Manager.S.CurrentSegment == 13)
        {

            // When the event resumes here, villager 1 is placed at the boulder spot that the
            // segment-12 walk would have reached.
            if (!hasBeenSetup)
            {


                VillagerResistance_1.Teleport(Pos_NPCBeforeRock, true, true);


                hasBeenSetup = true;
                VillagerResistance_3.gameObject.SetActive(false);
                CutTreeEnd_Wrapper.SetActive(false);

            }



            VillagerResistance_1.LookIntenselyAt(BigBoulderLookTarget);

            yield return Trigger_BeforeBoulder.WaitUntilInside(piku);
            CamBounds_BeforeBoulder1.ForceRegister();
            // Piku is walked to its mark; the script waits for onTarget and then for its movement
            // state to read Walk before the dialogue starts.
            piku.WalkTo(Pos_PikuBeforeRock, direction.right);

            while (piku.onTarget == false)
            {
                yield return null;
            }

            while (piku.state_Movement != NPC.movementEnum.Walk)
            {
                yield return null;
            }


            yield return VillagerResistance_1._WaitForDialogue(dial_villagerBeforeRock1, piku);

            VillagerResistance_1.LookIntenselyAt(BigBoulderLookTarget);
            VillagerResistance_1.BehaviorStart_StickToWithOrientation(BigBoulderLookTarget);

            // The new bounds are registered before the old ones are removed, so the camera always
            // has a bounds set during the switch.
            CamBounds_BeforeBoulder2.ForceRegister();
            CamBounds_BeforeBoulder1.ForceUnregister();

            yield return Yields.WaitFor2Secs;

            VillagerResistance_3.gameObject.SetActive(true);



            VillagerResistance_1.LookIntenselyAt(VillagerResistance_3);
            VillagerResistance_1.Act(expressionEnum.surprised, 0.5f);
            VillagerResistance_1.Jump(1, false, NPC.movementEnum.None);

            yield return VillagerResistance_3._WaitForDialogue(dial_villagerBeforeRock2, piku);

            piku.LookIntenselyAt(PineCone.meshTransform);
            VillagerResistance_1.LookIntenselyAt(PineCone.meshTransform);


            // Made kinematic so the scripted MovePosition path is not disturbed by gravity or
            // collisions.
            PineCone.gameObject.SetActive(true);
            PineCone.rb.isKinematic = true;


            float pineConeDuration = 3.25f;

            // Set for the length of the throw and cleared after the explosion.
            GameManager.dialogueIsPlaying = true;

            GameManager.SoundSystem.PlayW_SFX(SFX_PineconeThrow, PineCone.meshTransform);
            SoundSystem_SFXPlayer SP_Pinecone = GameManager.SoundSystem.PlayW_LoopingSFX(SFX_PineconePitch, PineCone.meshTransform);

            // The bounds leave the registered set but their transform becomes the camera's follow
            // target, with a one-unit downward offset.
            CamBounds_BeforeBoulder2.ForceUnregister();

            LevelSpecific.S.PikuCam.offset = Vector2.down;

            PikuCamera_SinglePlayer.S.TargetToFollow = CamBounds_BeforeBoulder2.transform;

            
            // The current orthographic size is stored as the default so the pinecone bounds blend
            // from the present zoom.
            PikuCamera_SinglePlayer.S.SetDefaultSize(LevelSpecific.S.PikuCam.camComp.orthographicSize);

            CamBounds_Pinecone.Influence = 0f;
            CamBounds_Pinecone.ForceRegister();
            
            // Uses <= and Clamp01 so the last step can sample the curves at or close to 1. For
            // example, at i = 1.625 s lerpFactor is 0.5, and the position, spin, pitch and camera
            // influence are all read from their curves at 0.5.
            for (float i = 0; i <= pineConeDuration; i += Time.fixedDeltaTime)
            {
                float lerpFactor = Mathf.Clamp01(i / pineConeDuration);
                CamBounds_Pinecone.Influence = PineconeCamBoundsInfluenceCurve.Evaluate(lerpFactor);

                GameManager.SoundSystem.SetMusicPitch(PineconeMusicPitchCurve.Evaluate(lerpFactor));

                PineCone.rb.rotation = -720 * PineconeCurve.Evaluate(lerpFactor); // 360 de?rece 2 kere d?n?yor
                // The same curve value drives the spin and the path position, so reaching the end
                // of the path coincides with finishing the spin.
                PineCone.rb.MovePosition(PineConePath.GetPoint(PineconeCurve.Evaluate(lerpFactor)));

           

                yield return Yields.WaitForFixedUpdate;
            }

            // The looping pitch sound is stopped and the pinecone is snapped to the path end at
            // -720 degrees, because the stepped loop can stop just short of lerpFactor 1.
            SP_Pinecone.Stop();
            GameManager.SoundSystem.PlayW_SFX(SFX_PineconePop, PineCone.meshTransform.position);

            PineCone.rb.rotation = -720;
            PineCone.rb.MovePosition(PineConePath.GetPoint(1));

            // Music pitch and the camera follow set during the throw are restored before the
            // explosion.
            GameManager.SoundSystem.SetMusicPitch(1f);

            PikuCamera_SinglePlayer.S.ResetToDefaultPiku();
            CamBounds_BeforeBoulder2.ForceRegister();

            yield return Yields.WaitForASec;
            GameManager.SoundSystem.PlayW_SFX(SFX_BoulderExplode, PineCone.meshTransform.position);

            // The pinecone and the boulder explode together after a one-second pause.
            PineCone.Explode();
            BigStone.Explode();
            PlayerManager.S.GetPlayer(0).Vibrate_OneShot(rumble_boulderExplosion, 0.15f);

            LevelSpecific.S.PikuCam.Shake(0.2f, 2);
            GameManager.dialogueIsPlaying = false;

            VillagerResistance_1.Act(expressionEnum.surprised, 0.5f);
            VillagerResistance_1.Jump(1f, false, NPC.movementEnum.None);
            VillagerResistance_1.FX_Shake(0.075f, 0.075f, 0.5f);


            piku.Act(expressionEnum.surprised, 0.5f);
            piku.Jump(1f, false, NPC.movementEnum.None);
            piku.FX_Shake(0.075f, 0.075f, 0.5f);


            // After a second, the script waits until villager 3 is actually on screen before
            // everyone turns toward it.
            VillagerResistance_3.WalkTo(Pos_NpcAfterRock, direction.right);

            yield return Yields.WaitForASec;

            while (VillagerResistance_3.bodyRenderer.isVisible == false)
            {
                yield return null;
            }

            piku.LookIntenselyAt(VillagerResistance_3);
            VillagerResistance_1.LookIntenselyAt(VillagerResistance_3);

            piku.BehaviorStart_StickToWithOrientation(VillagerResistance_3.bodyTransform);
            VillagerResistance_1.BehaviorStart_StickToWithOrientation(VillagerResistance_3.bodyTransform);

            yield return VillagerResistance_3._WaitForDialogue(dial_villagerAfterRock, piku, DialMove.Talker);

            piku.LookIntenselyAt(VillagerResistance_3);

            VillagerResistance_1.LookStopIntense();
            VillagerResistance_3.LookStopIntense();

            // Both villagers walk off; the checks wait for villager 1 and then villager 3 to leave
            // the camera, and the camera bounds are cleared afterwards.
            VillagerResistance_3.WalkTo(Pos_End1, direction.right);
            VillagerResistance_1.WalkTo(Pos_End3, direction.right);

            while (LevelSpecific.S.PikuCam.IsVisible(VillagerResistance_1.BoundsWithLegs))
            {
                yield return null;
            }
            while (LevelSpecific.S.PikuCam.IsVisible(VillagerResistance_3.BoundsWithLegs))
            {
                yield return null;
            }

            piku.LookStopIntense();
            piku.PlayerInput();
            LevelSpecific.S.PikuCam.ClearCamBounds();

            MainStory_Manager.S.StartNewSegment(14, true);


        }

        // Reached with hasBeenSetup false only when the event started at segment 14 or later; the
        // boulder and pinecone are removed because that part is already done.
        if (!hasBeenSetup)
        {
            Destroy(PineCone.gameObject);
            Destroy(BigStone.gameObject);
        }
        // Segment 14: second rescue puzzle, built the same way as the first.
        if (MainStory_Manager.S.CurrentSegment == 14)
        {

            if (!hasBeenSetup)
            {

                CutTreeEnd_Wrapper.SetActive(false);


                hasBeenSetup = true;

            }
            // These teleports run each time this block runs, not only when resuming, so villagers
            // 1 and 3 always start here at Pos_End1 and Pos_End3.
            VillagerResistance_1.Teleport(Pos_End1, true, true);
            VillagerResistance_3.Teleport(Pos_End3, true, true);

            // Each waiting villager gets a single talkable line while the player searches.
            VillagerResistance_1.SetDialogues(new dialogueSegment[] { dial_villagerOneToGo1 });
            VillagerResistance_3.SetDialogues(new dialogueSegment[] { dial_villagerOneToGo2 });

            VillagerResistance_1.canTalk = true;
            VillagerResistance_3.canTalk = true;

            yield return Trigger_Help2.WaitUntilInside(piku);

            piku.BehaviorStart_StickTo(direction.none);
            CamBounds_Help2.ForceRegister();

            for (float i = 0f; i < 1f; i += Time.deltaTime)
            {
                CamBounds_Help2.Influence = i / 1f;
                yield return null;
            }
            yield return Yields.WaitForASemiSec;
            yield return VillagerResistance_2._WaitForDialogue(dial_villagerHelp2, piku, DialMove.None);

            yield return Yields.WaitForASemiSec;

            for (float i = 0f; i < 1f; i += Time.deltaTime)
            {
                CamBounds_Help2.Influence = (1 - i / 1f);
                yield return null;
            }
            CamBounds_Help2.ForceUnregister();
            CamBounds_Puzzle2.SetActive(true);

            piku.PlayerInput();

            // Same pattern as the first puzzle: wait for activation, frame and face the villager,
            // wait for its animation, then play the dialogue.
            while (NPC2_UBK.activated == false)
            {
                yield return null;
            }

            CamBounds_Rotator2.ForceRegister();

            piku.BehaviorStart_StickToWithOrientation(VillagerResistance_2.bodyTransform);
            piku.LookIntenselyAt(VillagerResistance_2);

           

            while (NPC2_UBK.isAnimating == true)
            {
                yield return null;
            }

            yield return VillagerResistance_2._WaitForDialogue(dial_AfterSecondRotator, piku, DialMove.Talker);


            VillagerResistance_2.WalkTo(Pos_End2);
            // Piku turns right once the villager's x passes its own, and the villager is
            // teleported to Pos_End2 once off camera.
            while (VillagerResistance_2.bodyRb.position.x < piku.bodyRb.position.x)
            {
                yield return null;
            }
            piku.BehaviorStart_StickTo(direction.right);

            while (LevelSpecific.S.PikuCam.IsVisible(VillagerResistance_2.BoundsWithLegs))
            {
                yield return null;
            }

            VillagerResistance_2.Teleport(Pos_End2, true, true);

            yield return Yields.WaitForASec;

            CamBounds_Rotator2.ForceUnregister();

            Destroy(CamBounds_Puzzle2);
            piku.LookStopIntense();

            piku.PlayerInput();



            MainStory_Manager.S.StartNewSegment(15, true);


        }

        // Segment 15: the villagers regroup, the robot appears, the pinecone is kicked and
        // bounces, and the robot leaves.
        if (MainStory_Manager.S.CurrentSegment == 15)
        {
            // When the event resumes here, all three villagers are placed at their end positions.
            if (!hasBeenSetup)
            {

                VillagerResistance_2.Teleport(Pos_End2, true, true);
                VillagerResistance_1.Teleport(Pos_End1, true, true);
                VillagerResistance_3.Teleport(Pos_End3, true, true);

                CutTreeEnd_Wrapper.SetActive(false);
                hasBeenSetup = true;
            }



            yield return Trigger_BeforeVillage.WaitUntilInside(piku);


            // The saw loop's lower volume is capped at 0.1 but never raised: a current volume of
            // 0.6 gives 0.1, while 0.05 stays 0.05.
            las_endRobot_saw.clampedVolumeDown = las_endRobot_saw.audioSource.volume < 0.1f ? las_endRobot_saw.audioSource.volume : 0.1f;
            las_endRobot_saw.clamp_volumeDown = true;

            piku.BehaviorStart_StickTo(direction.right);
            piku.LookIntenselyAt(VillagerResistance_1);
            CamBounds_VillagerGroupEnd.ForceRegister();

            yield return Yields.WaitForASemiSec;

            VillagerResistance_3.BehaviorStart_StickToWithOrientation(VillagerResistance_2.bodyTransform);
            VillagerResistance_1.BehaviorStart_StickToWithOrientation(VillagerResistance_3.bodyTransform);
            VillagerResistance_2.BehaviorStart_StickToWithOrientation(VillagerResistance_3.bodyTransform);

            VillagerResistance_1.LookIntenselyAt(VillagerResistance_3);
            VillagerResistance_2.LookIntenselyAt(VillagerResistance_3);

            // Villager 1 is passed as the listener, so this is a villager-to-villager exchange
            // while Piku watches.
            yield return VillagerResistance_3._WaitForDialogue(dial_beforeVillage1, VillagerResistance_1, DialMove.NoneAndNoDirection);


            // The noise, camera shake, surprise and jumps happen together, then all three turn to
            // the robot look target and the shake stops after a second.
            GameManager.SoundSystem.PlayW_SFX(SFX_BigNoise);
            LevelSpecific.S.PikuCam.StartShake(0.2f);
            VillagerResistance_1.LookStopIntense();
            VillagerResistance_2.LookStopIntense();
            VillagerResistance_3.LookStopIntense();

            VillagerResistance_1.Act(expressionEnum.surprised, 0.5f);
            VillagerResistance_2.Act(expressionEnum.surprised, 0.5f);
            VillagerResistance_3.Act(expressionEnum.surprised, 0.5f);

            VillagerResistance_1.Jump(1.5f, false, NPC.movementEnum.None);
            VillagerResistance_2.Jump(1.5f, false, NPC.movementEnum.None);
            VillagerResistance_3.Jump(1.5f, false, NPC.movementEnum.None);

            VillagerResistance_1.BehaviorStart_StickToWithOrientation(GiantRobotEnd_LookTarget);
            VillagerResistance_2.BehaviorStart_StickToWithOrientation(GiantRobotEnd_LookTarget);
            VillagerResistance_3.BehaviorStart_StickToWithOrientation(GiantRobotEnd_LookTarget);

            yield return Yields.WaitForASec;
            LevelSpecific.S.PikuCam.StopShake(false);

            yield return VillagerResistance_2._WaitForDialogue(dial_beforeVillage2, VillagerResistance_1);
            VillagerResistance_1.LookIntenselyAt(GiantRobotEnd_LookTarget);
            VillagerResistance_2.LookIntenselyAt(GiantRobotEnd_LookTarget);
            VillagerResistance_3.LookIntenselyAt(GiantRobotEnd_LookTarget);


            // The camera is moved to the robot, which loops its idle clip with saw particles for
            // two seconds before the next line.
            CamBounds_RobotEnd.ForceRegister();
            CamBounds_VillagerGroupEnd.ForceUnregister();

            SawParticles.Play();
            GiantRobotEnd_Director.Play(Anim_GiantRobot_Idle, DirectorWrapMode.Loop);
            yield return Yields.WaitFor2Secs;

            yield return VillagerResistance_2._WaitForDialogue(dial_beforeVillage3, VillagerResistance_1, DialMove.NoneAndNoDirection);



            yield return Yields.WaitForASec;

            CamBounds_VillagerGroupEnd.ForceRegister();
            CamBounds_RobotEnd.ForceUnregister();

            yield return Yields.WaitForASec;

            VillagerResistance_1.LookIntenselyAt(VillagerResistance_3);
            VillagerResistance_2.LookIntenselyAt(VillagerResistance_3);
            VillagerResistance_3.LookIntenselyAt(VillagerResistance_1);
            VillagerResistance_1.BehaviorStart_StickToWithOrientation(VillagerResistance_3.bodyTransform);
            VillagerResistance_2.BehaviorStart_StickToWithOrientation(VillagerResistance_3.bodyTransform);

            yield return VillagerResistance_2._WaitForDialogue(dial_beforeVillage4, VillagerResistance_3);


            yield return Yields.WaitForASemiSec;
            yield return VillagerResistance_3._WaitForDialogue(dial_beforeVillage5, VillagerResistance_2);

            piku.LookIntenselyAt(VillagerResistance_3);

            VillagerResistance_1.LookIntenselyAt(piku);
            VillagerResistance_2.LookIntenselyAt(piku);
            VillagerResistance_3.LookIntenselyAt(piku);

            VillagerResistance_1.BehaviorStart_StickToWithOrientation(piku.bodyTransform);
            VillagerResistance_2.BehaviorStart_StickToWithOrientation(piku.bodyTransform);
            VillagerResistance_3.BehaviorStart_StickToWithOrientation(piku.bodyTransform);

            yield return Yields.WaitForASemiSec;

            yield return VillagerResistance_3._WaitForDialogue(dial_beforeVillage6, piku);

            // Once the dialogue has turned to Piku, the framing switches to the bounds that
            // include it; the walk starts only after Piku's bounds with legs are fully inside the
            // camera.
            CamBounds_VillagerGroupEndWithPiku.ForceRegister();
            CamBounds_VillagerGroupEnd.ForceUnregister();

            while (LevelSpecific.S.PikuCam.Contains(piku.BoundsWithLegs) == false)
            {
                yield return null;
            }

            // Shared by the toss and each of the three head bounces, so every hop takes 0.4 s.
            float jumpDuration = 0.4f;

            yield return Yields.WaitForASec;
            piku.WalkTo(Pos_EndPiku, direction.right);

            while (piku.onTarget == false)
            {
                yield return null;
            }

            yield return VillagerResistance_3._WaitForDialogue(dial_beforeVillage6_1, piku, DialMove.None);
            // The collider is off and the body kinematic while the pinecone is placed at villager
            // 3 and scripted, so it cannot collide on the way.
            EndPineCone.collido.enabled = false;
            EndPineCone.rb.isKinematic = true;
            EndPineCone.transform.position = VillagerResistance_3.bodyRb.position;
            EndPineCone.gameObject.SetActive(true);
            // The control point sits above the halfway point by the full start-to-end distance.
            // For example, from (0,0) to (4,0) the midpoint is (2,4), so longer tosses arc higher.
            Vector2 midPoint = Vector2.Lerp(VillagerResistance_3.bodyRb.position, Pos_PineConeToKick.position, 0.5f) + Vector2.up * Vector2.Distance(VillagerResistance_3.bodyRb.position, Pos_PineConeToKick.position);
            for (float i = 0; i < jumpDuration; i += Time.fixedDeltaTime)
            {
                Vector2 nextPos = Bezier.GetPoint(VillagerResistance_3.bodyRb.position, midPoint, (Vector2)Pos_PineConeToKick.position, i / jumpDuration);
                EndPineCone.rb.MovePosition(nextPos);

                yield return Yields.WaitForFixedUpdate;
            }
            // Final position set exactly because the stepped loop stops before t reaches 1.
            EndPineCone.rb.MovePosition(Pos_PineConeToKick.position);
            EndPineCone.collido.enabled = true;
            // Waits for a Kick button press from player 0, read through its Rewired player.
            while (PlayerManager.S.GetPlayer(0).GetRewiredPlayer().GetButtonDown((int)huePlayer.actions.Kick) == false)
            {
                yield return null;
            }
            // The kick count is stored before calling Kick, and the script waits until it changes,
            // so the bounce starts only after the kick has registered.
            int pc_kc = EndPineCone.km.kickedCount;
            piku.Kick(EndPineCone.km);
            while (EndPineCone.km.kickedCount == pc_kc)
            {
                yield return null;
            }
            GameManager.SoundSystem.PlayW_SFX(SFX_PineconeKick, EndPineCone.rb.position);

            // The collider is turned off and z moved to -5 before the scripted bounces, so the
            // flight ignores collisions.
            EndPineCone.collido.enabled = false;
            Vector3 newPineConePos = EndPineCone.transform.position;
            newPineConePos.z = -5f;
            EndPineCone.transform.position = newPineConePos;

            // Each stage targets 90 degrees more than the last (-90, -180, -270). pineConeRot
            // carries the angle actually reached, since each loop stops just short of its target.
            float pineConeRot = 0f;
            for (float i = 0; i < jumpDuration; i += Time.fixedDeltaTime)
            {
                EndPineCone.rb.MovePosition(Bezier.GetPoint(Pos_PineConeToKick.position, Bp_1.position, BouncePos_NPC1.position, i / jumpDuration));
                EndPineCone.rb.rotation = Mathf.Lerp(pineConeRot, -90, i / jumpDuration);
                yield return Yields.WaitForFixedUpdate;
            }
            pineConeRot = EndPineCone.rb.rotation;


            // The first landing makes villager 3 react, the second villager 2 and the third
            // villager 1, each with a dab, a wiggle and a head-bounce sound.
            VillagerResistance_3.Dab();
            VillagerResistance_3.autoJuicer.Launch_Wiggle(0.2f, 0.2f, 1f, 0.5f);
            VillagerResistance_3.Act(expressionEnum.surprised, 0.25f);
            GameManager.SoundSystem.PlayW_SFX(SFX_HeadBounce1, EndPineCone.rb.position);

            for (float i = 0; i < jumpDuration; i += Time.fixedDeltaTime)
            {

                EndPineCone.rb.MovePosition(Bezier.GetPoint(BouncePos_NPC1.position, Bp_2.position, BouncePos_NPC2.position, i / jumpDuration));
                EndPineCone.rb.rotation = Mathf.Lerp(pineConeRot, -180, i / jumpDuration);
                yield return Yields.WaitForFixedUpdate;
            }
            pineConeRot = EndPineCone.rb.rotation;


            VillagerResistance_2.Dab();
            VillagerResistance_2.autoJuicer.Launch_Wiggle(0.2f, 0.2f, 1f, 0.5f);
            VillagerResistance_2.Act(expressionEnum.surprised, 0.25f);
            GameManager.SoundSystem.PlayW_SFX(SFX_HeadBounce2, EndPineCone.rb.position);

            for (float i = 0; i < jumpDuration; i += Time.fixedDeltaTime)
            {
                EndPineCone.rb.MovePosition(Bezier.GetPoint(BouncePos_NPC2.position, Bp_3.position, BouncePos_NPC3.position, i / jumpDuration));
                EndPineCone.rb.rotation = Mathf.Lerp(pineConeRot, -270, i / jumpDuration);
                yield return Yields.WaitForFixedUpdate;
            }
            VillagerResistance_1.Dab();
            VillagerResistance_1.autoJuicer.Launch_Wiggle(0.2f, 0.2f, 1f, 0.5f);
            VillagerResistance_1.Act(expressionEnum.surprised, 0.25f);
            GameManager.SoundSystem.PlayW_SFX(SFX_HeadBounce3, EndPineCone.rb.position);
            // The camera switches to the robot focus and the pinecone flies straight to the
            // explosion point over 2.1 s, losing 5 degrees per physics step; at a 0.02 s step that
            // is about 105 steps, or roughly 525 degrees.
            CamBounds_EndRobotFocus.ForceRegister();
            CamBounds_VillagerGroupEndWithPiku.ForceUnregister();
            for (float i = 0f; i < 2.1f; i += Time.fixedDeltaTime)
            {
                EndPineCone.rb.MovePosition(Vector2.Lerp(BouncePos_NPC3.position, Pos_PineconeExplosion.position, i / 2.1f));

                EndPineCone.rb.rotation = EndPineCone.rb.rotation - 5f;
                yield return Yields.WaitForFixedUpdate;
            }

            // The saw loop, the pinecone and the saw particles stop together, and the robot plays
            // its exit clip with Hold so it keeps the last frame.
            las_endRobot_saw.Stop(true);
            EndPineCone.Explode();
            SawParticles.Stop();
            PlayerManager.S.GetPlayer(0).Vibrate_OneShot(rumble_robotExplode, 0.15f);
            GameManager.SoundSystem.PlayW_SFX(SFX_RobotExplode);
            GiantRobotEnd_Director.Play(Anim_GiantRobot_GetOut, DirectorWrapMode.Hold);

            // The wait uses the asset's own duration, so a longer exit clip lengthens the wait
            // without code changes.
            var timeOnEnd = Time.time + Anim_GiantRobot_GetOut.duration;


            while (Time.time < timeOnEnd)
            {
                yield return null;
            }

            // The cut tree is shown and the helix loop stopped once the exit clip has run; the
            // robot wrapper is destroyed a second later.
            CutTreeEnd_Wrapper.SetActive(true);
            las_endRobot_helix.Stop(false);
            yield return Yields.WaitForASec;

            Destroy(GiantRobotEnd_Wrapper);



            // Group framing with Piku comes back, and the robot focus bounds object is destroyed
            // instead of unregistered.
            CamBounds_VillagerGroupEndWithPiku.ForceRegister();



            Destroy(CamBounds_EndRobotFocus.gameObject);


            yield return Yields.WaitForASec;


            yield return VillagerResistance_3._WaitForDialogue(dial_beforeVillage7, piku);

            yield return Yields.WaitForASec;

            // Between lines, villager 2 keeps turning its body and gaze toward whoever speaks
            // next, alternating between villagers 1 and 3.
            VillagerResistance_3.LookIntenselyAt(VillagerResistance_1);

            VillagerResistance_3.BehaviorStart_StickToWithOrientation(VillagerResistance_1.bodyTransform);
            VillagerResistance_2.BehaviorStart_StickToWithOrientation(VillagerResistance_1.bodyTransform);

            VillagerResistance_2.LookIntenselyAt(VillagerResistance_1);

            yield return VillagerResistance_1._WaitForDialogue(dial_beforeVillage8, VillagerResistance_3);

            VillagerResistance_2.BehaviorStart_StickToWithOrientation(VillagerResistance_3.bodyTransform);


            VillagerResistance_2.LookIntenselyAt(VillagerResistance_3);

            yield return VillagerResistance_3._WaitForDialogue(dial_beforeVillage9, VillagerResistance_1);

            VillagerResistance_2.BehaviorStart_StickToWithOrientation(VillagerResistance_1.bodyTransform);


            VillagerResistance_2.LookIntenselyAt(VillagerResistance_1);

            yield return VillagerResistance_1._WaitForDialogue(dial_beforeVillage10, VillagerResistance_3);

            VillagerResistance_2.BehaviorStart_StickToWithOrientation(VillagerResistance_3.bodyTransform);
            VillagerResistance_2.LookIntenselyAt(VillagerResistance_3);

            yield return VillagerResistance_3._WaitForDialogue(dial_beforeVillage11, VillagerResistance_1);


            yield return Yields.WaitForASec;

            yield return VillagerResistance_2._WaitForDialogue(dial_beforeVillage12, VillagerResistance_3);


            yield return Yields.WaitForASec;

            yield return VillagerResistance_3._WaitForDialogue(dial_beforeVillage13, VillagerResistance_2);



            VillagerResistance_1.LookIntenselyAt(piku);
            VillagerResistance_2.LookIntenselyAt(piku);
            VillagerResistance_3.LookIntenselyAt(piku);
            VillagerResistance_1.BehaviorStart_StickToWithOrientation(piku.bodyTransform);
            VillagerResistance_2.BehaviorStart_StickToWithOrientation(piku.bodyTransform);
            VillagerResistance_3.BehaviorStart_StickToWithOrientation(piku.bodyTransform);

            // Last line, with DialMove.Listener, before the villagers leave.
            yield return VillagerResistance_3._WaitForDialogue(dial_beforeVillage14, piku, DialMove.Listener);
            piku.BehaviorStart_StickTo(direction.right);
            // The villagers leave in a chain: villager 1 walks to Pos_Away, villager 2 follows 1
            // and villager 3 follows 2. Destroy here removes only the CamBounds component.
            End_AIHelper.enabled = true;
            VillagerResistance_1.LookStopIntense();
            VillagerResistance_2.LookStopIntense();
            VillagerResistance_3.LookStopIntense();

            VillagerResistance_1.WalkTo(Pos_Away, direction.right);
            VillagerResistance_2.BehaviorStart_Follow(VillagerResistance_1);
            VillagerResistance_3.BehaviorStart_Follow(VillagerResistance_2);
            Destroy(CamBounds_VillagerGroupEndWithPiku);



            // Villager 3 is last in the chain, so the waits check 3, then 2, then 1 leaving the
            // camera.
            while (LevelSpecific.S.PikuCam.Contains(VillagerResistance_3.BoundsWithLegs))
            {
                yield return null;
            }

            while (LevelSpecific.S.PikuCam.Contains(VillagerResistance_2.BoundsWithLegs))
            {
                yield return null;
            }

            while (LevelSpecific.S.PikuCam.Contains(VillagerResistance_1.BoundsWithLegs))
            {
                yield return null;
            }



            // The helper object is destroyed, Piku is released and the story moves to segment 16.
            piku.LookStopIntense();
            Destroy(End_AIHelper.gameObject);
            piku.PlayerInput();
            MainStory_Manager.S.StartNewSegment(16, true);


        }

        // Runs whichever block ran, and also when none did; the resistance villagers are not kept
        // past this event.
        Destroy(VillagerResistance_1.gameObject);
        Destroy(VillagerResistance_2.gameObject);
        Destroy(VillagerResistance_3.gameObject);

        // hasBeenSetup is still false here only when the event started after segment 15, so none
        // of the blocks ran and every remaining camera bounds and end-scene object is removed.
        if (!hasBeenSetup)
        {
            Destroy(CamBounds_BeforeBoulder1.gameObject);
            Destroy(CamBounds_BeforeBoulder2.gameObject);
            Destroy(CamBounds_EndRobotFocus.gameObject);
            Destroy(CamBounds_Help1.gameObject);
            Destroy(CamBounds_Help2.gameObject);
            Destroy(GiantRobotEnd_Wrapper);

            Destroy(End_AIHelper.gameObject);
            Destroy(CamBounds_EndRobotFocus.gameObject);
            Destroy(CamBounds_RobotEnd.gameObject);
            Destroy(CamBounds_VillagerGroupEnd.gameObject);
            Destroy(CamBounds_VillagerGroupEndWithPiku.gameObject);
        }
        // Starts the next event once this sequence, or its skip cleanup, is finished.
        Event_Disco.StartEvent();
    }

    /// <summary>
    /// Stores a three-point arc whose middle point is the halfway point raised by the start-to-end
    /// distance, the same rule used inline for the end pinecone toss.
    /// </summary>
    public struct BezierJump
    {
        public Vector2 startpoint;
        public Vector2 endPoint;
        public Vector2 midPoint;

        /// <summary>
        /// Computes the raised middle point from the two ends; (1,1) to (1,5) gives a middle point
        /// of (1,3) + (0,4) = (1,7).
        /// </summary>
        public BezierJump(Vector2 startP, Vector2 endP)
        {
            startpoint = startP;
            endPoint = endP;
            midPoint = Vector2.Lerp(startpoint, endPoint, 0.5f) + Vector2.up * Vector2.Distance(startpoint, endPoint);
        }

        /// <summary>
        /// Repeats the constructor's computation so an existing value can be reused for new end
        /// points.
        /// </summary>
        public void Set(Vector2 startP, Vector2 endP)
        {
            startpoint = startP;
            endPoint = endP;
            midPoint = Vector2.Lerp(startpoint, endPoint, 0.5f) + Vector2.up * Vector2.Distance(startpoint, endPoint);
        }

        /// <summary>
        /// Delegates to Bezier.GetPoint with the stored points, t being the position along the arc
        /// from start to end.
        /// </summary>
        public Vector2 GetPoint(float t)
        {
            return Bezier.GetPoint(startpoint, midPoint, endPoint, t);
        }
    }
}
