using UnityEngine;

/// <summary>
/// A path through its control points, in order. Lengths, percentages and the closest point are
/// measured along the straight segments between the points; percentages run from 0 at the first
/// point to 1 at the last.
/// </summary>
public class Spline : MonoBehaviour
{
    public Transform[] m_controlPoints = new Transform[0];

    public float PathLength
    {
        get
        {
            float length = 0.0f;
            for (int i = 1; i < m_controlPoints.Length; i++)
            {
                length += Vector3.Distance(m_controlPoints[i - 1].position, m_controlPoints[i].position);
            }
            return length;
        }
    }

    /// <summary>
    /// The direction from the first control point to the last.
    /// </summary>
    public Vector3 PathDirection
    {
        get
        {
            if (m_controlPoints.Length < 2)
            {
                return Vector3.zero;
            }
            return (m_controlPoints[m_controlPoints.Length - 1].position - m_controlPoints[0].position).normalized;
        }
    }

    /// <summary>
    /// The fraction of the path a distance along it covers, clamped to 0..1.
    /// </summary>
    public float GetPercentage(float distance)
    {
        float length = PathLength;
        return length > 0.0f ? Mathf.Clamp01(distance / length) : 1.0f;
    }

    /// <summary>
    /// Finds the point of the path closest to position, looking at the segments from startIndex
    /// on, so a caller that passes back the returned segment index never goes backwards. The
    /// percentage is exactly 1 once position is at or past the last point.
    /// </summary>
    public int GetClosestPointOnPath(Vector3 position, int startIndex, out Vector3 pathPoint, out float percentage)
    {
        int count = m_controlPoints.Length;
        if (count < 2)
        {
            pathPoint = count == 1 ? m_controlPoints[0].position : position;
            percentage = 1.0f;
            return 0;
        }

        startIndex = Mathf.Clamp(startIndex, 0, count - 2);
        float travelled = 0.0f;
        for (int i = 1; i <= startIndex; i++)
        {
            travelled += Vector3.Distance(m_controlPoints[i - 1].position, m_controlPoints[i].position);
        }

        int bestIndex = startIndex;
        float bestSqr = float.MaxValue;
        float bestDistance = 0.0f;
        bool bestAtEnd = false;
        pathPoint = m_controlPoints[startIndex].position;
        for (int i = startIndex; i < count - 1; i++)
        {
            Vector3 a = m_controlPoints[i].position;
            Vector3 segment = m_controlPoints[i + 1].position - a;
            float segmentLength = segment.magnitude;
            float t = segmentLength > 0.0f ? Mathf.Clamp01(Vector3.Dot(position - a, segment) / (segmentLength * segmentLength)) : 1.0f;
            Vector3 point = a + segment * t;
            float sqr = (position - point).sqrMagnitude;
            if (sqr < bestSqr)
            {
                bestSqr = sqr;
                bestIndex = i;
                pathPoint = point;
                bestDistance = travelled + segmentLength * t;
                bestAtEnd = i == count - 2 && t >= 1.0f;
            }
            travelled += segmentLength;
        }

        percentage = bestAtEnd || travelled <= 0.0f ? 1.0f : bestDistance / travelled;
        return bestIndex;
    }
}
