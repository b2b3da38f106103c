/*
 * Marks a serialized field as shown but not editable in the inspector.
 */
using UnityEngine;

public class ReadOnlyAttribute : PropertyAttribute
{
}
