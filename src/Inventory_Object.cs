/*
 * A ScriptableObject describing an inventory item: its ID, names, prefab, pickup sound, price, and
 * the mesh, materials and transform that inventory containers apply when displaying it. Editor
 * buttons fill in the ID and copy the mesh and materials from the prefab.
 */
using UnityEngine;
using Sirenix.OdinInspector;

[System.Serializable]
[CreateAssetMenu(fileName = "InvObj_NAME", menuName = "Inventory/Object", order = 1)]
public class Inventory_Object : ScriptableObject
{
    [SerializeField]
    [EnableIf("UseManualID", true)]
    public int UniqueID;
    [SerializeField]
    public bool UseManualID;

    //Names
    [SerializeField]
    [Space]
    public string Name_Singular;
    [SerializeField]
    public string Name_Plural;

    //Functionality
    [SerializeField]
    [Space]
    public GameObject prefab;

	[Space]
	public AudioClip SFX_OnGet;

	[Space]
	public Mesh Mesh;
	public Material[] Materials;

	/// <summary>
	/// Applied by Inventory_ObjContainer.Setup to the mesh RectTransform.
	/// </summary>
	[Space]
	public Vector3	InventoryScale;
	public Vector3	InventoryOffset;
	public Vector3	InventoryRotation;

    //The amount of coins this will be worth.
    [Space]
    [SerializeField]
    public int Price = 1;

	[Button(ButtonSizes.Small)]
	[HideIf("UseManualID", true)]
	private void SetID()
	{
        // A random ID is assigned only while manual IDs are off and the ID is still 0, so an
        // existing ID is never overwritten.
        if (!UseManualID && UniqueID == 0)
        {
            UniqueID = PribezaHelpers.GetRandomID();
        }
	}

	[Button(ButtonSizes.Small)]
	public void SetComponents()
	{
		// Reads components on the prefab root only; a missing component leaves the previous value.
		if (prefab == null) { return; }
		if (prefab.GetComponent<MeshRenderer>() != null)
		{
			Materials = prefab.GetComponent<MeshRenderer>().sharedMaterials;
		}
		if (prefab.GetComponent<MeshFilter>() != null)
		{
			Mesh = prefab.GetComponent<MeshFilter>().sharedMesh;
		}
	}
}
