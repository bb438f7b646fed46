/*
 * Moves the controller's object along a sine arc. Each UpdateBehaviour step advances x in
 * proportion to elapsed time, lifts y by Height times sin(pi*t), and turns the object to face
 * along the step it just took. The finish event fires once elapsed time reaches durationEnd.
 * CalculateVelocityAndHeading scales that facing by the controller's forward speed.
 */
using UnityEngine;
public class MovementParabola : MovementBehaviour 
{

	public float Height;
	public float durationEnd;
	public float durationCurrent;
	public GameObject goTarget;
	public Vector3 startPosition;
	public Vector3 lastPosition;
	public float distance;
    public override void OnEnterBehaviour(CommonMovementController controller)
    {		
		goTarget = controller.gameObject;
		startPosition = goTarget.transform.position;
		lastPosition = startPosition ;
		durationCurrent = 0 ;
		base.OnEnterBehaviour( controller );

    }

	public override void UpdateBehaviour (){
		durationCurrent += Time.deltaTime ;
		// t is the fraction of durationEnd elapsed: at t=0.5, sin(90°)=1 puts y at
		// startPosition.y+Height, and at t=1 y is back at the start height.
		float t = durationCurrent / durationEnd ;
		Vector3 tempPosition = goTarget.transform.position ;
		tempPosition.x = startPosition.x + distance * t ;
		float angle = 180.0f * t ;
		float radian = Mathf.Sin (Mathf.PI / 180f * angle);
		float result = radian * Height ;
		tempPosition.y = startPosition.y + result;
		goTarget.transform.position = tempPosition ;

		// Facing comes from this frame's displacement, so lastPosition is updated only after it is
		// used.
		goTarget.transform.forward = goTarget.transform.position - lastPosition ;
		lastPosition = goTarget.transform.position ;
		if(durationCurrent >= durationEnd){
			OnBehaviourFinish.Invoke ();
		}
	}


    public override void CalculateVelocityAndHeading (ref Vector3 velocity, ref Vector3 heading)
    {
		velocity = goTarget.transform.forward * CommonMovementController.GetForwardSpeed(m_controller);
		heading = velocity.normalized;
    }
}
