/*
 * Steers an entity through a spline object's children in numeric name order at a fixed speed of
 * 30, without gravity. It removes each point once it is within the closing threshold and finishes
 * when no points remain.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;

public class MovementSpline : MovementBehaviour
{
	public List<Vector3> m_pathPosition = new List<Vector3>();				// A list of position corresponding to the path the MovementController should follow

	private Vector3 m_lastPosition = Vector3.zero;
	public float m_closingThreshold = 2.0f;									// The threshold by which the controller will move to the next position in the list	
	private float m_closingThresholdSqr = 2.0f;

	public void SetSpline(GameObject spline)
	{
		m_pathPosition.Clear();
		List<Transform> sortedArray = new List<Transform>();
		foreach (Transform child in spline.transform)
		{
			sortedArray.Add(child);
		}
		// Child names must parse as invariant-culture numbers, or Convert throws; numeric order
		// puts 1, 2, 10 where string order would give 1, 10, 2.
		sortedArray.Sort(delegate (Transform t1, Transform t2)
		{
			float numWithoutText1 = System.Convert.ToSingle(UnityObjectNameCache.GetName(t1), CultureInfo.InvariantCulture);
			float numWithoutText2 = System.Convert.ToSingle(UnityObjectNameCache.GetName(t2), CultureInfo.InvariantCulture);
			if (numWithoutText1 < numWithoutText2) return -1;
			if (numWithoutText1 > numWithoutText2) return 1;
			return 0;
		});

		for (int i = 0; i < sortedArray.Count; i++)
		{
			m_pathPosition.Add(sortedArray[i].transform.position);
		}
	}

	public override void OnEnterBehaviour(CommonMovementController controller)
	{
		base.OnEnterBehaviour(controller);
		m_closingThresholdSqr = m_closingThreshold * m_closingThreshold;
		m_lastPosition = controller.transform.position;
	}

	public override void CalculateVelocityAndHeading(ref Vector3 velocity, ref Vector3 heading)
	{
		float forwardSpeed = CommonMovementController.GetForwardSpeed(m_controller);
		forwardSpeed = 30.0f;
		Vector3 forwardVelocity = m_controller.transform.forward;

		for (int i = 1; i < m_pathPosition.Count; ++i)
		{
			Debug.DrawLine(m_pathPosition[i - 1], m_pathPosition[i]);
		}

		if (m_pathPosition.Count <= 0)
		{
			OnBehaviourFinish();
		}
		else
		{
			Debug.DrawLine(m_pathPosition[0], m_controller.transform.position, Color.white);

			Vector3 toGoalVector = m_pathPosition[0] - m_controller.transform.position;
			// Direction uses the full 3D offset, but the arrival test zeroes z, so a point counts
			// as reached on x and y alone. With the default threshold of 2, an offset (1,1,5) has
			// a squared length of 2, which is below 4, so the point is removed.
			forwardVelocity = toGoalVector.normalized;
			toGoalVector.z = 0;
			if (toGoalVector.sqrMagnitude < m_closingThresholdSqr)
			{
				m_lastPosition = m_pathPosition[0];
				m_pathPosition.RemoveAt(0);
			}
		}

		// Adds to the incoming velocity; on the frame the path runs out, the entity still moves
		// along its forward axis at speed 30.
		velocity = forwardVelocity * forwardSpeed + velocity;
		heading = velocity.normalized;
	}

	public override void OnExitBehaviour()
	{
		base.OnExitBehaviour();
		m_pathPosition.Clear();
	}
}
