using TalviNia;
using Rules;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Utilities;

// !!!!! IMPORTANT NOTE: If this setup changes, the MovementFlyForce and MovementForce has to change as well.!!!!!

/// <summary>
/// This is the default movement controller. It handles setting velocities based on movement data given to it.
/// Speed, turning rate, and gravity are all defined on its component in the entity's object definition (<CommonDefinitions.CMovementController>).
/// This will also manage repositioning the entity to the correct lane and the correct side lane position as defined in the object definition.
/// </summary>
public class CommonMovementController : EntityComponent {
	

	// fields / members
	public float							  m_gravity = 0.9f;
	public float							  m_constantForwardSpeed = 1.0f;
	public float							  m_accelerationFactor = 1.0f;
	protected bool							  m_lockXRotation;
	protected bool							  m_lockYRotation;
	protected bool							  m_lockZRotation;
	protected Vector3 						  m_originPosition = Vector3.zero;
	protected Vector3 						  m_lastPosition = Vector3.zero;
	protected Vector3 						  m_initialPosition = Vector3.zero;
	protected float							  m_maxDistance = float.PositiveInfinity;
	protected float							  m_maxDistanceSqr = float.PositiveInfinity;
	public string							  m_currentMovementBehaviourName = string.Empty;
	protected Dictionary<Type, MovementBehaviour> m_movementBehavioursByType = new Dictionary<Type, MovementBehaviour>();

	// Working variables
	public    int								  m_currentLaneID;
	public    Vector3 							  m_desiredPosition = Vector3.zero;
	public    Vector3 							  m_jumpTrajectory = Vector3.zero;
	public    CommonSceneNode 					  m_sceneNode;
	protected CommonSceneNode 					  m_lastUpdateSceneNode;
	protected float							  m_turningThreshold = 5.0f;
	public    Vector3 							  m_lastCollisionNormal = Vector3.up;
	public    float 							  modifierSpeed;									// this is used by external components: tester and DebugInformationDisplay
	public    float 							  modifierPercent = 1.0f;							// this is used by external components: tester and DebugInformationDisplay
	protected Rules.MovementType    		      m_movementType;
	protected Rigidbody 				          m_rigidbody;
	protected CharacterController 				  m_characterController;
	protected bool							  m_isGrounded;
	protected bool							  m_hitCeiling;													// used to track if you hit a ceiling. used for backflip adding height and the jump forward behaviour.
	public    Vector3  							  m_gravityDirection = -Vector3.up;
	protected float							  m_totalDistanceTravelled;
	protected MovementBehaviour	  			      m_currentMovementBehaviour;
	public    ControllerColliderHit				  m_characterColliderLastHit;
	public    CollisionFlags					  m_lastCollisionFlags;
	protected int							  m_raycastIntervals = 3;
	protected float 						  m_groundDetectionThreshold = 0.2f;
	protected float 						  m_ceilingDetectionThreshold = 0.2f;
	
	// Speedmodel data:
	private SpeedModel m_speedModel;

	// Checking if the player is grounded.
	protected bool m_groundRaycastEnabled;
	protected bool m_ceilingRaycastEnabled;
	protected int m_groundRaycastIntervalCounter;
	protected int m_ceilingRaycastIntervalCounter;

	// When checking the ground, the raycast is not out of the player to maintain no enabled RBs.
	public Vector3?	m_groundCast = null;
	protected Vector3?	m_ceilingCast = null;

	protected Collider m_groundCollider		 = null;							// holds the collided upon collider of the ground. 
	protected PlatformCollider m_platformCollider = null;				// until we use character controllers.

	/// <summary>
	/// Lets the game logic temporarily disable processing of updates to this component
	/// </summary>
	public void DisableMovementController() {
		enabled = false;
	}

	/// <summary>
	/// Lets the game logic resume processing of updates to this component.
	/// </summary>
	public void EnableMovementController() {
		enabled = true;
	}
	
	public SpeedModel SpeedModel {
		get { return m_speedModel; }
	}

	public float TotalDistanceTravelled {
		get { return m_totalDistanceTravelled; }
		set { m_totalDistanceTravelled = value; }
	}

	public bool IsGrounded {
		get { return m_isGrounded; }
	}
	
	public Dictionary<Type, MovementBehaviour> MovementBehavioursByType {
	    get { return m_movementBehavioursByType; }
	}

