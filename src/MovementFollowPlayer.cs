/*
 * Keeps an entity at a fixed horizontal offset from the main player while the player is driven by
 * a MovementForce, and ends when that push stops or their heights differ by more than one unit.
 * The stepback animation input is set on enter and cleared on exit.
 */
using UnityEngine;

public class MovementFollowPlayer : MovementGravity
{
	const float inFrontOffset = 2.0f;
	const float heightDifference = 1.0f;

	private AnimationController ac;

	Vector3 relativePosition = Vector3.zero;

	public override void OnEnterBehaviour(CommonMovementController controller)
	{
		base.OnEnterBehaviour(controller);

		if (Singleton<LevelManager>.Instance.MainPlayer != null)
		{
			MovementController playerMovementController = Singleton<LevelManager>.Instance.MainPlayer.movementController;
			Vector3 relativeEnemyPosition = controller.transform.position - playerMovementController.transform.position;
			relativeEnemyPosition.y = 0;
			// An entity behind the player is placed 2 units ahead of it; otherwise it keeps its
			// current flat offset, so one standing 3 units to the side stays there.
			if (Vector3.Dot(relativeEnemyPosition.normalized, playerMovementController.transform.forward) < 0)
			{
				relativePosition = playerMovementController.transform.forward * inFrontOffset;
			}
			else
			{
				relativePosition = relativeEnemyPosition;
			}

			ac = controller.gameObject.GetComponent<AnimationController>();

			if (ac != null)
			{
				ac.ForceInput<bool>("stepback", true);
			}
		}
	}

	public override void CalculateVelocityAndHeading(ref Vector3 velocity, ref Vector3 heading)
	{
		base.CalculateVelocityAndHeading(ref velocity, ref heading);

		if (Singleton<LevelManager>.Instance.MainPlayer != null)
		{
			MovementController mainCharacterMovementController = Singleton<LevelManager>.Instance.MainPlayer.movementController;
			MovementController myMovementController = m_controller as MovementController;

			Vector3 relativePlayerPosition = myMovementController.transform.position - mainCharacterMovementController.transform.position;
			MovementForce forceMovementScript = mainCharacterMovementController.GetMovementBehaviour<MovementForce>();
			if (!mainCharacterMovementController.IsCurrentMovementBehaviour<MovementForce>() || Mathf.Abs(relativePlayerPosition.y) > heightDifference)
			{
				OnBehaviourFinish();
			}
			else
			{
				relativePlayerPosition.y = 0;
				// Velocity is the offset error plus the player's push speed along the player's
				// forward axis, and it replaces the gravity result from the base call; a wanted
				// offset (0,0,2) and an actual offset (0,0,1) add (0,0,1).
				Vector3 toRelative = relativePosition - relativePlayerPosition;
				float speed = forceMovementScript.speed;
				velocity = toRelative + mainCharacterMovementController.transform.forward * speed;
				heading = velocity.normalized;
			}
		}
	}

	public override void OnExitBehaviour()
	{
		base.OnExitBehaviour();

		// Only an AnimationController found on enter is reset, which undoes the stepback input.
		if (ac != null)
		{
			ac.ForceInput<bool>("stepback", false);
		}
	}
}
