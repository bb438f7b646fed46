/*
 * Each frame moves this object toward a point height above and distance behind (or in front of)
 * the target, in the target's local space, and aims it at a point targetHeightOffset above the
 * target. Until a target is set, it adopts the main player's transform from LevelManager or skips
 * the frame.
 */
using UnityEngine;

public class SmoothFollow2 : MonoBehaviour
{
	public Transform target;
	public float distance = 1.8f;
	public float height = 2.0f;
	public float damping = 6.0f;
	public bool smoothRotation = true;
	public bool followBehind = true;
	public float rotationDamping = 10.0f;
	public float targetHeightOffset = 1.2f;
	
	private void Update()
	{
		if (target == null)
		{
            if (Singleton<LevelManager>.Instance.MainPlayer != null)
            {
                target = Singleton<LevelManager>.Instance.MainPlayer.go.transform;
            }
			// target not assigned
			if (target == null)
				return;
		}
		
		Vector3 wantedPosition;
		if (followBehind)
		{
			wantedPosition = target.TransformPoint(0, height, -distance);
		}
		else
		{
			wantedPosition = target.TransformPoint(0, height, distance);
		}

		// The object moves by the share deltaTime * damping of the gap; at 60 fps with damping 6
		// that is 0.1 per frame. Vector3.Lerp clamps the share, so a long frame snaps to the goal.
		transform.position = Vector3.Lerp(transform.position, wantedPosition, Time.deltaTime * damping);
		Vector3 targetPos = target.position;
		targetPos.y += targetHeightOffset;
		
		if (smoothRotation)
		{
			Quaternion wantedRotation = Quaternion.LookRotation(targetPos - transform.position, target.up);
			transform.rotation = Quaternion.Slerp(transform.rotation, wantedRotation, Time.deltaTime * rotationDamping);
		}
		else
		{
			transform.LookAt(targetPos, target.up);
		}
	}
}
