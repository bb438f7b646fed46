// Stand-in for NGUI, written for this project from its callers: not the library's code.
using UnityEngine;

/// <summary>
/// A panel: alpha, depth and an optional clip rectangle (centre x, y and size z, w in the
/// panel's own space; a zero size clips nothing). Nothing is drawn.
/// </summary>
public class UIPanel : UIRect
{
    [SerializeField] private float mAlpha = 1f;
    [SerializeField] private int mDepth = 0;
    [SerializeField] private Vector4 mClipRange = Vector4.zero;

    public override float alpha
    {
        get { return mAlpha; }
        set { mAlpha = Mathf.Clamp01(value); }
    }

    public int depth
    {
        get { return mDepth; }
        set { mDepth = value; }
    }

    public Vector4 clipRange
    {
        get { return mClipRange; }
        set { mClipRange = value; }
    }

    internal bool hasClipping
    {
        get { return mClipRange.z > 0f && mClipRange.w > 0f; }
    }

    public bool IsVisible(Vector3 worldPos)
    {
        if (!hasClipping)
        {
            return true;
        }
        Vector3 local = transform.InverseTransformPoint(worldPos);
        return Mathf.Abs(local.x - mClipRange.x) <= mClipRange.z * 0.5f && Mathf.Abs(local.y - mClipRange.y) <= mClipRange.w * 0.5f;
    }

    public void Refresh()
    {
    }

    /// <summary>
    /// Moves the panel (and so its content) while the clip rectangle stays where it was.
    /// </summary>
    internal void MoveRelative(Vector3 offset)
    {
        transform.localPosition += offset;
        mClipRange.x -= offset.x;
        mClipRange.y -= offset.y;
    }
}

/// <summary>
/// The UI's root. With a manual height, the UI is that many units high whatever the screen.
/// </summary>
public class UIRoot : MonoBehaviour
{
    public int manualHeight = 720;

    public float pixelSizeAdjustment
    {
        get { return manualHeight > 0 && Screen.height > 0 ? (float)manualHeight / Screen.height : 1f; }
    }
}

/// <summary>
/// Anchors an object to a side of the screen; the game uses its sides only.
/// </summary>
public class UIAnchor : MonoBehaviour
{
    public enum Side
    {
        BottomLeft,
        Left,
        TopLeft,
        Top,
        TopRight,
        Right,
        BottomRight,
        Bottom,
        Center,
    }

    public Side side = Side.Center;
}

/// <summary>
/// A panel whose content scrolls along its movement axes, kept within the clip rectangle.
/// Without input it moves only when called.
/// </summary>
public class UIScrollView : MonoBehaviour
{
    public enum Movement
    {
        Horizontal,
        Vertical,
        Unrestricted,
    }

    public delegate void OnDragNotification();

    public Movement movement = Movement.Horizontal;
    public float scrollWheelFactor = 0.25f;
    public OnDragNotification onDragStarted;
    public OnDragNotification onDragFinished;

    public bool canMoveHorizontally
    {
        get { return movement != Movement.Vertical; }
    }

    public bool canMoveVertically
    {
        get { return movement != Movement.Horizontal; }
    }

    private UIPanel panel
    {
        get { return GetComponent<UIPanel>(); }
    }

    /// <summary>
    /// Scrolls back so the content's top-left corner meets the clip rectangle's.
    /// </summary>
    public void ResetPosition()
    {
        UIPanel p = panel;
        if (p == null || !p.hasClipping)
        {
            return;
        }
        Bounds b = NGUIMath.CalculateRelativeWidgetBounds(transform, transform);
        Vector4 clip = p.clipRange;
        Vector3 offset = Vector3.zero;
        if (canMoveHorizontally)
        {
            offset.x = clip.x - clip.z * 0.5f - b.min.x;
        }
        if (canMoveVertically)
        {
            offset.y = clip.y + clip.w * 0.5f - b.max.y;
        }
        p.MoveRelative(offset);
    }

    /// <summary>
    /// Moves the content back inside the clip rectangle (or the rectangle inside the content when
    /// the content is larger); true if it had to move.
    /// </summary>
    public bool RestrictWithinBounds(bool instant)
    {
        UIPanel p = panel;
        if (p == null || !p.hasClipping)
        {
            return false;
        }
        Bounds b = NGUIMath.CalculateRelativeWidgetBounds(transform, transform);
        Vector4 clip = p.clipRange;
        Vector3 offset = Vector3.zero;
        if (canMoveHorizontally)
        {
            offset.x = Constrain(b.min.x, b.max.x, clip.x - clip.z * 0.5f, clip.x + clip.z * 0.5f);
        }
        if (canMoveVertically)
        {
            offset.y = Constrain(b.min.y, b.max.y, clip.y - clip.w * 0.5f, clip.y + clip.w * 0.5f);
        }
        if (offset.sqrMagnitude < 0.0001f)
        {
            return false;
        }
        if (instant)
        {
            p.MoveRelative(offset);
        }
        else
        {
            SpringPanel.Begin(gameObject, transform.localPosition + offset, 13f);
        }
        return true;
    }

