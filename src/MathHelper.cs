using UnityEngine;

/// <summary>
/// Geometry helpers.
/// </summary>
public static class MathHelper
{
    /// <summary>
    /// Where the segment from linePoint to linePoint + lineDirection crosses the plane; false (and
    /// a null point) when it is parallel to the plane or ends before reaching it.
    /// </summary>
    public static bool LinePlaneIntersection(out Vector3? point, Vector3 linePoint, Vector3 lineDirection, Vector3 planeNormal, Vector3 planePoint)
    {
        point = null;
        float denominator = Vector3.Dot(lineDirection, planeNormal);
        if (denominator == 0f)
        {
            return false;
        }
        float t = Vector3.Dot(planePoint - linePoint, planeNormal) / denominator;
        if (t < 0f || t > 1f)
        {
            return false;
        }
        point = linePoint + lineDirection * t;
        return true;
    }
}
