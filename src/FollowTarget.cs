using UnityEngine;

/// <summary>
/// Keeps its object on a target transform each frame: at the target's position and, unless
/// IgnoreRotation is set, turned as RotationTarget (or else the target) is turned. OverridePitch
/// and OverrideYaw level that turn out on their axis.
/// </summary>
public class FollowTarget : MonoBehaviour
{
    public Transform m_target;
    public Transform RotationTarget;
    public bool IgnoreRotation;
    public bool OverridePitch;
    public bool OverrideYaw;

    public Transform Target
    {
        get { return m_target; }
        set { m_target = value; }
    }

    public void LateUpdate()
    {
        SyncToTarget();
    }

    public void SyncToTarget()
    {
        if (m_target == null)
        {
            return;
        }

        transform.position = m_target.position;
        if (!IgnoreRotation)
        {
            Vector3 euler = (RotationTarget != null ? RotationTarget : m_target).eulerAngles;
            if (OverridePitch)
            {
                euler.x = 0.0f;
            }
            if (OverrideYaw)
            {
                euler.y = 0.0f;
            }
            transform.eulerAngles = euler;
        }
    }
}
