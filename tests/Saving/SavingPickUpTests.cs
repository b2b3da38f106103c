/*
 * Tests that an ObjectCatch pickup reaches the inventory only after Piku touches it and a button
 * is tapped during the catch animation. Then its Listener fires, it marks itself Collected, and
 * that state survives a slot save and reload. A second test shows a ToRemove catch taking an
 * object Piku already holds back out of the inventory on contact, with no button wait, no open
 * menu and no Collected flag. Both tests use the Catch helper, which builds the pickup inactive so
 * its fields are set before it wakes.
 */
using Pikuniku.Persistence;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;
using Xunit;

// An object Piku picks up goes into the inventory through the "you got it" animation.
public class SavingPickUpTests : SaveTest
{
    /// <summary>
    /// Fills obj and a child mesh with a MeshRenderer, adds a trigger CircleCollider2D, and only
    /// then activates the object, so the component wakes with everything in place. The test later
    /// reads rendo and collido, which this helper never assigns.
    /// </summary>
    static ObjectCatch Catch(string name, Inventory_Object item)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        var pickUp = go.AddComponent<ObjectCatch>();
        pickUp.obj = item;
        pickUp.objTransform = new GameObject("Mesh").transform;
        pickUp.objTransform.SetParent(go.transform);
        pickUp.objTransform.gameObject.AddComponent<MeshRenderer>();
        go.AddComponent<CircleCollider2D>().isTrigger = true;
        go.SetActive(true);
        return pickUp;
    }

    [Fact]
    public void PikuPicksTheObjectUpThroughTheAnimationThenListenerAndSavedCollected()
    {
        var slots = Slots();
        Achievements();
        var piku = PikuIdentity();
        var inventory = InventoryKit.Build(piku);
        var key = InventoryItemKit.Item("Key", 7);
        InventoryItemKit.Animation(inventory, key);
        var pickUp = Catch("Key_1", key);
        int heard = 0;
        pickUp.Listener.AddListener(() => heard++);
        EngineLoop.Frame();
        // Waking registers the pickup in ObjectsInScene under its GameObject name, "Key_1", the
        // same name later passed to Object_AlreadyInInventory.
        Assert.Same(pickUp, inventory.ObjectsInScene["Key_1"]);
        Assert.NotNull(pickUp.collido);

        // Not Piku, or a menu open: nothing happens.
        pickUp.SendMessage("OnTriggerEnter2D", new GameObject("Rock").AddComponent<BoxCollider2D>(), SendMessageOptions.DontRequireReceiver);
        // With OpenedMenu at 1, Piku's contact is ignored. The renderer check below covers both
        // this case and the non-Piku collider just before it.
        GameManager.OpenedMenu = 1;
        pickUp.SendMessage("OnTriggerEnter2D", piku.bodyCollider, SendMessageOptions.DontRequireReceiver);
        GameManager.OpenedMenu = 0;
        Assert.True(pickUp.rendo.enabled);

        // With no menu open, Piku's contact hides the mesh, disables the collider and holds Piku
        // in StickToPos, all within the trigger call.
        pickUp.SendMessage("OnTriggerEnter2D", piku.bodyCollider, SendMessageOptions.DontRequireReceiver);
        Assert.False(pickUp.rendo.enabled);
        Assert.False(pickUp.collido.enabled);
        Assert.Equal(NPC.behaviourEnum.StickToPos, piku.behaviourState);
        // After 2.5 s the animation wrapper is at full scale and OpenedMenu is 1, but the object
        // is not yet in the inventory and the Listener has not run.
        EngineLoop.Run(2.5f);
        Assert.Equal(Vector3.one, inventory.Anim_Wrapper.localScale);
        Assert.Equal(1, GameManager.OpenedMenu);
        Assert.False(inventory.Object_AlreadyInInventory(key, "Key_1"));
        Assert.Equal(0, heard);

        // The animation waits for a button, then the object is in the inventory and the Listener runs.
        StoryRig.Tap(1);
        Assert.True(inventory.Object_AlreadyInInventory(key, "Key_1"));
        EngineLoop.Run(0.7f);
        Assert.Equal(Vector3.zero, inventory.Anim_Wrapper.localScale);
        Assert.Equal(0, GameManager.OpenedMenu);
        Assert.Equal(1, heard);
        Assert.True(pickUp.Collected);
        Assert.Equal(NPC.behaviourEnum.PlayerInput, piku.behaviourState);

        // Collected is kept in the slot, and a reloaded scene hides the object.
        slots.Save(new SavingParameters { Objects = true, CurrentSlot = true, Global = true });
        // A new catch with the same name "Key_1", built after reloading slot 0, reads Collected
        // from the saved slot and deactivates its own GameObject on waking.
        slots.LoadSlot(0);
        var again = Catch("Key_1", key);
        Assert.True(again.Collected);
        Assert.False(again.gameObject.activeSelf);
    }

    [Fact]
    public void ToRemoveTakesTheObjectBackWithoutAnimationOrCollected()
    {
        Slots();
        Achievements();
        var piku = PikuIdentity();
        var inventory = InventoryKit.Build(piku);
        var key = InventoryItemKit.Item("Key", 7);
        InventoryItemKit.Animation(inventory, key);
        // The key is added under "Key_1" first, because a ToRemove catch takes an object out
        // rather than giving one.
        inventory.Object_Add(key, "Key_1");
        var lockSpot = Catch("Lock", key);
        lockSpot.ToRemove = true;
        EngineLoop.Frame();

        // The removal happens inside the trigger call, before any frame runs. After 0.5 s no menu
        // is open and Collected stays false.
        lockSpot.SendMessage("OnTriggerEnter2D", piku.bodyCollider, SendMessageOptions.DontRequireReceiver);
        Assert.False(inventory.Object_AlreadyInInventory(key, "Key_1"));
        Assert.False(lockSpot.rendo.enabled);
        EngineLoop.Run(0.5f);
        Assert.False(lockSpot.Collected);
        Assert.Equal(0, GameManager.OpenedMenu);
    }
}
