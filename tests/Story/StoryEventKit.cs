using System.Collections.Generic;
using TMPro;
using UnityEngine;

// Scene pieces the later story chapters share: a scene dialogue sheet whose rows go on by themselves,
// a record of the lines the speech bubble showed, trigger zones and an inventory that can wear a hat.
public static class StoryEventKit
{
    // A scene sheet where every row says its own ID and goes on by itself.
    public static dialogueSO Sheet(params string[] ids)
    {
        dialogueSO sheet = ScriptableObject.CreateInstance<dialogueSO>();
        foreach (string id in ids)
        {
            DialObject row = StoryRig.Row(DialExpression.NOTHING, new[] { id });
            row.row.ShouldCut = true;
            sheet.list[id] = row;
        }
        LevelSpecific.S.SceneDialogues = sheet;
        return sheet;
    }

    // Runs frames (at most the given seconds) until the condition holds, noting each new line shown.
    public static bool RunUntil(List<string> said, System.Func<bool> condition, float seconds = 5f)
    {
        int frames = Mathf.CeilToInt(seconds * 60f);
        for (int i = 0; i < frames && !condition(); i++)
        {
            EngineLoop.Frame();
            Note(said);
        }
        return condition();
    }

    public static void Run(List<string> said, float seconds)
    {
        RunUntil(said, () => false, seconds);
    }

    static void Note(List<string> said)
    {
        if (DialogueManager.S == null || !DialogueManager.S.isPlaying)
        {
            return;
        }
        string line = DialogueManager.S.speechBubble.text.text;
        if (said.Count == 0 || said[said.Count - 1] != line)
        {
            said.Add(line);
        }
    }

    public static Pikuniku.Event.EventTrigger Zone(float x, float width = 4f)
    {
        var zone = new GameObject("Zone").AddComponent<Pikuniku.Event.EventTrigger>();
        zone.transform.position = new Vector3(x, 0f, 0f);
        zone.size = new Vector2(width, 4f);
        return zone;
    }

    public static Transform Spot(float x)
    {
        return AreasKit.Point("Spot", new Vector2(x, 0f));
    }

    // The inventory with a hat pool holding these hats (Piku gets the hat anchors). Needs the slots.
    public static InventoryManager Inventory(Piku piku, params HatSO[] hats)
    {
        var go = new GameObject("Inventory");
        go.SetActive(false);
        InventoryManager inventory = go.AddComponent<InventoryManager>();
        inventory.ObjectsDatabase = ScriptableObject.CreateInstance<InventoryDatabase>();
        inventory.inventoryWindow = go.AddComponent<UI_InventoryWindow>();
        var coinsGo = new GameObject("Coins");
        coinsGo.SetActive(false);
        inventory.Coins = coinsGo.AddComponent<CoinsManager>();
        inventory.Coins.creditText = coinsGo.AddComponent<TextMeshProUGUI>();
        InventoryKit.Wardrobe(piku, inventory, hats);
        go.SetActive(true);
        return inventory;
    }
}

public static class StoryMusic
{
    // Gives the world music its tracks (each an audio source).
    public static void Tracks(int count)
    {
        WorldMusic_Manager music = GameManager.SoundSystem.WorldMusic;
        music.Sources = new WorldMusic_Source[count];
        for (int i = 0; i < count; i++)
        {
            var go = new GameObject("Track" + i);
            go.SetActive(false);
            music.Sources[i] = go.AddComponent<WorldMusic_Source>();
            music.Sources[i].AS = go.AddComponent<AudioSource>();
            music.Sources[i].desiredVolume = 1f;
            go.SetActive(true);
        }
    }
}

public static class StandingCast
{
    // A villager standing in for a scene's resting one (its object stays asleep), with a leg system
    // that holds no legs, so that its bounds are its body's.
    public static Villager Villager(string name, float x)
    {
        Villager villager = StoryRig.Npc<Villager>(name, x, false);
        villager.legSystem = villager.bodyTransform.gameObject.AddComponent<LegSystem>();
        villager.legSystem.selfTransform = villager.bodyTransform;
        villager.legSystem.legs = new Leg[0];
        villager.bodyRenderer.sharedMaterial = new Material((Shader)null);
        LevelSpecific.S.PikuCam.camRig = LevelSpecific.S.PikuCam.transform;
        return villager;
    }
}
