/*
 * Drives one camera from one CameraPolicy, producing a position, Euler rotation and field of view
 * for each frame. The constructor picks the target transform: for ANIMATED policies it is the main
 * player's scene-node animated camera, whose Animation it starts; for other policies it is the
 * given target object. GetPerfectFraming returns the ideal frame for the policy type.
 * GetPolicyPlayingNextFrame returns the frame to play now, and for FOLLOW that frame moves
 * gradually under spring rules. Most framing paths store their result through
 * SaveCurrentCameraData, so the next spring step starts from it. The orbit path and the real-time
 * follow path share m_lastTime as their clock.
 */
using System;

using UnityEngine;
using Rules;

[Serializable]
public class SingleCameraPolicyManager
{
	public CameraPolicy m_CameraPolicy;
	/// <summary>
	/// Set from the policy's blendInTime in the constructor; nothing in this class changes it
	/// afterwards.
	/// </summary>
	public float RemainingBlendTime;
	
	/// <summary>
	/// A negative value means no time sample has been taken yet. The first orbit or real-time
	/// follow step therefore gets a zero delta.
	/// </summary>
	private float m_lastTime = -1; //For calculating delat time outside of Updates.
	
	private Camera m_CamRef;
	private Camera m_RelativeCamRef;
	
	/// <summary>
	/// The last saved frame (this field, the rotation and the FOV below). The FOLLOW spring step
	/// starts from it rather than from the camera's transform.
	/// </summary>
	private Vector3 m_CurrentCamPos;
	private Vector3 m_CurrentCamRot;
	private float m_CurrentFOV;
	private GameObject m_Target;
	private Transform m_TargetTransform;
	private float m_TargetLastDepth;
	/// <summary>
	/// Yaw catch-up speed. It grows while the camera is off its target yaw and decays once within
	/// tolerance, and it is kept in [0, rotationMatchMaxSpeed].
	/// </summary>
	private float m_RotationVelocity;
	/// <summary>
	/// Scaled by pixelWidth/1024 before use, so a screen 2048 pixels wide gets a 4 pixel dead band.
	/// </summary>
	private const float m_pixelTollerance = 2.0f;
	/// <summary>
	/// Also used in degrees, as the yaw tolerance in the follow spring.
	/// </summary>
	private const float m_worldCoordTollerance = 0.01f;
	
	private float m_orbitDelay;
	private float m_orbitAngle;
	
	public GameObject m_cameraRegion;

	public SingleCameraPolicyManager(CameraPolicy policy, Camera cam, GameObject go_Target)
	{
		m_CameraPolicy = policy;
		RemainingBlendTime = policy.blendInTime;
		m_CamRef = cam;

		//Find the camera if relative camera is enabled.
		GameObject go_relativeCam = GameObject.Find(policy.sceneCamera);
		// When sceneCamera names an object in the scene, FIXED framing copies that camera's pose
		// instead of the last saved one.
		m_RelativeCamRef = go_relativeCam != null ? go_relativeCam.GetComponent<Camera>() : null;

		m_CurrentCamPos = cam.transform.position;
		m_CurrentCamRot = cam.transform.eulerAngles;
		m_CurrentFOV = cam.fieldOfView;
		m_Target = go_Target;

		// If the level manager, the player, the scene node or its animated camera is missing,
		// m_TargetTransform stays null. GetCameraFrameFromAnimation then returns without writing
		// anything.
		if(m_CameraPolicy.policyType == CameraPolicyType.ANIMATED){
			if(Singleton<LevelManager>.Instance != null && 
			   Singleton<LevelManager>.Instance.MainPlayer != null){
				MovementController movementController = Singleton<LevelManager>.Instance.MainPlayer.movementController;
				if(movementController.m_sceneNode != null && movementController.m_sceneNode.AnimatedCamera != null){
					m_TargetTransform = movementController.m_sceneNode.AnimatedCamera.transform;
					if(movementController.m_sceneNode.AnimatedCamera.GetComponent<Animation>() != null){
						movementController.m_sceneNode.AnimatedCamera.GetComponent<Animation>().Play();
					}else{
					}
				}else{
				}
			}else{}
		}else if(go_Target != null){
			m_TargetTransform = go_Target.transform;	
		}
		m_RotationVelocity = 0.0f;
	}
	
