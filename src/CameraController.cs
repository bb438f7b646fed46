using UnityEngine;
using System.Collections.Generic;

using Rules;



/// <summary>
/// Drives the scene camera. It keeps a current camera policy, a stack of earlier policies to return
/// to, and a stack of gameplay event cameras that take priority over normal switching.
/// </summary>
public class CameraController : MonoBehaviour 
{
	// Constants
	private const float m_floatZero = 0.001f;

	Camera cam;
	/// <summary>
	/// Looked up lazily so callers that run before Start still get the component.
	/// </summary>
	public Camera camera
	{
		get
		{
			if( cam == null )
			{
				cam = this.GetComponent<Camera>( );
			}
			return cam;
		}
	}

	// This is the top right corner of the screen associated with the GAMEPLAY camera only. Nothing else.
	private Vector3 m_topRightViewpoint;
	public Vector3 TopRightViewpoint { get{ return m_topRightViewpoint; } }
	// This is the bottom left corner of the screen associated with the GAMEPLAY camera only. Nothing else.
	private Vector3 m_bottomLeftViewpoint;
	public Vector3 BottomLeftViewpoint { get{ return m_bottomLeftViewpoint; } }

	// current camera policy state
	private SingleCameraPolicyManager m_currentCameraPolicy;
	// the camera policy we're blending from
	private SingleCameraPolicyManager m_blendFromCameraPolicy;

	// stored camera policies in a stack
	private List<SingleCameraPolicyManager> m_previousCameraPolicies = new List<SingleCameraPolicyManager>( );
	/// <summary>
	/// Going over this size only logs an error. The stack is never trimmed.
	/// </summary>
	private int m_maxCameraStackSize = 10;

	// gameplay event camera handling
	private bool m_statusCameraEventPlaying = false;
	// camera shake
	private CameraShake m_camShake;
	// stack for camera gameplay events
	private List<StatusInstance> m_cameraEventStack;

	private enum CameraState
	{
		INACTIVE,
		INITIALIZING,
		PLAYING_CAMERA_POLICY,
		BLEND_BETWEEN_CAMERA_POLICY,
		DEBUG_TUNE_CAMERA,
	}
	/// <summary>
	/// Stays in INITIALIZING until a policy is set, and the first Update after that snaps the
	/// camera into place.
	/// </summary>
	private CameraState m_eCameraState = CameraState.INITIALIZING;
	public SingleCameraPolicyManager GetCurrentCameraPolicy( ) { return m_currentCameraPolicy; }

	public void PreviousCameraStack_PUSH( SingleCameraPolicyManager cameraPolicy )
	{
		if( cameraPolicy == null )
			return;

		m_previousCameraPolicies.Add( cameraPolicy );
		if( m_previousCameraPolicies.Count > m_maxCameraStackSize )
		{
			GARLETORDebug.LogError( "Previous camera policy stack size is too big." );
		}
	}
	public SingleCameraPolicyManager PreviousCameraStack_POP( )
	{
		int backIdx = m_previousCameraPolicies.Count - 1;
		if( backIdx >= 0 )
		{
			SingleCameraPolicyManager elem = m_previousCameraPolicies[ backIdx ];
			m_previousCameraPolicies.RemoveAt( backIdx );
			return elem;
		}
		return null;
	}
	public void PreviousCameraStack_RemoveWithRegion( GameObject region )
	{
		if( region == null )
			return;

		// Drops every stored policy tied to this region, not just the top one.
		m_previousCameraPolicies.RemoveAll( elem => { return elem.m_cameraRegion == region; } );
	}

