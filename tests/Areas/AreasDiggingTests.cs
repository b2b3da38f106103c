/*
 * Runs the digging minigame on three tiny tilemaps. Above the start cell is a collider tile, and
 * below it is sand over a wall treasure. To the right is sand, then the key one cell further. The
 * minigame is launched with the real Piku, the test waits out the title, then moves with the pad.
 * Up is blocked. Down digs the sand but refuses the wall. Holding right digs through to the key,
 * which is shown, dismissed with a tap and added to the inventory before the real camera returns.
 */
using UnityEngine;
using UnityEngine.Tilemaps;
using Xunit;
using Vector2 = UnityEngine.Vector2;
using Vector3 = UnityEngine.Vector3;

public class AreasDiggingTests : EngineTest
{
    static Tilemap Map(string name)
    {
        return new GameObject(name).AddComponent<Tilemap>();
    }

    static PikDug_Animation Animation()
    {
        // Each animation is a single textureless 16 by 16 sprite at 16 pixels per unit, so one
        // unit wide.
        return new PikDug_Animation { sprites = new[] { Sprite.Create(null, new Rect(0f, 0f, 16f, 16f), Vector2.zero, 16f) } };
    }

    [Fact]
    public void DiggingMovesCellByCellThroughSandUntilTheKeyIsFoundAndGiven()
    {
        PikuRig.Scene();
        Piku realPiku = PikuIdentity(new Vector2(5f, 0f));
        GameManager.SoundSystem.WorldMusic = GameManager.SoundSystem.gameObject.AddComponent<WorldMusic_Manager>();
        GameManager.SoundSystem.WorldMusic.Sources = new WorldMusic_Source[0];
        GameManager.SoundSystem.UISFX = new GameObject("UISFX");
        AreasKit.Slots();
        Inventory_Object key = InventoryItemKit.Item("CabinKey", 77);
        InventoryManager inventory = AreasKit.Inventory(key);
        AreasKit.InventoryAnimations(inventory);

        var go = new GameObject("PikDug");
        // The manager's object stays inactive until every field, including the dug Piku child, is
        // wired. Its Awake and OnEnable then run with everything in place.
        go.SetActive(false);
        var manager = go.AddComponent<PikDug_Manager>();
        manager.tilemap_sand = Map("Sand");
        manager.tilemap_colliders = Map("Colliders");
        manager.tilemap_treasures = Map("Treasures");
        manager.tile_wall = ScriptableObject.CreateInstance<Tile>();
        manager.tile_key = ScriptableObject.CreateInstance<Tile>();
        var sand = ScriptableObject.CreateInstance<Tile>();
        manager.tilemap_colliders.SetTile(new Vector3Int(0, 1, 0), ScriptableObject.CreateInstance<Tile>());
        manager.tilemap_sand.SetTile(new Vector3Int(0, -1, 0), sand);
        manager.tilemap_treasures.SetTile(new Vector3Int(0, -1, 0), manager.tile_wall);
        manager.tilemap_sand.SetTile(new Vector3Int(1, 0, 0), sand);
        manager.tilemap_treasures.SetTile(new Vector3Int(2, 0, 0), manager.tile_key);
        manager.obj_key = key;
        manager.villagers = new PikDug_Villager[0];
        manager.sprite_title = new GameObject("Title").AddComponent<SpriteRenderer>();
        manager.transform_title = manager.sprite_title.transform;
        manager.camBounds_title = new GameObject("TitleBounds").AddComponent<CamBounds>();
        manager.music = go.AddComponent<SimpleAudioSource>();
        manager.music.AS = go.AddComponent<AudioSource>();
        // The clip is thirty seconds of mono audio: 44100 samples per second times 30.
        manager.music.AS.clip = AudioClip.Create("DigSong", 44100 * 30, 1, 44100, false);

        var pikuGo = new GameObject("DugPiku");
        pikuGo.transform.SetParent(go.transform);
        var piku = pikuGo.AddComponent<PikDug_Piku>();
        piku.selfTransform = pikuGo.transform;
        piku.spriteRenderer = pikuGo.AddComponent<SpriteRenderer>();
        piku.animation_neutral = Animation();
        piku.animation_walk = Animation();
        manager.piku = piku;
        go.SetActive(true);

        // _Launch is a coroutine run on the manager. Right after it starts, either the camera is
        // manual or a transition is already playing.
        manager.StartCoroutine(manager._Launch(realPiku));
        Assert.True(LevelSpecific.S.PikuCam.isManual || TransitionModule.S.isPlaying);
        // Title, pan and fade: then the game loop reads the pad every frame.
        Assert.True(StoryRig.RunUntil(() => manager.sprite_title.color.a == 0f, 12f));
        EngineLoop.Run(0.2f);
        Assert.Equal(Vector3Int.zero, manager.PikuCurrentPos);

        // Up: a collider tile blocks, nothing moves.
        StoryRig.Pad.SetAxis(33, 1f);
        EngineLoop.Frame();
        StoryRig.Pad.SetAxis(33, 0f);
        Assert.False(manager.isInCycle);

        // Down: the sand there is dug (cleared), but the wall beneath refuses the move.
        StoryRig.Pad.SetAxis(33, -1f);
        EngineLoop.Frame();
        StoryRig.Pad.SetAxis(33, 0f);
        Assert.False(manager.isInCycle);
        // Digging shows up in the sand cell's colour, which becomes Color.clear, even though the
        // move itself is refused.
        Assert.Equal(Color.clear, manager.tilemap_sand.GetColor(new Vector3Int(0, -1, 0)));
        Assert.Equal(Vector3Int.zero, manager.PikuCurrentPos);

        // Right, held: one cell right through the sand, then on to the key cell.
        StoryRig.Pad.SetAxis(0, 1f);
        EngineLoop.Frame();
        Assert.True(manager.isInCycle);
        Assert.Equal(Color.clear, manager.tilemap_sand.GetColor(new Vector3Int(1, 0, 0)));
        // With the axis held, moves repeat: first to x 1, then to the key cell at x 2. Finding the
        // key there ends the cycle even though right is still held.
        Assert.True(StoryRig.RunUntil(() => manager.PikuCurrentPos.x == 1, 1f));
        Assert.True(StoryRig.RunUntil(() => manager.hasFoundKey, 1f));
        StoryRig.Pad.SetAxis(0, 0f);
        Assert.Equal(new Vector3Int(2, 0, 0), manager.PikuCurrentPos);
        Assert.False(manager.isInCycle);

        // The key is shown, dismissed with the confirm button, and goes to the inventory from the lake;
        // then the real camera comes back.
        Assert.True(StoryRig.RunUntil(() => inventory.isAddingObject, 1f));
        // 2.2 seconds into the key display the inventory is still empty, so adding the key waits
        // for the confirm tap.
        EngineLoop.Run(2.2f);
        Assert.Empty(inventory.ObjectInventory);
        StoryRig.Tap();
        Assert.True(StoryRig.RunUntil(() => !LevelSpecific.S.PikuCam.isManual, 15f));
        Assert.Single(inventory.ObjectInventory);
        Assert.Equal(77, inventory.ObjectInventory[0].ID);
        // The stored item carries the key's ID 77 and the lake-prefixed name in its first Count
        // entry.
        Assert.Equal("LAKE_CabinKey", inventory.ObjectInventory[0].Count[0]);
        // Once the real camera is back, the dug Piku component has been switched off.
        Assert.False(piku.enabled);
    }
}
