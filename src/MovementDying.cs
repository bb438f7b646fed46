/*
 * Stops all of the entity's own motion so a dying entity only falls under gravity, and restores
 * its forward heading after the base call.
 */
using UnityEngine;

public class MovementDying : MovementGravity
{
	public override void CalculateVelocityAndHeading(ref Vector3 velocity, ref Vector3 heading)
	{
		velocity = Vector3.zero;
		heading = m_controller.transform.forward;
		base.CalculateVelocityAndHeading(ref velocity, ref heading);
		heading = m_controller.transform.forward;
	}
}