	public void SwitchToPreviousCameraPolicy( GameObject go_Target )
	{
		if( m_eCameraState == CameraState.DEBUG_TUNE_CAMERA )
			return;
		
		SingleCameraPolicyManager prevPolicy = PreviousCameraStack_POP();
		if( prevPolicy != null )
		{
			// storePrevious is false so returning to an earlier policy does not push the one being
			// left.
			SwitchToCameraPolicy( prevPolicy.CameraPolicy, go_Target, false );
			// The new manager does not carry the region over, so it is copied back by hand.
			m_currentCameraPolicy.m_cameraRegion = prevPolicy.m_cameraRegion;
		}
	}
	public void SwitchToCameraPolicy( CameraPolicy policy, GameObject go_Target, bool storePrevious = true )
	{
		if( policy == null )
			return;
		if( m_eCameraState == CameraState.DEBUG_TUNE_CAMERA )
			return;

		// Switching to the same policy does nothing, except for ANIMATED policies, which restart.
		if( m_currentCameraPolicy == null || 
		    !m_currentCameraPolicy.CameraPolicy.Equals( policy ) || 
		    m_currentCameraPolicy.CameraPolicy.policyType == CameraPolicyType.ANIMATED )
		{
			// Special case for when we're playing our camera events stack...
			if( m_statusCameraEventPlaying == true )
			{
				// While event cameras are playing, the new policy only goes on the previous stack.
				// It becomes active once the last event camera ends.
				PreviousCameraStack_PUSH( new SingleCameraPolicyManager( policy, camera, go_Target ) );
			}
			else
			{
				// Normal case...
				if( storePrevious )
					PreviousCameraStack_PUSH( m_currentCameraPolicy );

				m_blendFromCameraPolicy = m_currentCameraPolicy;

				// set the camera policy data to the passed-in data, and initialize everything
				m_currentCameraPolicy = new SingleCameraPolicyManager( policy, camera, go_Target );

				// are we in the middle of playing camera policies? if so, we blend from the old one to the new one, over time
				if( m_eCameraState == CameraState.PLAYING_CAMERA_POLICY )
				{
					// INHERIT starts the new policy from the current framing with no blend.
					// COPY_FROM_SCENE_CAMERA starts from the named scene camera. Any other mode
					// blends over time.
					if(m_currentCameraPolicy.CameraPolicy.blendMode == CameraBlendMode.INHERIT)
					{
						m_currentCameraPolicy.CurrentCamPos = m_blendFromCameraPolicy.CurrentCamPos;
						m_currentCameraPolicy.CurrentCamRot = m_blendFromCameraPolicy.CurrentCamRot;
						m_currentCameraPolicy.CurrentFOV = m_blendFromCameraPolicy.CurrentFOV;
					}
					else if( m_currentCameraPolicy.CameraPolicy.blendMode == CameraBlendMode.COPY_FROM_SCENE_CAMERA )
					{
						GameObject goCamera = GameObject.Find( m_currentCameraPolicy.CameraPolicy.sceneCamera );
						Camera sceneCamera = goCamera != null ? goCamera.GetComponent<Camera>( ) : null;
						if( sceneCamera != null )
						{
							m_currentCameraPolicy.CurrentFOV = sceneCamera.fieldOfView;
							m_currentCameraPolicy.CurrentCamPos = sceneCamera.transform.position;
							m_currentCameraPolicy.CurrentCamRot = sceneCamera.transform.eulerAngles;
						}
						else
						{
							GARLETORDebug.LogError( "ERROR trying to find " + m_currentCameraPolicy.CameraPolicy.sceneCamera );
						}
					}
					else
					{
						m_eCameraState = CameraState.BLEND_BETWEEN_CAMERA_POLICY;
					}
				}
			}

			// finally, spice up orbit policies...
			if( m_currentCameraPolicy.CameraPolicy.policyType == CameraPolicyType.ORBIT )
			{
				m_currentCameraPolicy.OrbitDelay = m_currentCameraPolicy.CameraPolicy.orbitParams.orbitDelay;
			}
		}
	}

