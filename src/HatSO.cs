/*
 * An inventory hat asset that holds its mesh, materials, pickup sound, inventory display transform
 * and price, plus an identifier that is either typed in or generated.
 */
using UnityEngine;
using Sirenix.OdinInspector;

[CreateAssetMenu(fileName = "NewHat", menuName = "Inventory/Hat", order = 0)]
public class HatSO : ScriptableObject
{
    public string nameID;
    
    [EnableIf("UseManualID")] public int UniqueID;
    public bool UseManualID = false;
    
    [Space]
    public AudioClip SFX_OnGet;

    [Space]
    public Mesh Mesh;
    public Material[] Materials;
    public bool isAMask = false;
    public bool hideEyes = false;

    [Space]
    public Vector3 InventoryScale;
    public Vector3 InventoryOffset;
    public Vector3 InventoryRotation;

    [Space]
    public int Price = 1;

    [ButtonAttribute(ButtonSizes.Small)]
    public void GenerateNewID()
    {
        // Leaves a manually entered ID untouched; otherwise it draws a new random one.
        if (!UseManualID) {
            UniqueID = PribezaHelpers.GetRandomID();
        }
    }

    [ButtonAttribute(ButtonSizes.Small)]
    public void SetComponents()
    {
    }
}
