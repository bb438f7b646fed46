using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Helpers on NGUI grids.
/// </summary>
public static class UIGridExtensions
{
    /// <summary>
    /// Takes every row off the grid and destroys it, so that the grid can be filled again and
    /// repositioned at once.
    /// </summary>
    public static void ClearGrid(this UIGrid grid)
    {
        List<Transform> rows = new List<Transform>();
        foreach (Transform row in grid.transform)
        {
            rows.Add(row);
        }
        foreach (Transform row in rows)
        {
            NGUITools.Destroy(row.gameObject);
        }
    }
}
