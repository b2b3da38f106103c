/*
 * Draws a 0..1 float field as a progress bar in the inspector.
 */
using UnityEngine;

public class A_ProgressBarAttribute : PropertyAttribute
{
}
