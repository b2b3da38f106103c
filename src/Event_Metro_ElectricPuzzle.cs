/*
 * Sets up the metro NPCs, the electric puzzle and the train action according to the main story
 * segment. In segment 29 it places the villagers, then waits for the three pipe puzzles in order,
 * lighting a lamp and swapping doors after each one. It then plays the power-back dialogue once
 * Piku enters a trigger, walks three villagers off screen and starts segment 30. The later blocks
 * are separate checks on the current segment for 30, 31 to 46, and 47 onward, so several of them
 * can run in one pass.
 */
using System.Collections;
using UnityEngine;
using Pikuniku;
using Pikuniku.Event;


public class Event_Metro_ElectricPuzzle : EventScript
{
    /// <summary>
    /// Not serialized and never reset here, so on this instance it stays true across runs and keeps
    /// the placement teleports from repeating.
    /// </summary>
    [System.NonSerialized, HideInInspector]
    public bool hasBeenSetup;

    public Piku piku;
    public Villager NPC_Leader;
    public Villager NPC_Wise;
    public Villager NPC_Goofy;
    public Villager NPC_Mountain;

    public Transform Pos_Workshop1;
    public Transform Pos_Workshop2;
    public Transform Pos_Workshop3;
    public Transform Pos_MountainVillager;
    public Transform Pos_FarAway;

    public Transform Pos_Metro1;
    public Transform Pos_Metro2;
    public Transform Pos_Metro3;

    public EventTrigger Trigger_AfterElectricRoom;

    public PipePuzzle_Manager PuzzleManager1;
    public PipePuzzle_Manager PuzzleManager2;
    public PipePuzzle_Manager PuzzleManager3;

    public Lamp lamp1;
    public Lamp lamp2;
    public Lamp lamp3;

    public SwipeDoor SwipeDoor1;
    public SwipeDoor SwipeDoor2;
    public SwipeDoor SwipeDoor3;
    public SwipeDoor SwipeDoor4;

    public GameObject Wrapper_Cache;
    public GameObject Wrapper_Debris;

    public ActionModule am_train;

    private static readonly dialogueSegment dial_electricReminder1 = new dialogueSegment("electricReminder1", dialogueType.SceneSpecific);
    private static readonly dialogueSegment dial_electricReminder2 = new dialogueSegment("electricReminder2", dialogueType.SceneSpecific);
    private static readonly dialogueSegment dial_electricReminder3 = new dialogueSegment("electricReminder3", dialogueType.SceneSpecific);
    private static readonly dialogueSegment dial_electricReminder4 = new dialogueSegment("electricReminder4", dialogueType.SceneSpecific);

    private static readonly dialogueSegment dial_powerBackOn = new dialogueSegment("electricAfter", dialogueType.SceneSpecific);

    private static readonly dialogueSegment dial_befMetro1 = new dialogueSegment("beforeMetro1", dialogueType.SceneSpecific);
    private static readonly dialogueSegment dial_befMetro2 = new dialogueSegment("beforeMetro2", dialogueType.SceneSpecific);
    private static readonly dialogueSegment dial_befMetro3 = new dialogueSegment("beforeMetro3", dialogueType.SceneSpecific);

    private static readonly dialogueSegment dial_befMetroValley = new dialogueSegment("beforeMetro_valleyVil", dialogueType.SceneSpecific);

    private static readonly dialogueSegment dial_afterEnd_Leader = new dialogueSegment("afterEnd1", dialogueType.SceneSpecific);
    private static readonly dialogueSegment dial_afterEnd_Wise = new dialogueSegment("afterEnd2", dialogueType.SceneSpecific);

    public Transform pos_afterEnd_Leader;

    public MiniFrog miniFrog;
    public SceneSO scene_mountainVillage;

