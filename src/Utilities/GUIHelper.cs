using System.Collections.Generic;
using UnityEngine;

namespace Utilities
{
    /// <summary>
    /// Fills UI grids.
    /// </summary>
    public static class GUIHelper
    {
        /// <summary>
        /// Replaces the grid's rows with one attribute row per description, each with a bullet.
        /// </summary>
        public static void AddAffixAttributesToGrid(UIGrid grid, List<string> descriptions, GameObject attributePrefab)
        {
            grid.ClearGrid();
            foreach (string description in descriptions)
            {
                GameObject attribute = NGUITools.AddChild(grid.gameObject, attributePrefab);
                attribute.GetComponent<ItemAttributeModule>().SetAttribute("• " + description);
            }
            grid.Reposition();
        }
    }
}