	protected override void entityEvent_OnInitialize( Hashtable data ) 
	{
		base.entityEvent_OnInitialize( data );

		// initialize physics
		m_movementType = m_objectDefinition.movementType;
		switch ( m_movementType )
		{
			case Rules.MovementType.RIGIDBODY:
				m_rigidbody = gameObject.GetComponent<Rigidbody>();
				if ( m_rigidbody == null ) {
					m_rigidbody = gameObject.AddComponent<Rigidbody>();
				}
				// Gravity is applied through m_gravity and the behaviours, not by the physics
				// engine, so Unity's own gravity stays off.
				m_rigidbody.useGravity = false;
				m_rigidbody.isKinematic = false;
				m_rigidbody.interpolation = RigidbodyInterpolation.Interpolate;
				break;
			case Rules.MovementType.CHARACTER_CONTROLLER:
				m_characterController = gameObject.GetComponent<CharacterController>();
				if ( m_characterController == null ) {
					m_characterController = gameObject.AddComponent<CharacterController>();
				}
				
				// set the start position, then disable, and enable
				m_characterController.center = Vector3.zero;
				m_characterController.radius = 0f;
				m_characterController.height = 0f;
				CharacterControllerCollider collider = m_objectDefinition.collider as CharacterControllerCollider;
				if(collider != null )
				{
					m_characterController.isTrigger = collider.isTrigger;
					m_characterController.radius = collider.radius;
					m_characterController.height = collider.height;
					m_characterController.center = StringParseHelper.ParseVector3( collider.center );
				}
				// Toggling the controller off and on makes it pick up the new center, radius and
				// height before it next moves.
				m_characterController.enabled = false;
				m_characterController.enabled = true;
	 			break;
		}
		
		// Get Speed Model for now.
		m_speedModel = GetComponent<SpeedModel>();
	}

	/// <summary>
	/// Handles updating the movement variables from these movement definitions.
	/// All of the base movement functionality is handled within different movement behaviors.
	/// </summary>
	protected override void entityEvent_OnReuse( Hashtable data )
	{
		base.entityEvent_OnReuse( data );

		// Ground Checking variables.
		m_groundRaycastEnabled   = m_objectDefinition.groundCheck;

		// setup the properties based on the definition of the object.
		m_gravity				 = m_objectDefinition.weight;
		m_constantForwardSpeed	 = m_objectDefinition.speed;
		m_maxDistance			 = m_objectDefinition.distance;
		// Both -1 and infinity mean "no limit". In those cases the squared distance keeps whatever
		// value it already had.
		if ( m_maxDistance != -1 && m_maxDistance != float.PositiveInfinity )
		{
			m_maxDistanceSqr = m_maxDistance * m_maxDistance;
		}
		m_lockXRotation			 = m_objectDefinition.lockXRotation;
		m_lockYRotation			 = m_objectDefinition.lockYRotation;
		m_lockZRotation			 = m_objectDefinition.lockZRotation;
		m_lastPosition			 = Vector3.zero;
		m_initialPosition		 = gameObject.transform.position;
		m_originPosition		 = Vector3.zero;
		m_isGrounded			 = false;
	}

	public virtual void Update()
	{
		// Run through each check per-frame, avoiding having to parse through with GARLETORCommandArguments.
		if ( m_groundRaycastEnabled )
		{
			GroundRaycastUpdate();
		}
		if ( m_ceilingRaycastEnabled )
		{
			CeilingRaycastUpdate();
		}
	}

	/// <summary>
	/// Ground raycast update. Avoid per-frame memory allocation at all costs. 
	/// These methods must be virtual to handle the differences between the entity that has 
	/// the behaviour and the hero that has the behaviour.
	/// </summary>
	protected virtual void GroundRaycastUpdate() {}

	/// <summary>
	/// Ceiling raycast update. Avoid per-frame memory allocation at all costs.
	/// </summary>
	protected virtual void CeilingRaycastUpdate() { }

	void OnControllerColliderHit( ControllerColliderHit hit )
	{
		m_characterColliderLastHit = hit;
		m_lastCollisionNormal      = hit.normal;
	}

