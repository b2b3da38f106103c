/*
 * Builds the inventory setup that story-scene tests share. Build calls the shared services, puts
 * Piku under player input and gives it an action detector. It then assembles an InventoryManager
 * on an inactive GameObject with its database, wardrobe, coin counter and window, and activates it
 * last. Wardrobe can also be called on its own to give Piku and an inventory a set of hats, and
 * Hat makes the hat assets both take.
 */
using Pikuniku.Persistence;
using TMPro;
using UnityEngine;

// What a story scene holds for the inventory: the transition module, screen effects and sound system, a Piku under the
// player's control, and the inventory with its coin counter, window, hat pool and the no-hat asset.
public static class InventoryKit
{
    public static HatSO Hat(string name, int id)
    {
        var hat = ScriptableObject.CreateInstance<HatSO>();
        hat.name = name;
        hat.UniqueID = id;
        return hat;
    }

    // Needs SlotManager.S. The inventory's GameObject is woken before it returns.
    public static InventoryManager Build(Piku piku, params HatSO[] hats)
    {
        PikuRig.Services();
        piku.behaviourState = NPC.behaviourEnum.PlayerInput;

        var detectorGo = new GameObject("ActionDetector");
        detectorGo.SetActive(false);
        piku.actionDetector = detectorGo.AddComponent<ActionDetector>();
        piku.actionDetector.npc = piku;

        var go = new GameObject("Inventory");
        // The GameObject is created inactive so every field below is set before Unity runs the
        // component's Awake, which only happens when it is activated at the end.
        go.SetActive(false);
        var inventory = go.AddComponent<InventoryManager>();
        inventory.ObjectsDatabase = ScriptableObject.CreateInstance<InventoryDatabase>();
        Wardrobe(piku, inventory, hats);

        var coinsGo = new GameObject("Coins");
        coinsGo.AddComponent<RectTransform>();
        var coins = coinsGo.AddComponent<CoinsManager>();
        coins.AS = coinsGo.AddComponent<AudioSource>();
        coins.wrapper = coinsGo.GetComponent<RectTransform>();
        coins.creditText = coinsGo.AddComponent<TextMeshProUGUI>();
        coins.ShowPosition = 100f;
        inventory.Coins = coins;

        var window = new GameObject("Window").AddComponent<UI_InventoryWindow>();
        // Each list gets 12 compartments, all children of the window.
        window.Objects_Compartments = Compartments(window.transform, 12);
        window.Hats_Compartments = Compartments(window.transform, 12);
        inventory.inventoryWindow = window;

        go.SetActive(true);
        return inventory;
    }

    // Piku's hat anchors, and the inventory's hat list (the no-hat asset first) and hat pool holding these hats.
    public static void Wardrobe(Piku piku, InventoryManager inventory, params HatSO[] hats)
    {
        var hatSystem = new GameObject("HatSystem").AddComponent<HatSystem>();
        hatSystem.hatTransform = new GameObject("HatAnchor").transform;
        hatSystem.maskTransform = new GameObject("MaskAnchor").transform;
        piku.hatSystem = hatSystem;
        inventory.HatsDatabase = ScriptableObject.CreateInstance<HatsDatabase>();
        inventory.NullHat = Hat("NoHat", -1);
        // The hat list is one longer than the given hats, with the no-hat asset (id -1) at index
        // 0; for hats a and b it is [NoHat, a, b].
        inventory.HatsDatabase.hats = new HatSO[hats.Length + 1];
        inventory.HatsDatabase.hats[0] = inventory.NullHat;
        hats.CopyTo(inventory.HatsDatabase.hats, 1);
        var pool = new GameObject("HatPool").AddComponent<HatPool>();
        // The pool has one element per given hat and none for the no-hat asset, so for a and b it
        // is [a, b].
        pool.hats = new HatPool.HatElement[hats.Length];
        for (int i = 0; i < hats.Length; i++)
        {
            var prefab = new GameObject(hats[i].name);
            prefab.transform.SetParent(pool.transform);
            // Each hat's prefab is an empty, inactive GameObject under the pool, named after the
            // hat.
            prefab.SetActive(false);
            pool.hats[i] = new HatPool.HatElement { hatAsset = hats[i], hatPrefab = prefab, hatPrefab_Transform = prefab.transform };
        }
        inventory.hatPool = pool;
    }

    static UI_InventoryCompartment[] Compartments(Transform parent, int count)
    {
        var result = new UI_InventoryCompartment[count];
        for (int i = 0; i < count; i++)
        {
            var c = new GameObject("Compartment" + i).AddComponent<UI_InventoryCompartment>();
            c.transform.SetParent(parent);
            result[i] = c;
        }
        return result;
    }
}
