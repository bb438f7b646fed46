/*
 * Moves an entity along its forward axis at the controller's forward speed with gravity added, and
 * stops backward motion when no ground lies behind it.
 */
using UnityEngine;

public class MovementAdvance : MovementGravity
{
	public bool IsGroundBehindEntity()
	{
		bool isGround = true;
		const int rayDistance = 10;
		Vector3 adjustment = new Vector3(0.0f, 3.0f, 0.0f);

		// Probes from 2 units behind and 3 units above the entity, casting 10 units along its down
		// axis against the ground, pass-through and breakable layers.
		Vector3 rayPosition = m_controller.transform.position - m_controller.transform.forward * 2;

		int groundMask =
			1 << LayerMask.NameToLayer("Ground") |
			1 << LayerMask.NameToLayer("PassThrough") |
			1 << LayerMask.NameToLayer("Breakable");
		RaycastHit hit;

		if (!Physics.Raycast(rayPosition + adjustment, -m_controller.transform.up, out hit, rayDistance, groundMask))
			isGround = false;

		return isGround;
	}

	public override void CalculateVelocityAndHeading(ref Vector3 velocity, ref Vector3 heading)
	{
		float forwardSpeed = CommonMovementController.GetForwardSpeed(m_controller);

		// Only backward motion is cancelled over a drop; forward motion is never blocked here.
		if (forwardSpeed < 0.0f && !IsGroundBehindEntity())
			forwardSpeed = 0.0f;

		Vector3 vel = m_controller.transform.forward * forwardSpeed;

		// This happens last; gravity should be added to the velocity for this movement type.
		base.CalculateVelocityAndHeading(ref velocity, ref heading);

		velocity = vel + velocity;
		heading = velocity.normalized;
	}
}
