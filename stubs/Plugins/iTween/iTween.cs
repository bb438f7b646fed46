// Stand-in for iTween, written for this project from its callers: not the library's code.
using System.Collections;
using UnityEngine;

/// <summary>
/// Tweens run by a component added to the object: ScaleTo tweens its local scale, ValueTo sends
/// a float going from "from" to "to" (message "onupdate" to "onupdatetarget") each frame for
/// "time" seconds. PointOnPath samples a Catmull-Rom spline through transforms.
/// </summary>
public class iTween : MonoBehaviour
{
    private float mTime;
    private float mDuration;
    private Vector3 mFromScale;
    private Vector3 mToScale;
    private bool mScale;
    private float mFrom;
    private float mTo;
    private GameObject mUpdateTarget;
    private string mUpdateMessage;

    public static void ScaleTo(GameObject target, Vector3 scale, float time)
    {
        iTween tween = target.AddComponent<iTween>();
        tween.mScale = true;
        tween.mFromScale = target.transform.localScale;
        tween.mToScale = scale;
        tween.mDuration = time;
    }

    public static void ValueTo(GameObject target, Hashtable args)
    {
        iTween tween = target.AddComponent<iTween>();
        tween.mFrom = System.Convert.ToSingle(args["from"]);
        tween.mTo = System.Convert.ToSingle(args["to"]);
        tween.mDuration = args.ContainsKey("time") ? System.Convert.ToSingle(args["time"]) : 1f;
        tween.mUpdateTarget = args["onupdatetarget"] as GameObject;
        tween.mUpdateMessage = args["onupdate"] as string;
        if (tween.mUpdateTarget == null)
        {
            tween.mUpdateTarget = target;
        }
    }

    private void Update()
    {
        mTime += Time.deltaTime;
        float t = mDuration > 0f ? Mathf.Clamp01(mTime / mDuration) : 1f;
        if (mScale)
        {
            transform.localScale = Vector3.Lerp(mFromScale, mToScale, t);
        }
        else if (mUpdateTarget != null && !string.IsNullOrEmpty(mUpdateMessage))
        {
            mUpdateTarget.SendMessage(mUpdateMessage, mFrom + (mTo - mFrom) * t, SendMessageOptions.DontRequireReceiver);
        }
        if (t >= 1f)
        {
            Destroy(this);
        }
    }

    /// <summary>
    /// The point at percent (0 to 1) along a Catmull-Rom spline through the transforms' positions,
    /// its ends extended by mirroring the neighbouring point.
    /// </summary>
    public static Vector3 PointOnPath(Transform[] path, float percent)
    {
        int count = path.Length;
        Vector3[] pts = new Vector3[count + 2];
        for (int i = 0; i < count; ++i)
        {
            pts[i + 1] = path[i].position;
        }
        pts[0] = pts[1] + (pts[1] - pts[2]);
        pts[count + 1] = pts[count] + (pts[count] - pts[count - 1]);
        int sections = count - 1;
        int current = Mathf.Clamp(Mathf.FloorToInt(percent * sections), 0, sections - 1);
        float u = percent * sections - current;
        Vector3 a = pts[current];
        Vector3 b = pts[current + 1];
        Vector3 c = pts[current + 2];
        Vector3 d = pts[current + 3];
        return 0.5f * ((-a + 3f * b - 3f * c + d) * (u * u * u) + (2f * a - 5f * b + 4f * c - d) * (u * u) + (-a + c) * u + 2f * b);
    }
}
