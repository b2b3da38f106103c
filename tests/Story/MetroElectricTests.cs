/*
 * Runs the metro electric-puzzle event through story segment 29, which has three pipe puzzles,
 * each with a lamp, and four swipe doors between the rooms. The helpers build the lamps, doors and
 * puzzle managers on inactive objects, so the event finds its fields filled when it starts. The
 * test marks puzzles solved in a chosen order and checks which lamps light and which doors move.
 * It then puts Piku in the exit zone and checks that the segment moves to 30 and the train's
 * action module is switched on.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class StoryMetroElectricTests : EngineTest
{
    static Lamp Lamp()
    {
        var go = new GameObject("Lamp");
        // The lamp's object is never activated; the event reads and sets the lamp only as a
        // component.
        go.SetActive(false);
        Lamp lamp = go.AddComponent<Lamp>();
        lamp.meshFilter = go.AddComponent<MeshFilter>();
        lamp.mesh_ON = new Mesh { name = "On" };
        lamp.mesh_OFF = new Mesh { name = "Off" };
        lamp.particles = go.AddComponent<ParticleSystem>();
        return lamp;
    }

    static SwipeDoor Door(bool open)
    {
        var go = new GameObject("SwipeDoor");
        go.SetActive(false);
        SwipeDoor door = go.AddComponent<SwipeDoor>();
        door.selfTransform = go.transform;
        door.rb = go.AddComponent<Rigidbody2D>();
        door.useSafetyCollider = false;
        door.Position_Open = new Vector2(0f, 3f);
        // The starting state comes straight from the argument, and the test opens only the first
        // door.
        door.CurrentState = open ? SwipeDoor.SwipeDoorState.OPEN : SwipeDoor.SwipeDoorState.CLOSED;
        go.SetActive(true);
        return door;
    }

    static PipePuzzle_Manager Puzzle()
    {
        var go = new GameObject("Puzzle");
        go.SetActive(false);
        return go.AddComponent<PipePuzzle_Manager>();
    }

    [Fact]
    public void SolvingTheThreePowerPuzzlesLightsTheWorkshopAndStartsTheTrainAt30()
    {
        StoryRig.Dialogues();
        StoryRig.Story(29);
        StoryMusic.Tracks(2);
        StoryEventKit.Sheet("electricReminder1", "electricReminder2", "electricReminder3", "electricReminder4", "electricAfter",
            "beforeMetro1", "beforeMetro2", "beforeMetro3", "beforeMetro_valleyVil");
        var go = new GameObject("ElectricEvent");
        go.SetActive(false);
        Event_Metro_ElectricPuzzle ev = go.AddComponent<Event_Metro_ElectricPuzzle>();
        ev.piku = LevelSpecific.S.Piku;
        ev.NPC_Leader = StandingCast.Villager("Leader", 4f);
        ev.NPC_Wise = StandingCast.Villager("Wise", 6f);
        ev.NPC_Goofy = StandingCast.Villager("Goofy", 8f);
        ev.NPC_Mountain = StandingCast.Villager("Mountain", 10f);
        ev.Pos_Workshop1 = StoryEventKit.Spot(4f);
        ev.Pos_Workshop2 = StoryEventKit.Spot(6f);
        ev.Pos_Workshop3 = StoryEventKit.Spot(8f);
        ev.Pos_MountainVillager = StoryEventKit.Spot(10f);
        ev.Pos_FarAway = StoryEventKit.Spot(-200f);
        ev.Pos_Metro1 = StoryEventKit.Spot(40f);
        ev.Pos_Metro2 = StoryEventKit.Spot(42f);
        ev.Pos_Metro3 = StoryEventKit.Spot(44f);
        ev.Trigger_AfterElectricRoom = StoryEventKit.Zone(20f);
        ev.PuzzleManager1 = Puzzle();
        ev.PuzzleManager2 = Puzzle();
        ev.PuzzleManager3 = Puzzle();
        ev.lamp1 = Lamp();
        ev.lamp2 = Lamp();
        ev.lamp3 = Lamp();
        ev.SwipeDoor1 = Door(true);
        ev.SwipeDoor2 = Door(false);
        ev.SwipeDoor3 = Door(false);
        ev.SwipeDoor4 = Door(false);
        // The train's action module starts disabled, so the final check shows that the event
        // turned it on.
        ev.am_train = new GameObject("Train").AddComponent<ActionModule>();
        ev.am_train.TriggerCollider = ev.am_train.gameObject.AddComponent<CircleCollider2D>();
        ev.am_train.enabled = false;
        go.SetActive(true);

        var said = new List<string>();
        StoryEventKit.Run(said, 0.5f);
        // After half a second the event has made the wise villager talkable, with no puzzle solved
        // yet.
        Assert.True(ev.NPC_Wise.canTalk);

        // Each solved puzzle lights its lamp and opens the next room.
        ev.PuzzleManager1.isSolved = true;
        StoryEventKit.Run(said, 0.1f);
        Assert.True(ev.lamp1.isON);
        Assert.False(ev.lamp2.isON);
        Assert.Equal(SwipeDoor.SwipeDoorState.CLOSED, ev.SwipeDoor1.CurrentState);
        Assert.Equal(SwipeDoor.SwipeDoorState.OPEN, ev.SwipeDoor2.CurrentState);
        // Solving the third puzzle before the second lights nothing; lamp 3 comes on only after
        // puzzle 2 is solved, so the lamps light in order.
        ev.PuzzleManager3.isSolved = true;
        StoryEventKit.Run(said, 0.1f);
        Assert.False(ev.lamp3.isON);
        ev.PuzzleManager2.isSolved = true;
        StoryEventKit.Run(said, 0.1f);
        Assert.True(ev.lamp2.isON && ev.lamp3.isON);
        Assert.Equal(SwipeDoor.SwipeDoorState.OPEN, ev.SwipeDoor4.CurrentState);
        Assert.Equal(SwipeDoor.SwipeDoorState.CLOSED, ev.SwipeDoor3.CurrentState);
        // With all three puzzles solved, the first world-music source plays and the goofy villager
        // stops talking, but the segment stays 29 until Piku leaves the room.
        Assert.True(GameManager.SoundSystem.WorldMusic.Sources[0].TrueIsPlaying);
        Assert.False(ev.NPC_Goofy.canTalk);
        Assert.Equal(29, MainStory_Manager.S.CurrentSegment);

        // Out of the electric room, the workers tell Piku the power is back and leave: the train runs.
        ev.piku.bodyTransform.position = new Vector3(20f, 0f, 0f);
        // Piku is now at x = 20, where the exit zone sits, and the event says its one line and
        // moves to 30.
        Assert.True(StoryEventKit.RunUntil(said, () => MainStory_Manager.S.CurrentSegment == 30));
        Assert.Equal(new[] { "electricAfter" }, said);
        // A tenth of a second after the segment change, the train and the mountain villager are
        // switched on.
        StoryEventKit.Run(said, 0.1f);
        Assert.True(ev.am_train.enabled);
        Assert.True(ev.NPC_Mountain.canTalk);
        Assert.True(ev.IsDone());
    }
}
