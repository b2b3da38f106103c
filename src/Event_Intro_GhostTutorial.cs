/*
 * Plays the intro ghost tutorial as one coroutine, choosing its path from the story segment held
 * by MainStory_Manager. Segment 0 plays the wake-up scene, two ghost dialogues and a movement
 * ramp, then starts segment 1, which drops straight into the segment-1 block in the same run.
 * Segment 1 moves the ghost through a chain of positions, each move waiting until ghost_vd reports
 * the ghost unseen, and ends on a scripted dialogue. A run starting at any later segment hides the
 * ghost, and from segment 47 on a saved "FirstRestart" flag replays the wake-up once.
 */
using UnityEngine;
using System.Collections;
using Pikuniku;
using Pikuniku.Event;
using Pikuniku.Persistence;

public class Event_Intro_GhostTutorial : EventScript
{
    /// <summary>
    /// Dialogue lines are looked up by these scene-specific ids and shared by every instance of the
    /// script.
    /// </summary>
    static readonly dialogueSegment dial_Ghost1 = new dialogueSegment("ghost1", dialogueType.SceneSpecific);
    static readonly dialogueSegment dial_Ghost2 = new dialogueSegment("ghost2", dialogueType.SceneSpecific);
    static readonly dialogueSegment dial_Ghost_AfterMove = new dialogueSegment("ghost3", dialogueType.SceneSpecific);
    static readonly dialogueSegment dial_Ghost_AfterMoveReminder = new dialogueSegment("ghostReminder", dialogueType.SceneSpecific);
    static readonly dialogueSegment dial_Ghost_TryKickRocks = new dialogueSegment("ghost_RockBreak", dialogueType.SceneSpecific);
    static readonly dialogueSegment dial_Ghost_AfterRock = new dialogueSegment("ghost_afterRock", dialogueType.SceneSpecific);
    static readonly dialogueSegment dial_Ghost_GroundBreak = new dialogueSegment("ghost_GroundBreak", dialogueType.SceneSpecific);
    static readonly dialogueSegment dial_Ghost_End = new dialogueSegment("ghost_End", dialogueType.SceneSpecific);

    public Piku piku;
    public Ghost ghost;
    public Transform PikuStartPosition;
    public Transform Ghost_AfterMovePosition;
    public Transform Ghost_BreakRockPosition;
    public Transform Ghost_BreakGroundPosition;
    public Transform Ghost_EndPosition;

    public EventTrigger Trigger_Ghost1, Trigger_BeforeEnd, Trigger_End;

    public VisibilityDetector ghost_vd;
    public BreakableRock breakRock;

