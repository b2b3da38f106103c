/*
 * Tests the temple entrance, which keeps its count of offered apples in a saved value. A helper
 * builds the entrance inactive with its action module, particles, door, slide-door points, apple
 * path, three apple renderers and three appendices, so each test can set the count first. With two
 * apples stored and one in the inventory, activation takes the apple, fills the third renderer,
 * slides the door to its hidden point and enables the door; the count of 3 then survives a reload.
 * With no apple, activation changes nothing, and a stored count of 3 opens the door at startup.
 */
using Pikuniku.Persistence;
using UnityEngine;
using Vector2 = UnityEngine.Vector2;
using Vector3 = UnityEngine.Vector3;
using Xunit;

public class AreasTempleDoorTests : EngineTest
{
    static MountainVillage_TempleEntrance Entrance()
    {
        var go = new GameObject("TempleEntrance");
        go.SetActive(false);
        // The object is left inactive; callers set the saved count and the inventory before
        // activating it.
        var entrance = go.AddComponent<MountainVillage_TempleEntrance>();
        entrance.Apple = InventoryItemKit.Item("Apple", 7);
        entrance.am = go.AddComponent<ActionModule>();
        entrance.am.TriggerCollider = go.AddComponent<CircleCollider2D>();
        entrance.RoofParticles = go.AddComponent<ParticleSystem>();
        entrance.DoorParticles = new GameObject("DoorParticles").AddComponent<ParticleSystem>();
        entrance.templeDoor = new GameObject("Door").AddComponent<Door>();
        entrance.templeDoor.actionModule = entrance.templeDoor.gameObject.AddComponent<ActionModule>();
        entrance.templeDoor.actionModule.TriggerCollider = entrance.templeDoor.gameObject.AddComponent<CircleCollider2D>();
        entrance.templeDoor.doorTransform = entrance.templeDoor.transform;
        entrance.SlideDoorTransform = new GameObject("SlideDoor").transform;
        entrance.DoorDefaultPos = AreasKit.Point("DoorDefault", new Vector2(0f, 0f));
        entrance.DoorHidePos = AreasKit.Point("DoorHide", new Vector2(0f, 8f));
        entrance.FakeAppleTransform = new GameObject("FakeApple").transform;
        entrance.ApplePath_Start = AreasKit.Point("AppleStart", new Vector2(-2f, 1f));
        entrance.ApplePath_End = AreasKit.Point("AppleEnd", new Vector2(0f, 5f));
        // The apple flies from (-2, 1) to (0, 5) over half a second.
        entrance.ApplePath_Duration = 0.5f;
        entrance.FullMat = new Material(Shader.Find("Standard"));
        entrance.EmptyMat = new Material(Shader.Find("Standard"));
        entrance.ApplesRenderer = new MeshRenderer[3];
        // There are three renderers and three appendices, one for each apple.
        entrance.Appendices = new MountainVillage_TempleEntrance.AppendiceDual[3];
        for (int i = 0; i < 3; i++)
        {
            entrance.ApplesRenderer[i] = new GameObject("Apple" + i).AddComponent<MeshRenderer>();
            entrance.Appendices[i] = new MountainVillage_TempleEntrance.AppendiceDual
            {
                LeftApp = new GameObject("L" + i).transform,
                RightApp = new GameObject("R" + i).transform,
                minAngle = 0f,
                maxAngle = 40f
            };
        }
        return entrance;
    }

    [Fact]
    public void TheThirdAppleOpensTheDoorAndTheCountIsSaved()
    {
        AreasKit.Scene();
        AreasKit.Slots();
        var entrance = Entrance();
        var inventory = AreasKit.Inventory(entrance.Apple);
        // A stored count of 2 means the first two renderers show full and the third shows empty,
        // as asserted below.
        DataManager.Set("MOUNTAIN_TempleApple", 2);
        inventory.Object_Add(entrance.Apple, "apple_field");
        entrance.gameObject.SetActive(true);
        EngineLoop.Frame();

        Assert.False(entrance.templeDoor.actionModule.enabled);
        Assert.Same(entrance.FullMat, entrance.ApplesRenderer[1].sharedMaterial);
        Assert.Same(entrance.EmptyMat, entrance.ApplesRenderer[2].sharedMaterial);

        entrance.am.Activate(LevelSpecific.S.Piku, 0);
        // The whole sequence, apple flight and door slide through to enabling the door, gets up to
        // 15 s.
        Assert.True(StoryRig.RunUntil(() => entrance.templeDoor.actionModule.enabled, 15f));

        Assert.Equal(3, entrance.CurrentAppleCount);
        Assert.False(inventory.Object_CheckForTypePossession(entrance.Apple));
        Assert.Same(entrance.FullMat, entrance.ApplesRenderer[2].sharedMaterial);
        // The slide door ends exactly on the hide point (0, 8, 0).
        Assert.Equal(new Vector3(0f, 8f, 0f), entrance.SlideDoorTransform.position);
        Assert.False(entrance.am.enabled);
        // A frame passes before the slot is reloaded, and the reloaded value must still be 3.
        EngineLoop.Frame();
        SlotManager.S.LoadSlot(SlotManager.S.SlotIndex);
        Assert.Equal(3, DataManager.Get<int>("MOUNTAIN_TempleApple"));
    }

    [Fact]
    public void WithoutAnAppleActivationDoesNothingAndAFullCountOpensAtOnce()
    {
        AreasKit.Scene();
        AreasKit.Slots();
        var entrance = Entrance();
        AreasKit.Inventory(entrance.Apple);
        // The count is 1 and no apple is added, so activation has nothing to take.
        DataManager.Set("MOUNTAIN_TempleApple", 1);
        entrance.gameObject.SetActive(true);
        EngineLoop.Frame();
        entrance.am.Activate(LevelSpecific.S.Piku, 0);
        EngineLoop.Run(6f);
        Assert.Equal(1, entrance.CurrentAppleCount);
        Assert.False(entrance.templeDoor.actionModule.enabled);

        var opened = Entrance();
        // A second entrance starts with the count already at 3 and needs no activation.
        DataManager.Set("MOUNTAIN_TempleApple", 3);
        opened.gameObject.SetActive(true);
        EngineLoop.Frame();
        Assert.True(opened.templeDoor.actionModule.enabled);
        Assert.False(opened.am.enabled);
        Assert.Equal(new Vector3(0f, 8f, 0f), opened.SlideDoorTransform.position);
    }
}
