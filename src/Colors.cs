/*
 * Named colours missing from Color's own set.
 */
using UnityEngine;

public static class Colors
{
    public static readonly Color Purple = new Color(0.5f, 0f, 0.5f, 1f);
}