	protected virtual void Move( Vector3 velocity ) {
	
		using ( Benchmark.Start( "CommonMovementController:Move" ) )
		{
			switch ( m_movementType )
			{
				case Rules.MovementType.CHARACTER_CONTROLLER:
					// A CharacterController takes a displacement, so velocity is scaled by frame
					// time. The Rigidbody path below takes the velocity itself.
					m_lastCollisionFlags = m_characterController.Move( velocity * Time.deltaTime );
					break;
				case Rules.MovementType.RIGIDBODY:
					m_rigidbody.velocity = velocity;
					break;
			}
		}
	}

	public virtual void SceneNodeSet()
	{
		if ( m_sceneNode != null )
		{
			// The event fires only when the node index changes, or on the first node seen. It does
			// not fire again for the same node.
			if ( m_lastUpdateSceneNode == null || m_sceneNode.m_index != m_lastUpdateSceneNode.m_index )
			{
				// build payload
				Hashtable payload = new Hashtable() ;
				payload.Add( "sceneNode", m_sceneNode );
				m_entityController.OnChangeSceneNode.Invoke( payload );
			}
			m_lastUpdateSceneNode = m_sceneNode;
		}
	}

	public virtual void SetMovementBehaviour<T>() where T : MovementBehaviour
	{
		// Getting CombatData for entity.
		CombatData entityData = ComponentAccessor.GetAccessor(this.gameObject).combatData;
		
		// A dead entity may only switch to the force, dying or fly force behaviours.
		if(entityData != null)
			if(!entityData.IsAlive)
			{
				// A blocked switch for a dead entity returns quietly and leaves the current
				// behaviour in place.
				if (GetMovementBehaviour<T>() == null) return;
				if (GetMovementBehaviour<T>().Equals(GetMovementBehaviour<MovementForce>()) ||
					GetMovementBehaviour<T>().Equals(GetMovementBehaviour<MovementDying>()) ||
					GetMovementBehaviour<T>().Equals(GetMovementBehaviour<MovementFlyForce>()))
				{
					SetMovementBehaviour(GetMovementBehaviour<T>());
				}
			
				return;
			}
		
	    // If no behaviour is registered for T, this gets null, and the overload below ignores it.
	    SetMovementBehaviour(GetMovementBehaviour<T>());
	}

	public virtual void SetMovementBehaviour(MovementBehaviour newBehaviour, bool forceReset = false)
	{	
		if(newBehaviour == null)
		{
			return;
		}
		
	    // Switching to the current behaviour does nothing unless forceReset is set. With
	    // forceReset, exit then enter runs again so its timer restarts.
	    if ( m_currentMovementBehaviour != newBehaviour )
	    {
			if( m_currentMovementBehaviour != null )
	        {
	            // The old behaviour always exits before the new one enters, so the two never run
	            // at the same time.
	            m_currentMovementBehaviour.OnExitBehaviour();
	        }
	        
			m_currentMovementBehaviour = newBehaviour;
			m_currentMovementBehaviourName = newBehaviour.GetType().ToString();
			
	        m_currentMovementBehaviour.OnEnterBehaviour( this );
	    }
		else if ( forceReset )
		{
			m_currentMovementBehaviour.OnExitBehaviour();
			m_currentMovementBehaviour.OnEnterBehaviour( this );
		}
	}

	public virtual T GetMovementBehaviour<T>() where T : MovementBehaviour
	{
		MovementBehaviour MovementBehaviour = null;
		// An unregistered type leaves the lookup at null, and the cast of null to T returns null.
		m_movementBehavioursByType.TryGetValue( typeof(T), out MovementBehaviour );		
	    return (T)MovementBehaviour;
	}

	public virtual bool IsCurrentMovementBehaviour<T>()
	{
		if ( m_currentMovementBehaviour == null )
		{
			return false;
		}
		// This is an exact type match, so a subclass of T does not count as T.
		return m_currentMovementBehaviour.GetType() == typeof(T);
	}

	public virtual void OnDestroy() {
		// Every registered behaviour gets CleanUp, not only the current one, and then the table is
		// emptied.
		foreach ( MovementBehaviour movementBehaviour in m_movementBehavioursByType.Values ) {
			movementBehaviour.CleanUp();
		}
		m_movementBehavioursByType.Clear();
	}
	
