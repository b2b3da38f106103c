/*
 * Plays the warehouse cutscene as a coroutine chosen by the story segment. At segment 45 it opens
 * the crate, runs the rebel and worm dialogue, brings in both robots, waits out the attack, then
 * hands control back to Piku and starts segment 46. The segment 46 branch rebuilds the
 * after-attack scene if the first branch did not run, then loops forever, replaying the worm's
 * line whenever Piku walks back near the worm. The shared hasBeenSetup flag keeps the two branches
 * from setting up the scene twice, and the inspector fields supply every actor, marker and crate
 * part.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Pikuniku.Event;
using UnityEngine;

public class Event_HQ_Warehouse : EventScript
{
    /// <summary>
    /// Story segment numbers compared with MainStory_Manager.S.CurrentSegment: 45 plays the full
    /// cutscene and 46 the after-attack waiting state.
    /// </summary>
    const int segment_worm1 = 45, segment_worm2 = 46;

    public override IEnumerator EventsCoroutine()
    {
        // The two segment checks are sequential ifs rather than if/else, so the second one is also
        // evaluated after this branch finishes.
        if (MainStory_Manager.S.CurrentSegment == segment_worm1) //Segment match
        {
            // Marks the scene as set up, so the segment 46 branch skips its rebuild block when it
            // is reached straight after this sequence.
            hasBeenSetup = true;
            rebel_pink.BehaviorStart_StickTo(direction.left);
            rebel_orange.BehaviorStart_StickTo(direction.left);
            rebel_green.BehaviorStart_StickTo(direction.left);

            // Nothing below runs until Piku enters the trigger in front of the crate.
            yield return trigger_beforeBox.WaitUntilInside(piku);

            //First dial
            yield return rebel_green._WaitForDialogue(dial_warehouse1, piku);
            piku.LookIntenselyAt(rebel_pink);
            piku.BehaviorStart_StickToWithOrientation(rebel_pink.bodyTransform);
            worm.GetUp();
            worm.LookIntenselyAt(rebel_pink);
            GameManager.SoundSystem.PlayW_SFX(SFX_BoxOpen, crate_toShake.position);
            // Shakes the crate for one second. Each frame picks a random offset, with x in
            // -0.2..0.2 and y in -0.2..0, so the crate never rises above its rest height.
            float shakeEnd = Time.time + 1f;
            while (shakeEnd > Time.time)
            {
                crate_toShake.localPosition = new Vector2(UnityEngine.Random.Range(-0.2f, 0.2f), UnityEngine.Random.Range(-0.2f, 0f));
                yield return null;
            }
            // Clears the offset left by the last random frame.
            crate_toShake.localPosition = Vector2.zero;
            rebel_pink.Jump(1f, true, NPC.movementEnum.None);
            rebel_green.Jump(1f, true, NPC.movementEnum.None);
            rebel_orange.Jump(1f, true, NPC.movementEnum.None);
            rebel_pink.LookIntenselyAt(piku);
            rebel_green.LookIntenselyAt(piku);
            rebel_orange.LookIntenselyAt(piku);
            piku.Jump(1f, true, NPC.movementEnum.None);
            piku.Act(expressionEnum.surprised, 0.3f, true);
            worm.Act(expressionEnum.surprised, 0.3f, false);

            //Box opening
            for (float i = 0f; i < 0.75f; i += Time.deltaTime)
            {
                // Elapsed time i runs from 0 to just under 0.75 s, so the eased factor spans 0 to
                // nearly 1. At i = 0.375 the normalized time is 0.5 before bounce easing. The
                // front panel swings to -90 degrees on x and the side panels to +90 and -90 on z.
                float lerp = EasingFunction.EaseOutBounce(0f, 1f, i / 0.75f);
                crate_frontPanel.localEulerAngles = Vector3.Lerp(Vector3.zero, Vector3.right * -90f, lerp);
                crate_sidePanel_L.localEulerAngles = Vector3.Lerp(Vector3.zero, Vector3.forward * 90f, lerp);
                crate_sidePanel_R.localEulerAngles = Vector3.Lerp(Vector3.zero, Vector3.forward * -90f, lerp);
                yield return null;
            }
            // The loop exits before reaching t = 1, so the exact final angles are set here. The
            // segment 46 setup uses the same values to show an already opened crate.
            crate_frontPanel.localEulerAngles = Vector3.right * -90f;
            crate_sidePanel_L.localEulerAngles = Vector3.forward * 90f;
            crate_sidePanel_R.localEulerAngles = Vector3.forward * -90f;

            //Other dials
            yield return rebel_green._WaitForDialogue(dial_warehouse2, piku);
            yield return rebel_pink._WaitForDialogue(dial_warehouse3, piku);

            // The orange rebel turns to a marker for one wait, then turns back to Piku before its
            // line.
            rebel_orange.BehaviorStart_StickTo(direction.right);
            rebel_orange.LookIntenselyAt(lookTarget_orangeLook);

            yield return Yields.WaitForASec;
            rebel_orange.BehaviorStart_StickTo(direction.left);
            rebel_orange.LookIntenselyAt(piku);

            yield return rebel_orange._WaitForDialogue(dial_warehouse4, piku);
            yield return worm._WaitForDialogue(dial_warehouse5, rebel_orange);
            yield return rebel_green._WaitForDialogue(dial_warehouse6, piku);
            yield return worm._WaitForDialogue(dial_warehouse7, rebel_green);

            //Robot Penguin appears
            piku.LookIntenselyAt(robot);
            rebel_green.LookIntenselyAt(robot);
            rebel_pink.LookIntenselyAt(robot);
            rebel_orange.LookIntenselyAt(robot);
            worm.LookIntenselyAt(robot);
            // Both robots are kept awake for the whole cutscene, and this is reset to true once
            // control returns to the player.
            robot.canSleep = false;
            robot2.canSleep = false;

            yield return Yields.WaitForASemiSec;
            robot.gameObject.SetActive(true);
            robot.WalkTo(pos_robot_firstDial, direction.right);
            robot2.gameObject.SetActive(true);
            // The second robot trails the first instead of getting its own walk target.
            robot2.BehaviorStart_Follow(robot);
            // The camera follows the robot while it walks in, then switches back to Piku's
            // rigidbody after the robot's line.
            PikuCamera_SinglePlayer.S.TargetToFollow = robot.bodyTransform;
            yield return Yields.WaitForThreeThirdSec;
            // Polls each frame until the robot reaches its first dialogue marker.
            while (!robot.onTarget)
                yield return null;
            yield return robot._WaitForDialogue(dial_warehouse8, piku);

            //Robot attacks
            PikuCamera_SinglePlayer.S.TargetToFollow = piku.bodyRb.transform;
            worm.LookStopIntense();
            worm.GetDown();
            yield return Yields.WaitForThreeThirdSec;

            rebel_green.LookIntenselyAt(piku);
            rebel_orange.LookIntenselyAt(piku);
            rebel_pink.LookIntenselyAt(piku);
            piku.LookIntenselyAt(rebel_pink);
            yield return rebel_orange._WaitForDialogue(dial_warehouse9, piku);
            rebel_green.Dance(true, 144);
            rebel_pink.Dance(true, 144);
            rebel_orange.Dance(true, 144);

            // Holds the sequence until the worm component is disabled, which this coroutine never
            // does itself.
            while (worm.enabled)
                yield return null;

            //Worm comes back to Piku
            worm.Teleport(pos_wormAfterRobot);
            worm.GetUp();
            worm.LookIntenselyAt(piku);
            // Two 0.2 s waits in a row give a 0.4 s pause before the camera switches to the worm.
            yield return Yields.WaitFor0_2Sec;
            yield return Yields.WaitFor0_2Sec;
            PikuCamera_SinglePlayer.S.TargetToFollow = worm.transform;
            yield return worm._WaitForDialogue(dial_warehouse10, piku);

            //Attack ended - Walk to elevator
            piku.WalkTo(pos_pikuWithWorm.position, direction.right);
            robot.WalkTo(pos_robot_attack, direction.right);
            while (!piku.onTarget)
                yield return null;
            rebel_green.LookIntenselyAt(robot);
            rebel_orange.LookIntenselyAt(robot);
            rebel_pink.LookIntenselyAt(robot);
            yield return worm._WaitForDialogue(dial_warehouse11, piku);
            worm.LookIntenselyAt(robot);

            piku.WalkTo(pos_pikuReadyElevator, direction.right);
            piku.LookStopIntense();
            // The camera is reset while Piku is still walking, and player input is returned only
            // after Piku arrives.
            PikuCamera_SinglePlayer.S.ResetToDefaultPiku();
            while (!piku.onTarget)
                yield return null;

            //Ready for Elevator Battle
            robot.canSleep = true;
            robot2.canSleep = true;
            // Control returns to the player before the segment changes, so the segment 46 branch
            // starts in a playable state.
            piku.PlayerInput();

            MainStory_Manager.S.StartNewSegment(segment_worm2);
        }

        if (MainStory_Manager.S.CurrentSegment == segment_worm2)
        {
            // Still false only when the segment 45 branch did not run here. The block then
            // rebuilds that branch's end state: an opened crate, the worm at its post-attack spot,
            // the robots at the attack marker and the rebels dancing.
            if (!hasBeenSetup)
            {
                hasBeenSetup = true;

                //Setup post-robot-event
                crate_frontPanel.localEulerAngles = Vector3.right * -90f;
                crate_sidePanel_L.localEulerAngles = Vector3.forward * 90f;
                crate_sidePanel_R.localEulerAngles = Vector3.forward * -90f;
                rebel_green.BehaviorStart_StickTo(direction.left);
                rebel_orange.BehaviorStart_StickTo(direction.left);
                rebel_pink.BehaviorStart_StickTo(direction.left);
                worm.GetUp();
                worm.Teleport(pos_wormAfterRobot);
                worm.LookIntenselyAt(robot);
                rebel_green.LookIntenselyAt(robot);
                rebel_pink.LookIntenselyAt(robot);
                rebel_orange.LookIntenselyAt(robot);
                robot.gameObject.SetActive(true);
                robot2.gameObject.SetActive(true);
                robot.Teleport(pos_robot_attack);
                robot.WalkTo(pos_robot_attack, direction.none);
                // The second robot stands 4 units left of the first. With the marker at x = 20, it
                // is placed at x = 16.
                robot2.Teleport(pos_robot_attack.position - Vector3.right * 4f);
                robot2.WalkTo(pos_robot_attack.position - Vector3.right * 4f, direction.right);
                rebel_green.Dance(true, 144);
                rebel_pink.Dance(true, 144);
                rebel_orange.Dance(true, 144);
            }

            //Waiting for players to go back
            while (true)
            {
                // This loop never exits. Each frame it checks whether Piku is left of the worm or
                // within 4 units to its right. With the worm at x = 10, Piku at x = 14 triggers it
                // and x = 14.5 does not. The dialogue replays every time the check passes again.
                if (piku.bodyTransform.position.x <= worm.bodyTransform.position.x + 4f)
                {
                    piku.BehaviorStart_StickToWithOrientation(worm.bodyTransform);
                    yield return worm._WaitForDialogue(dial_warehouse12, piku);
                    worm.LookIntenselyAt(robot);

                    //Walk to elevator
                    piku.LookStopIntense();
                    piku.WalkTo(pos_pikuReadyElevator, direction.right);
                    while (!piku.onTarget)
                        yield return null;
                    // Player input returns only after Piku reaches the elevator marker.
                    piku.PlayerInput();
                }
                yield return null;
            }
        }
    }

    public Piku piku;
    public Villager rebel_pink, rebel_orange, rebel_green;
    public Worm worm;
    public MayorRobot robot, robot2;
    /// <summary>
    /// Robot markers: the first is the stop for its line, and the second is the attack spot used in
    /// segment 45 and in the segment 46 rebuild.
    /// </summary>
    public Transform pos_robot_firstDial, pos_robot_attack;

    public EventTrigger trigger_beforeBox;
    public Transform crate_frontPanel, crate_sidePanel_L, crate_sidePanel_R;
    public Collider2D crate_collider;
    public Transform crate_toShake;

    public Transform lookTarget_orangeLook;
    public Transform pos_wormAfterRobot;
    public Transform pos_pikuWithWorm;
    public Transform pos_pikuReadyElevator;
    public SFX_Object SFX_ElevatorDing;
    public SFX_Object SFX_BoxOpen;

    /// <summary>
    /// Hidden from the inspector. Whichever branch sets up the scene first sets it, so the segment
    /// 46 rebuild runs at most once per run of this coroutine.
    /// </summary>
    [HideInInspector] public bool hasBeenSetup = false;

    /// <summary>
    /// Scene-specific dialogue keys, one per line in order of use. The twelfth is the repeatable
    /// line in the segment 46 loop.
    /// </summary>
    private static readonly dialogueSegment dial_warehouse1 = new dialogueSegment("warehouse1", dialogueType.SceneSpecific);
    private static readonly dialogueSegment dial_warehouse2 = new dialogueSegment("warehouse2", dialogueType.SceneSpecific);
    private static readonly dialogueSegment dial_warehouse3 = new dialogueSegment("warehouse3", dialogueType.SceneSpecific);
    private static readonly dialogueSegment dial_warehouse4 = new dialogueSegment("warehouse4", dialogueType.SceneSpecific);
    private static readonly dialogueSegment dial_warehouse5 = new dialogueSegment("warehouse5", dialogueType.SceneSpecific);
    private static readonly dialogueSegment dial_warehouse6 = new dialogueSegment("warehouse6", dialogueType.SceneSpecific);
    private static readonly dialogueSegment dial_warehouse7 = new dialogueSegment("warehouse7", dialogueType.SceneSpecific);
    private static readonly dialogueSegment dial_warehouse8 = new dialogueSegment("warehouse8", dialogueType.SceneSpecific);
    private static readonly dialogueSegment dial_warehouse9 = new dialogueSegment("warehouse9", dialogueType.SceneSpecific);
    private static readonly dialogueSegment dial_warehouse10 = new dialogueSegment("warehouse10", dialogueType.SceneSpecific);
    private static readonly dialogueSegment dial_warehouse11 = new dialogueSegment("warehouse11", dialogueType.SceneSpecific);
    private static readonly dialogueSegment dial_warehouse12 = new dialogueSegment("warehouse12", dialogueType.SceneSpecific);
}
