/*
 * Asset holding an array of Inventory_Object entries, created from the Inventory asset menu.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ObjectsDatabase", menuName = "Inventory/Objects Database", order = 0)]
public class InventoryDatabase : ScriptableObject
{
    public Inventory_Object[] Objects;
}
