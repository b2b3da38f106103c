/*
 * Scene component holding only a LayerType enum with the same four values as MapAsset.LayerType;
 * SelectionBase makes scene-view clicks on its children select this object.
 */
using UnityEngine;

[SelectionBase]
public class MapManager : MonoBehaviour
{
	public enum LayerType
	{
		COLLISION,
		NO_COLLISION,
		HIDEOUT,
		OTHER
	}
}