	public CameraPolicy CameraPolicy
	{
		get { return m_CameraPolicy; }
	}
	
	
	public Vector3 CurrentCamPos
	{
		get { return m_CurrentCamPos; }
		set { m_CurrentCamPos = value; }
	}
	public Vector3 CurrentCamRot
	{
		get { return m_CurrentCamRot; }
		set { m_CurrentCamRot = value; }
	}
	
	public float CurrentFOV
	{
		get { return m_CurrentFOV; }
		set { m_CurrentFOV = value; }
	}
	
	public GameObject Target
	{
		get { return m_Target; }
	}
	
	public float OrbitDelay
	{
		get { return m_orbitDelay; }
		set { m_orbitDelay = value; }
	}
	
	public float AspectRatioCorrection
	{
		get
		{
			// Landscape ratios are clamped to 1 and then divided by 16:9. At 1920x1080 the result
			// is 1/1.778 = 0.5625; in portrait at 1080x1920 it is 0.5625/1.778 ≈ 0.316, so follow
			// distances shrink further.
			float aspectRatio = (float)Screen.width/Screen.height;
			if(aspectRatio > 1)
				aspectRatio = 1;
			
			float wideScreen = 16.0f/9.0f;
			float targetAspectRatio = aspectRatio/wideScreen;
			return targetAspectRatio;
		}
	}
	
	public float GetFollowDepth(FollowCamParams followParams)
	{
		// Midpoint of the distance range, scaled by the aspect correction. For example, min 4 and
		// max 8 give 6 * 0.5625 = 3.375 on a landscape screen.
		float depth = (followParams.distanceFromTargetMin + followParams.distanceFromTargetMax) * 0.5f;
		return depth * AspectRatioCorrection;
	}
	
	public float GetFollowDepthMin(FollowCamParams followParams)
	{
		return followParams.distanceFromTargetMin * AspectRatioCorrection;
	}
	
	public float GetFollowDepthMax(FollowCamParams followParams)
	{
		return followParams.distanceFromTargetMax * AspectRatioCorrection;
	}
	
	public Vector3 GetTargetPosition(CameraPolicy policy)
	{
		// Needs m_TargetTransform to be set. The offsets are added along world axes, not rotated
		// with the target.
		Vector3 targetPos = m_TargetTransform.position;
		targetPos.x += policy.targetOffsetX;
		targetPos.y += policy.targetOffsetY;
		targetPos.z += policy.targetOffsetZ;	
		return targetPos;
	}
	
	private void SaveCurrentCameraData(Vector3 CurrentCamPos, Vector3 CurrentCamRot, float FOV, Transform Target, float targetDepth)
	{
		m_CurrentCamPos = CurrentCamPos;
		m_CurrentCamRot = CurrentCamRot;
		m_CurrentFOV = FOV;
		m_TargetLastDepth = targetDepth;
	}
	
	//Get the perfect frame for the current camera policy (no transition)
	public void GetPerfectFraming(ref Vector3 nextCamPosition, ref Vector3 nextCamRotation, ref float FOV)
	{
		// A policy type outside the four handled ones leaves all three refs as the caller passed
		// them.
		if(m_CameraPolicy.policyType == CameraPolicyType.ANIMATED)
		{
			GetCameraFrameFromAnimation(ref nextCamPosition, ref nextCamRotation, ref FOV);
		}
		else if(m_CameraPolicy.policyType == CameraPolicyType.FOLLOW)
		{
			GetPerfectFramingSpring(ref nextCamPosition, ref nextCamRotation, ref FOV);
		}
		else if(m_CameraPolicy.policyType == CameraPolicyType.FIXED)
		{
			GetPerfectFramingFixed(ref nextCamPosition, ref nextCamRotation, ref FOV);
		}
		else if(m_CameraPolicy.policyType == CameraPolicyType.ORBIT)
		{
			GetPerfectFramingOrbit(ref nextCamPosition, ref nextCamRotation, ref FOV);
		}
		else
		{
		}
	}
	