    public override IEnumerator EventsCoroutine()
    {
        // Set by whichever segment block runs first. After segment 0 it stays true, so the
        // segment-1 block skips setup that segment 0 already did, and the ghost is not hidden at
        // the end.
        bool hasBeenSetup = false;

        // A negative segment means no story progress yet, so it is moved to 0 and a fresh game
        // enters the first block.
        if (MainStory_Manager.S.CurrentSegment < 0)
        {
            MainStory_Manager.S.StartNewSegment(0, true);
        }

        // FIRST RESTART (when looking for deleted save data)
        if (MainStory_Manager.S.CurrentSegment == 0)
        {
            if (!hasBeenSetup)
            {
                // Sets up look intensity
                ghost.LookIntenselyAt((NPC)piku);
                ghost.LookVaguelyAt(piku);
                // Piku emotion
                piku.Act(expressionEnum.closed, 0f, false);
                // Piku Setup
                piku.ForceRoll = true;
                // Piku starts rolled, stuck facing right, with a speed multiplier of 0, so player
                // input cannot move it until the ramp below. The camera is snapped so it does not
                // pan in from an earlier position.
                piku.InstantRoll();
                piku.BehaviorStart_StickTo(direction.right);
                piku.externalSpeedMultiplier = 0f;
                LevelSpecific.S.PikuCam.InstantMove(piku.bodyRb.position, true);

                hasBeenSetup = true;
            }

            yield return Yields.WaitForASec;
            yield return Yields.WaitForASec;

            // Meet Ghost1
            while (TransitionModule.S.isPlaying)
                yield return null; // Wait until transition has stopped

            // One extra frame after the transition ends, before the notification check.
            yield return null;

            while (NotificationsManager.S.notificationUI.enabled)
                yield return null;

            // Ghost scares Piku
            piku.Act(expressionEnum.none, 0f, false);
            piku.FX_Shake(0.075f, 0.075f, 0.2f);

            yield return Yields.WaitForASec;

            piku.LookIntenselyAt((NPC)ghost);
            DialogueManager.S.LaunchDialogue(
                dial_Ghost1, (NPC)ghost, (NPC)piku, DialMove.None
                );
            while (DialogueManager.S.isPlaying)
                yield return null;

            yield return Yields.WaitForASec;

            DialogueManager.S.LaunchDialogue(
                dial_Ghost2, (NPC)ghost, (NPC)piku, DialMove.None
                );
            while (DialogueManager.S.isPlaying)
                yield return null;
            piku.LookStopIntense((NPC)ghost);

            // Piku proceed to move
            piku.PlayerInput();
            // The multiplier only rises on frames with nonzero horizontal input, at 0.7 per
            // second. About 1/0.7 ≈ 1.43 s of held input brings it from 0 to 1. Releasing input
            // pauses the ramp but does not reset it.
            while (piku.externalSpeedMultiplier < 1f)
            {
                if (Mathf.Abs(piku.axisHorizontal) > 0.0f)
                    piku.externalSpeedMultiplier = Mathf.MoveTowards(piku.externalSpeedMultiplier, 1f, Time.deltaTime * 0.7f);
                yield return null;
            }
            // Set to exactly 1 before forced rolling is released.
            piku.externalSpeedMultiplier = 1f;
            piku.ForceRoll = false;

            // Ghost disappears
            ghost.Disappear(false);
            // The fade-out finishes before the teleport, so the ghost's move happens while it is
            // invisible.
            while (ghost.isUpdatingTransparency)
                yield return null;

            // And pops back at a different location
            ghost.Teleport(Ghost_AfterMovePosition);
            yield return null;
            yield return null;
            ghost.Appear(true);

            // Blocks the sequence until Piku enters the trigger, then the ghost speaks with Piku
            // as listener.
            yield return Trigger_Ghost1.WaitUntilInside((NPC)piku);

            yield return ghost._WaitForDialogue(dial_Ghost_AfterMove, (NPC)piku, DialMove.Listener);

            // Sets up new dialogue
            ghost.SetDialogues(new dialogueSegment[] { dial_Ghost_AfterMoveReminder });

            // We go to the next segment
            MainStory_Manager.S.StartNewSegment(1, true);
        }

        // GHOST IN RANGE
        if (MainStory_Manager.S.CurrentSegment == 1)
        {
            // Runs only when a run resumes directly at segment 1. It rebuilds the ghost state that
            // segment 0 would have left behind.
            if (!hasBeenSetup)
            {
                // Setups
                ghost.Teleport(Ghost_AfterMovePosition);
                ghost.SetDialogues(new dialogueSegment[] { dial_Ghost_AfterMoveReminder });
                ghost.canTalk = true;
                hasBeenSetup = true;
            }

            // Sets up look intensity
            ghost.LookIntenselyAt((NPC)piku);
            // The ghost moves only once ghost_vd says it is off screen, so the player never sees a
            // teleport.
            ghost.LookVaguelyAt(piku);

            // Must wait until out of range
            while (ghost_vd.isVisible)
                yield return null;

            // Teleport to next location
            ghost.Teleport(Ghost_BreakRockPosition);
            // Set dialogue
            ghost.SetDialogues(new dialogueSegment[] { dial_Ghost_TryKickRocks });
            // canTalk is set again after each SetDialogues, so the new line is the one offered on
            // interaction.
            ghost.canTalk = true;

            // Wait until rock is destroyed
            while (!breakRock.isDestroyed)
                yield return null;


            // Breaking the rock switches the ghost's line whether or not the player has spoken to
            // it yet.
            ghost.SetDialogues(new dialogueSegment[] { dial_Ghost_AfterRock });
            ghost.canTalk = true;

            // Must wait until out of range
            while (ghost_vd.isVisible)
                yield return null;


            // Teleport to next location
            ghost.Teleport(Ghost_BreakGroundPosition);
            // Set dialogue
            ghost.SetDialogues(new dialogueSegment[] { dial_Ghost_GroundBreak });
            ghost.canTalk = true;


            // Wait until ready for last dialogue
            yield return Trigger_BeforeEnd.WaitUntilInside((NPC)piku);

            // Must wait until out of range
            while (ghost_vd.isVisible)
                yield return null;

            // Teleport to next location
            ghost.Teleport(Ghost_EndPosition);
            // At the end position the ghost cannot be talked to. Its last line is launched by the
            // script once Piku enters Trigger_End.
            ghost.canTalk = false;

            // Wait until ready for last dialogue
            yield return Trigger_End.WaitUntilInside((NPC)piku);

            yield return ghost._WaitForDialogue(dial_Ghost_End, (NPC)piku, DialMove.Listener);

            // Disable Ghost
            ghost.actionModule.enabled = false;
            // The ghost's actions are switched off before it fades, and it stays gone for the rest
            // of the scene.
            ghost.Disappear(false);

        }


        // If Ghost shouldn't be here, he's disabled
        if (!hasBeenSetup)
        {
            // Reached only when the run began at segment 2 or later, since both story blocks set
            // the flag.
            ghost.gameObject.SetActive(false);
            hasBeenSetup = true;
        }

        // Segments 47 and above may replay the opening wake-up, independent of the ghost blocks
        // above.
        if (MainStory_Manager.S.CurrentSegment >= 47)
        {
            // FIRST RESTART (when reaching Cabin)
            bool isFirstRestart = DataManager.Get<bool>("FirstRestart", true);
            if (isFirstRestart)
            {
                DataManager.Set<bool>("FirstRestart", false);
                // Piku is moved back to the start position, then given the same rolled, stuck,
                // zero-speed setup as segment 0.
                piku.Teleport(PikuStartPosition, true, false);
                // Piku emotion
                piku.Act(expressionEnum.closed, 0f, false);
                // Piku Setup
                piku.ForceRoll = true;
                piku.InstantRoll();
                piku.BehaviorStart_StickTo(direction.right);
                piku.externalSpeedMultiplier = 0f;
                LevelSpecific.S.PikuCam.InstantMove(piku.bodyRb.position, true);

                while (TransitionModule.S.isPlaying)
                    yield return null; // Wait until transition has stopped

                yield return Yields.WaitForASec;

                piku.Act(expressionEnum.none, 0f, false);
                piku.FX_Shake(0.075f, 0.075f, 0.2f);


                // Piku proceed to move
                piku.PlayerInput();
                // Same input-driven ramp as segment 0, about 1.43 s of held input. Unlike segment
                // 0, there are no dialogues or notification wait before it.
                while (piku.externalSpeedMultiplier < 1f)
                {
                    if (Mathf.Abs(piku.axisHorizontal) > 0.0f)
                        piku.externalSpeedMultiplier = Mathf.MoveTowards(piku.externalSpeedMultiplier, 1f, Time.deltaTime * 0.7f);
                    yield return null;
                }
                piku.externalSpeedMultiplier = 1f;
                piku.ForceRoll = false;
            }
        }

        // One last frame before the coroutine ends.
        yield return null;
    }

}
