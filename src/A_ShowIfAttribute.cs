/*
 * Shows a field in the inspector only while the named member has the given value.
 */
using UnityEngine;

public class A_ShowIfAttribute : PropertyAttribute
{
    public readonly string memberName;
    public readonly object value;

    public A_ShowIfAttribute(string memberName, object value)
    {
        this.memberName = memberName;
        this.value = value;
    }
}
