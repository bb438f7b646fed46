using UnityEngine;

public class MovementGravity : MovementBehaviour {

	protected float m_fallTimer = 0f;
	public override void OnEnterBehaviour(CommonMovementController controller) {
		base.OnEnterBehaviour( controller );

		m_fallTimer = 0f;
	}

	public override void CalculateVelocityAndHeading(ref Vector3 velocity, ref Vector3 heading) {
		// Quản lý trạng thái rơi sao cho hoạt ảnh trong trạng thái rơi là hợp lý
		MovementController realController = (MovementController)m_controller;
		// Grounded and not sliding pins the timer at 0.33, so a fall always starts from that much
		// built-up speed rather than zero.
		if (m_controller.IsGrounded && !realController.IsSliding) {
			m_fallTimer = 0.33f;
		} else {
			m_fallTimer += Time.deltaTime;
			if (realController.IsSliding) {
				// Sliding keeps the timer pinned at 0.33 as well, so falling speed does not build
				// while sliding.
				m_fallTimer = 0.33f;
			}
		}

		// Xử lý trọng lực
		float realGravity = m_controller.m_gravity;
		// Speed grows linearly with the timer: gravity 10 after one second airborne from 0.33
		// gives 13.3 along the gravity direction.
		velocity = -m_controller.m_gravityDirection * (0 - realGravity * m_fallTimer);
		if (velocity.magnitude > 0) {
			heading = velocity.normalized;
		}
	}
}
