/*
 * Drives a jump. An initial upward speed sized from the jump height decays under gravity, and an
 * optional held-jump pack adds lift up to tuned limits. A ceiling ray cuts rising motion, and the
 * behaviour ends on reaching the ground while descending. Tuning comes from the last lob settings
 * entry, run with the tuning context.
 */
using UnityEngine;
using System.Collections.Generic;

public class MovementLob : MovementBehaviour
{
	public List<Rules.MovementLobTuning> m_lobSettings = new List<Rules.MovementLobTuning>();
	public float m_jumpHeight;

	protected Vector3 m_ceilingPosition = new Vector3(0f, float.MaxValue, 0f);
	protected Vector3 m_groundPosition = Vector3.zero;

	public string m_tuningContext;

	private float m_initialJumpSpeed;
	private float m_jumpSpeed;
	public bool startedDescent;
	public bool hitInitialJumpHeight;

	private float jumpPackBoost;
	public float originalHeight;

	public Rules.MovementLobTuning GetBestLobSettings()
	{
		// Takes the last entry; an empty list throws.
		return m_lobSettings[m_lobSettings.Count - 1];
	}

	public float JumpSpeed(float height)
	{
		// Gives the speed needed to rise the given height under gravity, v = sqrt(2gh); gravity 20
		// and height 5 give about 14.1.
		return Mathf.Sqrt(2.0f * m_controller.m_gravity * height);
	}

	public override void OnEnterBehaviour(CommonMovementController controller)
	{
		base.OnEnterBehaviour(controller);

		m_ceilingPosition = new Vector3(0, float.MaxValue, 0);
		m_initialJumpSpeed = JumpSpeed(m_jumpHeight);
		m_jumpSpeed = m_initialJumpSpeed;

		originalHeight = m_controller.transform.position.y;
		startedDescent = false;
		hitInitialJumpHeight = false;
		jumpPackBoostAllowed = true;
	}

	protected void UpdateCeilingCollision()
	{
		const int rayDistance = 3;
		Vector3 adjustment = new Vector3(0.0f, 1.2f, 0.0f);
		Vector3 rayPosition = m_controller.transform.position + adjustment;

		int groundMask =
			1 << LayerMask.NameToLayer("Ground") |
			1 << LayerMask.NameToLayer("PassThrough") |
			1 << LayerMask.NameToLayer("Breakable");
		RaycastHit hit;

		// Casts 3 units against gravity from 1.2 above the entity; with no hit, the ceiling
		// becomes float.MaxValue so the ceiling clamp cannot fire.
		if (Physics.Raycast(rayPosition, -m_controller.m_gravityDirection, out hit, rayDistance, groundMask))
		{
			m_ceilingPosition = hit.point;
		}
		else
		{
			m_ceilingPosition = new Vector3(0, float.MaxValue, 0);
		}
	}

	protected void UpdateGroundCollision()
	{
		MovementController controller = m_controller as MovementController;
		if (controller != null && controller.m_groundCast != null)
		{
			m_groundPosition = controller.m_groundCast.Value;
		}
		else
		{
			// float.MinValue keeps the landing check from firing when no ground cast exists.
			m_groundPosition.y = float.MinValue;
		}
	}

	private void UpdateJumpPack(Rules.MovementLobTuning.MovementLob movementLobSettings, float deltaTime)
	{
		// If the scene's character can jump again in mid-air, this "pack" is used for this; otherwise, it is skipped this jumping behavior.
		if (movementLobSettings.jumpPackEnable)
		{
			MovementController jumpController = m_controller as MovementController;

			// Once jump is released the boost stays off for the rest of this lob; within a lob,
			// only OnEnterBehaviour turns it back on.
			if (!jumpController.jumpPressed)
				jumpPackBoostAllowed = false;

			if (m_jumpSpeed > 0 && jumpPackBoostAllowed)
			{
				// Increment the jump pack boost by tuning data.
				jumpPackBoost += movementLobSettings.jumpPackAcceleration * deltaTime;

				if (jumpPackBoost > movementLobSettings.jumpPackMaxVelocity)
				{
					jumpPackBoost = movementLobSettings.jumpPackMaxVelocity;
				}

				float point2 = m_controller.transform.position.y;

				// Get the relative height of the jump; it is possible that the point of this call is immediately in mid-air, where the ground is lower.
				float deltaHeight = point2 - originalHeight;

				if (deltaHeight > movementLobSettings.jumpPackMaxHeightCutoff)
				{
					// It is possible the player reaching the peak of this jump
					if (deltaHeight >= movementLobSettings.jumpPackMaxHeight)
					{
						jumpPackBoost = 0;
					}
					else
					{
						// Fades the boost cap linearly between the cutoff and the max height; a
						// cutoff of 2, a max of 4 and a rise of 3 give a factor of 0.5, which is
						// half the max velocity.
						float factor = 1.0f - (deltaHeight - movementLobSettings.jumpPackMaxHeightCutoff) / (movementLobSettings.jumpPackMaxHeight - movementLobSettings.jumpPackMaxHeightCutoff);
						jumpPackBoost = Mathf.Min(jumpPackBoost, movementLobSettings.jumpPackMaxVelocity * factor);
					}
				}
			}
			else
			{
				jumpPackBoost = 0;
			}
		}
	}

