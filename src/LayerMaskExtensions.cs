using UnityEngine;

/// <summary>
/// Builds layer masks from layer names.
/// </summary>
public static class LayerMaskExtensions
{
    /// <summary>
    /// The mask with the bit of each named layer set; names that are no layer are skipped.
    /// </summary>
    public static int Create(string[] layerNames)
    {
        int mask = 0;
        foreach (string layerName in layerNames)
        {
            int layer = LayerMask.NameToLayer(layerName);
            if (layer >= 0)
            {
                mask |= 1 << layer;
            }
        }
        return mask;
    }
}
