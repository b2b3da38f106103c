// Stand-in for UnityEngine.Tilemaps (TileBase, Tile, TileData, ITilemap, Tilemap, TileFlags): a tilemap is a dictionary of
// cells, each holding its tile and the colour, flags and transform that the tile's GetTileData gave it when it was set.
using System.Collections.Generic;

namespace UnityEngine.Tilemaps
{
    [System.Flags]
    public enum TileFlags
    {
        None = 0,
        LockColor = 1,
        LockTransform = 2,
        InstantiateGameObjectRuntimeOnly = 4,
        LockAll = 3
    }

    public struct TileData
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; }
        public Matrix4x4 transform { get; set; }
        public TileFlags flags { get; set; }
        public Tile.ColliderType colliderType { get; set; }
    }

    public abstract class TileBase : ScriptableObject
    {
        public virtual void GetTileData(Vector3Int position, ITilemap tilemap, ref TileData tileData)
        {
        }

        public virtual void RefreshTile(Vector3Int position, ITilemap tilemap)
        {
            tilemap.RefreshTile(position);
        }
    }

    public class Tile : TileBase
    {
        public enum ColliderType
        {
            None = 0,
            Sprite = 1,
            Grid = 2
        }

        [SerializeField] Sprite m_Sprite;
        [SerializeField] Color m_Color = new Color(1f, 1f, 1f, 1f);
        [SerializeField] Matrix4x4 m_Transform = Matrix4x4.identity;
        [SerializeField] TileFlags m_Flags = TileFlags.LockColor;
        [SerializeField] ColliderType m_ColliderType = ColliderType.Sprite;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public Color color { get { return m_Color; } set { m_Color = value; } }
        public Matrix4x4 transform { get { return m_Transform; } set { m_Transform = value; } }
        public TileFlags flags { get { return m_Flags; } set { m_Flags = value; } }
        public ColliderType colliderType { get { return m_ColliderType; } set { m_ColliderType = value; } }

        public override void GetTileData(Vector3Int position, ITilemap tilemap, ref TileData tileData)
        {
            tileData.sprite = m_Sprite;
            tileData.color = m_Color;
            tileData.transform = m_Transform;
            tileData.flags = m_Flags;
            tileData.colliderType = m_ColliderType;
        }
    }

    // The tilemap as a tile sees it while being asked for its data.
    public class ITilemap
    {
        internal Tilemap map;

        internal ITilemap(Tilemap map)
        {
            this.map = map;
        }

        public TileBase GetTile(Vector3Int position) { return map.GetTile(position); }
        public T GetTile<T>(Vector3Int position) where T : TileBase { return map.GetTile(position) as T; }
        public Sprite GetSprite(Vector3Int position) { return map.GetSprite(position); }
        public Color GetColor(Vector3Int position) { return map.GetColor(position); }
        public void RefreshTile(Vector3Int position) { map.RefreshTile(position); }
    }

    public sealed class Tilemap : Behaviour
    {
        struct Cell
        {
            public TileBase tile;
            public TileData data;
        }

        readonly Dictionary<Vector3Int, Cell> cells = new Dictionary<Vector3Int, Cell>();

        public TileBase GetTile(Vector3Int position)
        {
            Cell cell;
            return cells.TryGetValue(position, out cell) ? cell.tile : null;
        }

        public T GetTile<T>(Vector3Int position) where T : TileBase
        {
            return GetTile(position) as T;
        }

        public void SetTile(Vector3Int position, TileBase tile)
        {
            if (tile == null)
            {
                cells.Remove(position);
                return;
            }
            Cell cell = new Cell();
            cell.tile = tile;
            cells[position] = cell;
            // Only this cell's data is fetched again; unlike Unity, the tile's own RefreshTile is
            // never called, so a tile that overrides it to refresh neighbouring cells gets no
            // chance to, neither when it is set nor when its cell is cleared.
            RefreshTile(position);
        }

        // Asks the cell's tile for its data again (sprite, colour, transform, flags).
        public void RefreshTile(Vector3Int position)
        {
            Cell cell;
            if (!cells.TryGetValue(position, out cell))
            {
                return;
            }
            TileData data = new TileData();
            data.color = new Color(1f, 1f, 1f, 1f);
            data.transform = Matrix4x4.identity;
            cell.tile.GetTileData(position, new ITilemap(this), ref data);
            cell.data = data;
            cells[position] = cell;
        }

        public void RefreshAllTiles()
        {
            foreach (Vector3Int position in new List<Vector3Int>(cells.Keys))
            {
                RefreshTile(position);
            }
        }

        public Sprite GetSprite(Vector3Int position)
        {
            Cell cell;
            return cells.TryGetValue(position, out cell) ? cell.data.sprite : null;
        }

        public void SetTileFlags(Vector3Int position, TileFlags flags)
        {
            Cell cell;
            if (cells.TryGetValue(position, out cell))
            {
                TileData data = cell.data;
                data.flags = flags;
                cell.data = data;
                cells[position] = cell;
            }
        }

        public Color GetColor(Vector3Int position)
        {
            Cell cell;
            return cells.TryGetValue(position, out cell) ? cell.data.color : new Color(1f, 1f, 1f, 1f);
        }

        // Ignored while the cell's flags lock its colour, as in Unity.
        public void SetColor(Vector3Int position, Color color)
        {
            Cell cell;
            if (cells.TryGetValue(position, out cell) && (cell.data.flags & TileFlags.LockColor) == 0)
            {
                TileData data = cell.data;
                data.color = color;
                cell.data = data;
                cells[position] = cell;
            }
        }
    }
}
