using UnityEngine;

namespace Utilities
{
    /// <summary>
    /// Finds game objects around another: a descendant by name, or the nearest parent holding a
    /// component.
    /// </summary>
    public static class GameObjectHelpers
    {
        /// <summary>
        /// The first descendant of root (depth first) with the name, or null.
        /// </summary>
        public static GameObject FindChildWithName(GameObject root, string name)
        {
            if (root == null)
            {
                return null;
            }
            foreach (Transform child in root.transform)
            {
                if (child.name == name)
                {
                    return child.gameObject;
                }
                GameObject found = FindChildWithName(child.gameObject, name);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// The nearest parent (the object itself not included) that has a T, or null.
        /// </summary>
        public static GameObject GetFirstParentWithComponent<T>(GameObject go) where T : Component
        {
            for (Transform parent = go.transform.parent; parent != null; parent = parent.parent)
            {
                if (parent.GetComponent<T>() != null)
                {
                    return parent.gameObject;
                }
            }
            return null;
        }
    }
}