	//Taking into account the springs, where will be the next frame
	public void GetPolicyPlayingNextFrame(ref Vector3 nextCamPosition, ref Vector3 nextCamRotation, ref float FOV)
	{
		if(m_CameraPolicy.policyType == CameraPolicyType.ANIMATED)
		{
			GetCameraFrameFromAnimation(ref nextCamPosition, ref nextCamRotation, ref FOV);
		}
		else if(m_CameraPolicy.policyType == CameraPolicyType.FOLLOW)
		{
			// The spring step only moves position and rotation, so FOV comes straight from the
			// policy.
			GetNextFramingWithSpringConstraints(ref nextCamPosition, ref nextCamRotation);
			FOV = m_CameraPolicy.fieldOfView;
		}
		else if(m_CameraPolicy.policyType == CameraPolicyType.FIXED)
		{
			GetPerfectFramingFixed(ref nextCamPosition, ref nextCamRotation, ref FOV);
		}
		else if(m_CameraPolicy.policyType == CameraPolicyType.ORBIT)
		{
			GetPerfectFramingOrbit(ref nextCamPosition, ref nextCamRotation, ref FOV);
		}
		else
		{
		}
	}
	
	private void GetPerfectFramingFromFollowOffset(ref Vector3 nextCamPosition, ref Vector3 nextCamRotation, ref float FOV)
	{	
		nextCamPosition = Vector3.zero;
		nextCamRotation = Vector3.zero;
		FOV = m_CameraPolicy.fieldOfView;
		
		// With no target, the caller gets a zero position and rotation plus the policy FOV, and
		// nothing is saved.
		if(m_TargetTransform == null)
			return;
		
		//Init 
		FollowCamParams followParams = m_CameraPolicy.followParams;
		// The camera sits on the target's facing side (rotated by rotationFromTargetFacing), and
		// the extra 180 degrees turns it to look back at the target.
		nextCamRotation.y=m_TargetTransform.eulerAngles.y + followParams.rotationFromTargetFacing + 180.0f;
		
		
		Vector3 front = m_TargetTransform.forward;
		if(followParams.ignoreTargetRotation)
		{
			// Ignoring the target's rotation uses a fixed world frame: the front becomes +X, and
			// the yaw of -90 plus the offset looks back along -X toward the target.
			nextCamRotation.y = followParams.rotationFromTargetFacing - 90.0f;
			front = Vector3.right;
		}
		
		
		//Pitch & distance are now calculated with angles, they're countervariable. The symbol between the var
		//defines this
			float pitch = (followParams.pitchMin + followParams.pitchMax) /2.0f;
			nextCamRotation.x = pitch;
			
			float distance = GetFollowDepth(followParams);
			// The follow distance is the hypotenuse. Height is its vertical leg and
			// reducedDistance its horizontal leg; for example, pitch 30 and distance 6 give height
			// 3 and horizontal ≈ 5.196.
			float height = Mathf.Sin(pitch*Mathf.Deg2Rad) * distance ;
			float reducedDistance = Mathf.Sqrt(Mathf.Pow(distance,2) - Mathf.Pow(height,2));

		
		//Height from target will always be the same (same up vector)
		Vector3 upVector = Vector3.up;
		Vector3 heightAdjust = upVector * height;
		
		//Find the new position of the camera
		Vector3 faceDirection = Quaternion.AngleAxis(followParams.rotationFromTargetFacing,Vector3.up) * front;
		Vector3 adjust = faceDirection * reducedDistance;
		
		//X and Z are set based on distance to target
		nextCamPosition = GetTargetPosition(m_CameraPolicy) + adjust + heightAdjust;
		
		//Find the required delta for the target to be at the given screen coordinates at the given depth
		float targetScreenPointY = m_CamRef.pixelHeight * ((followParams.percentFromScreenBottomMin + followParams.percentFromScreenBottomMax) / 2.0f / 100.0f);
		float targetScreenPointX = m_CamRef.pixelWidth * ((followParams.percentFromScreenLeftMin + followParams.percentFromScreenLeftMax) / 2.0f / 100.0f);
		
		Vector3 targetScreenCoordAtExactDepth = new Vector3(targetScreenPointX, targetScreenPointY, distance);
		Vector3 prettyCenterScreenCoordAtExactDepth = new Vector3(m_CamRef.pixelWidth/2, m_CamRef.pixelHeight/2 , distance);
		
		Vector3 targetWorldCoordAtExactDepth = m_CamRef.ScreenToWorldPoint(targetScreenCoordAtExactDepth);
		Vector3 prettyCenterWorldCoordAtExactDepth = m_CamRef.ScreenToWorldPoint(prettyCenterScreenCoordAtExactDepth);

		

		// This is the world offset between the screen centre and the desired point at the target's
		// depth, measured with the camera's current pose. Moving the camera by it places the
		// target at the desired point instead of the centre.
		Vector3 delta = prettyCenterWorldCoordAtExactDepth - targetWorldCoordAtExactDepth;
		
		nextCamPosition = nextCamPosition + delta;
		
		SaveCurrentCameraData(nextCamPosition, nextCamRotation, FOV, m_TargetTransform, distance);		
	}
	