    private static float Constrain(float contentMin, float contentMax, float viewMin, float viewMax)
    {
        bool fits = contentMax - contentMin <= viewMax - viewMin;
        if (fits ? contentMin < viewMin : contentMin > viewMin)
        {
            return viewMin - contentMin;
        }
        if (fits ? contentMax > viewMax : contentMax < viewMax)
        {
            return viewMax - contentMax;
        }
        return 0f;
    }

    /// <summary>
    /// A wheel or stick step: one unit scrolls scrollWheelFactor of the view; positive shows what
    /// lies above (or to the left).
    /// </summary>
    public void Scroll(float delta)
    {
        UIPanel p = panel;
        if (!enabled || p == null || !p.hasClipping)
        {
            return;
        }
        Vector4 clip = p.clipRange;
        Vector3 offset = canMoveVertically ? new Vector3(0f, -delta * scrollWheelFactor * clip.w, 0f) : new Vector3(delta * scrollWheelFactor * clip.z, 0f, 0f);
        p.MoveRelative(offset);
        RestrictWithinBounds(true);
    }
}

/// <summary>
/// Springs a panel to a target local position, keeping its clip rectangle in place, then calls
/// onFinished.
/// </summary>
public class SpringPanel : MonoBehaviour
{
    public delegate void OnFinished();

    public Vector3 target = Vector3.zero;
    public float strength = 10f;
    public OnFinished onFinished;

    private void Update()
    {
        Vector3 before = transform.localPosition;
        Vector3 after = Vector3.Lerp(before, target, 1f - Mathf.Exp(-strength * RealTime.deltaTime));
        bool done = (after - target).sqrMagnitude < 0.01f;
        if (done)
        {
            after = target;
        }
        UIPanel p = GetComponent<UIPanel>();
        if (p != null)
        {
            p.MoveRelative(after - before);
        }
        else
        {
            transform.localPosition = after;
        }
        if (done)
        {
            enabled = false;
            if (onFinished != null)
            {
                onFinished();
            }
        }
    }

    public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
    {
        SpringPanel sp = go.GetComponent<SpringPanel>();
        if (sp == null)
        {
            sp = go.AddComponent<SpringPanel>();
        }
        sp.target = pos;
        sp.strength = strength;
        sp.onFinished = null;
        sp.enabled = true;
        return sp;
    }
}

/// <summary>
/// Springs the scroll view's panel so that a child sits in the middle of the clip rectangle.
/// </summary>
public class UICenterOnChild : MonoBehaviour
{
    public delegate void OnCenterCallback(GameObject centeredObject);

    public float springStrength = 8f;
    public SpringPanel.OnFinished onFinished;
    public OnCenterCallback onCenter;

    private GameObject mCenteredObject;

    public GameObject centeredObject
    {
        get { return mCenteredObject; }
    }

    public void CenterOn(Transform target)
    {
        UIPanel panel = NGUITools.FindInParents<UIPanel>(gameObject);
        if (panel == null || target == null)
        {
            return;
        }
        Transform panelTrans = panel.cachedTransform;
        Vector4 clip = panel.clipRange;
        Vector3 offset = panelTrans.InverseTransformPoint(target.position) - new Vector3(clip.x, clip.y, 0f);
        offset.z = 0f;
        UIScrollView scrollView = panel.GetComponent<UIScrollView>();
        if (scrollView != null)
        {
            if (!scrollView.canMoveHorizontally)
            {
                offset.x = 0f;
            }
            if (!scrollView.canMoveVertically)
            {
                offset.y = 0f;
            }
        }
        SpringPanel.Begin(panel.cachedGameObject, panelTrans.localPosition - offset, springStrength).onFinished = onFinished;
        mCenteredObject = target.gameObject;
        if (onCenter != null)
        {
            onCenter(mCenteredObject);
        }
    }
}

/// <summary>
/// Moves target by the drag delta it is sent.
/// </summary>
public class UIDragObject : MonoBehaviour
{
    public Transform target;
    public UIRect contentRect;
    public UIPanel panelRegion;

    /// <summary>
    /// A press starts a drag and its release ends it; a drag here moves the target at once, with
    /// no momentum left to settle.
    /// </summary>
    private void OnPress(bool pressed)
    {
    }

    private void OnDrag(Vector2 delta)
    {
        if (enabled && target != null)
        {
            target.localPosition += new Vector3(delta.x, delta.y, 0f);
        }
    }
}
