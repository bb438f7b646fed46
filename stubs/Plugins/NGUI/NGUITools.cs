// Stand-in for NGUI, written for this project from its callers: not the library's code.
using UnityEngine;

/// <summary>
/// NGUI's helpers for objects.
/// </summary>
public static class NGUITools
{
    /// <summary>
    /// A copy of prefab under parent, at its origin with unit scale and the parent's layer.
    /// </summary>
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = Object.Instantiate(prefab) as GameObject;
        if (go != null && parent != null)
        {
            Transform t = go.transform;
            t.parent = parent.transform;
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
            go.layer = parent.layer;
        }
        return go;
    }

    public static void SetActive(GameObject go, bool state)
    {
        if (go != null)
        {
            go.SetActive(state);
        }
    }

    public static bool GetActive(GameObject go)
    {
        return go != null && go.activeInHierarchy;
    }

    /// <summary>
    /// Destroys the object; a game object leaves its parent at once, so layouts no longer count
    /// it.
    /// </summary>
    public static void Destroy(Object obj)
    {
        if (obj == null)
        {
            return;
        }
        GameObject go = obj as GameObject;
        if (go != null)
        {
            go.transform.parent = null;
        }
        Object.Destroy(obj);
    }

    /// <summary>
    /// The first T on the object or its ancestors.
    /// </summary>
    public static T FindInParents<T>(GameObject go) where T : Component
    {
        if (go == null)
        {
            return null;
        }
        for (Transform t = go.transform; t != null; t = t.parent)
        {
            T comp = t.GetComponent<T>();
            if (comp != null)
            {
                return comp;
            }
        }
        return null;
    }
}

/// <summary>
/// NGUI's maths helpers.
/// </summary>
public static class NGUIMath
{
    /// <summary>
    /// A colour from 0xRRGGBBAA.
    /// </summary>
    public static Color HexToColor(uint val)
    {
        return new Color(((val >> 24) & 0xFF) / 255f, ((val >> 16) & 0xFF) / 255f, ((val >> 8) & 0xFF) / 255f, (val & 0xFF) / 255f);
    }

    public static Bounds CalculateAbsoluteWidgetBounds(Transform trans)
    {
        return CalculateBounds(trans, null);
    }

    public static Bounds CalculateRelativeWidgetBounds(Transform trans)
    {
        return CalculateBounds(trans, trans);
    }

    /// <summary>
    /// The bounds of the active widgets under content, in relativeTo's space.
    /// </summary>
    public static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content)
    {
        return CalculateBounds(content, relativeTo);
    }

    private static Bounds CalculateBounds(Transform content, Transform relativeTo)
    {
        if (content == null)
        {
            return new Bounds(Vector3.zero, Vector3.zero);
        }
        bool any = false;
        Bounds result = new Bounds(Vector3.zero, Vector3.zero);
        UIWidget[] widgets = content.GetComponentsInChildren<UIWidget>();
        for (int i = 0; i < widgets.Length; ++i)
        {
            if (!widgets[i].enabled)
            {
                continue;
            }
            Bounds b = BoundsOf(widgets[i].worldCorners, relativeTo);
            if (any)
            {
                result.Encapsulate(b);
            }
            else
            {
                result = b;
                any = true;
            }
        }
        return result;
    }

    /// <summary>
    /// The bounds of world points, in relativeTo's space (world space when null).
    /// </summary>
    internal static Bounds BoundsOf(Vector3[] worldPoints, Transform relativeTo)
    {
        Vector3 first = relativeTo != null ? relativeTo.InverseTransformPoint(worldPoints[0]) : worldPoints[0];
        Bounds b = new Bounds(first, Vector3.zero);
        for (int i = 1; i < worldPoints.Length; ++i)
        {
            b.Encapsulate(relativeTo != null ? relativeTo.InverseTransformPoint(worldPoints[i]) : worldPoints[i]);
        }
        return b;
    }
}