	// This is using public methods below, instead of coroutine to ensure call order
	public void AddGameplayEventCameraPolicy( StatusInstance si )
	{
		// Check for errors
		if( m_cameraEventStack == null )
			return;
		if( si == null )
			return;
		// Adding the same instance twice is ignored.
		if( m_cameraEventStack.Contains( si ) == true )
			return;

		// Insert next to top of stack
		m_cameraEventStack.Insert( 0, si );

		// Push our previous camera onto our stack of policies
		if( m_statusCameraEventPlaying == false )
		{
			// Normal behavior
			PreviousCameraStack_PUSH( m_currentCameraPolicy );
		}

		// Set some state info
		m_statusCameraEventPlaying = true;
		m_blendFromCameraPolicy = m_currentCameraPolicy;

		// set the camera policy data to the passed-in data, and initialize everything
		m_currentCameraPolicy = new SingleCameraPolicyManager( si.status.cameraPolicy, camera, (GameObject)si.target );

		// are we in the middle of playing camera policies? if so, we blend from the old one to the new one, over time
		if( m_eCameraState == CameraState.PLAYING_CAMERA_POLICY )
		{
			if(m_currentCameraPolicy.CameraPolicy.blendMode == CameraBlendMode.INHERIT)
			{
				m_currentCameraPolicy.CurrentCamPos = m_blendFromCameraPolicy.CurrentCamPos;
				m_currentCameraPolicy.CurrentCamRot = m_blendFromCameraPolicy.CurrentCamRot;
				m_currentCameraPolicy.CurrentFOV = m_blendFromCameraPolicy.CurrentFOV;
			}
			else if( m_currentCameraPolicy.CameraPolicy.blendMode == CameraBlendMode.COPY_FROM_SCENE_CAMERA )
			{
				GameObject goCamera = GameObject.Find( m_currentCameraPolicy.CameraPolicy.sceneCamera );
				Camera sceneCamera = goCamera != null ? goCamera.GetComponent<Camera>( ) : null;
				if( sceneCamera != null )
				{
					m_currentCameraPolicy.CurrentFOV = sceneCamera.fieldOfView;
					m_currentCameraPolicy.CurrentCamPos = sceneCamera.transform.position;
					m_currentCameraPolicy.CurrentCamRot = sceneCamera.transform.eulerAngles;
				}
				else
				{
					GARLETORDebug.LogError( "ERROR trying to find " + m_currentCameraPolicy.CameraPolicy.sceneCamera );
				}
			}
			else
			{
				m_eCameraState = CameraState.BLEND_BETWEEN_CAMERA_POLICY;
			}
		}
	}
	public void RemoveGameplayEventCameraPolicy( StatusInstance si )
	{
		// Check for errors
		if( m_cameraEventStack == null )
			return;
		if( si == null )
			return;
		if( m_cameraEventStack.Contains( si ) == false )
			return;

		// Status instance is on off change stack...
		// If top of stack remove, previous, conflicting statuses are deactivated...
		bool bTopOfStack = m_cameraEventStack[ 0 ].Equals( si );
		// Removing an event that is not on top only drops it from the list. The camera stays on
		// the current event.
		if( bTopOfStack == true )
		{
			// Set new camera policy only if we are on the top of the stack
			m_blendFromCameraPolicy = m_currentCameraPolicy;
			
			// Remove StatusInstance
			m_cameraEventStack.RemoveAt( 0 );
			if( m_cameraEventStack.Count > 0 )
			{
				// Play next lower priority camera event
				m_currentCameraPolicy = new SingleCameraPolicyManager( m_cameraEventStack[ 0 ].status.cameraPolicy, camera, (GameObject)m_cameraEventStack[ 0 ].target );
			}
			else
			{
				// Restore previous camera policy
				m_currentCameraPolicy = PreviousCameraStack_POP( );
				// A fresh manager is built so the restored policy starts over instead of resuming
				// stale state. With an empty previous stack the camera waits for a policy as at start.
				if( m_currentCameraPolicy != null )
					m_currentCameraPolicy = new SingleCameraPolicyManager( m_currentCameraPolicy.CameraPolicy, camera, m_currentCameraPolicy.Target );
				else if( m_eCameraState != CameraState.DEBUG_TUNE_CAMERA )
					m_eCameraState = CameraState.INITIALIZING;
				m_statusCameraEventPlaying = false;
			}

			// are we in the middle of playing camera policies? if so, we blend from the old one to the new one, over time
			if( m_eCameraState == CameraState.PLAYING_CAMERA_POLICY )
			{
				if( m_currentCameraPolicy.CameraPolicy.blendMode == CameraBlendMode.INHERIT )
				{
					m_currentCameraPolicy.CurrentCamPos = m_blendFromCameraPolicy.CurrentCamPos;
					m_currentCameraPolicy.CurrentCamRot = m_blendFromCameraPolicy.CurrentCamRot;
					m_currentCameraPolicy.CurrentFOV = m_blendFromCameraPolicy.CurrentFOV;
				}
				else if( m_currentCameraPolicy.CameraPolicy.blendMode == CameraBlendMode.COPY_FROM_SCENE_CAMERA )
				{
					GameObject goCamera = GameObject.Find( m_currentCameraPolicy.CameraPolicy.sceneCamera );
					Camera sceneCamera = goCamera != null ? goCamera.GetComponent<Camera>( ) : null;
					if( sceneCamera != null )
					{
						m_currentCameraPolicy.CurrentFOV = sceneCamera.fieldOfView;
						m_currentCameraPolicy.CurrentCamPos = sceneCamera.transform.position;
						m_currentCameraPolicy.CurrentCamRot = sceneCamera.transform.eulerAngles;
					}
					else
					{
						GARLETORDebug.LogError( "ERROR trying to find " + m_currentCameraPolicy.CameraPolicy.sceneCamera );
					}
				}
				else
				{
					m_eCameraState = CameraState.BLEND_BETWEEN_CAMERA_POLICY;
				}
			}
		}
		else
		{
			m_cameraEventStack.Remove( si );
		}

	}