	bool jumpPackBoostAllowed = true;

	public override void CalculateVelocityAndHeading(ref Vector3 velocity, ref Vector3 heading)
	{
		// Caps the step at 0.1 s so a long frame cannot move the entity far in one step.
		float deltaTime = Mathf.Min(Time.deltaTime, 0.1f);
		Rules.MovementLobTuning.MovementLob movementLobSettings;
		List<Rules.MovementLobTuning.LobSequenceData> lobSequenceData;
		GetBestLobSettings().Execute(m_tuningContext, out movementLobSettings, out lobSequenceData);
		UpdateJumpPack(movementLobSettings, deltaTime);

		UpdateGroundCollision();
		float acceleration = m_controller.m_gravity * deltaTime;

		// initial jump force
		m_initialJumpSpeed -= acceleration;

		// Rising past the jump height ends the initial impulse once, which leaves later lift to
		// the jump pack.
		if (m_jumpHeight < m_controller.transform.position.y - originalHeight && !hitInitialJumpHeight)
		{
			// This will set the initial jump speed to 0 as soon as initial jump rises above the original jump height.
			m_initialJumpSpeed = 0;
			hitInitialJumpHeight = true;
		}

		// boosting restrictions
		if (m_initialJumpSpeed < -acceleration)
		{
			m_jumpSpeed -= acceleration;
			m_jumpSpeed += jumpPackBoost * deltaTime;
		}
		else
		{
			m_jumpSpeed = m_initialJumpSpeed + jumpPackBoost * deltaTime;
		}

		// Reaching a speed cap also marks descent and blocks further boost; the pack limit applies
		// after the initial height is reached, and the jump limit before.
		if (hitInitialJumpHeight)
		{
			if (m_jumpSpeed >= movementLobSettings.jumpPackMaxSpeedCutOff)
			{
				m_jumpSpeed = movementLobSettings.jumpPackMaxSpeedCutOff;
				jumpPackBoostAllowed = false;
				startedDescent = true;
			}
		}
		else
		{
			if (m_jumpSpeed >= movementLobSettings.jumpMaxSpeedCutOff)
			{
				m_jumpSpeed = movementLobSettings.jumpMaxSpeedCutOff;
				jumpPackBoostAllowed = false;
				startedDescent = true;
			}
		}

		float forwardSpeed = CommonMovementController.GetForwardSpeed(m_controller);
		MovementController mController = m_controller as MovementController;
		// Forward motion is dropped in scenes that cannot move relative to the camera framing.
		if (!mController.CanMoveRelativeToCameraFraming())
		{
			forwardSpeed = 0;
		}

		Vector3 upVelocity = new Vector3(0.0f, m_jumpSpeed, 0.0f);
		Vector3 testVelocity = m_controller.transform.position + (upVelocity + m_controller.transform.forward * forwardSpeed) * deltaTime;
		// clamp to ceiling

		if (m_jumpSpeed > 0)
		{
			UpdateCeilingCollision();

			// The projected next position is checked; within 3 units of the ceiling, all upward
			// speed and boost are zeroed and descent starts.
			if (testVelocity.y + 3 > m_ceilingPosition.y)
			{
				// Neutralize upward force.
				m_jumpSpeed = 0;
				jumpPackBoost = 0;
				m_initialJumpSpeed = 0;
				jumpPackBoostAllowed = false;
				startedDescent = true;
			}

		}
		else if (!startedDescent)
		{
			startedDescent = true;
			// Fires the hover event once, on the first step where the jump speed is no longer
			// positive.
			m_controller.GetEntityController().OnEvent(m_controller.GetEntityController().OnHover, null);
		}

		//start descent
		if (startedDescent)
		{
			// Lands when the projected height reaches 0.1 above the ground, which finishes the
			// behaviour.
			if (testVelocity.y <= m_groundPosition.y + 0.1f)
			{
				m_jumpSpeed = 0;
				OnBehaviourFinish();
			}
		}

		if (!startedDescent)
		{
			upVelocity = new Vector3(0.0f, m_jumpSpeed, 0.0f);
		}
		else
		{
			// Descent falls 1.6 times faster than the computed speed, and forward motion is scaled
			// by 1.15 in every phase.
			upVelocity = new Vector3(0.0f, m_jumpSpeed * 1.6f, 0.0f);

		}
		velocity = upVelocity + m_controller.transform.forward * forwardSpeed * 1.15f;

		base.UpdateBehaviour();
	}

	public override void OnExitBehaviour()
	{
		MovementController mController = m_controller as MovementController;

		mController.ForceDirectionVector();

		base.OnExitBehaviour();
	}

	public override void CleanUp()
	{
		base.CleanUp();
	}
}
