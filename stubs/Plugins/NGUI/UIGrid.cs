// Stand-in for NGUI, written for this project from its callers: not the library's code.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Base of NGUI's containers and controls.
/// </summary>
public class UIWidgetContainer : MonoBehaviour
{
}

/// <summary>
/// Base of UIGrid and UITable: they place their children at Start, and again at the end of a
/// frame in which repositionNow was set.
/// </summary>
public abstract class UILayoutContainer : UIWidgetContainer
{
    private bool mReposition;

    public bool repositionNow
    {
        set
        {
            if (value)
            {
                mReposition = true;
            }
        }
    }

    private void Start()
    {
        Reposition();
    }

    private void LateUpdate()
    {
        if (mReposition)
        {
            Reposition();
        }
    }

    /// <summary>
    /// Places the children at once (a pending repositionNow is then done).
    /// </summary>
    public void Reposition()
    {
        mReposition = false;
        Place();
    }

    protected abstract void Place();
}

/// <summary>
/// Lays its children out in cells, in rows (Horizontal) or columns (Vertical) of maxPerLine
/// (0: one line), sorted as set. Reposition places them at once; repositionNow asks for it at the
/// end of the frame.
/// </summary>
public class UIGrid : UILayoutContainer
{
    public enum Arrangement
    {
        Horizontal,
        Vertical,
    }

    public enum Sorting
    {
        None,
        Alphabetic,
        Horizontal,
        Vertical,
    }

    public Arrangement arrangement = Arrangement.Horizontal;
    public Sorting sorting = Sorting.None;
    public int maxPerLine = 0;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public bool animateSmoothly = false;
    public bool hideInactive = true;

    /// <summary>
    /// The children that take part in the layout, in layout order.
    /// </summary>
    public List<Transform> GetChildList()
    {
        return SortedChildren(transform, hideInactive, sorting);
    }

    internal static List<Transform> SortedChildren(Transform parent, bool hideInactive, Sorting sorting)
    {
        List<Transform> list = new List<Transform>();
        for (int i = 0; i < parent.childCount; ++i)
        {
            Transform child = parent.GetChild(i);
            if (!hideInactive || child.gameObject.activeSelf)
            {
                list.Add(child);
            }
        }
        switch (sorting)
        {
            case Sorting.Alphabetic:
                return list.OrderBy(t => t.name, StringComparer.Ordinal).ToList();
            case Sorting.Horizontal:
                return list.OrderBy(t => t.localPosition.x).ToList();
            case Sorting.Vertical:
                return list.OrderByDescending(t => t.localPosition.y).ToList();
        }
        return list;
    }

    protected override void Place()
    {
        List<Transform> list = GetChildList();
        for (int i = 0; i < list.Count; ++i)
        {
            int line = maxPerLine > 0 ? i / maxPerLine : 0;
            int cell = maxPerLine > 0 ? i % maxPerLine : i;
            Transform t = list[i];
            float z = t.localPosition.z;
            t.localPosition = arrangement == Arrangement.Horizontal
                ? new Vector3(cellWidth * cell, -cellHeight * line, z)
                : new Vector3(cellWidth * line, -cellHeight * cell, z);
        }
    }
}

/// <summary>
/// Lays its children out by their widgets' sizes: in rows of columns children (0: one row), each
/// column as wide as its widest child and each row as high as its highest, going down.
/// </summary>
public class UITable : UILayoutContainer
{
    public int columns = 0;
    public Vector2 padding = Vector2.zero;
    public UIGrid.Sorting sorting = UIGrid.Sorting.None;
    public bool hideInactive = true;

    protected override void Place()
    {
        List<Transform> list = UIGrid.SortedChildren(transform, hideInactive, sorting);
        int cols = columns > 0 ? columns : Mathf.Max(list.Count, 1);
        int rows = (list.Count + cols - 1) / cols;
        Bounds[] bounds = new Bounds[list.Count];
        float[] widths = new float[cols];
        float[] heights = new float[rows];
        for (int i = 0; i < list.Count; ++i)
        {
            bounds[i] = NGUIMath.CalculateRelativeWidgetBounds(list[i], list[i]);
            widths[i % cols] = Mathf.Max(widths[i % cols], bounds[i].size.x);
            heights[i / cols] = Mathf.Max(heights[i / cols], bounds[i].size.y);
        }
        float y = 0f;
        for (int row = 0; row < rows; ++row)
        {
            float x = 0f;
            for (int col = 0; col < cols && row * cols + col < list.Count; ++col)
            {
                int i = row * cols + col;
                Transform t = list[i];
                t.localPosition = new Vector3(x + padding.x - bounds[i].min.x, -(y + padding.y) - bounds[i].max.y, t.localPosition.z);
                x += widths[col] + padding.x * 2f;
            }
            y += heights[row] + padding.y * 2f;
        }
    }
}