	// Use this for initialization
	public void Start () 
	{
		// Camera shake
		m_camShake = new CameraShake( camera );
		// Event cameras
		m_cameraEventStack = new List<StatusInstance>( );
		// End of event cameras

		UpdateViewportWorldpointBoundaries( );
	}

	// Update is called once per frame
	public void Update () 
	{
		// Refreshed every frame so the corner points follow the camera's latest transform.
		UpdateViewportWorldpointBoundaries( );
		
		// temps
		Vector3 newCamPos = Vector3.zero;
		Vector3 newCamRot = Vector3.zero;
		float newCamFOV = 0f;
		float fovDelta = 0f;
		float fovDiff = 0f;

		switch( m_eCameraState )
		{
			case CameraState.INITIALIZING:
			{
				// Waits until a policy exists. The state machine cannot leave INITIALIZING without
				// one.
				if( m_currentCameraPolicy != null )
				{
					// Need to set the camera position to the same as the camera that it is locked to...
					if( m_currentCameraPolicy.m_CameraPolicy.policyType == CameraPolicyType.FIXED ||
					    m_currentCameraPolicy.CameraPolicy.blendMode == CameraBlendMode.COPY_FROM_SCENE_CAMERA )
					{
						GameObject goCamera = GameObject.Find( m_currentCameraPolicy.CameraPolicy.sceneCamera );
						Camera sceneCamera = goCamera != null ? goCamera.GetComponent< Camera >( ) : null;
						if( sceneCamera != null )
						{
							m_currentCameraPolicy.CurrentFOV = sceneCamera.fieldOfView;
							m_currentCameraPolicy.CurrentCamPos = sceneCamera.transform.position;							
							m_currentCameraPolicy.CurrentCamRot = sceneCamera.transform.eulerAngles;

							// Approach this...
							newCamFOV = m_currentCameraPolicy.CurrentFOV;
						}
						else
						{
							GARLETORDebug.LogError( "ERROR trying to find " + m_currentCameraPolicy.CameraPolicy.sceneCamera );
						}
					}

					// get the initial framing of the camera
					m_currentCameraPolicy.GetPerfectFraming( ref newCamPos, ref newCamRot, ref newCamFOV );

					// resetting the transform here to match the starting camera position, instead of slewing into position
					gameObject.transform.position = newCamPos;
					gameObject.transform.eulerAngles = newCamRot;
					camera.fieldOfView = newCamFOV;

					// set camera state to complete
					m_eCameraState = CameraState.PLAYING_CAMERA_POLICY;
				}
				break;
			}

			case CameraState.PLAYING_CAMERA_POLICY:
			{
				if( m_currentCameraPolicy != null )
				{
					// animated camera
					if( m_currentCameraPolicy.m_CameraPolicy.policyType == CameraPolicyType.ANIMATED )
					{
						// get the perfect frame
						m_currentCameraPolicy.GetPolicyPlayingNextFrame( ref newCamPos, ref newCamRot, ref fovDelta );
												
						// resetting the transform here to match the perfect camera position
						gameObject.transform.position = newCamPos;
						gameObject.transform.eulerAngles = newCamRot;
						camera.fieldOfView = fovDelta;
					}
					else if( m_currentCameraPolicy.m_CameraPolicy.policyType == CameraPolicyType.FIXED ||
					         m_currentCameraPolicy.m_CameraPolicy.policyType == CameraPolicyType.ORBIT )
					{
						// Preassign current camera position, rotation, and fovs
						// Allows setting the position between 0.0f and 1.0f as a percentange of the previous position to the end position
						// For animation curves
						newCamPos = m_currentCameraPolicy.CurrentCamPos;
						newCamRot = m_currentCameraPolicy.CurrentCamRot;
						fovDelta = m_currentCameraPolicy.CurrentFOV;

						m_currentCameraPolicy.GetPolicyPlayingNextFrame( ref newCamPos, ref newCamRot, ref fovDelta );

						m_camShake.ApplyCameraShake( ref newCamPos, m_currentCameraPolicy.Target );		// camera shake

						// resetting the transform here to match the perfect camera position
						gameObject.transform.position = newCamPos;
						gameObject.transform.eulerAngles = newCamRot;
						camera.fieldOfView = fovDelta;
					}
					else
					{
						// dynamic camera
						// use the fieldOfView as our starting point
						fovDiff = m_currentCameraPolicy.m_CameraPolicy.fieldOfView - camera.fieldOfView;
						// The FOV closes a deltaTime share of the gap each frame. For example, a
						// gap of 10 at 60 fps closes about 0.17 degrees per frame.
						const float kfzoomrate = 1.0f;
						camera.fieldOfView += fovDiff * Time.deltaTime * kfzoomrate;

						// get the perfect frame
						m_currentCameraPolicy.GetPolicyPlayingNextFrame( ref newCamPos, ref newCamRot, ref fovDelta );

						m_camShake.ApplyCameraShake( ref newCamPos, m_currentCameraPolicy.Target );		// camera shake

						gameObject.transform.position = newCamPos;
						gameObject.transform.eulerAngles = newCamRot;
					}
				}
				break;
			}

			case CameraState.BLEND_BETWEEN_CAMERA_POLICY:
			{
				if( m_currentCameraPolicy != null )
				{
					// get the perfect FOR
					m_currentCameraPolicy.GetPerfectFraming( ref newCamPos, ref newCamRot, ref newCamFOV );

					// get the last Perfect FOR
					Vector3 previousPosition = Vector3.zero;
					Vector3 previousRotation = Vector3.zero;
					// This FOV is only the starting value passed by reference. The old policy can
					// overwrite it.
					float previousFOV = 40.0f;
					m_blendFromCameraPolicy.GetPolicyPlayingNextFrame( ref previousPosition, ref previousRotation, ref previousFOV );

					// do the lerp
					float lerpAmt = 1.0f;
					// A blend time of zero leaves lerpAmt at 1, so the switch is instant and there
					// is no division by zero.
					if( m_currentCameraPolicy.CameraPolicy.blendInTime != 0 )
					{
						lerpAmt = (m_currentCameraPolicy.CameraPolicy.blendInTime - m_currentCameraPolicy.RemainingBlendTime) / (m_currentCameraPolicy.CameraPolicy.blendInTime);

						// Apply easing if we need to
						if( m_currentCameraPolicy.CameraPolicy.blendEaseInOut == true)
						{
							// sine ease in/out
							float b = 0.0f; 	// start lerp value
							float c = 1.0f; 	// end lerp value
							float d = lerpAmt; 	// time elapsed
							c -= b;
							// Sine ease in and out: 0.5 maps to 0.5, 0.25 maps to about 0.15, and
							// both ends stay at 0 and 1.
							lerpAmt = -c/2 * (Mathf.Cos( Mathf.PI * d/1.0f ) - 1 ) + b;
						}
					}
					camera.fieldOfView = Mathf.Lerp( previousFOV, newCamFOV, lerpAmt );
					gameObject.transform.position = Vector3.Lerp( previousPosition, newCamPos, lerpAmt );
					Quaternion previousRotQuaternion = Quaternion.Euler( previousRotation );
					Quaternion newCamRotQuaternion = Quaternion.Euler( newCamRot );
					// Slerp on quaternions avoids the wrap-around jumps that lerping Euler angles
					// would cause.
					gameObject.transform.rotation = Quaternion.Slerp( previousRotQuaternion, newCamRotQuaternion, lerpAmt );
					m_currentCameraPolicy.RemainingBlendTime -= Time.deltaTime;

					// terminate the blend, or remember the last framing as the integrated camera movement
					if( m_currentCameraPolicy.RemainingBlendTime < m_floatZero )
					{
						m_eCameraState = CameraState.PLAYING_CAMERA_POLICY;
					}
					else
					{
						// The blended pose is saved as the policy's current pose so play carries
						// on from it without a jump.
						m_currentCameraPolicy.CurrentCamPos = gameObject.transform.position;
						m_currentCameraPolicy.CurrentCamRot = gameObject.transform.eulerAngles;
						m_currentCameraPolicy.CurrentFOV = camera.fieldOfView;
					}
				}
				break;
			}

			case CameraState.DEBUG_TUNE_CAMERA:
			{
				// do nothing at present
				break;
			}
		}
	}

