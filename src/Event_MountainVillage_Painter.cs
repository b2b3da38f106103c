/*
 * Runs the painter's scarecrow quest as one coroutine made of story-segment blocks, in quest
 * order. Each block runs only if the main story is at its segment when the check is reached, waits
 * for the player's progress, then calls StartNewSegment with the next segment, so a run can carry
 * on from a saved segment through to the end. The blocks share the flag hasBeenSetupOnStart, which
 * lets only the first block entered restore the painter's dialogue and talk state. The last block
 * rebuilds the finished-quest scene only when no earlier block ran. Every path then starts the
 * sunshine event.
 */
using System.Collections;
using Pikuniku.Achievements;
using Pikuniku.Drawing;
using Pikuniku.Event;
using UnityEngine;

public class Event_MountainVillage_Painter : EventScript
{
    public Piku piku;

    public Villager NPC_Painter;
    public Villager NPC_CantPass;
    public EventTrigger Trigger_InsidePainter;
    public HatCatch PencilHat;
    public Inventory_Object ScarecrowFaceObj;
    public ActionModule am_painterCanvas;
    public DrawingArea drawingCanvas;
    public MountainVillage_Scarecrow scarecrow;
    public Bird[] CommonBirds;
    public Bird LeaderBird;
    public Bird[] BirdsOnLine;
    public Transform Position_FieldTP;
    public Transform Position_FieldTarget;

    public RbFollowPath telepherique;
    public MountainVillage_GiantRobot GiantRobotScript;
    public MayorRobot_NoLegs RobotInRobot;
    public Transform GiantRobot_CamTarget;
    public Transform AfterRobot_PikuTarget;
    public Transform AfterRobot_PainterTarget;
    public Transform Painter_NormalPos;
    public Transform flyTarget;
    public HelpFly helpFly;
    public GameObject TrafficCones;

    public EventScript Event_SunshineEvent;
    public SimpleAudioSource SAS_Rumble;

    static readonly dialogueSegment dial_QuestLaunch = new dialogueSegment("vilPainter1", dialogueType.SceneSpecific);
    readonly dialogueSegment dial_painterDoneScarecrow = new dialogueSegment("painter_doneScarecrow", dialogueType.SceneSpecific);
    readonly dialogueSegment dial_painterDoneScarecrow2 = new dialogueSegment("painter_doneScarecrow2", dialogueType.SceneSpecific);
    readonly dialogueSegment dial_youok = new dialogueSegment("painter_youok", dialogueType.SceneSpecific);
    readonly dialogueSegment dial_watchout = new dialogueSegment("painter_watchout", dialogueType.SceneSpecific);

    static readonly dialogueSegment dial_AfterLaunch = new dialogueSegment("vilPainter_Reminder", dialogueType.SceneSpecific);

    static readonly dialogueSegment dial_AfterFound = new dialogueSegment("vilPainter_FoundHat", dialogueType.SceneSpecific);
    static readonly dialogueSegment dial_AfterFound_Reminder = new dialogueSegment("vilPainterShouldTry_Reminder", dialogueType.SceneSpecific);

    static readonly dialogueSegment dial_AfterDraw = new dialogueSegment("vilPainterAfterDraw", dialogueType.SceneSpecific);

    static readonly dialogueSegment dial_AfterQuest = new dialogueSegment("vilPainterScarecrowDone", dialogueType.SceneSpecific);

    static readonly dialogueSegment dial_DrewNothing = new dialogueSegment("vilPainterDrawNothing", dialogueType.SceneSpecific);
    static readonly dialogueSegment dial_AfterDrawReminder = new dialogueSegment("vilPainterAfterDraw_Reminder", dialogueType.SceneSpecific);

    static readonly dialogueSegment dial_ScaredBird = new dialogueSegment("birdScared", dialogueType.SceneSpecific);