    public override IEnumerator EventsCoroutine()
    {
        if (MainStory_Manager.S.CurrentSegment == 29)
        {
            if (!hasBeenSetup)
            {
                NPC_Wise.Teleport(Pos_Workshop3);
                NPC_Leader.Teleport(Pos_Workshop2);
                NPC_Goofy.Teleport(Pos_Workshop1);
                // Teleporting and then walking to the same spot leaves each villager in place
                // facing right; the mountain villager gets direction.none instead.
                NPC_Wise.WalkTo(Pos_Workshop3, direction.right);
                NPC_Leader.WalkTo(Pos_Workshop2, direction.right);
                NPC_Goofy.WalkTo(Pos_Workshop1, direction.right);

                NPC_Mountain.Teleport(Pos_MountainVillager);
                NPC_Mountain.WalkTo(Pos_MountainVillager, direction.none);


                hasBeenSetup = true;
            }

            NPC_Wise.SetDialogues(dial_electricReminder1);
            NPC_Wise.canTalk = true;
            NPC_Leader.SetDialogues(dial_electricReminder2);
            NPC_Leader.canTalk = true;
            NPC_Goofy.SetDialogues(dial_electricReminder3);
            NPC_Goofy.canTalk = true;
            NPC_Mountain.SetDialogues(dial_electricReminder4);
            NPC_Mountain.canTalk = true;

            // The puzzles are awaited in order, so a later puzzle solved early passes its wait as
            // soon as the earlier ones are solved.
            while (!PuzzleManager1.isSolved)
                yield return null;

            lamp1.Turn(true);
            // Each solved puzzle closes the door behind it and opens the next one: here door 1
            // closes and door 2 opens.
            SwipeDoor1.Close(false);
            SwipeDoor2.Open(false);
            while (!PuzzleManager2.isSolved)
                yield return null;

            lamp2.Turn(true);
            SwipeDoor2.Close(false);
            SwipeDoor3.Open(false);

            while (!PuzzleManager3.isSolved)
                yield return null;

            // Starts track 0 and stops track 1, passing 1f to each call.
            GameManager.SoundSystem.WorldMusic.PlayTrack(0, 1f);
            GameManager.SoundSystem.WorldMusic.StopTrack(1, 1f);
            lamp3.Turn(true);
            SwipeDoor4.Open(false);
            SwipeDoor3.Close(false);

            // Only the three workshop villagers stop talking; the mountain villager keeps its
            // reminder dialogue.
            NPC_Wise.canTalk = false;
            NPC_Leader.canTalk = false;
            NPC_Goofy.canTalk = false;

            yield return Trigger_AfterElectricRoom.WaitUntilInside(piku);

            piku.BehaviorStart_StickToWithOrientation(NPC_Goofy.bodyTransform);
            yield return NPC_Goofy._WaitForDialogue(dial_powerBackOn, piku);

            LookingHelpers.MakeThemAllLookIntensely(Pos_FarAway, NPC_Leader, NPC_Wise, NPC_Goofy);

            // Builds a follow chain Leader → Wise → Goofy, so only Goofy needs a walk target.
            NPC_Leader.BehaviorStart_Follow(NPC_Wise);
            NPC_Wise.BehaviorStart_Follow(NPC_Goofy);

            NPC_Goofy.WalkTo(Pos_FarAway, direction.left);

            // Waits for each villager, in walking order, to leave the camera view before the
            // segment changes.
            while (LevelSpecific.S.PikuCam.IsVisible(NPC_Goofy.BoundsWithLegs))
                yield return null;
            while (LevelSpecific.S.PikuCam.IsVisible(NPC_Wise.BoundsWithLegs))
                yield return null;
            while (LevelSpecific.S.PikuCam.IsVisible(NPC_Leader.BoundsWithLegs))
                yield return null;

            // Whether the segment-30 block below also runs in this pass depends on CurrentSegment
            // reading 30 after this call.
            MainStory_Manager.S.StartNewSegment(30);
            piku.PlayerInput();
        }
        if (MainStory_Manager.S.CurrentSegment == 30)
        {
            // Skipped when an earlier block or run already placed the mountain villager.
            if (!hasBeenSetup)
            {
                NPC_Mountain.Teleport(Pos_MountainVillager);
                NPC_Mountain.WalkTo(Pos_MountainVillager, direction.none);

                hasBeenSetup = true;
            }

            // Walk targets are set before teleporting onto the metro spots, and one frame passes
            // before the dialogues are assigned.
            NPC_Leader.WalkTo(Pos_Metro1);
            NPC_Wise.WalkTo(Pos_Metro2);
            NPC_Goofy.WalkTo(Pos_Metro3);

            NPC_Leader.Teleport(Pos_Metro1);
            NPC_Wise.Teleport(Pos_Metro2);
            NPC_Goofy.Teleport(Pos_Metro3);

            yield return null;

            NPC_Leader.SetDialogues(dial_befMetro1);
            NPC_Leader.canTalk = true;
            NPC_Wise.SetDialogues(dial_befMetro2);
            NPC_Wise.canTalk = true;
            NPC_Goofy.SetDialogues(dial_befMetro3);
            NPC_Goofy.canTalk = true;

            NPC_Mountain.SetDialogues(dial_befMetroValley);
            NPC_Mountain.canTalk = true;
            am_train.Enable();
        }

        // Also covers every later segment, so the mountain villager's dialogue and the train
        // action are set again on each run from segment 30 on.
        if(MainStory_Manager.S.CurrentSegment >= 30)
        {
            NPC_Mountain.SetDialogues(dial_befMetroValley);
            NPC_Mountain.canTalk = true;
            am_train.Enable();
        }

        // For example, segment 35 disables Leader, Wise and Goofy, while segment 50 only disables
        // Goofy here and the block below repositions Leader and Wise.
        if (MainStory_Manager.S.CurrentSegment > 30)
        {
            if (MainStory_Manager.S.CurrentSegment < 47)
            {
                NPC_Leader.Disable();
                NPC_Wise.Disable();
            }
            NPC_Goofy.Disable();
        }

        // End-of-story state: the mountain villager and Goofy are disabled, and Leader and Wise
        // are moved to their after-end spots with new dialogue and stick-to behaviour.
        if (MainStory_Manager.S.CurrentSegment >= 47)
        {
            NPC_Mountain.Disable();
            NPC_Goofy.Disable();

            NPC_Leader.Teleport(pos_afterEnd_Leader);
            NPC_Leader.BehaviorStart_StickTo();
            NPC_Leader.SetDialogues(dial_afterEnd_Leader);
            NPC_Leader.canTalk = true;

            NPC_Wise.Teleport(Pos_Workshop1);
            NPC_Wise.BehaviorStart_StickTo();
            NPC_Wise.SetDialogues(dial_afterEnd_Wise);
            NPC_Wise.canTalk = true;
        }
    }

}
