/*
 * Serializable description of a tile map: overall size, a reference to its TMX source object, and
 * an ordered list of layers. Each layer holds its tile indices in an IntGrid plus the settings
 * used when building it: offset, material, depth, physics layer and physics material, and collider
 * merging limits. Layers sort by ID in descending order, so the highest ID comes first.
 */
using System.Collections.Generic;
using UnityEngine;

public class MapAsset : ScriptableObject
{
	public Object TMX;

	public int width;

	public int height;

	public List<Layer> Layers = new List<Layer>();

	[System.Serializable]
	public class Layer : System.IComparable<Layer>
	{
		public string Name = "Layer";

		public Vector2Int Offset;

		public LayerType layerType;

		public Material material;

		public float zPos;

		/// <summary>
		/// Stored by Unity's serializer but hidden from the inspector, since the grid is too large
		/// to edit by hand.
		/// </summary>
		[HideInInspector]
		[SerializeField]
		public IntGrid tiles;

		public int ID;

		public int PhysicsLayer;

		public bool AllowMerging = true;

		public bool MergeBoxColliders;

		public int ChunkSize = 5;

		public int MaxMergedColliders = 10;

		public bool active = true;

		public PhysicsMaterial2D physMat;

		public int width;

		public int height;

		public Layer(int ID, string Name, IntGrid tiles)
		{
			this.ID = ID;
			this.Name = Name;
			this.tiles = tiles;
			this.active = true;
		}

		public int CompareTo(Layer compareLayer)
		{
			return -ID.CompareTo(compareLayer.ID);
		}
	}

	[System.Serializable]
	public class IntGrid
	{
		[System.Serializable]
		public class IntRow
		{
			public int[] X;
		}

		public IntRow[] Y;

		/// <summary>
		/// The first index selects a row in Y and the second a column in that row's X, so grid[2,
		/// 5] reads Y[2].X[5]. Out-of-range indices throw the usual array exception.
		/// </summary>
		public int this[int rowIndex, int colIndex]
		{
			get
			{
				return Y[rowIndex].X[colIndex];
			}
			set
			{
				Y[rowIndex].X[colIndex] = value;
			}
		}
	}

	public enum LayerType
	{
		COLLISION,
		NO_COLLISION,
		HIDEOUT,
		OTHER
	}
}