	private void GetPerfectFramingSpring(ref Vector3 nextCamPosition, ref Vector3 nextCamRotation, ref float FOV)
	{

		// Reuses the offset framing and then keeps only its direction to the target.
		GetPerfectFramingFromFollowOffset(ref nextCamPosition, ref nextCamRotation, ref FOV);
		
		FollowCamParams followParams = m_CameraPolicy.followParams;
		float depth = GetFollowDepth(followParams);
		
		//Calc the direction from the camera to the target
		Vector3 dir = GetTargetPosition(m_CameraPolicy) - nextCamPosition;
		dir.Normalize();
		// The centring shift can change the camera's distance, so the camera is placed again at
		// exactly the follow depth along the same direction.
		nextCamPosition = GetTargetPosition(m_CameraPolicy) - dir * depth;
		SaveCurrentCameraData(nextCamPosition, nextCamRotation, FOV, m_TargetTransform, depth);
	}
	
	
	
	private void GetPerfectFramingFixed(ref Vector3 nextCamPosition, ref Vector3 nextCamRotation, ref float FOV)
	{
		//Init
		Vector3 targetPos = GetTargetPosition(m_CameraPolicy);
		// Used when autoCenter is on but the target has no SkinnedMeshRenderer.
		float heightOffset = 1.0f;
		Vector3 dir = GetTargetPosition(m_CameraPolicy) - m_CamRef.transform.position;
		float currentDistance = dir.magnitude;
		
		//If autocenter calc, else use explicit height offset
		if(CameraPolicy.fixedParams.autoCenter)
		{
			SkinnedMeshRenderer skin = m_TargetTransform.GetComponentInChildren<SkinnedMeshRenderer>();
			if(skin != null)
			{
				// Half the mesh's vertical half-extent; a local extents.y of 0.9 gives a raise of
				// 0.45.
				heightOffset = skin.localBounds.extents.y * 0.5f;
			}
		}
		else
		{
			heightOffset = CameraPolicy.fixedParams.heightOffset;
		}
		targetPos.y += heightOffset;
		
		//Get the next position of the camera
		if(m_RelativeCamRef != null)
		{
			nextCamPosition = m_RelativeCamRef.transform.position;
			nextCamRotation = m_RelativeCamRef.transform.rotation.eulerAngles;
			FOV = m_RelativeCamRef.fieldOfView;
		}
		else{
			// Without a relative camera, the position and FOV come from the last saved frame,
			// while the rotation comes from the live camera transform.
			nextCamPosition = m_CurrentCamPos;
			nextCamRotation = m_CamRef.transform.rotation.eulerAngles;
			FOV = m_CurrentFOV;
		}
		// Tracking replaces the copied rotation with one that looks at the raised target point.
		// This path does not save its result.
		if(CameraPolicy.fixedParams.trackTarget)
		{
			Quaternion rotation = Quaternion.LookRotation(targetPos-nextCamPosition, Vector3.up);
			nextCamRotation = rotation.eulerAngles;
		}
		
	}
	
