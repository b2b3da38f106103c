using Pikuniku.Persistence;
using Rewired;
using UnityEngine;
using Xunit;

public class SavingInventoryTests : SaveTest
{
    // Holding btn 27 opens the object grid, the axes move the cursor across the 4×3 grid into
    // the hat tab, and letting go on a hat puts it on.
    [Fact]
    public void HoldingTheButtonBrowsesAndReleasingWearsTheHat()
    {
        Slots();
        var piku = PikuIdentity();
        var crown = InventoryKit.Hat("Crown", 42);
        var inventory = InventoryKit.Build(piku, crown);
        inventory.Hat_Add(crown);
        EngineLoop.Frame();
        Assert.Equal(new[] { -1, 42 }, inventory.HatInventory.ToArray());

        Player player = ReInput.players.GetPlayer(0);
        player.SetButton(27, true);
        EngineLoop.Frame();
        Assert.True(inventory.isOpen);
        Assert.Equal(InventoryManager.InventoryType.OBJECTS, inventory.CurrentInventory);
        Assert.Equal(1, GameManager.OpenedMenu);

        // A held stick waits out the input delay; let go, it is ready at once.
        player.SetAxis(33, 1f);
        EngineLoop.Frame();
        Assert.Equal(0, inventory.CurrentSelectionIndex);
        player.SetAxis(33, 0f);
        EngineLoop.Frame();

        // Up wraps to the bottom row; left from column 0 wraps to column 3 and switches tab.
        player.SetAxis(33, 1f);
        EngineLoop.Frame();
        Assert.Equal(new UnityEngine.Vector2(0, 2), inventory.CurrentCoordinates);
        Assert.Equal(8, inventory.CurrentSelectionIndex);
        player.SetAxis(33, 0f);
        EngineLoop.Frame();
        player.SetAxis(0, -1f);
        EngineLoop.Frame();
        Assert.Equal(InventoryManager.InventoryType.HATS, inventory.CurrentInventory);
        Assert.Equal(11, inventory.CurrentSelectionIndex);
        player.SetAxis(0, 0f);
        EngineLoop.Frame();
        inventory.SetSelected(1);

        player.SetButton(27, false);
        EngineLoop.Frame();
        Assert.False(inventory.isOpen);
        Assert.Equal(0, GameManager.OpenedMenu);
        Assert.True(inventory.CheckCurrentHat(crown));
        Assert.Equal(42, GameManager.CurrentSlot.CurrentHat);
    }

    // PutHat parents the hat prefab under the anchor and records it in the slot; a second
    // copy of a hat is not added, and the no-hat entry takes it off. The hat worn at a save is back on
    // after a restart.
    [Fact]
    public void PutHatWearsAndRecordsIt()
    {
        var slots = Slots();
        var piku = PikuIdentity();
        var crown = InventoryKit.Hat("Crown", 42);
        var mask = InventoryKit.Hat("Mask", 43);
        mask.isAMask = true;
        var inventory = InventoryKit.Build(piku, crown, mask);
        inventory.Hat_Add(crown);
        inventory.Hat_Add(crown);
        Assert.Equal(2, inventory.HatInventory.Count);

        inventory.hatPool.PutHat(crown, piku, false);
        var element = inventory.hatPool.hats[0];
        Assert.Same(piku.hatSystem.hatTransform, element.hatPrefab_Transform.parent);
        Assert.True(element.hatPrefab.activeSelf);
        Assert.Equal(42, GameManager.CurrentSlot.CurrentHat);

        inventory.hatPool.PutHat(mask, piku, false);
        Assert.Same(piku.hatSystem.maskTransform, inventory.hatPool.hats[1].hatPrefab_Transform.parent);
        Assert.False(element.hatPrefab.activeSelf);
        Assert.Equal(43, GameManager.CurrentSlot.CurrentHat);
        inventory.Hat_Add(mask);
        slots.Save(new SavingParameters { Global = true, CurrentSlot = true });

        EngineLoop.Reset();
        Slots();
        piku = PikuIdentity();
        mask = InventoryKit.Hat("Mask", 43);
        mask.isAMask = true;
        inventory = InventoryKit.Build(piku, InventoryKit.Hat("Crown", 42), mask);
        EngineLoop.Frame();
        Assert.True(inventory.CheckCurrentHat(mask));
        Assert.Same(piku.hatSystem.maskTransform, inventory.hatPool.hats[1].hatPrefab_Transform.parent);
        Assert.True(inventory.hatPool.hats[1].hatPrefab.activeSelf);
    }

    // The water can worn through the hat pool, launched with no callback, bends its spout over the target it is given.
    [Fact]
    public void WaterCanLaunchedWithoutCallbackWatersTheGivenTarget()
    {
        Slots();
        var piku = PikuRig.Build();
        var hat = InventoryKit.Hat("WaterCan", 7);
        var inventory = InventoryKit.Build(piku, hat);
        var prefab = inventory.hatPool.hats[0].hatPrefab;
        var can = prefab.AddComponent<HatScript_WaterCan>();
        can.flowers = new HatScript_WaterCan.FlowerToGrow[0];
        can.Particles_Water = prefab.AddComponent<ParticleSystem>();
        can.lineRendo = prefab.AddComponent<LineRenderer>();
        can.LineOrigin = prefab.transform;
        can.waterCan_Top = new GameObject("Top").transform;
        can.waterCan_Top.SetParent(prefab.transform, false);
        inventory.hatPool.hats[0].hatPrefab_script = can;
        inventory.hatPool.PutHat(hat, piku, false);
        EngineLoop.Frame();
        var target = new GameObject("Target").transform;
        target.position = new UnityEngine.Vector3(4f, 0f, 0f);

        Assert.True(inventory.hatPool.LaunchHatAction(piku, target));
        EngineLoop.Run(0.8f);
        Assert.Equal(HatScript_WaterCan.WaterCanState.WATERING, can.CurrentState);
        Assert.Equal(4f, can.waterCan_Top.position.x, 2);
        Assert.Equal(2f, can.waterCan_Top.position.y, 2);
    }
}
