/*
 * Fills a scene with what area scripts look up when they wake. It provides scene singletons, a
 * Piku, an inactive Niku, an orthographic Piku camera, a SlotManager and an InventoryManager with
 * empty databases. Scene resets GameManager's static menu, pause and dialogue flags and adds each
 * missing piece only when the level lacks it, so repeated calls reuse what exists. Inventory
 * creates a SlotManager first if none is registered, and InventoryAnimations must follow Inventory
 * because it reads the inventory's object database.
 */
using UnityEngine;

// What the area scenes hold around their scripts: the scene singletons and a walking Piku
// (PikuRig), a Niku placeholder and Piku's camera, the save slots
// and the inventory.
public static class AreasKit
{
    /// <summary>
    /// Returns the level from PikuRig.Scene after topping up its missing Piku, Niku and camera.
    /// </summary>
    public static LevelSpecific Scene()
    {
        // Static flags outlive a test, so one test's open menu, pause or dialogue would otherwise
        // block the next.
        GameManager.OpenedMenu = 0;
        GameManager.isPausing = false;
        GameManager.dialogueIsPlaying = false;
        LevelSpecific level = PikuRig.Scene();
        if (level.Piku == null)
        {
            Piku piku = PikuRig.Build();
            piku.KillParticles = new GameObject("KillParticles").AddComponent<ParticleSystem>();
        }
        if (level.Niku == null)
        {
            var nikuGo = new GameObject("Niku");
            // Niku is left inactive, so its Piku component never runs.
            nikuGo.SetActive(false);
            level.Niku = nikuGo.AddComponent<Piku>();
        }
        if (level.PikuCam == null)
        {
            var camGo = new GameObject("PikuCam");
            camGo.SetActive(false);
            // The camera object is inactive, so its own startup never sets the singleton. It is
            // assigned here by hand, both as S and as the level's camera.
            PikuCamera_SinglePlayer.S = camGo.AddComponent<PikuCamera_SinglePlayer>();
            level.PikuCam = PikuCamera_SinglePlayer.S;
            level.PikuCam.camComp = camGo.AddComponent<Camera>();
            level.PikuCam.camComp.orthographic = true;
        }
        return level;
    }

    // A SlotManager reading and writing the test's own save folder.
    public static Pikuniku.Persistence.SlotManager Slots()
    {
        return new GameObject("SlotManager").AddComponent<Pikuniku.Persistence.SlotManager>();
    }

    // The inventory with an empty window, holding these object types.
    public static InventoryManager Inventory(params Inventory_Object[] objects)
    {
        // The inventory needs a registered SlotManager, so one is created only when none exists
        // yet.
        if (Pikuniku.Persistence.SlotManager.S == null)
        {
            Slots();
        }
        var go = new GameObject("Inventory");
        // Kept inactive until both databases, the null hat, the window, the coins and the anim
        // wrapper are set.
        go.SetActive(false);
        InventoryManager inventory = go.AddComponent<InventoryManager>();
        inventory.ObjectsDatabase = ScriptableObject.CreateInstance<InventoryDatabase>();
        inventory.ObjectsDatabase.Objects = objects;
        inventory.HatsDatabase = ScriptableObject.CreateInstance<HatsDatabase>();
        inventory.HatsDatabase.hats = new HatSO[0];
        inventory.NullHat = ScriptableObject.CreateInstance<HatSO>();
        inventory.NullHat.UniqueID = -1;
        inventory.inventoryWindow = go.AddComponent<UI_InventoryWindow>();
        var coinsGo = new GameObject("Coins");
        // The coins object is never activated here, so the CoinsManager does not run.
        coinsGo.SetActive(false);
        inventory.Coins = coinsGo.AddComponent<CoinsManager>();
        inventory.Coins.creditText = coinsGo.AddComponent<TMPro.TextMeshProUGUI>();
        inventory.Anim_Wrapper = new GameObject("AnimWrapper", typeof(RectTransform)).GetComponent<RectTransform>();
        go.SetActive(true);
        // Cleared after activation, so the inventory starts with no objects whatever enabling it
        // filled in.
        inventory.ObjectInventory.Clear();
        return inventory;
    }

    // What the inventory animates when it gives or adds an object or a hat.
    public static void InventoryAnimations(InventoryManager inventory)
    {
        var giveGo = new GameObject("GiveObject");
        inventory.GiveObject = giveGo.AddComponent<Inventory_GiveObject>();
        inventory.GiveObject.selfTransform = giveGo.transform;
        inventory.GiveObject.meshFilter = giveGo.AddComponent<MeshFilter>();
        inventory.GiveObject.meshRenderer = giveGo.AddComponent<MeshRenderer>();
        InventoryItemKit.Animation(inventory, inventory.ObjectsDatabase.Objects);
    }

    /// <summary>
    /// A bare transform at a world position, used by tests as a pin or path point.
    /// </summary>
    public static Transform Point(string name, Vector2 position)
    {
        var t = new GameObject(name).transform;
        t.position = position;
        return t;
    }
}
