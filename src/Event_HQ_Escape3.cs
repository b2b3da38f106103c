/*
 * Runs the HQ lab story event as one coroutine that branches on the main story segment number. At
 * segment 43 it plays the mayor and robots' talk, then Piku's first talk with Eli and the worm,
 * and moves the story to 44. At segment 44 it waits for the cage laser to open, drops and breaks
 * the cage, plays the hybrid's emergence and the worm's formula zoom, sets the reminder dialogues
 * and moves the story to 45. The hasBeenSetup flag records whether an earlier branch already
 * placed the actors in this run; when it did not, the later branches rebuild that state directly.
 * The elevator stays disabled until the coroutine reaches its end, where the warehouse event is
 * started.
 */
using System.Collections;
using UnityEngine;

public class Event_HQ_Escape3 : Pikuniku.Event.EventScript
{
    #region Variables
    public Piku piku;
    public Villager mayor;
    /// <summary>
    /// robot_R speaks first in the mayor's talk and robot_L takes over later; both then trail the
    /// mayor off screen.
    /// </summary>
    public MayorRobot robot_L, robot_R;
    public Villager villager_eli, villager_forest;
    /// <summary>
    /// Kept inactive until the capsule opens in segment 44, or activated directly when the run
    /// starts at segment 45.
    /// </summary>
    public MayorRobot hybrid;
    public Worm worm;

    /// <summary>
    /// trigger_cageHelp is awaited twice: once in segment 43 to start Eli's talk, and again in
    /// segment 44 after the cage is destroyed.
    /// </summary>
    public Pikuniku.Event.EventTrigger trigger_mayorTalk, trigger_cageHelp;
    /// <summary>
    /// Its isOpen flag is polled every frame in segment 44, and the cage break starts once it turns
    /// true.
    /// </summary>
    public HQ_Laser cageLaser;
    /// <summary>
    /// Breaking both lines lets the two cage bodies fall; only cage1 contacting
    /// collider_cageDestroy is checked as the moment of impact.
    /// </summary>
    public PhysicLine line1, line2;
    public Rigidbody2D cage1, cage2;
    public Collider2D collider_cageDestroy;
    public ParticleSystem particles_cageSmoke, particles_cageDebris;
    /// <summary>
    /// Disabled at the start of the coroutine and enabled only when the hybrid emerges, or when
    /// segment 45 restores the opened capsule.
    /// </summary>
    public Collider2D hybridCapsule_collider;
    public HQ_HybridCage hybridCapsule;

    public Transform pos_mayorTalk, pos_away, pos_nextCage, pos_hybridTalk, pos_worm;

    public AutoJuicer autoJuicer_capsule;

    /// <summary>
    /// Their physics is switched off while the mayor's group walks away, and switched back on once
    /// those actors are disabled.
    /// </summary>
    public Rigidbody2D[] aerialBucket_rbs;
    public Animator animator_mathFormulas;
    public CamBounds camBounds_mathFormulas;
    public Transform pos_eliTalk, pos_forestVilTalk;

    public HQ_Elevator hq_elevator;

    public SFX_Object SFX_Hybrid, SFX_DaVinciWorm;

    // Cage break
    public RumbleAsset rumble_OnCageBreak;
    public SFX_Object SFX_CageBreak;

    #endregion
    #region startup
    /// <summary>
    /// False at first; set true by the segment 43 branch or by the segment 44 setup block. A false
    /// value at segment 44 or 45 means the coroutine started mid-story, so the branch must place
    /// the actors itself.
    /// </summary>
    [HideInInspector]
    public bool hasBeenSetup;

    /// <summary>
    /// Each segment is built once from its key string and shared by all instances. The coroutine
    /// plays them in a fixed order, which is not strictly by number.
    /// </summary>
    static readonly dialogueSegment

         dial_preLab1 = new dialogueSegment("preLab1"),
         dial_preLab2 = new dialogueSegment("preLab2"),
         dial_preLab3 = new dialogueSegment("preLab3"),
         dial_preLab4 = new dialogueSegment("preLab4"),
         dial_preLab5 = new dialogueSegment("preLab5"),
         dial_preLab6 = new dialogueSegment("preLab6"),
         dial_preLab7 = new dialogueSegment("preLab7"),
         dial_preLab8 = new dialogueSegment("preLab8"),
         dial_preLab9 = new dialogueSegment("preLab9"),
         dial_preLab10 = new dialogueSegment("preLab10"),
         dial_preLab11 = new dialogueSegment("preLab11"),
         dial_preLab12 = new dialogueSegment("preLab12"),
         dial_preLab13 = new dialogueSegment("preLab13"),