    public override IEnumerator EventsCoroutine()
    {
        // Set by the first block that runs. Later blocks in the same pass skip their dialogue
        // setup, because the block before them has already set the painter's dialogue on its way
        // out.
        bool hasBeenSetupOnStart = false;
        if (MainStory_Manager.S.CurrentSegment == (int)MSStatus.Give_Scarecrow_Face__GO_TO_ME)
        {
            if (!hasBeenSetupOnStart)
            {
                hasBeenSetupOnStart = true;
            }

            // The quest starts only once Piku stands inside the painter's trigger. The launch
            // dialogue must finish before the reminder line is set.
            yield return Trigger_InsidePainter.WaitUntilInside(piku);
            yield return NPC_Painter._WaitForDialogue(dial_QuestLaunch, piku, DialMove.Listener);
            NPC_Painter.SetDialogues(dial_AfterLaunch);
            NPC_Painter.canTalk = true;
            MainStory_Manager.S.StartNewSegment((int)MSStatus.Give_Scarecrow_Face__FIND_HAT, true);
        }

        if (MainStory_Manager.S.CurrentSegment == (int)MSStatus.Give_Scarecrow_Face__FIND_HAT)
        {
            if (!hasBeenSetupOnStart)
            {
                NPC_Painter.SetDialogues(dial_AfterLaunch);
                NPC_Painter.canTalk = true;
                hasBeenSetupOnStart = true;
            }

            // Polls every frame until the pencil hat is picked up.
            while (!PencilHat.HasBeenCollected)
            {
                yield return null;
            }
            // One extra frame passes before isAddingObject is read, and then the loop waits out
            // the inventory add animation. The story only moves on once the hat has finished
            // entering the inventory.
            yield return null;
            while (InventoryManager.S.isAddingObject)
            {
                yield return null;
            }

            MainStory_Manager.S.StartNewSegment((int)MSStatus.Give_Scarecrow_Face__FOUND_HAT, true);
        }

        if (MainStory_Manager.S.CurrentSegment == (int)MSStatus.Give_Scarecrow_Face__FOUND_HAT)
        {
            if (!hasBeenSetupOnStart)
            {
                hasBeenSetupOnStart = true;
            }

            yield return Trigger_InsidePainter.WaitUntilInside(piku);
            yield return NPC_Painter._WaitForDialogue(dial_AfterFound, piku, DialMove.Listener);
            NPC_Painter.SetDialogues(dial_AfterFound_Reminder);
            NPC_Painter.canTalk = true;
            MainStory_Manager.S.StartNewSegment((int)MSStatus.Give_Scarecrow_Face_ShouldTryDrawing_REMINDER, true);
        }

        if (MainStory_Manager.S.CurrentSegment == (int)MSStatus.Give_Scarecrow_Face_ShouldTryDrawing_REMINDER)
        {
            if (!hasBeenSetupOnStart)
            {
                NPC_Painter.SetDialogues(dial_AfterFound_Reminder);
                NPC_Painter.canTalk = true;
                hasBeenSetupOnStart = true;
            }

            // The canvas action stays enabled only for as long as this drawing loop runs. It is
            // disabled again once a drawing that is not empty is accepted.
            am_painterCanvas.enabled = true;

            bool isDoneDrawing = false;
            while (!isDoneDrawing)
            {
                // Waits until the canvas has been opened at least once. Each time round the loop,
                // it then checks whether the player actually drew anything.
                while (!drawingCanvas.hasBeenOpenedOnce)
                {
                    yield return null;
                }
                // An empty canvas triggers the empty-painting achievement and the "drew nothing"
                // line. hasBeenOpenedOnce is then cleared, so the loop waits for the canvas to be
                // opened again instead of seeing the same empty result at once.
                if (drawingCanvas.IsEmpty())
                {
                    AchievementManager.S.EmptyPainting(true);
                    yield return NPC_Painter._WaitForDialogue(dial_DrewNothing, piku, DialMove.None);
                    drawingCanvas.hasBeenOpenedOnce = false;
                }
                else
                {
                    isDoneDrawing = true;
                }
            }

            am_painterCanvas.enabled = false;

            yield return NPC_Painter._WaitForDialogue(dial_AfterDraw, piku, DialMove.Talker);
            NPC_Painter.SetDialogues(dial_AfterDrawReminder);
            NPC_Painter.canTalk = true;

            // Piku is held in place while the scarecrow face is added with its animation. Control
            // returns with PlayerInput only after that animation's coroutine ends.
            piku.BehaviorStart_StickTo(direction.none);
            yield return InventoryManager.S._AddObjectWithAnimation(ScarecrowFaceObj, "ScarecrowFace");
            piku.PlayerInput();

            MainStory_Manager.S.StartNewSegment((int)MSStatus.Give_Scarecrow_Face__INFLUENCE_SCARECROW, true);
        }

        if (MainStory_Manager.S.CurrentSegment == (int)MSStatus.Give_Scarecrow_Face__INFLUENCE_SCARECROW)
        {
            if (!hasBeenSetupOnStart)
            {
                NPC_Painter.SetDialogues(dial_AfterDrawReminder);
                NPC_Painter.canTalk = true;
                hasBeenSetupOnStart = true;
            }

            // The help fly guides Piku toward flyTarget until the scarecrow has the player's face.
            // It is stopped right after that.
            helpFly.StartTracking(piku, flyTarget);

            scarecrow.EnableRuntime();
            while (!scarecrow.hasPlayerFace)
            {
                yield return null;
            }

            helpFly.StopTracking();

            piku.BehaviorStart_StickTo(direction.none);

            // Cleared for the whole cutscene and set back to true only once the painter has walked
            // back and is standing at its normal position.
            NPC_Painter.canSleep = false;
            yield return Yields.WaitForASemiSec;

            // The leader bird speaks and leaves first. The common birds then fly off one at a
            // time, a quarter second apart, so with three birds the departures span about three
            // quarters of a second.
            yield return LeaderBird._WaitForDialogue(dial_ScaredBird, piku, DialMove.None);
            LeaderBird.FlyAway(-1);
            yield return Yields.WaitForAQuarterSec;

            for (int i = 0; i < CommonBirds.Length; i++)
            {
                CommonBirds[i].FlyAway(-1);
                yield return Yields.WaitForAQuarterSec;
            }

            // The painter gets a walk target in the field and is also teleported to one unit above
            // Position_FieldTP. The onTarget loop below then waits until it arrives.
            NPC_Painter.WalkTo(Position_FieldTarget, direction.left);
            NPC_Painter.Teleport(Position_FieldTP.position + Vector3.up, dontTeleportBack: true);
            NPC_Painter.LookIntenselyAt(piku);

            piku.BehaviorStart_StickTo(direction.right);
            piku.LookIntenselyAt(NPC_Painter);

            yield return Yields.WaitForASemiSec;
            PikuCamera_SinglePlayer.S.AddTarget(NPC_Painter.bodyTransform);

            while (!NPC_Painter.onTarget)
            {
                yield return null;
            }

            yield return NPC_Painter._WaitForDialogue(dial_painterDoneScarecrow, piku, DialMove.None);
            piku.LookStopIntense(NPC_Painter);

            yield return Yields.WaitForASec;

            //----------------------------------------------
            //ROBOT IN ROBOT
            //----------------------------------------------

            LevelSpecific.S.PikuCam.StartShake(3f);
            // The 3-second camera shake, the rumble and both characters' surprised jump are the
            // cue for the giant robot's arrival. The rumble is stopped later, when the screen is
            // closed.
            SAS_Rumble.Play(0.5f);
            piku.Act(expressionEnum.surprised, 0.3f);
            NPC_Painter.Act(expressionEnum.surprised, 0.3f);

            piku.Jump(1f);
            NPC_Painter.Jump(1f);

            NPC_Painter.BehaviorStart_StickTo(direction.right);

            NPC_Painter.LookIntenselyAt(GiantRobot_CamTarget.transform);
            piku.LookIntenselyAt(GiantRobot_CamTarget.transform);

            yield return Yields.WaitForASec;

            yield return NPC_Painter._WaitForDialogue(dial_painterDoneScarecrow2, piku, DialMove.NoneAndNoDirection);

            // Launch_Arrival starts the robot's approach, and the camera also frames
            // GiantRobot_CamTarget. Landing is not launched until intro_hasArrived is true and the
            // warning line has played.
            GiantRobotScript.Launch_Arrival();

            PikuCamera_SinglePlayer.S.AddTarget(GiantRobot_CamTarget);
            while (!GiantRobotScript.intro_hasArrived)
            {
                yield return null;
            }

            // ForceRoll stays true until after the screen reopens. It is set back to false only
            // when the scene is back to normal.
            piku.ForceRoll = true;
            piku.Act(expressionEnum.surprised, 0f);
            yield return NPC_Painter._WaitForDialogue(dial_watchout, piku, DialMove.None);

            piku.FX_Shake(0.075f, 0.075f);
            PikuCamera_SinglePlayer.S.ClearAdditionalTargets();

            GiantRobotScript.Launch_Landing();

            while (!GiantRobotScript.intro_hasLanded)
            {
                yield return null;
            }

            // Music is paused and the screen is closed at once. The reset below, which moves
            // characters, halves the scarecrow and sets the robot wandering, happens while the
            // view is hidden.
            GameManager.SoundSystem.WorldMusic.Pause(0);

            SAS_Rumble.Stop(0.1f);
            TransitionModule.S.InstantClose();
            yield return Yields.WaitForASec;

            piku.FX_KillShake();
            piku.LookStopIntense();
            piku.Act(expressionEnum.closed, 0f);
            NPC_Painter.LookStopIntense();
            NPC_Painter.Act(expressionEnum.none, 0f);
            LevelSpecific.S.PikuCam.StopShake(false);

            //Go back normal
            scarecrow.SwitchToHalf();
            NPC_Painter.WalkTo(AfterRobot_PainterTarget, direction.left);
            piku.WalkTo(AfterRobot_PikuTarget, direction.right);
            // Piku and the painter get walk targets and are also teleported straight onto them.
            // Both are therefore already in place when InstantOpen shows the scene again.
            piku.Teleport(AfterRobot_PikuTarget.position, true, true);
            NPC_Painter.Teleport(AfterRobot_PainterTarget.position, dontTeleportBack: true);
            GiantRobotScript.Launch_Wander();
            TrafficCones.SetActive(true);



            yield return Yields.WaitForASec;

            TransitionModule.S.InstantOpen();

            yield return Yields.WaitForASec;

            piku.ForceRoll = false;
            piku.Act(expressionEnum.none, 0f);

            piku.BehaviorStart_StickTo(direction.right);
            NPC_Painter.LookIntenselyAt(piku);
            yield return NPC_Painter._WaitForDialogue(dial_youok, piku, DialMove.Talker);
            NPC_Painter.WalkTo(Position_FieldTP, direction.right);
            NPC_Painter.LookStopIntense();

            // The painter's z is saved, and its depth is pushed to -1 while it walks off toward
            // the field. Once its legs-inclusive bounds are no longer visible to the camera, the
            // saved z is put back.
            float painterZ = NPC_Painter.bodyTransform.position.z;
            NPC_Painter.SetDepth(-1f);

            while (LevelSpecific.S.PikuCam.IsVisible(NPC_Painter.BoundsWithLegs))
            {
                yield return null;
            }

            NPC_Painter.SetDepth(painterZ);

            // The painter is sent back to its normal spot off-camera. Piku gets control back only
            // when the painter is both standing up and on target.
            NPC_Painter.WalkTo(Painter_NormalPos, direction.none);
            NPC_Painter.Teleport(Painter_NormalPos.position, true, true);
            while (!NPC_Painter.isStandingUp || !NPC_Painter.onTarget)
            {
                yield return null;
            }

            NPC_Painter.canSleep = true;
            piku.PlayerInput();

            // All the birds are hidden and the cable car path is enabled. The same end state is
            // rebuilt by the block below for saves loaded past the quest.
            for (int i = 0; i < CommonBirds.Length; i++)
            {
                CommonBirds[i].gameObject.SetActive(false);
            }

            for (int i = 0; i < BirdsOnLine.Length; i++)
            {
                BirdsOnLine[i].gameObject.SetActive(false);
            }

            LeaderBird.gameObject.SetActive(false);

            telepherique.enabled = true;

            NPC_Painter.SetDialogues(dial_AfterQuest);
            NPC_Painter.canTalk = true;
            // Music resumes over 3 seconds, before the story is moved to the after-quest segment.
            GameManager.SoundSystem.WorldMusic.Resume(3f);

            MainStory_Manager.S.StartNewSegment((int)MSStatus.Give_Scarecrow_Face__AFTER, true);
        }


        // Runs only when no block above ran in this pass, which means loading straight into the
        // after-quest segment or any later one. It rebuilds the hidden birds, the running cable
        // car, the cones and the painter's final dialogue without replaying the cutscene.
        if (!hasBeenSetupOnStart && MainStory_Manager.S.CurrentSegment >= (int)MSStatus.Give_Scarecrow_Face__AFTER)
        {
            for (int i = 0; i < CommonBirds.Length; i++)
            {
                CommonBirds[i].gameObject.SetActive(false);
            }

            for (int i = 0; i < BirdsOnLine.Length; i++)
            {
                BirdsOnLine[i].gameObject.SetActive(false);
            }

            LeaderBird.gameObject.SetActive(false);

            telepherique.enabled = true;
            hasBeenSetupOnStart = true;
            NPC_Painter.SetDialogues(dial_AfterQuest);
            NPC_Painter.canTalk = true;
            TrafficCones.SetActive(true);
            // The giant robot wanders only at segments before Desert_Boss_Details. From that
            // segment on it is left alone here.
            if (MainStory_Manager.S.CurrentSegment < (int)MSStatus.Desert_Boss_Details)
            {
                GiantRobotScript.Launch_Wander();
            }
        }

        // Reached on every path through the coroutine, including when the story is at a segment
        // before every block above.
        Event_SunshineEvent.StartEvent();
    }
}