	private void GetPerfectFramingOrbit(ref Vector3 nextCamPosition, ref Vector3 nextCamRotation, ref float FOV)
	{
		//Update delta time clock
		float delta = 0;
		// The clock runs on real time, so orbiting is not affected by Time.timeScale.
		if(m_lastTime < 0)
		{
			m_lastTime = Time.realtimeSinceStartup;
			delta = 0;
		}else{
			delta = Time.realtimeSinceStartup - m_lastTime;
			m_lastTime = Time.realtimeSinceStartup;
		}
		
		//This is the pause at the beginning of each orbit
		if(m_orbitDelay > 0)
		{
			m_orbitDelay -= delta;
			//For now, resets the angle to 180 degree each delay period.
			m_orbitAngle = 180.0f;
			return;
		}
		
		Vector3 targetPos = m_TargetTransform.position;
		float heightOffset = 1.0f;
		
		//If autocenter calc, else use explicit height offset
		if(CameraPolicy.orbitParams.autoCenter)
		{
			SkinnedMeshRenderer skin = m_TargetTransform.GetComponentInChildren<SkinnedMeshRenderer>();
			if(skin != null)
			{
				heightOffset = skin.localBounds.extents.y * 0.5f;
			}
		}
		else
		{
			heightOffset = CameraPolicy.orbitParams.heightOffset;
		}
		targetPos.y += heightOffset;
		
		FOV = m_CurrentFOV;
		
		//Circling around the track targer
		float orbitSpeed = CameraPolicy.orbitParams.orbitSpeed;
		float orbitRadius = CameraPolicy.orbitParams.orbitDistance;
		
		// Speed is in degrees per second. From 180 at 30 deg/s, a 0.5 s step gives 195.
		m_orbitAngle = (m_orbitAngle + delta * orbitSpeed) % 360;
		// The angle is measured from +Z. At 180 degrees the camera sits orbitRadius along -Z from
		// the raised target point.
		nextCamPosition.x = (orbitRadius * Mathf.Sin(m_orbitAngle * Mathf.Deg2Rad)) + targetPos.x;
 		// Height is taken from the target's pivot, not from the raised point the camera looks at.
 		nextCamPosition.y = m_TargetTransform.position.y + CameraPolicy.orbitParams.orbitHeight;
		nextCamPosition.z = (orbitRadius * Mathf.Cos(m_orbitAngle * Mathf.Deg2Rad)) + targetPos.z;

		Quaternion rotation = Quaternion.LookRotation(targetPos-nextCamPosition, Vector3.up);
		nextCamRotation = rotation.eulerAngles;
	
		SaveCurrentCameraData(nextCamPosition, nextCamRotation, FOV, m_TargetTransform, orbitRadius);		
	}
	
	/// <summary>
	/// Maps an angle difference to the equivalent turn of at most 180 degrees. For example, 350 -
	/// 10 = 340 becomes -20, and -270 becomes 90. C# % keeps the sign of the left operand, so both
	/// signs must be handled.
	/// </summary>
	float GetSmallestRotation(float deltaAngle)
	{
		//Limit to 360
		deltaAngle %= 360.0f;
		
		//Translate the >180 angle in a <180 angle with the same target
		if(Mathf.Abs(deltaAngle) > 180.0f)
		{
			if(deltaAngle > 0)
				deltaAngle -= 360.0f;
			else
				deltaAngle += 360.0f;
		}
		
		return deltaAngle;
	}
	
