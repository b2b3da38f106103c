/*
 * One sprite of a WeightedRandomTile with its weight: the odds of picking it are its weight over the
 * sum of all the tile's weights.
 */
namespace UnityEngine.Tilemaps
{
	[System.Serializable]
	public class WeightedSprite
	{
		public int Weight = 1;
		public Sprite Sprite;
	}
}
