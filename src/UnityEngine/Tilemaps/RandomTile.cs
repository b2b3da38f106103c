/*
 * Gives each tilemap cell a sprite picked at random from a list, but the same pick every time,
 * because the cell's coordinates are hashed into the seed for the draw.
 */
using UnityEngine;

namespace UnityEngine.Tilemaps
{
	[System.Serializable]
	public class RandomTile : Tile
	{
		[SerializeField] public UnityEngine.Sprite[] m_Sprites;

		public override void GetTileData(UnityEngine.Vector3Int location, ITilemap tileMap, ref TileData tileData)
		{
			base.GetTileData(location, tileMap, ref tileData);
			if (m_Sprites != null && m_Sprites.Length > 0)
			{
				var location64 = (long) location.x; // convert to long to avoid integer overflow
				// Shifts, adds and XORs fold x and then y into one value, so equal coordinates
				// always give the same seed.
				location64 = location64 + 2882343476 + (location64 << 15);
				location64 = (location64 + 159903659) ^ (location64 >> 11);
				location64 = (location64) ^ location.y;
				location64 = location64 + 1185682173 + (location64 << 7);
				location64 = (location64 + 3197579439) ^ (location64 << 11);
				// This reseeds the shared UnityEngine.Random generator, so the next draw depends
				// only on the cell.
				UnityEngine.Random.InitState((int)location64);
				tileData.sprite = m_Sprites[(int)(m_Sprites.Length * UnityEngine.Random.value)];
			}
		}
	}
}
