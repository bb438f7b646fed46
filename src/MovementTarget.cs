using UnityEngine;

public class MovementTarget : MovementGravity {

	public Transform m_target;
	public Vector3 m_initialForward = Vector3.zero;
	public float m_closingDistance = 1;
	private float m_initialDistance;
	private float m_initialDistanceSqr;
	private float m_closingDistanceSqr = 1;

	public override void OnEnterBehaviour(CommonMovementController controller) {
		base.OnEnterBehaviour( controller );

		m_initialForward = m_controller.transform.forward;

		m_closingDistanceSqr = m_closingDistance * m_closingDistance;

		// The give-up radius is three times the starting distance: a target 4 away ends the
		// behaviour once it is more than 12 away.
		m_initialDistance = (m_target.transform.position - m_controller.transform.position).magnitude * 3;
		m_initialDistanceSqr = m_initialDistance * m_initialDistance;
	}

	public override void CalculateVelocityAndHeading(ref Vector3 velocity, ref Vector3 heading) {
		Vector3 moveSpeedVector = Vector3.zero;

		// A lost target ends the behaviour, but gravity below still applies for this frame.
		if (m_target == null) {
			OnBehaviourFinish();
		} else {
			//! Tính toán xử lý di chuyển tới target
			Vector3 distance = m_target.transform.position - m_controller.transform.position;
			Vector3 distanceForward = distance.normalized;

			//! Kiểm tra xem đã tới gần target trong một khoảng nhỏ chưa
			if (distance.sqrMagnitude < m_closingDistanceSqr) {
				// Nếu hơn đã đủ gần thì không cần di chuyển nữa
			} else {
				//! Nếu vượt quá giá trị x3 lần thì không cần xử lý tiếp nữa
				if (distance.sqrMagnitude > m_initialDistanceSqr) {
					// Nếu hơn đã xa quá xa thì không cần nữa
					OnBehaviourFinish();
					// Returns without touching velocity or heading, so the values passed in stay
					// for this frame.
					return;
				}

				// Inside the closing distance no horizontal speed is added and only gravity moves
				// the character, though it still turns to face the target.
				moveSpeedVector = distanceForward * CommonMovementController.GetForwardSpeed(m_controller);
			}

			//! Xoay player theo target
			m_controller.transform.LookAt(m_controller.transform.position + distanceForward);
		}

		//! Sử dụng vận tốc di chuyển để quan sát vector hướng và vector tốc độ
		base.CalculateVelocityAndHeading(ref velocity, ref heading);

		velocity = moveSpeedVector + velocity;

		heading = velocity.normalized;
	}

	public override void OnExitBehaviour() {
		base.OnExitBehaviour();
		// Restores the facing captured on entry, keeping the current up vector.
		m_controller.transform.LookAt(m_controller.transform.position + m_initialForward, m_controller.transform.up);
	}
}
