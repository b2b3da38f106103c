/*
 * Asset pairing prefabs with tile definitions, each array starting with 64 empty slots; it is
 * created from the TileMap menu.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Tileset_NAME", menuName = "TileMap/Tileset", order = 1)]
[System.Serializable]
public class TilesetSO : ScriptableObject
{
	public GameObject[] prefabs = new GameObject[64];

	public TileSO[] tiles = new TileSO[64];
}