	/// <summary>
	/// Remaps t so springs start only after startPct. With startPct 0.25, t 0.1 becomes 0, t 0.625
	/// becomes 0.5 and t 1 stays 1. Values of t above 1 grow further: t 2 becomes ≈ 2.33. With
	/// startPct ≥ 1, any t at or above it is left unchanged.
	/// </summary>
	private void GetPercentFromSpringStart(float startPct, ref float t)
	{
		if(startPct > 0.0f)
		{
			if(t < startPct)
				t = 0.0f;
			else if(startPct < 1.0f){
				float loss = 1.0f - startPct;
				t = (t-startPct) / loss;
			}
		}
		
	}
	
	//This is the most important method of the class, it calc the next position of the cam and saves it
	private void GetNextFramingWithSpringConstraints(ref Vector3 nextCamPosition, ref Vector3 nextCamRotation)
	{
		
		//Init data
		nextCamPosition = m_CurrentCamPos;
		// With no target, the saved frame is returned unchanged.
		nextCamRotation = m_CurrentCamRot;
		if(m_TargetTransform == null)
			return;
		
		FollowCamParams followParams = m_CameraPolicy.followParams;
		
		//Acceleration
		float delta = 0.0f;
		if(CameraPolicy.useRealTime == true)
		{
			if(m_lastTime < 0)
			{
				m_lastTime = Time.realtimeSinceStartup;
				delta = 0;
			}else{
				delta = Time.realtimeSinceStartup - m_lastTime;
				m_lastTime = Time.realtimeSinceStartup;
				// The step is capped at 0.1 s so one long frame cannot throw the springs far past
				// their goal.
				delta = Mathf.Min(delta, 0.1f);
			}
		}
		else
		{
			delta = Time.deltaTime;
			delta = Mathf.Min(delta, 0.1f);
		}
		
		//Screen data
		float minScreenWidth = m_CamRef.pixelWidth /2;
		float minScreenHeight = m_CamRef.pixelHeight /2;
		Vector3 targetPos = GetTargetPosition(m_CameraPolicy);
		
		//Target depth to the camera
		Vector3 targetDepth = targetPos - m_CamRef.transform.position;
		float currentDepth = targetDepth.magnitude;

		
		//Calculated rotation matching with movement ponderation
		float targetRotationY = (m_TargetTransform.eulerAngles.y + followParams.rotationFromTargetFacing + 180.0f) % 360;
		if(followParams.ignoreTargetRotation)
		{
			targetRotationY = followParams.rotationFromTargetFacing - 90.0f;
		}
		float currentRotation = m_CurrentCamRot.y;
		float delta_AngleWithTarget = GetSmallestRotation(targetRotationY - currentRotation);
		
		
		if(Mathf.Abs(delta_AngleWithTarget) >= m_worldCoordTollerance)
		{
			m_RotationVelocity += followParams.rotationMatchAcceleration * delta;
			m_RotationVelocity = Mathf.Clamp(m_RotationVelocity, 0.0f, followParams.rotationMatchMaxSpeed);
			// Each frame the yaw covers the share delta * velocity of the remaining gap. A 20
			// degree gap with delta 0.05 and velocity 4 turns 4 degrees.
			nextCamRotation.y += delta_AngleWithTarget * delta * m_RotationVelocity;
			nextCamRotation.y = nextCamRotation.y % 360.0f;
		}else{
			m_RotationVelocity -= followParams.rotationMatchAcceleration * delta;
			m_RotationVelocity = Mathf.Clamp(m_RotationVelocity, 0.0f, followParams.rotationMatchMaxSpeed);
		}
		
		//We apply the rotation from this frame to see how it affects the ss coords
		m_CamRef.gameObject.transform.eulerAngles = nextCamRotation;

		//Left & right
		Vector3 targetScreenCoord = m_CamRef.WorldToScreenPoint(targetPos);
		
		float tollerancePx = m_pixelTollerance * (m_CamRef.pixelWidth/1024.0f);
		float optimalScreenX = m_CamRef.pixelWidth * ((followParams.percentFromScreenLeftMin + followParams.percentFromScreenLeftMax) /2 / 100.0f);
		if(Mathf.Abs(targetScreenCoord.x - optimalScreenX) > tollerancePx)
		{
			float minScreenX = m_CamRef.pixelWidth * (followParams.percentFromScreenLeftMin / 100.0f);
			float maxScreenX = m_CamRef.pixelWidth * (followParams.percentFromScreenLeftMax / 100.0f);
			float delta_ss = Mathf.Abs(maxScreenX - minScreenX) * 0.5f;
			
			Vector3 lastCoord = new Vector3(targetScreenCoord.x , minScreenHeight, targetScreenCoord.z);
			Vector3 firstCoord = new Vector3(optimalScreenX , minScreenHeight , targetScreenCoord.z);
			
			// The first point projects the target's actual X and the second the optimal X, both on
			// the centre row at the target's depth. Their normalized difference is the world
			// direction that moves the target back toward the optimum.
			Vector3 firstWorldCoord = m_CamRef.ScreenToWorldPoint(lastCoord);
			Vector3 lastWorldCoord = m_CamRef.ScreenToWorldPoint(firstCoord);
			
			Vector3 deltaCheckVector = firstWorldCoord - lastWorldCoord;
			deltaCheckVector.Normalize();
			
			//Get the stiffness ponderation
			float stiffness = Mathf.Abs(targetScreenCoord.x - optimalScreenX)/delta_ss ;
			stiffness = Mathf.Clamp(stiffness,-10.0f,10.0f);
			bool toRight = targetScreenCoord.x > optimalScreenX ?  true : false;
			float startPct = toRight ? followParams.springStartRight : followParams.springStartLeft;
			GetPercentFromSpringStart(startPct, ref stiffness);
			
			// A target right of the optimum moves the camera toward it, which shifts the target
			// left on screen.
			nextCamPosition = nextCamPosition + deltaCheckVector * stiffness * followParams.springStiffnessHoriz * delta;
		}
			
			
		//Top & bottom
		float optimalScreenY = m_CamRef.pixelHeight * ((followParams.percentFromScreenBottomMin + followParams.percentFromScreenBottomMax) /2 / 100.0f);
		if(Mathf.Abs(targetScreenCoord.y - optimalScreenY) > tollerancePx)
		{
			float minScreenY = m_CamRef.pixelHeight * (followParams.percentFromScreenBottomMin / 100.0f);
			float maxScreenY = m_CamRef.pixelHeight * (followParams.percentFromScreenBottomMax / 100.0f);
			float delta_ss = Mathf.Abs(maxScreenY - minScreenY) * 0.5f;
			
			Vector3 lastCoord = new Vector3(minScreenWidth, targetScreenCoord.y, targetScreenCoord.z);
			Vector3 firstCoord = new Vector3(minScreenWidth, optimalScreenY , targetScreenCoord.z);
			
			Vector3 firstWorldCoord = m_CamRef.ScreenToWorldPoint(lastCoord);
			Vector3 lastWorldCoord = m_CamRef.ScreenToWorldPoint(firstCoord);
			
			Vector3 deltaCheckVector = firstWorldCoord - lastWorldCoord;
			deltaCheckVector.Normalize();
			
			//Get the stiffness ponderation
			float stiffness = Mathf.Abs(targetScreenCoord.y - optimalScreenY)/delta_ss ;
			stiffness = Mathf.Clamp(stiffness,-10.0f,10.0f);
			bool toTop = targetScreenCoord.y > optimalScreenY ?  true : false;
			float startPct = toTop ? followParams.springStartTop : followParams.springStartBot;
			GetPercentFromSpringStart(startPct, ref stiffness);
			
			//Take the corresponding stiffness for the top or the bottom
			float targetStiffness = toTop ? followParams.springStiffnessVert_Top : followParams.springStiffnessVert_Bot;
			
			nextCamPosition = nextCamPosition + deltaCheckVector * stiffness * targetStiffness * delta;
		}

		//Depth
		float optimalDepth = GetFollowDepth(followParams);
		
		if(followParams.useZDistance){
			// This uses only the world Z of the camera-to-target vector instead of its full
			// length.
			currentDepth = targetDepth.z;
		}
		
		if(Mathf.Abs(currentDepth - optimalDepth) > m_worldCoordTollerance)
		{
			Vector3 deltaCheckVector = targetDepth;
			deltaCheckVector.Normalize();
			
			// The error is divided by the depth range. With a current depth of 5, an optimum of
			// 3.375 and a range of 2.25 to 4.5, the result is 0.72, and a positive value pushes
			// the camera toward the target.
			float stiffness = (currentDepth - optimalDepth) / (GetFollowDepthMax(followParams) - GetFollowDepthMin(followParams));
			
			//Adjust the direction of the stiffness if the target is behind the camera
			float faceCheck = Vector3.Dot(m_CamRef.transform.forward, deltaCheckVector);
			// For a target behind the camera, moving along the vector would increase the error, so
			// the sign is flipped.
			if(faceCheck < 0)
			{
				stiffness *= -1;
			}
			
			stiffness = Mathf.Clamp(stiffness, -10.0f, 10.0f);
			
			if(followParams.useZDistance){
				Vector3 flat = deltaCheckVector;
				flat.y = 0.0f;
				flat.Normalize();
				
				float angle = Vector3.Angle(flat, new Vector3(0.0f, 0.0f, 1.0f));
				// In Z-distance mode the push is scaled by how closely the horizontal direction
				// follows +Z: at 60 degrees off, cos gives 0.5.
				float ponder = Mathf.Cos(Mathf.Deg2Rad * angle);
				
				stiffness *= ponder;
			}
			
			nextCamPosition = nextCamPosition + deltaCheckVector * stiffness * followParams.springStiffnessDepth * delta;
		}
		
		//Set pitch
		float targetPitch = GetPitchFromDepth(currentDepth, m_CameraPolicy);
		float delta_Pitch = targetPitch - nextCamRotation.x;
		if(Mathf.Abs(delta_Pitch) > 0.1f)
		{
			nextCamRotation.x += delta_Pitch * delta;
		}
		
		// The saved depth is the target's screen z, its distance along the camera's forward axis.
		SaveCurrentCameraData(nextCamPosition, nextCamRotation, m_CurrentFOV, m_TargetTransform, targetScreenCoord.z);
		
	}
	
