using UnityEngine;

/// <summary>
/// Layer mask queries.
/// </summary>
public static class LayerMaskHelper
{
    /// <summary>
    /// Whether the layer's bit is set in the mask.
    /// </summary>
    public static bool Contains(LayerMask mask, int layer)
    {
        return (mask.value & (1 << layer)) != 0;
    }
}
