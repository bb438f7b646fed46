/*
 * Draws a labeled debug line gizmo in the editor, either at a fixed point or at a fraction along a
 * spline. Create makes a named GameObject, adds the helper and calls the matching Initialize.
 * OnDrawGizmos uses spline mode whenever a spline is set.
 */
using UnityEngine;

// this is for debugging , attach it to an object for drawing splines in the scene editor

internal class SplineGizmoHelper : MonoBehaviour
{
	#region Properties

	Vector3 m_explicitPosition;

	float m_percent;
	Spline m_spline;
	string m_text;
	Color m_color;

	#endregion

	public void Initialize(Vector3 position, string text, Color color)
	{
		m_explicitPosition = position;
		m_text = text;
		m_color = color;
	}

	public void Initialize(Spline spline, float percent, string text, Color color)
	{
		m_spline = spline;
		m_percent = percent;
		m_text = text;
		m_color = color;
	}

	public static GameObject Create(Vector3 position, string text, Color color)
	{
		GameObject helperObj = new GameObject("SplineGizmo " + text);
		SplineGizmoHelper helper = helperObj.AddComponent<SplineGizmoHelper>();
		helper.Initialize(position, text, color);

		return helperObj;
	}

	public static GameObject Create(Spline spline, float percent, string text, Color color)
	{
		GameObject helperObj = new GameObject("SplineGizmo " + text);
		SplineGizmoHelper helper = helperObj.AddComponent<SplineGizmoHelper>();
		helper.Initialize(spline, percent, text, color);

		return helperObj;
	}
	#region UnityEvents

	private void OnDrawGizmos()
	{
		Vector3 target;
		Vector3 position;

		if (m_spline != null)
		{
			// The fraction is clamped to 0 to 1, and the path is sampled 0.1 further along to get
			// a forward direction.
			m_percent = Mathf.Clamp(m_percent, 0, 1);

			position = iTween.PointOnPath(m_spline.m_controlPoints, m_percent);
			Vector3 forward = (iTween.PointOnPath(m_spline.m_controlPoints, m_percent + 0.1f) - position).normalized;

			Vector3 wingTip1 = position;
			target = position;

			// Crossing forward with up gives a sideways vector. The first line, drawn before the
			// color is set, runs 2 units to one side, and the colored, labeled line spans 2 units
			// to the other side.
			Vector3 wingDir = Vector3.Cross(forward, Vector3.up);
			wingTip1 += wingDir * 2;
			target -= wingDir * 2;

			Gizmos.DrawLine(position, wingTip1);
		}
		else
		{
			// Without a spline, the marker is a vertical 1-unit line with the text at its top.
			position = m_explicitPosition;
			target = position;
			target.y = target.y + 1;
		}
			
		Gizmos.color = m_color;
		Gizmos.DrawLine(position, target);

		TextGizmo.Draw(target, m_text);
	}

	#endregion
}
