using System.Collections.Generic;

/// <summary>
/// List operations where order does not matter.
/// </summary>
public static class ListHelpers
{
    /// <summary>
    /// Removes the item at index by moving the last item into its place.
    /// </summary>
    public static void SwapDelete<T>(List<T> list, int index)
    {
        int last = list.Count - 1;
        list[index] = list[last];
        list.RemoveAt(last);
    }
}
