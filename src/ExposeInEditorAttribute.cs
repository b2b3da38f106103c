/*
 * Marks a method to be offered as a button in the inspector (or a field to be shown there); RuntimeOnly
 * limits it to play mode.
 */
using System;

[AttributeUsage(AttributeTargets.Method | AttributeTargets.Field | AttributeTargets.Property)]
public class ExposeInEditorAttribute : Attribute
{
    public bool RuntimeOnly { get; set; }
}
