/*
 * A text database asset (InventoryManager.TextDatabase); nothing reads it.
 */
using UnityEngine;

public class DialSO : ScriptableObject
{
}
