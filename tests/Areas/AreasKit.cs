using System.IO;
using Rewired;
using UnityEngine;

// What the area scenes hold around their scripts: the scene singletons and a walking Piku
// (PikuRig), a Niku placeholder and Piku's camera, the save slots (in a fresh folder)
// and the inventory.
public static class AreasKit
{
    public static Player Pad
    {
        get { return ReInput.players.GetPlayer(0); }
    }

    public static LevelSpecific Scene()
    {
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
            nikuGo.SetActive(false);
            level.Niku = nikuGo.AddComponent<Piku>();
        }
        if (level.PikuCam == null)
        {
            var camGo = new GameObject("PikuCam");
            camGo.SetActive(false);
            PikuCamera_SinglePlayer.S = camGo.AddComponent<PikuCamera_SinglePlayer>();
            level.PikuCam = PikuCamera_SinglePlayer.S;
            level.PikuCam.camComp = camGo.AddComponent<Camera>();
            level.PikuCam.camComp.orthographic = true;
        }
        return level;
    }

    // A SlotManager reading and writing the test's own save folder, emptied first.
    public static Pikuniku.Persistence.SlotManager Slots()
    {
        string dir = Application.persistentDataPath;
        if (Directory.Exists(dir))
        {
            Directory.Delete(dir, true);
        }
        Directory.CreateDirectory(dir);
        return new GameObject("SlotManager").AddComponent<Pikuniku.Persistence.SlotManager>();
    }

    // The inventory with an empty window, holding these object types.
    public static InventoryManager Inventory(params Inventory_Object[] objects)
    {
        if (Pikuniku.Persistence.SlotManager.S == null)
        {
            Slots();
        }
        var go = new GameObject("Inventory");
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
        coinsGo.SetActive(false);
        inventory.Coins = coinsGo.AddComponent<CoinsManager>();
        inventory.Anim_Wrapper = new GameObject("AnimWrapper", typeof(RectTransform)).GetComponent<RectTransform>();
        go.SetActive(true);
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
        var animGo = new GameObject("AddAnim", typeof(RectTransform));
        animGo.SetActive(false);
        inventory.Anim_ObjectRect = animGo.GetComponent<RectTransform>();
        inventory.Anim_meshFilter = animGo.AddComponent<MeshFilter>();
        inventory.Anim_meshRenderer = animGo.AddComponent<MeshRenderer>();
        inventory.Anim_TextFX = animGo.AddComponent<TextFX_Wave>();
        inventory.Anim_TextFX.enabled = false;
        inventory.Anim_AutoText = animGo.AddComponent<AutoText_UI>();
        inventory.Anim_AutoText.text = animGo.AddComponent<TMPro.TextMeshProUGUI>();
        inventory.Anim_AudioSource = animGo.AddComponent<SimpleAudioSource>();
    }

    public static Inventory_Object Item(int id, string name)
    {
        var item = ScriptableObject.CreateInstance<Inventory_Object>();
        item.UniqueID = id;
        item.name = name;
        return item;
    }

    public static Transform Point(string name, Vector2 position)
    {
        var t = new GameObject(name).transform;
        t.position = position;
        return t;
    }

    // Runs frames until the condition holds (at most the given seconds); whether it held.
    public static bool RunUntil(System.Func<bool> condition, float seconds = 5f)
    {
        int frames = Mathf.CeilToInt(seconds * 60f);
        for (int i = 0; i < frames && !condition(); i++)
        {
            EngineLoop.Frame();
        }
        return condition();
    }
}