	public static float GetForwardSpeed( CommonMovementController controller )
	{	
		// The constant speed is only a fallback for entities without a SpeedModel component.
		float actualSpeed = controller.m_constantForwardSpeed; // use speed model if it exists
		
		if( controller.SpeedModel != null )
		{
			actualSpeed = controller.SpeedModel.GetCurrentSpeed();
		}
		
		// Speed modifiers.
		RulesMixin rulesMixin = RulesSystemCallbacks.Instance.GetRulesMixin( controller.gameObject );
		controller.modifierSpeed =  rulesMixin.GetModifier( ModifierType.Speed );
		if ( rulesMixin.GetModifier( ModifierType.Stun ) <= 0 )
		{
			controller.modifierPercent = rulesMixin.GetModifier(ModifierType.SpeedPercent);			
		}
		else
		{
			// While the stun modifier is above zero the percent is forced to 0, so the returned
			// speed is 0 whatever the other modifiers are.
			controller.modifierPercent = 0f;
		}
		// Speed modifiers add first, then scale as a percent. For example, curve speed 10 with
		// modifier 2, 50 percent and acceleration factor 1 gives (10 + 2) * 50 * 0.01 * 1 = 6.
		float returnSpeed = (actualSpeed + controller.modifierSpeed) * controller.modifierPercent * 0.01f * controller.m_accelerationFactor;
		
		// Can't go below 0
		if(returnSpeed < 0)
			returnSpeed = 0;
		
		// Modifier for pushing in reverse.
		if ( rulesMixin.GetModifier( ModifierType.RetreatEnabled) > 0 )
		{
			// Negation happens after the clamp at zero, so a retreating entity gets a negative
			// speed of the same size as its forward speed.
			returnSpeed = returnSpeed * -1; // Moving backwards.
			// A retreating entity stops at the left edge of the screen instead of leaving it.
			if(WorldObjectHelpers.IsOnLeftEdgeOfScreen(controller.transform.position))
			{
				returnSpeed = 0;
			}
		}
		return returnSpeed;
	}
	
	public static void OverrideForwardSpeed( CommonMovementController controller, float overrideValue ) {
		controller.m_constantForwardSpeed = overrideValue;
	}
}

/// <summary>
/// Different All movement behaviours should be subclassed from MovementBehaviour.
/// This is the default, simple movement type
/// They should implement the behaviours as defined in this base class.
/// If any other functionality is to be performed by external code, it should be done in the UpdateBehaviour().
/// 
/// NOTE: This class should be subclassed and extended to satisfy the different 
/// movement type that this can be. This serves as an API and top level definition of what these movement types should be
/// for the rest of the game. THIS SHOULD NOT BE USED DIRECTLY.
/// 
/// </summary>
public abstract class MovementBehaviour {
	

    public delegate void MovementBehaviourEventHandler();
    public MovementBehaviourEventHandler OnBehaviourFinish = () => { };
    static         MovementBehaviourEventHandler MovementBehaviourEventHandlers;
    protected      CommonMovementController      m_controller;
	protected      float                         m_activeTimer;

	protected MovementBehaviour() {}

	/// <summary>
	/// Fired when we move into the behaviour.
	/// </summary>
	/// <param name="controller">Controller of calling entity</param>
	public virtual void OnEnterBehaviour( CommonMovementController controller ) {
		m_controller = controller;
		m_activeTimer = 0.0f;
	}

	/// <summary>
	/// Repeatedly called by the movement controller to update the behaviour.
	/// </summary>
	public virtual void UpdateBehaviour() {
		// The timer counts time spent in this behaviour. Enter and exit reset it to 0.
		m_activeTimer += Time.deltaTime;
	}

	/// <summary>
	/// Fired when we move away from the behaviour.
	/// </summary>
	public virtual void OnExitBehaviour() {
		m_activeTimer = 0.0f;
	}

    /// <summary>
    /// This will calculate the velocity and heading based off of the inputs for each derived class.
    /// This way this will allow us to collect these values, post engine entity transition for smoother behaviours.
    /// </summary>
    /// <param name="velocity">The velocity reference that is changed.</param>
    /// <param name="heading">The heading reference that is changed.</param>
	public virtual void CalculateVelocityAndHeading( ref Vector3 velocity, ref Vector3 heading )
	{
		// The base behaviour produces no movement. Subclasses overwrite both values.
		velocity = Vector3.zero;
		heading = Vector3.zero;
	}
	
	/// <summary>
	/// Clean up anything related to the behaviour
	/// </summary>
	public virtual void CleanUp() {}
}
