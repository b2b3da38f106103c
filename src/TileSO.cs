/*
 * Asset describing one map tile: the prefab to place, how it overrides collider creation, its
 * pathfinding node type, and optional fixed depth, forced layer, static flags, box merging and
 * random rotation.
 */
using Sirenix.OdinInspector;
using UnityEngine;

[CreateAssetMenu(fileName = "XX_Tile", menuName = "TileMap/Tile")]
public class TileSO : ScriptableObject
{
	public enum ForceColliderEnum
	{
		DONOTHING = 0,
		FORCE_COLLIDER = 1,
		FORCE_NOCOLLIDER = 2
	}

	public enum PathfindingNodeType
	{
		WALKABLE,
		SWIMMABLE,
		NOTWALKABLE
	}

	/// <summary>
	/// Odin shows a large inline preview, lists only assets under Maps/Tiles/Prefabs and rejects
	/// scene objects.
	/// </summary>
	[Sirenix.OdinInspector.InlineEditor(Sirenix.OdinInspector.InlineEditorModes.LargePreview, Sirenix.OdinInspector.InlineEditorObjectFieldModes.Boxed, DrawHeader = false, Expanded = true)]
	[Sirenix.OdinInspector.AssetList(Path = "Maps/Tiles/Prefabs")]
	[Sirenix.OdinInspector.AssetsOnly]
	public GameObject prefab;

	/// <summary>
	/// DONOTHING keeps the default collider behaviour; the other two values force a collider on or
	/// off.
	/// </summary>
	public ForceColliderEnum ForceCollider = ForceColliderEnum.DONOTHING;

	public PathfindingNodeType NodeType;

	public bool KeepPrefabMaterial;

	public bool FixedZPosition;

	/// <summary>
	/// Odin shows this field only while FixedZPosition is ticked.
	/// </summary>
	[Sirenix.OdinInspector.ShowIf("FixedZPosition", true)]
	public float ZPosition;

	public bool ForceLayer;

	public int ForcedLayer;

	public bool ForceStaticFlags;

	public bool canBeBoxMerged;

	public bool RandomRotation;

	public bool notAnObstacleIfAbove;
}
