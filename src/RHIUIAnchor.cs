/*
 * Moves this object to a side or corner of a target widget's bounds, plus a pixel offset, when
 * enabled or every frame, and every frame in the editor. Reposition measures the bounds in the
 * target's parent space, picks the point for the chosen side, converts it into this object's
 * parent space and writes only the axes set in affectedPos.
 */
using UnityEngine;

[ExecuteInEditMode]
public class RHIUIAnchor : MonoBehaviour
{
    public enum VectorComponents
    {
        X = 0,
        Y = 1,
        Z = 2,
    }

    public UIWidget target;

    public Vector3 pixelOffset;

    /// <summary>
    /// Each axis is the bit 1 &lt;&lt; its enum value, so the default mask is 3, X and Y, and Z is
    /// left alone unless set.
    /// </summary>
    [EnumFlags]
    public VectorComponents affectedPos = (VectorComponents)((1 << (int)VectorComponents.X) | (1 << (int)VectorComponents.Y));

    public UIAnchor.Side side;

    public enum RunEvent
    {
        OnEnable,
        OnUpdate,
    }

    public RunEvent runOn;

    Transform m_cachedTransform;

    void Awake() 
    { 
        m_cachedTransform = this.transform;
    }

    void OnEnable() 
    { 
        if (runOn == RunEvent.OnEnable)
        {
            Reposition();
        }
    }

    void Update() 
    {
        // Outside play mode this runs every frame whatever runOn says.
        if (!Application.isPlaying || runOn == RunEvent.OnUpdate)
        {
            Reposition();
        }
    }

    void Reposition() 
    {
        if (target != null)
        {
            Bounds b = NGUIMath.CalculateRelativeWidgetBounds(target.transform.parent, target.transform);
            // Starting from the centre, each case overrides only the axes its side fixes; Center
            // or any side not listed keeps the centre.
            Vector3 corner = b.center;

            switch (side)
            {
                case UIAnchor.Side.Bottom:
                    corner.y = b.min.y;
                    break;
                case UIAnchor.Side.BottomLeft:
                    corner.y = b.min.y;
                    corner.x = b.min.x;
                    break;
                case UIAnchor.Side.BottomRight:
                    corner.y = b.min.y;
                    corner.x = b.max.x;
                    break;
                case UIAnchor.Side.Left:
                    corner.x = b.min.x;
                    break;
                case UIAnchor.Side.Right:
                    corner.x = b.max.x;
                    break;
                case UIAnchor.Side.Top:
                    corner.y = b.max.y;
                    break;
                case UIAnchor.Side.TopLeft:
                    corner.y = b.max.y;
                    corner.x = b.min.x;
                    break;
                case UIAnchor.Side.TopRight:
                    corner.y = b.max.y;
                    corner.x = b.max.x;
                    break;
            }

            // Goes from the target parent's local space to world, then into this object's parent
            // space, so pixelOffset is added in that parent's local units.
            Vector3 worldCoords = target.transform.parent.TransformPoint(corner);

            worldCoords = this.transform.parent.InverseTransformPoint(worldCoords);

            worldCoords += pixelOffset;

            int xBitMask = 1 << (int)VectorComponents.X;
            int yBitMask = 1 << (int)VectorComponents.Y;
            int zBitMask = 1 << (int)VectorComponents.Z;
            int _affectedPos = (int)affectedPos;
            // A cleared bit keeps the current local value on that axis; with the default mask, z
            // stays where it is.
            if ((_affectedPos & xBitMask) == 0)
                worldCoords.x = m_cachedTransform.localPosition.x;

            if ((_affectedPos & yBitMask) == 0)
                worldCoords.y = m_cachedTransform.localPosition.y;

            if ((_affectedPos & zBitMask) == 0)
                worldCoords.z = m_cachedTransform.localPosition.z;

            m_cachedTransform.localPosition = worldCoords;
        }
    }
}
