/*
 * Builds doors on inactive GameObjects with their action, dialogue, door and hole parts, drives
 * them with ActionModule.LaunchAction, and waits on conditions through StoryRig.RunUntil with time
 * limits. The first test follows a door into a House via its linked door, checking the transition,
 * teleport, house events and camera bounds in order. The second test checks the locked-door lines.
 * It changes GameManager.Common, then restores DoorLockedDial and clears CommonDialogues in
 * finally.
 */
using UnityEngine;
using Xunit;

// The action at a door walks Piku in, closes the screen, moves Piku to the linked door and enters the house.
public class LevelHouseDoorTests : EngineTest
{
    /// <summary>
    /// The object stays inactive until every part is assigned. The hole sits at local z 0.5 from
    /// the door root.
    /// </summary>
    static Door MakeDoor(string name, float x)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        go.transform.position = new Vector3(x, 1.5f, 0f);
        var door = go.AddComponent<Door>();
        door.actionModule = go.AddComponent<ActionModule>();
        door.actionModule.TriggerCollider = go.AddComponent<CircleCollider2D>();
        door.dialogueModule = go.AddComponent<dialogueModule>();
        door.dialogueModule.collido = go.AddComponent<BoxCollider2D>();
        door.dialogueModule.collido.isTrigger = true;
        door.doorTransform = new GameObject("Door").transform;
        door.doorTransform.SetParent(go.transform, false);
        door.doorRenderer = door.doorTransform.gameObject.AddComponent<MeshRenderer>();
        door.doorHoleTransform = new GameObject("Hole").transform;
        door.doorHoleTransform.SetParent(go.transform, false);
        door.doorHoleTransform.localPosition = new Vector3(0f, 0f, 0.5f);
        door.doorHoleRenderer = door.doorHoleTransform.gameObject.AddComponent<MeshRenderer>();
        go.SetActive(true);
        return door;
    }

    [Fact]
    public void ActionAtADoorClosesTheScreenTeleportsPikuToTheLinkedDoorAndEntersTheHouse()
    {
        // Piku starts at x 0, the outside door is at x 4 and the linked inside door at x 40.
        var piku = PikuRig.Build(0f);
        var outside = MakeDoor("Outside", 4f);
        var inside = MakeDoor("Inside", 40f);
        var house = new GameObject("House").AddComponent<House>();
        int entered = 0;
        house.OnEnterEvents = new UnityEngine.Events.UnityEvent();
        house.OnEnterEvents.AddListener(() => entered++);
        House heard = null;
        piku.Event_EnterHouse += h => heard = h;
        outside.DoorType = Door.DoorTypeEnum.TO_HOUSE;
        outside.LinkedDoor = inside;
        outside.ToHouse = house;
        EngineLoop.Run(0.5f);

        // Launching disables the action module. By the time the transition plays, Piku should have
        // walked to within a unit of the door and the door's scale x should be 0.
        outside.actionModule.LaunchAction(piku, 0);
        Assert.False(outside.actionModule.enabled);
        Assert.True(StoryRig.RunUntil(() => TransitionModule.S.isPlaying, 4f));
        Assert.InRange(piku.bodyRb.position.x, 3f, 5f);
        Assert.Equal(0f, outside.doorTransform.localScale.x, 2);

        // While the screen is closed Piku is moved to the linked door at x 40. The house's
        // OnEnterEvents then fire once, and both CurrentHouse and Event_EnterHouse report this
        // house. The camera also stops using world bounds.
        Assert.True(StoryRig.RunUntil(() => piku.bodyRb.position.x > 30f, 3f));
        Assert.True(TransitionModule.S.isClosed);
        Assert.Equal(40f, piku.bodyRb.position.x, 1);
        Assert.True(StoryRig.RunUntil(() => entered == 1, 2f));
        Assert.Same(house, piku.CurrentHouse);
        Assert.Same(house, heard);
        Assert.False(LevelSpecific.S.PikuCam.useWorldBounds);

        // The sequence is over when the action module is enabled again: the screen is open, Piku
        // is back on PlayerInput and no second enter has happened.
        Assert.True(StoryRig.RunUntil(() => outside.actionModule.enabled, 4f));
        Assert.False(TransitionModule.S.isClosed);
        Assert.Equal(NPC.behaviourEnum.PlayerInput, piku.behaviourState);
        Assert.Equal(1, entered);
    }

    [Fact]
    public void LockedDoorSaysTheDoorLockedLineAndOpensNothing()
    {
        // Holds the global default line so finally can put it back.
        var saved = GameManager.Common.DoorLockedDial;
        try
        {
            DialogueManager manager = StoryRig.Dialogues();
            GameManager.Common.CommonDialogues = ScriptableObject.CreateInstance<dialogueSO>();
            GameManager.Common.CommonDialogues.list["locked"] = StoryRig.Row(DialExpression.NEUTRAL, new[] { "It's locked." });
            GameManager.Common.DoorLockedDial = new dialogueSegment("locked", dialogueType.Common);
            LevelSpecific.S.SceneDialogues = ScriptableObject.CreateInstance<dialogueSO>();
            LevelSpecific.S.SceneDialogues.list["custom"] = StoryRig.Row(DialExpression.NEUTRAL, new[] { "Need a key." });
            var door = MakeDoor("Door", 4f);
            // Lock with no argument makes the door speak DoorLockedDial, which here points at the
            // "locked" row of CommonDialogues.
            door.Lock();
            EngineLoop.Frame();

            door.actionModule.LaunchAction(LevelSpecific.S.Piku, 0);
            EngineLoop.Run(0.3f);
            // A locked door speaks but starts no transition, and keeps its action module enabled
            // for another try.
            Assert.True(manager.isPlaying);
            Assert.Equal("It's locked.", manager.speechBubble.text.text);
            Assert.False(TransitionModule.S.isPlaying);
            Assert.True(door.actionModule.enabled);
            // The tap advances the dialogue so it has ended before the next launch.
            StoryRig.Tap();
            Assert.True(StoryRig.RunUntil(() => !manager.isPlaying));

            // A custom locked line replaces the default one; unlocked, nothing is said.
            door.Lock(new dialogueSegment("custom"));
            door.actionModule.LaunchAction(LevelSpecific.S.Piku, 0);
            EngineLoop.Run(0.3f);
            Assert.Equal("Need a key.", manager.speechBubble.text.text);
            StoryRig.Tap();
            Assert.True(StoryRig.RunUntil(() => !manager.isPlaying));
            // With ShouldTalkWhenLocked false, launching the action starts no dialogue.
            door.ShouldTalkWhenLocked = false;
            door.actionModule.LaunchAction(LevelSpecific.S.Piku, 0);
            EngineLoop.Frame();
            Assert.False(manager.isPlaying);
        }
        finally
        {
            GameManager.Common.DoorLockedDial = saved;
            GameManager.Common.CommonDialogues = null;
        }
    }
}
