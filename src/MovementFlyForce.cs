using UnityEngine;

public class MovementFlyForce : MovementLob
{
	public Vector3 direction;
	public float speed = 10.0f;

	public override void OnEnterBehaviour(CommonMovementController controller)
	{
		base.OnEnterBehaviour(controller);
		m_controller.GetEntityController().OnEvent(m_controller.GetEntityController().OnHover, null);
	}

	/// <summary>
	/// This override replaces the lob arc entirely: the entity keeps flying until it comes within
	/// 0.3 units above the ground, and then reports that it has landed.
	/// </summary>
	public override void UpdateBehaviour()
	{
		UpdateGroundCollision();
		m_activeTimer += Time.deltaTime;

		if (m_controller.transform.position.y <= m_groundPosition.y + 0.3f)
		{
			OnBehaviourFinish();
			m_controller.GetEntityController().OnEvent(m_controller.GetEntityController().OnGrounded, null);
		}
	}

	public override void CalculateVelocityAndHeading(ref Vector3 velocity, ref Vector3 heading)
	{
		// Any velocity already passed in is kept and the push is added on top. No gravity is
		// applied in this behaviour.
		Vector3 vel = direction * speed;
		MovementController movementController = m_controller as MovementController;

		// In scenes where the forward movement is relative to the camera; we don't want these pickups to fly
		// left or right; because the only way to "find" them is by running forwards.
		if (!movementController.CanMoveRelativeToCameraFraming())
			vel.x = 0.0f;

		velocity = vel + velocity;
		heading = velocity.normalized;
	}
}
