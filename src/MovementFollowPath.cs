using UnityEngine;
using System.Collections.Generic;

public class MovementFollowPath : MovementGravity
{
	public List<Vector3> m_pathPosition = new List<Vector3>();				// A list of position corresponding to the path the MovementController should follow

	private Vector3 m_lastPosition = Vector3.zero;
	public float m_closingThreshold = 1.0f;									// The threshold by which the controller will move to the next position in the list	
	private float m_closingThresholdSqr = 1.0f;

	public override void OnEnterBehaviour(CommonMovementController controller)
	{
		base.OnEnterBehaviour(controller);
		// Comparing squared distances avoids a square root. For example, a threshold of 1 gives 1,
		// so a waypoint is dropped once it is under 1 unit away.
		m_closingThresholdSqr = m_closingThreshold * m_closingThreshold;
		m_lastPosition = controller.transform.position;
	}

	public override void CalculateVelocityAndHeading(ref Vector3 velocity, ref Vector3 heading)
	{
		float forwardSpeed = CommonMovementController.GetForwardSpeed(m_controller);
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

			// Only z is steered toward the waypoint. x and y keep the facing direction and
			// gravity.
			forwardVelocity.z = toGoalVector.normalized.z;

			// The path is used up from the front, and an empty path ends the behaviour on a later
			// frame.
			if (toGoalVector.sqrMagnitude < m_closingThresholdSqr)
			{
				m_lastPosition = m_pathPosition[0];
				m_pathPosition.RemoveAt(0);
			}
		}

		// This happens last; gravity should be added to the velocity for this movement type.
		base.CalculateVelocityAndHeading(ref velocity, ref heading);

		velocity = forwardVelocity * forwardSpeed + velocity;
		heading = velocity.normalized;
	}

	public override void OnExitBehaviour()
	{
		base.OnExitBehaviour();
		// Clearing on exit means the path has to be filled again before the next entry.
		m_pathPosition.Clear();
	}
}
