/*
 * Continues the escape for story segments 42 and 43 in one coroutine, then starts event_escape3.
 * In segment 42 it places the worm, plays its line when Piku passes the mockup, waits for the
 * elevator ride, and plays the robots' exchange. It then switches the laser terminal on and moves
 * to segment 43. The 43 block sets the scene up only when the flag is still false, and the 42
 * block sets that flag, so a pass that continues from 42 skips it.
 */
using System.Collections;
using UnityEngine;

public class Event_HQ_Escape2 : Pikuniku.Event.EventScript
{
    public Piku piku;
    public Worm worm;
    public Transform pos_worm_afterArchDpt;
    public Pikuniku.Event.EventTrigger trigger_afterMockup;

    [Header("Part1")]
    public MayorRobot robot_start;
    public MayorRobot robot_start2;
    public Pikuniku.Event.EventTrigger trigger_inElevator;
    public HQ_Elevator elevator_start;
    public HQ_Laser laser_Start;
    public HQ_Terminal terminal_startLaser;
    public Event_HQ_Escape3 event_escape3;

    static readonly dialogueSegment dial_robotStart1 = new dialogueSegment("prodDpt_start1");
    static readonly dialogueSegment dial_robotStart2 = new dialogueSegment("prodDpt_start2");
    static readonly dialogueSegment dial_robotStart3 = new dialogueSegment("prodDpt_start3");

    static readonly dialogueSegment dial_archDpt_townMockup8 = new dialogueSegment("archDpt_townMockup8");
    static readonly dialogueSegment dial_archDpt_townMockup9 = new dialogueSegment("archDpt_townMockup9");

    public override IEnumerator EventsCoroutine()
    {
        bool hasBeenSetup = false;

        if (MainStory_Manager.S.CurrentSegment == 42)
        {
            if (!hasBeenSetup)
            {
                hasBeenSetup = true;
            }

            worm.Teleport(pos_worm_afterArchDpt, true);
            worm.GetDown();
            worm.GetDownWhenUndetected = false;
            worm.canTalk = false;
            yield return trigger_afterMockup.WaitUntilInside(piku);
            // Piku is pinned facing right while the worm rises and speaks.
            piku.BehaviorStart_StickTo(direction.right);
            worm.GetUp();

            yield return worm._WaitForDialogue(dial_archDpt_townMockup8, piku);

            worm.GetDown();
            piku.PlayerInput();
            piku.LookStopIntense();

            // Two gates: Piku entering the elevator trigger, then the elevator reporting isDone,
            // before the robot scene plays.
            yield return trigger_inElevator.WaitUntilInside(piku);
            while (!elevator_start.isDone)
                yield return null;

            piku.LookIntenselyAt(robot_start);
            piku.Act(expressionEnum.surprised, 0f, false);
            piku.BehaviorStart_StickToWithOrientation(robot_start.bodyTransform);
            PikuCamera_SinglePlayer.S.TargetToFollow = robot_start.bodyTransform;

            yield return Yields.WaitForASec;
            yield return robot_start._WaitForDialogue(dial_robotStart1, piku);

            PikuCamera_SinglePlayer.S.TargetToFollow = robot_start2.bodyTransform;
            yield return Yields.WaitForASec;

            yield return robot_start2._WaitForDialogue(dial_robotStart2, robot_start);

            PikuCamera_SinglePlayer.S.TargetToFollow = robot_start.bodyTransform;
            yield return Yields.WaitForASec;

            yield return robot_start._WaitForDialogue(dial_robotStart3, piku);
            // Switches the laser terminal on and refreshes its graphics, both with false, once the
            // robots' lines are over.
            terminal_startLaser.TurnIt_ON(false);
            terminal_startLaser.UpdateGraphics(false);

            piku.Jump(1f);

            yield return Yields.WaitForASec;

            piku.LookStopIntense();
            piku.Act(expressionEnum.none, 0f, false);
            PikuCamera_SinglePlayer.S.TargetToFollow = piku.transform;

            piku.PlayerInput();

            MainStory_Manager.S.StartNewSegment(43);
        }

        if (MainStory_Manager.S.CurrentSegment == 43)
        {
            // The flag is false here only when the coroutine started at segment 43; in that case
            // the robot is exploded, the laser opened and the terminal reset, all with true.
            if (!hasBeenSetup)
            {
                robot_start.Explode(true);
                laser_Start.Open(true);
                terminal_startLaser.Reset(true);
                hasBeenSetup = true;
            }
        }
        // Started whichever segment the coroutine ran for.
        event_escape3.StartEvent();
    }
}
