/*
 * Marks a reference field that the editor fills with the first component of the given type found
 * on the object (or, with the flag set, also in its children).
 */
using System;
using UnityEngine;

public class AutoFindAttribute : PropertyAttribute
{
    public readonly Type type;
    public readonly bool inChildren;

    public AutoFindAttribute(Type type, bool inChildren = false)
    {
        this.type = type;
        this.inChildren = inChildren;
    }
}
