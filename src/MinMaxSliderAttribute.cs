/*
 * Draws a Vector2 field as a min/max range slider between the given limits in the inspector.
 */
using UnityEngine;

public class MinMaxSliderAttribute : PropertyAttribute
{
    public readonly float min;
    public readonly float max;

    public MinMaxSliderAttribute(float min, float max)
    {
        this.min = min;
        this.max = max;
    }
}