     dial_eliLab1 = new dialogueSegment("lab_eli1"),
     dial_eliLab2 = new dialogueSegment("lab_eli2"),
     dial_eliLab3 = new dialogueSegment("lab_eli3"),
     dial_eliLab4 = new dialogueSegment("lab_eli4"),
     dial_eliLab5 = new dialogueSegment("lab_eli5"),
     dial_eliLab6 = new dialogueSegment("lab_eli6"),
     dial_eliLab7 = new dialogueSegment("lab_eli7"),
     dial_eliLab8 = new dialogueSegment("lab_eli8"),
     dial_eliLab9 = new dialogueSegment("lab_eli9"),
     dial_eliLab10 = new dialogueSegment("lab_eli10"),
     dial_eliLab11 = new dialogueSegment("lab_eli11"),
     dial_eliLab12 = new dialogueSegment("lab_eli12"),
     dial_eliLab13 = new dialogueSegment("lab_eli13"),
     dial_eliLab14 = new dialogueSegment("lab_eli14"),
     dial_eliLab15 = new dialogueSegment("lab_eli15"),
     dial_eliLab16 = new dialogueSegment("lab_eli16"),
     dial_eliLab16_1 = new dialogueSegment("lab_eli16.1"),
     dial_eliLab16_2 = new dialogueSegment("lab_eli16.2"),
     dial_eliLab17 = new dialogueSegment("lab_eli17"),
     dial_eliLab18 = new dialogueSegment("lab_eli18"),
     dial_eliLab19 = new dialogueSegment("lab_eli19"),
     dial_eliLab20 = new dialogueSegment("lab_eli20"),
     dial_eliLab21 = new dialogueSegment("lab_eli21"),
         dial_eliReminder = new dialogueSegment("lab_eli_reminder"),

         dial_afterLabReminder1 = new dialogueSegment("lab_eliReminder1"),
         dial_afterLabReminder2 = new dialogueSegment("lab_eliReminder2"),
         dial_afterLabReminder3 = new dialogueSegment("lab_eliReminder3");
    #endregion

    #region starting dialogue
     
    /// <summary>
    /// While the cage is still closed, entering this trigger plays the worm's reminder and walks
    /// Piku back out.
    /// </summary>
    public Pikuniku.Event.EventTrigger trigger_beforeElevator;
    /// <summary>
    /// Started at the end of the coroutine whichever segment branch ran.
    /// </summary>
    public Event_HQ_Warehouse event_warehouse;

    #endregion