	private float GetPitchFromDepth(float targetDepth, CameraPolicy cameraPolicy)
	{
		float angle = 0.0f;
		FollowCamParams followParams = m_CameraPolicy.followParams;
		
		if(targetDepth <= GetFollowDepthMin(followParams))
		{
			angle = followParams.pitchMin;
		}
		else if(targetDepth >= GetFollowDepthMax(followParams))
		{
			angle = followParams.pitchMax;	
		}else{
			// This is a linear blend between the pitch limits. With depths 2.25 to 4.5, pitches 10
			// to 40 and a depth of 3.375, the blend is 0.5, giving 25.
			float depthPct = (targetDepth - GetFollowDepthMin(followParams)) / (GetFollowDepthMax(followParams) - GetFollowDepthMin(followParams));
			angle = (followParams.pitchMax - followParams.pitchMin) * depthPct + followParams.pitchMin;
		}
		
		return angle;
		
	}
	
	private void GetCameraFrameFromAnimation(ref Vector3 nextCamPosition, ref Vector3 nextCamRotation, ref float FOV)
	{
		if(m_TargetTransform == null)
			return;
		// The pose comes from a fixed child path under the animated camera object. The FOV is read
		// as the absolute X of its CameraFOV child's local position.
		Transform deviceCameraTransform = m_TargetTransform.Find("WorldRoot1_joint/CamPosition");
		if(deviceCameraTransform != null)
		{
			nextCamPosition = deviceCameraTransform.position;
			nextCamRotation = deviceCameraTransform.eulerAngles;
			Transform FOV_t=deviceCameraTransform.Find("CameraFOV");
			if(FOV_t!=null){
				FOV=Mathf.Abs(FOV_t.localPosition.x);
			}
		}
		
		// Saved even when the child path is missing, in which case the incoming values are stored.
		SaveCurrentCameraData(nextCamPosition, nextCamRotation, FOV, m_TargetTransform, m_TargetLastDepth);
	}
}
