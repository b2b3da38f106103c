/*
 * Picks each tilemap cell's sprite with odds set by per-sprite weights, seeding the shared
 * generator from the cell coordinates exactly as RandomTile does, so each cell keeps its pick.
 */
using UnityEngine;

namespace UnityEngine.Tilemaps
{
	[System.Serializable]
	public class WeightedRandomTile : Tile
	{
		[SerializeField] public WeightedSprite[] Sprites;

		public override void GetTileData(UnityEngine.Vector3Int location, ITilemap tileMap, ref TileData tileData)
		{
			base.GetTileData(location, tileMap, ref tileData);
			if (Sprites == null || Sprites.Length <= 0)
			{
				return;
			}

			var location64 = (long) location.x; // convert to long to avoid integer overflow
			location64 = location64 + 2882343476 + (location64 << 15);
			location64 = (location64 + 159903659) ^ (location64 >> 11);
			location64 = (location64) ^ location.y;
			location64 = location64 + 1185682173 + (location64 << 7);
			location64 = (location64 + 3197579439) ^ (location64 << 11);
			UnityEngine.Random.InitState((int)location64);

			// Compute sum of weight
			int weightSum = 0;
			foreach (var item in Sprites)
			{
				weightSum += item.Weight;
			}

			// With int bounds Random.Range leaves out the upper limit, so the draw runs from 0 to
			// weightSum minus 1.
			int weight = UnityEngine.Random.Range(0, weightSum);

			foreach (var item in Sprites)
			{
				// Subtracts weights in order until the draw fits: with weights 2 and 3 the draw is
				// 0 to 4, draws 0 and 1 pick the first sprite and 2 to 4 the second.
				if (weight - item.Weight < 0)
				{
					tileData.sprite = item.Sprite;
					break;
				}
				weight -= item.Weight;
			}
		}
	}
}
