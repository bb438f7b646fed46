/*
 * A hazard volume that cycles through Idle, Warning and Active on timers. When its rules object is
 * found, it gives itself a status at the start of the Warning and Active phases. Start attaches
 * rule components to the GameObject and applies the rules object's own statuses. Update counts the
 * timer down and moves to the next phase. ObjectInHazard and RepositionDamagedTarget let other
 * code test a position and move a target back to a marker.
 */
using UnityEngine;
using Rules;

public class Hazard : LevelObject {
	public enum CollisionType {
		Cube,
		Sphere
	}
	public enum State {
		Warning,
		Active,
		Idle
	}
	public State m_state = State.Idle;
	public CollisionType m_collisionType;
	public string m_rulesName = "TestHazard";
	public string m_activeStatus = "TestHazard_activeStatus";
	public string m_warningStatus = "TestHazard_warningStatus";

	public float m_warningTimer = 0.5f;
	public float m_idleTimer = 2f;
	public float m_activeTimer = 1.5f;
	/// <summary>
	/// Delay before the first phase change. The hazard starts Idle, so the first phase after this
	/// delay is Warning.
	/// </summary>
	public float m_initialDelay = 0f;
	public float m_radius = 5;
	public Vector3 m_cubeSize = new Vector3(5,5,5);
	public float m_yOffset = 1f;
	float m_currentTimer = 0;
	
	public GameObject RepositionMarker;
	
	/// <summary>
	/// Stays null when the rules object is missing, which turns off all status handling in Update.
	/// </summary>
	RulesHandle m_rulesHandle;
	

	
	public override void SpawnCharacters(){
		Utilities.LoadHelper.Preload(RulesManager.Instance().GetByName<Rules.Object>(m_rulesName));
		Utilities.LoadHelper.Preload(RulesManager.Instance().GetByName<Rules.Status>(m_activeStatus));
		Utilities.LoadHelper.Preload(RulesManager.Instance().GetByName<Rules.Status>(m_warningStatus));
	}
	
	// Use this for initialization
	void Start () {
		m_currentTimer = m_initialDelay;
		Rules.Object hazardRules = RulesManager.Instance().GetByName<Rules.Object>(m_rulesName);
		if (hazardRules != null) {
			//deal with rules framework
			m_rulesHandle = gameObject.AddComponent<GameRulesHandle>();
			var co = gameObject.AddComponent<ObjectDescription>();
			co.ObjectDefinitionReference = hazardRules;
			co.Creator = null;
			gameObject.AddComponent<EntityController>();
			CombatData newCombatData = gameObject.AddComponent<CombatData>();
			newCombatData.LevelSet(Singleton<LevelManager>.Instance.CurrentLevel);
			
			for(int i = 0;i< hazardRules.statusList.Count;++i)
			{
				var st = hazardRules.statusList[i];
				m_rulesHandle.RulesMixin.AddStatus(st, gameObject, gameObject);
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
		// The timer runs down each frame. Any time left below zero is dropped, because the next
		// phase's timer is assigned, not added.
		m_currentTimer -= Time.deltaTime;
		if (m_currentTimer > 0) {
			return;	
		}
		
		switch (m_state) {
			case State.Warning:
				m_state = State.Active;
				m_currentTimer = m_activeTimer;
				if (m_rulesHandle != null && !string.IsNullOrEmpty(m_activeStatus)) {
					//this will add a status to this object that will last for the active timer time. Status must exist in the property file though to work
					Status status = RulesManager.instance.GetByName<Status>(m_activeStatus);
					StatusInstance instance = m_rulesHandle.RulesMixin.AddStatus(status, gameObject, gameObject);
					// Expiry is set on the returned instance so the active status ends together
					// with the Active phase.
					instance.expiryTime = m_rulesHandle.RulesMixin.totalElapsedTimeInSeconds + m_activeTimer;
				}
				break;
			case State.Active:
				m_state = State.Idle;
				m_currentTimer = m_idleTimer;
				break;
			case State.Idle:
				m_state = State.Warning;
				m_currentTimer = m_warningTimer;
				if (m_rulesHandle != null && !string.IsNullOrEmpty(m_warningStatus)) {
					//this will add a status to this object that will last for the warning timer time. Status must exist in the property file though to work
					Status status = RulesManager.instance.GetByName<Status>(m_warningStatus);
					// The warning status gets its length by writing duration onto the Status
					// looked up by name, before it is added.
					status.duration = m_warningTimer;
					m_rulesHandle.RulesMixin.AddStatus(status, gameObject, gameObject);
				}
				break;
		}
	}
	
	public bool ObjectInHazard(GameObject testObject) {
		if (testObject == null) {
			return false;	
		}
		else {
			// The tested centre sits m_yOffset above the transform. Both the sphere and the box
			// tests are centred on that point.
			Vector3 hazardPosition = new Vector3(transform.position.x, transform.position.y + m_yOffset, transform.position.z);
			Vector3 sub = hazardPosition - testObject.transform.position;
			if (m_collisionType == CollisionType.Sphere) {
				if (sub.magnitude <= m_radius) {
					return true;	
				}
			}
			else {
				if (Mathf.Abs(sub.x) <= m_cubeSize.x/2 && Mathf.Abs(sub.y) <= m_cubeSize.y/2 && Mathf.Abs(sub.z) <= m_cubeSize.z/2) {
					return true;
				}
			}
			return false;
		}
	}
	
	public void RepositionDamagedTarget(GameObject target) {
		if (RepositionMarker != null) {
			// Acts only when a marker is set: the target is moved onto it, its Falling animation
			// input is cleared and the platforms are reset.
			target.transform.position = RepositionMarker.transform.position;
			AnimationController ac = target.GetComponentInChildren<AnimationController>() as AnimationController;
			if (ac != null) {
				ac.ForceInput<bool>("Falling", false);
			}
			PlatformCollider.ResetPlatforms();
		}
	}
	
	public void OnDrawGizmos() {
		// Origin to make finding the object easier
		Gizmos.color = Color.yellow;
		Gizmos.DrawSphere(this.transform.position, 0.5f);

		Gizmos.color = Color.red;
		if (m_collisionType == CollisionType.Sphere) {
			Gizmos.DrawWireSphere(new Vector3(transform.position.x, transform.position.y + m_yOffset, transform.position.z), m_radius);
		}
		else {
			// The box gizmo is drawn with its centre lifted a further half of its height above the
			// offset point.
			Gizmos.DrawWireCube(new Vector3(transform.position.x, transform.position.y + m_yOffset + m_cubeSize.y / 2, transform.position.z), m_cubeSize);
		}
	}
	
	/// <summary>
	/// Returns the cycle to its start, Idle with the initial delay, so the next phase is Warning
	/// once that delay has passed.
	/// </summary>
	public void resetHazard(){
		m_state = State.Idle;
		m_currentTimer = m_initialDelay;
	}
}
