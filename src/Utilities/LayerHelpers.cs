using UnityEngine;

namespace Utilities
{
    /// <summary>
    /// Puts a game object and its children, to the given depth (Infinity: all of them), on a layer.
    /// </summary>
    public static class LayerHelpers
    {
        public static void SetLayersRecursively(GameObject go, string layerName, float depth = Mathf.Infinity)
        {
            SetLayersRecursively(go, LayerMask.NameToLayer(layerName), depth);
        }

        public static void SetLayersRecursively(GameObject go, int layer, float depth = Mathf.Infinity)
        {
            go.layer = layer;
            if (depth < 1f)
            {
                return;
            }
            foreach (Transform child in go.transform)
            {
                SetLayersRecursively(child.gameObject, layer, depth - 1f);
            }
        }
    }
}