    public override IEnumerator EventsCoroutine()
    {
        // Make sure cannot be attacked from under floor
        hybridCapsule_collider.enabled = false;

        // Stays disabled until the coroutine finishes, so the elevator cannot be used while any
        // branch below is still waiting.
        hq_elevator.am.Disable();
         

        if (MainStory_Manager.S.CurrentSegment == 43) //Happens only once
        {
            // Set first so the segment 44 branch skips its own worm and villager setup when it
            // continues from here.
            hasBeenSetup = true;

            mayor.Enable();
            mayor.Teleport(pos_mayorTalk);
            mayor.WalkTo(pos_mayorTalk, direction.left); 

            yield return trigger_mayorTalk.WaitUntilInside(piku);

            // Piku controlled to left
            piku.BehaviorStart_StickTo(direction.left);
            // Halved for the whole talk and restored by Reset_BodyHeight once the robots leave the
            // view.
            piku.Set_BodyHeight(piku.height / 2);

            piku.LookIntenselyAt(mayor);
            mayor.LookIntenselyAt(robot_R);

            // Adds the caged villagers as camera targets so they stay in frame during the mayor's
            // talk; they are removed again at its end.
            PikuCamera_SinglePlayer.S.AddTarget(villager_eli.bodyTransform);
            PikuCamera_SinglePlayer.S.AddTarget(villager_forest.bodyTransform);

            yield return robot_R._WaitForDialogue(dial_preLab1, mayor);
            yield return mayor._WaitForDialogue(dial_preLab2, robot_R);
            yield return robot_R._WaitForDialogue(dial_preLab3, mayor);
            yield return mayor._WaitForDialogue(dial_preLab4, robot_R);
            yield return robot_R._WaitForDialogue(dial_preLab5, mayor);
            yield return mayor._WaitForDialogue(dial_preLab6, robot_R);
            yield return robot_R._WaitForDialogue(dial_preLab7, mayor);
            // Pause between robot_R's last line and the mayor's reply.
            yield return Yields.WaitForThreeThirdSec;
            yield return mayor._WaitForDialogue(dial_preLab8, robot_R);
            yield return robot_L._WaitForDialogue(dial_preLab10, mayor);
            yield return mayor._WaitForDialogue(dial_preLab11, robot_L);
            yield return robot_L._WaitForDialogue(dial_preLab12, mayor);
            yield return mayor._WaitForDialogue(dial_preLab13, robot_L);

            mayor.LookIntenselyAt(pos_away);
            mayor.WalkTo(pos_away, direction.none);
            // Forms a chain in which robot_R follows the mayor and robot_L follows robot_R, so
            // robot_L ends up last.
            robot_R.BehaviorStart_Follow(mayor);
            robot_L.BehaviorStart_Follow(robot_R);


            for (int i = 0; i < aerialBucket_rbs.Length; i++)
                aerialBucket_rbs[i].simulated = false;

            // Polls each frame until robot_L, last in the chain, has left the camera bounds, so
            // the three actors disappear out of sight.
            while (LevelSpecific.S.PikuCam.Contains(robot_L.bodyBounds))
                yield return null;

            PikuCamera_SinglePlayer.S.RemoveTarget(villager_eli.bodyTransform);
            PikuCamera_SinglePlayer.S.RemoveTarget(villager_forest.bodyTransform);

            // Piku no longer stuck
            piku.Reset_BodyHeight();

            // Disabled only after they are off screen, so the player does not see them vanish.
            mayor.Disable();
            robot_L.Disable();
            robot_R.Disable();

            for (int i = 0; i < aerialBucket_rbs.Length; i++)
                aerialBucket_rbs[i].simulated = true;

            piku.LookStopIntense();

            piku.PlayerInput();
            // The worm is moved to its spot now, while Piku is free again, ready for the cage
            // talk.
            worm.Teleport(pos_worm);

            yield return trigger_cageHelp.WaitUntilInside(piku);

            piku.Act();
            piku.WalkTo(pos_nextCage, direction.left);

            piku.LookIntenselyAt(villager_eli);
            villager_eli.LookIntenselyAt(piku);
            villager_forest.LookIntenselyAt(piku);
            worm.GetUp();
            worm.LookIntenselyAt(villager_eli);

            // Waits until Piku arrives at pos_nextCage before the camera and the dialogue start.
            while (!piku.onTarget)
                yield return null;

            piku.Act();

            PikuCamera_SinglePlayer.S.AddTarget(villager_eli.bodyTransform);
            PikuCamera_SinglePlayer.S.AddTarget(villager_forest.bodyTransform);
            yield return villager_eli._WaitForDialogue(dial_eliLab1, piku);
            worm.LookIntenselyAt(piku);
            yield return Yields.WaitForASemiSec;
            piku.LookIntenselyAt(worm);
            yield return worm._WaitForDialogue(dial_eliLab2, piku);
            // After this exchange, talking to the worm replays the reminder, and the worm stays up
            // even when Piku is out of detection range.
            worm.SetDialogues(dial_eliReminder);
            worm.canTalk = true;
            worm.GetDownWhenUndetected = false;
            PikuCamera_SinglePlayer.S.RemoveTarget(villager_eli.bodyTransform);
            PikuCamera_SinglePlayer.S.RemoveTarget(villager_forest.bodyTransform);

            piku.LookStopIntense();
            piku.PlayerInput();

            // Moves the story on to segment 44.
            MainStory_Manager.S.StartNewSegment(44, true);
        }

        // A run that starts at segment 44 or later has not placed the mayor and robots, so they
        // are disabled here rather than left in the scene.
        if (MainStory_Manager.S.CurrentSegment >= 44 && !hasBeenSetup)
        {
            mayor.Disable();
            robot_L.Disable();
            robot_R.Disable();
        }

        if (MainStory_Manager.S.CurrentSegment == 44 )
        {
            // Rebuilds the state that the end of the segment 43 branch would have left, for a run
            // that begins directly at segment 44.
            if (!hasBeenSetup)
            {
                worm.Teleport(pos_worm);
                worm.GetUp();
                worm.LookIntenselyAt(piku);
                worm.SetDialogues(dial_eliReminder);
                worm.canTalk = true;
                worm.GetDownWhenUndetected = false;

                villager_eli.LookIntenselyAt(piku);
                villager_forest.LookIntenselyAt(piku);
                hasBeenSetup = true;
             }
             
            // Polls once per frame until the laser reports open; no other exit leaves this loop.
            while (!cageLaser.isOpen)
            {
                // Checked every frame, so the reminder replays each time Piku re-enters the
                // trigger. Walking Piku 4 units left (from x=10 to x=6, for example) moves it back
                // out, so the reminder does not fire again on the next frame.
                if (trigger_beforeElevator.IsInside(piku))
                {
                   
                    piku.BehaviorStart_StickTo(direction.right);
                    piku.LookIntenselyAt(worm);
                    // The camera follows the worm for the reminder and is handed back to Piku's
                    // body afterwards.
                    PikuCamera_SinglePlayer.S.TargetToFollow = worm.transform;
                    yield return Yields.WaitForThreeThirdSec;
                    yield return worm._WaitForDialogue(dial_eliReminder, piku);
                    piku.WalkTo(piku.bodyRb.position + Vector2.left * 4, direction.left);
                    PikuCamera_SinglePlayer.S.TargetToFollow = piku.bodyRb.transform;
                    yield return Yields.WaitForThreeThirdSec;
                    // Player control returns only once Piku reaches the point 4 units to the left.
                    while (!piku.onTarget)
                        yield return null;
                    piku.LookStopIntense();
                    piku.PlayerInput();
                }
                 
                 

                yield return null;
            }

            // Commence cage break sequence

            line1.Break(false);
            // Breaking both lines drops both cages together.
            line2.Break(false);

            // Freezing X makes the villagers fall straight down with the cages; the constraint is
            // cleared after the break.
            villager_eli.bodyRb.constraints = RigidbodyConstraints2D.FreezePositionX;
            villager_forest.bodyRb.constraints = RigidbodyConstraints2D.FreezePositionX;

            // Only cage1 is tested against the destroy collider; cage2 is hidden at the same
            // moment.
            while (!cage1.IsTouching(collider_cageDestroy))
                yield return null;

            // Cage destroyed
            PlayerManager.S.GetPlayer(0).Vibrate_OneShot(rumble_OnCageBreak);
            // The sound plays at cage1's position, where the cage hit.
            GameManager.SoundSystem.PlayW_SFX(SFX_CageBreak, cage1.position);

            villager_eli.legSystem.Regroup();
            villager_forest.legSystem.Regroup();

            particles_cageSmoke.Play();
            particles_cageDebris.Play();

            // The cage bodies are hidden while the smoke and debris particles cover the break.
            cage1.gameObject.SetActive(false);
            cage2.gameObject.SetActive(false);

            villager_eli.BehaviorStart_StickTo(direction.right);
            villager_forest.BehaviorStart_StickTo(direction.right);

            // Removes the X freeze so the villagers can walk to their talk positions.
            villager_eli.bodyRb.constraints = RigidbodyConstraints2D.None;
            villager_forest.bodyRb.constraints = RigidbodyConstraints2D.None;

            yield return trigger_cageHelp.WaitUntilInside(piku);

            piku.WalkTo(pos_nextCage, direction.left);
            villager_eli.WalkTo(pos_eliTalk, direction.right);
            villager_forest.WalkTo(pos_forestVilTalk, direction.right);

            // Waits for Piku to actually enter its walk state, so that onTarget is not read before
            // this walk has begun.
            while (piku.state_Movement != NPC.movementEnum.Walk)
                yield return null;

            // The three waits run one after another, so the talk starts when the last of the three
            // walkers arrives.
            while (!piku.onTarget)
                yield return null;
            while (!villager_eli.onTarget)
                yield return null;
            while (!villager_forest.onTarget)
                yield return null;

            
            yield return villager_forest._WaitForDialogue(dial_eliLab3, piku);
            yield return villager_eli._WaitForDialogue(dial_eliLab4, piku);
            yield return villager_forest._WaitForDialogue(dial_eliLab6, piku);
            yield return villager_eli._WaitForDialogue(dial_eliLab8, piku);

            // Hybrid emergence sequence

            LevelSpecific.S.StopWorldMusic(1);
            GameManager.SoundSystem.PlayW_SFX(SFX_Hybrid);
            // The capsule shakes for the two seconds before the hybrid is activated, then the
            // shake is killed.
            autoJuicer_capsule.Launch_ConstantShake(0.1f);

            villager_eli.LookIntenselyAt(hybrid);
            villager_forest.LookIntenselyAt(hybrid);
            piku.LookIntenselyAt(hybrid);
            worm.LookIntenselyAt(hybrid);

            piku.BehaviorStart_StickTo(direction.right);

            yield return Yields.WaitFor2Secs;

            // The capsule collider is enabled only now, together with the hybrid's appearance.
            hybridCapsule_collider.enabled = true;
            hybrid.gameObject.SetActive(true);

            autoJuicer_capsule.Kill_ConstantShake();

            yield return Yields.WaitForASemiSec;

            hybridCapsule.Open();

            // Waits while the capsule component stays enabled; the sequence continues once it
            // becomes disabled after Open.
            while (hybridCapsule.enabled)
                yield return null;

            yield return worm._WaitForDialogue(dial_eliLab9, hybrid);
           
            hybrid.SetDepth(0);
            hybrid.WalkTo(pos_hybridTalk, direction.left);

            while (!hybrid.onTarget)
                yield return null;

            villager_eli.Jump();
            villager_forest.Jump();
            piku.Jump();

            // Piku and both villagers show surprise with 0.3 passed to Act, while the worm gets 0.
            villager_eli.Act(expressionEnum.surprised, 0.3f);
            villager_forest.Act(expressionEnum.surprised, 0.3f);
            piku.Act(expressionEnum.surprised, 0.3f);
            worm.Act(expressionEnum.surprised, 0);

            yield return hybrid._WaitForDialogue(dial_eliLab10, piku);
            yield return worm._WaitForDialogue(dial_eliLab11, hybrid);

            worm.LookIntenselyAt(villager_eli);
            worm.Act(expressionEnum.none);
            piku.LookIntenselyAt(villager_eli);

            piku.BehaviorStart_StickTo(direction.left);

            yield return villager_eli._WaitForDialogue(dial_eliLab12, piku);
            yield return villager_forest._WaitForDialogue(dial_eliLab13, piku);

            worm.LookIntenselyAt(hybrid);
            yield return Yields.WaitForASec;
            worm.LookIntenselyAt(villager_eli);

            yield return worm._WaitForDialogue(dial_eliLab14, villager_eli);
            yield return villager_eli._WaitForDialogue(dial_eliLab15, worm);

            worm.LookStopIntense();
            yield return Yields.WaitForThreeThirdSec;

            // Piku now faces the worm's transform for the worm's announcement.
            piku.BehaviorStart_StickToWithOrientation(worm.transform);
            piku.LookIntenselyAt(worm);

            villager_forest.LookIntenselyAt(worm);
            villager_eli.LookIntenselyAt(worm);

            yield return worm._WaitForDialogue(dial_eliLab16);

            // Saves the camera size and rig position so both can be restored instantly after the
            // formula shot.
            float camSizeBeforeMath = LevelSpecific.S.PikuCam.camComp.orthographicSize;
            Vector3 camPosBeforeMath = LevelSpecific.S.PikuCam.camRig.position;

            // Manual mode is set while this coroutine drives the camera size and position
            // directly.
            LevelSpecific.S.PikuCam.isManual = true;
            Vector3 camPosLerp = camPosBeforeMath;

            bool playedDaVinci = false;

            // A three-second eased zoom toward the formula bounds, with i counting elapsed
            // seconds. At i=1.5, i/3=0.5, which EaseInOutSine maps to 0.5, so the camera is
            // halfway; on that frame the one-shot sound also fires.
            for (float i = 0; i < 3; i+= Time.deltaTime)
            {
                float lerp = EasingFunction.EaseInOutSine(0, 1, i/3);

                LevelSpecific.S.PikuCam.camComp.orthographicSize = Mathf.Lerp(camSizeBeforeMath, camBounds_mathFormulas.GetSize(), lerp);
                // Vector2.Lerp drops z, so z is copied back from the saved position to keep the
                // camera's depth.
                camPosLerp = Vector2.Lerp(camPosBeforeMath, camBounds_mathFormulas.selfTransform.position, lerp);
                camPosLerp.z = camPosBeforeMath.z;
                LevelSpecific.S.PikuCam.camRig.position = camPosLerp;
                if (!playedDaVinci && i > 1.5f)
                {
                    playedDaVinci = true;
                    GameManager.SoundSystem.PlayW_SFX(SFX_DaVinciWorm); 
                }
                yield return null;
            }

            // The loop exits with lerp just below 1, so the final position and size are set
            // exactly here.
            camPosLerp = camBounds_mathFormulas.selfTransform.position;
            camPosLerp.z = camPosBeforeMath.z;
            LevelSpecific.S.PikuCam.camRig.position = camPosLerp;
            LevelSpecific.S.PikuCam.camComp.orthographicSize = camBounds_mathFormulas.GetSize();


            // Enabling the animator starts the formula animation once the camera is framed on it.
            animator_mathFormulas.enabled = true;

            yield return Yields.WaitFor2Secs;

            yield return Yields.WaitForASec;

            // Opens the worm's mouth during the formula display.
            worm.Face.mouth.SetBehavior(NewMouth.MouthBehavior.OPEN,false);

            yield return Yields.WaitFor4Secs;

            yield return worm._WaitForDialogue(dial_eliLab16_1);

            yield return Yields.WaitForThreeThirdSec;

            // Snaps the camera back to the saved position and size, then returns control of it to
            // its normal behavior.
            LevelSpecific.S.PikuCam.InstantMove(camPosBeforeMath);
            LevelSpecific.S.PikuCam.InstantResize(camSizeBeforeMath);
            LevelSpecific.S.PikuCam.isManual = false;

            LevelSpecific.S.ResumeWorldMusic(1);

            yield return Yields.WaitForThreeThirdSec;

            yield return worm._WaitForDialogue(dial_eliLab16_2);

            yield return Yields.WaitForASec;

            worm.LookIntenselyAt(villager_forest);

            yield return villager_forest._WaitForDialogue(dial_eliLab17, worm);

            yield return villager_eli._WaitForDialogue(dial_eliLab18, worm);
            yield return worm._WaitForDialogue(dial_eliLab19, villager_eli);

            yield return Yields.WaitForThreeThirdSec;

            villager_forest.LookStopIntense();

            yield return villager_forest._WaitForDialogue(dial_eliLab20);

            villager_forest.LookIntenselyAt(worm);
            piku.LookIntenselyAt(worm);
            piku.BehaviorStart_StickTo(direction.right);

            yield return worm._WaitForDialogue(dial_eliLab21, piku);




            villager_eli.LookStopIntense();
            villager_forest.LookStopIntense();



            // After the sequence, each character repeats a short reminder when talked to; the
            // hybrid reuses its first line.
            villager_eli.SetDialogues(dial_afterLabReminder1);
            villager_eli.canTalk = true;
            villager_forest.SetDialogues(dial_afterLabReminder2);
            villager_forest.canTalk = true;
            worm.SetDialogues(dial_afterLabReminder3);
            worm.canTalk = true;
            hybrid.SetDialogues(dial_eliLab10);
            hybrid.canTalk = true;

            piku.PlayerInput();
            piku.LookStopIntense();

            // Moves the story on to segment 45.
            MainStory_Manager.S.StartNewSegment(45, true);
        }


        // For a run that begins at segment 45, this block places every actor in the state the end
        // of segment 44 leaves them.
        if (MainStory_Manager.S.CurrentSegment == 45 && !hasBeenSetup)
        {
            villager_eli.Teleport(pos_eliTalk);
            // Each character is teleported to its talk point and then walked to that same point.
            villager_eli.WalkTo(pos_eliTalk);
            villager_forest.Teleport(pos_forestVilTalk);
            villager_forest.WalkTo(pos_forestVilTalk);

            villager_eli.SetDialogues(dial_afterLabReminder1);
            villager_eli.canTalk = true;
            villager_forest.SetDialogues(dial_afterLabReminder2);
            villager_forest.canTalk = true;

            hybrid.gameObject.SetActive(true);
            hybridCapsule.Open();
            hybridCapsule_collider.enabled = true;
            hybrid.Teleport(pos_hybridTalk);
            hybrid.WalkTo(pos_hybridTalk);
            hybrid.SetDialogues(dial_eliLab10);
            hybrid.canTalk = true;

            worm.Teleport(pos_worm);
            worm.GetUp();

            worm.GetDownWhenUndetected = false;
            worm.SetDialogues(dial_afterLabReminder3);
            worm.canTalk = true;

            // The cages are hidden because they were broken in segment 44.
            cage1.gameObject.SetActive(false);
            cage2.gameObject.SetActive(false);
        }

        // Each branch that runs has finished by this point, so the elevator is usable again.
        hq_elevator.am.Enable();

        // The warehouse event starts after this event's branches have finished.
        event_warehouse.StartEvent();
    }

}
