/*
 * Extension form of PribezaHelpers.IsInLayerMask, on a layer index.
 */
using UnityEngine;

public static class IntExtensions
{
    public static bool IsInLayerMask(this int layer, LayerMask mask)
    {
        return PribezaHelpers.IsInLayerMask(layer, mask);
    }
}
