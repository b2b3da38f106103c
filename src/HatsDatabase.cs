/*
 * Asset holding an array of HatSO entries, created from the Inventory asset menu.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "HatDatabase", menuName = "Inventory/Hats Database", order = 0)]
public class HatsDatabase : ScriptableObject
{
    public HatSO[] hats;
}
