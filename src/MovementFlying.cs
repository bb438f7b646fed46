/*
 * Moves a hovering entity forward at the controller's forward speed while steering its height
 * toward a sine-wave bob above the last known ground point, with a random step along the wave each
 * frame.
 */
using UnityEngine;

public class MovementFlying : MovementBehaviour
{
	public Rules.MovementHover hoverBehavior;

	private float m_SinWavePosition = 0.0f;		// Current position along the Sin Wave (in degrees)

	private float m_lastGroundHit = 0.0f;

	private float m_StepSizeMin = 1.0f;

	public override void OnEnterBehaviour(CommonMovementController controller)
	{
		base.OnEnterBehaviour(controller);
		m_SinWavePosition = 0.0f;
	}

	public override void CalculateVelocityAndHeading(ref Vector3 velocity, ref Vector3 heading)
	{
		MovementController controller = m_controller as MovementController;
		Vector3 hoverVelocityHeightOffset = Vector3.zero;

		if (controller != null && hoverBehavior != null)
		{
			// Without a ground hit this frame, the previous ground height is kept.
			if (controller.GroundHit != null)
				m_lastGroundHit = controller.GroundHit.Value.y;

			// Bob up and down.
			hoverVelocityHeightOffset.y = m_lastGroundHit + hoverBehavior.groundHeightOffset;
			// The constant converts degrees to radians; sine plus one ranges from 0 to 2, so the
			// bob spans 0 to twice the amplitude above the ground offset.
			hoverVelocityHeightOffset += (Mathf.Sin((0.01745329252f) * m_SinWavePosition) + 1.0f) * hoverBehavior.amplitude * m_controller.transform.up;
			// Turns the target height into a vertical velocity equal to the remaining gap.
			hoverVelocityHeightOffset.y = hoverVelocityHeightOffset.y - m_controller.transform.position.y;
			m_SinWavePosition += Random.Range(m_StepSizeMin, hoverBehavior.noise) * hoverBehavior.speed * Time.deltaTime;
		}

		float forwardSpeed = CommonMovementController.GetForwardSpeed(m_controller);

		Vector3 forwardVelocity = m_controller.transform.forward * forwardSpeed;

		velocity = forwardVelocity + hoverVelocityHeightOffset + velocity;
		heading = velocity.normalized;
	}
}
