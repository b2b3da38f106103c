/*
 * Covers the computer-room worm handing over the cartridge. Once active, the room script makes the
 * worm talkable and installs a custom dialogue coroutine. Running that coroutine and tapping
 * through adds the cartridge under the mine_cartridge id, clears the coroutine and returns Piku to
 * player input. The in-memory inventory is then cleared and reloaded from the slot to show the
 * item was saved. A second room instance must install no coroutine and add no second entry.
 */
using Pikuniku.Persistence;
using UnityEngine;
using Xunit;

public class AreasStoryPropsTests : EngineTest
{
    [Fact]
    public void TheComputerRoomWormHandsOverTheCartridgeOnceAndItIsSaved()
    {
        LevelSpecific level = AreasKit.Scene();
        StoryRig.Dialogues();
        dialogueSO sheet = ScriptableObject.CreateInstance<dialogueSO>();
        sheet.list["computerRoom_videoGame"] = StoryRig.Row(DialExpression.HAPPY, new[] { "Take it" });
        sheet.list["computerRoom_Default"] = StoryRig.Row(DialExpression.HAPPY, new[] { "Played it?" });
        level.SceneDialogues = sheet;
        AreasKit.Slots();
        var cartridge = InventoryItemKit.Item("Cartridge", 55);
        InventoryManager inventory = AreasKit.Inventory(cartridge);
        AreasKit.InventoryAnimations(inventory);
        Worm worm = StoryRig.Npc<Worm>("Worm", 3f);
        worm.lineRendo = worm.bodyTransform.gameObject.AddComponent<LineRenderer>();
        worm.faceTransform = worm.Face.transform;
        worm.transform_roundBody = new GameObject("RoundBody").transform;
        worm.transform_roundBody.SetParent(worm.bodyTransform, false);

        var go = new GameObject("ComputerRoom");
        go.SetActive(false);
        var room = go.AddComponent<Mine_ComputerRoom>();
        room.obj_cartridge = cartridge;
        room.worm = worm;
        go.SetActive(true);
        EngineLoop.Frame();
        Assert.True(worm.canTalk);
        Assert.NotNull(worm.dialogueModule.customCoroutineDial);

        worm.StartCoroutine(worm.dialogueModule.customCoroutineDial(level.Piku));
        // At most 20 half-second steps, tapping after each one, stopping as soon as the cartridge
        // is owned.
        for (int i = 0; i < 20 && !inventory.Object_CheckForTypePossession(cartridge); i++)
        {
            EngineLoop.Run(0.5f);
            StoryRig.Tap();
        }
        // An extra second lets the coroutine run to its end after the item is added, so the
        // cleanup checks see its final state.
        EngineLoop.Run(1f);
        Assert.True(inventory.Object_AlreadyInInventory(cartridge, "mine_cartridge"));
        Assert.Null(worm.dialogueModule.customCoroutineDial);
        Assert.Equal(NPC.behaviourEnum.PlayerInput, level.Piku.behaviourState);

        // Saved: the inventory read back from disk still holds it, and a new visit only sets the plain line.
        inventory.ObjectInventory.Clear();
        SlotManager.S.LoadSlot(SlotManager.S.SlotIndex);
        Assert.True(inventory.Object_AlreadyInInventory(cartridge, "mine_cartridge"));
        var againGo = new GameObject("ComputerRoom2");
        againGo.SetActive(false);
        var again = againGo.AddComponent<Mine_ComputerRoom>();
        again.obj_cartridge = cartridge;
        again.worm = worm;
        againGo.SetActive(true);
        EngineLoop.Frame();
        Assert.Null(worm.dialogueModule.customCoroutineDial);
        // A single count under the first object shows the second visit added nothing.
        Assert.Equal(1, inventory.ObjectInventory[0].Count.Count);
    }
}
