using UnityEngine;

/// <summary>
/// Pushes an entity along a set direction at a set speed with gravity added, and ends once the
/// behaviour has been active for the set duration.
/// </summary>
public class MovementForce : MovementGravity
{
	public Vector3 direction;
	public float speed = 1.0f;
	public float duration = 1f;

	public override void UpdateBehaviour()
	{
		base.UpdateBehaviour();

		if (m_activeTimer >= duration)
			OnBehaviourFinish();
	}

	public override void CalculateVelocityAndHeading(ref Vector3 velocity, ref Vector3 heading)
	{
		Vector3 vel = Vector3.zero;

		MovementController characterMovement = m_controller as MovementController;

		// The push is dropped while the entity sits at either screen edge, which leaves only
		// gravity.
		if (!Utilities.WorldObjectHelpers.IsOnLeftEdgeOfScreen(characterMovement.gameObject.transform.position) && !Utilities.WorldObjectHelpers.IsOnRightEdgeOfScreen(characterMovement.gameObject.transform.position))
			vel = direction * speed;

		// This happens last; gravity should be added to the velocity for this movement type.
		base.CalculateVelocityAndHeading(ref velocity, ref heading);

		velocity = vel + velocity;
		heading = velocity.normalized;
	}
}