	void UpdateViewportWorldpointBoundaries( )
	{
		// Uses near clip plane depth, so both points lie on the near plane in world space.
		m_topRightViewpoint = camera.ViewportToWorldPoint( new Vector3( 1f, 1f, camera.nearClipPlane ) );
		m_bottomLeftViewpoint = camera.ViewportToWorldPoint( new Vector3( 0f, 0f, camera.nearClipPlane ) );
	}

	public void SetPerfectFrame( )
	{
		if( m_currentCameraPolicy != null )
		{
			Vector3 targetOffset = Vector3.zero;
			Vector3 targetRotOffset = Vector3.zero;
			float fov = 0f;
			m_currentCameraPolicy.GetPerfectFraming( ref targetOffset, ref targetRotOffset, ref fov );
			
			gameObject.transform.position = targetOffset;
			gameObject.transform.eulerAngles = targetRotOffset;
			camera.fieldOfView = fov;
		}
	}

	public bool DrawOnScreenDebugInfo = false;

	private Material lineMaterial;
	void CreateLineMaterial( )
	{
		// Created on first use and hidden from saving, so it is not written to the scene.
		if( !lineMaterial )
		{
			// Unity has a built-in shader that is useful for drawing
			// simple colored things.
			lineMaterial = new Material( "Shader \"Lines/Colored Blended\" {" +
			                             "SubShader { Pass {" +
			                             "    Blend SrcAlpha OneMinusSrcAlpha" +
			                             "    ZWrite Off Cull Off ZTest Off Fog { Mode Off }" +
			                             "    BindChannels {" +
			                             "      Bind \"vertex\", vertex Bind \"color\", color }" +
			                             "} } }" );
			lineMaterial.hideFlags = HideFlags.HideAndDontSave;
			lineMaterial.shader.hideFlags = HideFlags.HideAndDontSave;
		}
	}
	void DrawQuad( float x, float y, float w, float h, Color color )
	{
		GL.Begin( GL.QUADS );
		GL.Color( color );
		// TL
		GL.Vertex3( x, y, 0 );
		// BL
		GL.Vertex3( x + w, y, 0 );
		// BR
		GL.Vertex3( x + w, y + h, 0 );
		// TR
		GL.Vertex3( x, y + h, 0 );
		GL.End( );
	}
	/// <summary>
	/// The debug overlay draws only for FOLLOW policies, and only when the flag is set.
	/// </summary>
	void OnPostRender( )
	{
		if( DrawOnScreenDebugInfo == false ||
		   m_currentCameraPolicy == null )
		{
			return;
		}
		if( m_currentCameraPolicy.CameraPolicy.policyType != CameraPolicyType.FOLLOW )
		{
			return;
		}

		FollowCamParams fcp = m_currentCameraPolicy.m_CameraPolicy.followParams;
		
		GL.PushMatrix( );
		CreateLineMaterial( ); 

		lineMaterial.SetPass( 0 );
		
		GL.LoadPixelMatrix( );
		GL.Viewport( new Rect( 0f, 0f, Screen.width, Screen.height ) );

		// The follow box limits are screen percentages. For example, 25 to 75 on a 1000-pixel-wide
		// screen gives x from 250 to 750.
		float boxMinX = camera.pixelWidth * ( fcp.percentFromScreenLeftMin / 100f );
		float boxMaxX = camera.pixelWidth * ( fcp.percentFromScreenLeftMax / 100f );
		float boxMinY = camera.pixelHeight * ( fcp.percentFromScreenBottomMin / 100f );
		float boxMaxY = camera.pixelHeight * ( fcp.percentFromScreenBottomMax / 100f );

		float boxW = Mathf.Abs( boxMaxX - boxMinX );
		float boxH = Mathf.Abs( boxMaxY - boxMinY );

		float boxCenterX = boxMinX + (boxW / 2f);
		float boxCenterY = boxMinY + (boxH/ 2f);

		// ** Spring springs...
		if( fcp.springStartTop > 0f )
		{
			// Each spring start is a fraction of the half-box. A value of 0.5 places the line
			// halfway from the center to the edge.
			float offset = (boxH/ 2f) * fcp.springStartTop;
			DrawQuad( boxMinX, boxCenterY + offset, boxW, 3f, new Color( 1f, 0f, 0f, 0.3f ) );
		}
		if( fcp.springStartBot > 0f )
		{
			float offset = (boxH/ 2f) * fcp.springStartBot;
			DrawQuad( boxMinX, boxCenterY - offset, boxW, 3f, new Color( 1f, 0f, 0f, 0.3f ) );
		}

		if( fcp.springStartLeft > 0f )
		{
			float offset = (boxW/ 2f) * fcp.springStartLeft;
			DrawQuad( boxCenterX - offset, boxMinY, 3f, boxH, new Color( 1f, 0f, 0f, 0.3f ) );
		}
		if( fcp.springStartRight > 0f )
		{
			float offset = (boxW/ 2f) * fcp.springStartRight;
			DrawQuad( boxCenterX + offset, boxMinY, 3f, boxH, new Color( 1f, 0f, 0f, 0.3f ) );
		}

		// Draw quads in reverse order ( back to front )
		DrawQuad( boxMinX, boxMinY, boxW, boxH, new Color( 0f, 1f, 0f, 0.2f ) );
		DrawQuad( boxCenterX - 1, boxMinY, 3, boxH, new Color( 0f, 0f, 1f, 0.2f ) );
		DrawQuad( boxMinX, boxCenterY - 1, boxW, 3, new Color( 1f, 0f, 0f, 0.2f ) );

		GL.PopMatrix();
	}
}
