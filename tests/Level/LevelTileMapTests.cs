/*
 * Tests RandomTile's per-cell sprite choice on a Tilemap, and the MapAsset grid and layer types.
 * The first test records each cell's sprite, reseeds Unity's Random and refreshes the map, then
 * expects identical picks, so the choice must depend on the cell and not on the global random
 * state. It then empties the list to check the fallback to the tile's own sprite. The second test
 * checks that grid indexing is [row, column] and that Layer sorting puts the highest id first.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;
using Xunit;

public class LevelTileMapTests : EngineTest
{
    [Fact]
    public void RandomTileGivesEachCellAStableSpriteFromItsList()
    {
        var sprites = new Sprite[4];
        for (int i = 0; i < sprites.Length; i++)
        {
            sprites[i] = Sprite.Create(new Texture2D(1, 1), new Rect(0f, 0f, 1f, 1f), Vector2.zero);
        }
        var tile = ScriptableObject.CreateInstance<RandomTile>();
        tile.m_Sprites = sprites;
        var map = Make<Tilemap>();

        var picks = new Dictionary<Vector3Int, Sprite>();
        for (int x = 0; x < 6; x++)
        {
            for (int y = 0; y < 6; y++)
            {
                var cell = new Vector3Int(x, y, 0);
                map.SetTile(cell, tile);
                picks[cell] = map.GetSprite(cell);
                Assert.Contains(picks[cell], sprites);
            }
        }
        var distinct = new HashSet<Sprite>(picks.Values);
        // If 36 cells over 4 sprites all got the same sprite, the pick would be ignoring position.
        Assert.True(distinct.Count > 1);

        Random.InitState(12345);
        map.RefreshAllTiles();
        foreach (var pair in picks)
        {
            Assert.Same(pair.Value, map.GetSprite(pair.Key));
        }

        // With an empty list, the tile is expected to fall back on its plain sprite field.
        tile.m_Sprites = new Sprite[0];
        tile.sprite = sprites[3];
        map.RefreshTile(Vector3Int.zero);
        Assert.Same(sprites[3], map.GetSprite(Vector3Int.zero));
    }

    [Fact]
    public void MapAssetGridReadsRowThenColumnAndLayersSortByDescendingId()
    {
        var grid = new MapAsset.IntGrid();
        grid.Y = new MapAsset.IntGrid.IntRow[]
        {
            new MapAsset.IntGrid.IntRow { X = new int[] { 1, 2, 3 } },
            new MapAsset.IntGrid.IntRow { X = new int[] { 4, 5, 6 } },
        };
        // grid[1, 2] reads row Y[1] and column X[2], which holds 6; the setter writes through to
        // the same row arrays.
        Assert.Equal(6, grid[1, 2]);
        grid[0, 1] = 9;
        Assert.Equal(9, grid.Y[0].X[1]);
        // There are only two rows, so row index 2 throws instead of returning a default.
        Assert.Throws<System.IndexOutOfRangeException>(() => grid[2, 0]);

        var layers = new List<MapAsset.Layer> { new MapAsset.Layer(1, "a", grid), new MapAsset.Layer(3, "b", grid), new MapAsset.Layer(2, "c", grid) };
        // Ids 1, 3, 2 sort to 3, 2, 1, so the names come out b, c, a.
        layers.Sort();
        Assert.Equal(new[] { "b", "c", "a" }, layers.ConvertAll(l => l.Name));
    }
}
