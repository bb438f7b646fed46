/*
 * Switches the gameplay camera's policy when the level's main player enters or leaves this
 * trigger's sphere or box. The player's position is checked every frame, not through physics
 * callbacks. Update passes the player to ProcessObject, which detects entry and exit by comparing
 * the current region test with a list of objects already inside. On entry, a named policy is
 * started and tagged with this object as its region. Exit, a timer, or a child StopPolicy trigger
 * later undoes it, either by switching back or by removing this region from the previous-camera
 * stack. A trigger turns itself off once its trigger count reaches timesCanBeTriggered.
 */
using UnityEngine;
using System.Collections.Generic;
using Rules;

public class CameraTrigger : MonoBehaviour {

	public enum CollisionType {
		Cube,
		Sphere
	}
	public CollisionType m_collisionType;
	
	public enum TriggerMode {
		Default,
		Timed,
		StartPolicy,
		StopPolicy
	}
	public TriggerMode m_triggerMode;
	
	public float m_radius = 5;
	public Vector3 m_cubeSize = new Vector3(5,5,5);
	public Color m_color = Color.red;
	public float m_transparency = 0.5f;
	public string m_cameraPolicyName = string.Empty;
	/// <summary>
	/// Seconds a Timed trigger keeps its policy. At zero or below, the timer never runs.
	/// </summary>
	public float m_timer = -1;
	float m_currentTime = 0;
	bool m_timerActive = false;
	/// <summary>
	/// Objects currently counted as inside. Entry and exit are detected as changes against this
	/// list, so each fires once per crossing.
	/// </summary>
	List<GameObject> m_objectsInRegion = new List<GameObject> ();
	public GameObject m_targetObject;
	
	/// <summary>
	/// Zero or below means no limit. Only policy removals and StartPolicy entries add to
	/// timesTriggered, so Default and Timed entries are not counted.
	/// </summary>
	public int timesCanBeTriggered = 0;
	private int timesTriggered = 0;

	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {
		if(!Singleton<LevelManager>.Exists)
		{
			return;
		}
		if (timesCanBeTriggered > 0 && timesTriggered >= timesCanBeTriggered){
			this.gameObject.SetActive(false);
			return;
		}
	
		if (Singleton<LevelManager>.Instance.MainPlayer != null) {
			GameObject go = Singleton<LevelManager>.Instance.MainPlayer.go;
			// The region test uses the player, but the policy is aimed at m_targetObject when one
			// is set.
			ProcessObject(go, (m_targetObject == null) ? go : m_targetObject);
			if (m_triggerMode == TriggerMode.Timed && m_timer > 0 && m_timerActive) {
				m_currentTime += Time.deltaTime;
				// When the timer runs out and the active policy still belongs to this region, it
				// is popped. Otherwise this region is only removed from the stack of earlier
				// policies, so the current policy stays on screen.
				if (m_currentTime >= m_timer) {
					m_currentTime = 0;
					m_timerActive = false;
 					GameObject thisGameObject = this.gameObject;
					CameraController cameraController = Singleton<LevelManager>.Instance.GameplayCamera;
					SingleCameraPolicyManager policy = cameraController.GetCurrentCameraPolicy();
					if( policy.m_cameraRegion != null && policy.m_cameraRegion == thisGameObject) {
						timesTriggered ++;
						cameraController.SwitchToPreviousCameraPolicy(go);
					} else {
						timesTriggered ++;
						cameraController.PreviousCameraStack_RemoveWithRegion(thisGameObject);
					}
				}
			}
		}
	}
	
	public bool ObjectInRegion(GameObject testObject) {
		if (testObject == null) {
			return false;	
		}
		else {
			// Offset from this trigger's position. The cube test is axis-aligned in world space,
			// ignoring rotation and scale.
			Vector3 sub = transform.position - testObject.transform.position;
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
	
	void ProcessObject(GameObject go, GameObject targetGo) {
		if (go != null) {
			CameraController cameraController = Singleton<LevelManager>.Instance.GameplayCamera;
			//This should set it to true the first time this object runs through this function in the current scene
			bool inRegion = ObjectInRegion(go);
			//This will trip this boolean variable anytime this object has ran through this script in the same scene
			bool inList = m_objectsInRegion.Contains(go) ? true : false;
			// Entry edge: the object is inside now but not yet listed.
			if (inRegion && !inList) {
					m_objectsInRegion.Add(go);
					if (m_triggerMode == TriggerMode.StopPolicy) {
						//Get the parent object as this should be the region I wish to get rid of.
						if (transform.parent != null && transform.parent.gameObject.GetComponent<CameraTrigger>() != null) {
							GameObject parentObject= transform.parent.gameObject;
							SingleCameraPolicyManager policy = cameraController.GetCurrentCameraPolicy();
							if( policy.m_cameraRegion != null && policy.m_cameraRegion == parentObject) {
								timesTriggered ++;
								cameraController.SwitchToPreviousCameraPolicy(go);
							} else {
								timesTriggered ++;
								cameraController.PreviousCameraStack_RemoveWithRegion(parentObject);
							}
						}
					} else {
						if (!string.IsNullOrEmpty(m_cameraPolicyName)) {
							CameraPolicy policy = RulesManager.Instance().GetByName<CameraPolicy>(m_cameraPolicyName);
							if (policy != null) {
								if (m_triggerMode == TriggerMode.StartPolicy) {
									timesTriggered ++;
								}
								cameraController.SwitchToCameraPolicy(policy, targetGo);
								// Tagging the new policy with this object lets exit, the timer or
								// a child StopPolicy trigger find it later and undo it.
								cameraController.GetCurrentCameraPolicy().m_cameraRegion = this.gameObject;
							}
						}
						if (m_triggerMode == TriggerMode.Timed) {
							m_timerActive = true;
						}
					}
			}
			else if (!inRegion && inList) {
				m_objectsInRegion.Remove(go);	
				if (m_triggerMode == TriggerMode.Default) {
					if (!string.IsNullOrEmpty(m_cameraPolicyName)) {
						GameObject thisGameObject = this.gameObject;
						SingleCameraPolicyManager policy = cameraController.GetCurrentCameraPolicy();
						if( policy.m_cameraRegion != null && policy.m_cameraRegion == thisGameObject) {
							timesTriggered ++;
							cameraController.SwitchToPreviousCameraPolicy(go);
						} else {
							timesTriggered ++;
							cameraController.PreviousCameraStack_RemoveWithRegion(thisGameObject);
						}
					}
				}
			}
			
		}
	}
	
	public void OnDrawGizmos() {
		// Origin to make finding the object easier
		Gizmos.color = Color.yellow;
		Gizmos.DrawSphere(transform.position, 0.5f);

		Gizmos.color = m_color;
		
		if (m_collisionType == CollisionType.Sphere) {
			Gizmos.color = new Color(m_color.r, m_color.g, m_color.b, m_transparency);
			Gizmos.DrawSphere(transform.position, m_radius);
			
			Gizmos.color = m_color;
			Gizmos.DrawWireSphere(transform.position, m_radius);
		}
		else {
			Gizmos.color = new Color(m_color.r, m_color.g, m_color.b, m_transparency);
			Gizmos.DrawCube(transform.position, m_cubeSize);
			
			Gizmos.color = m_color;
			Gizmos.DrawWireCube(transform.position, m_cubeSize);
		}
		
		// Child triggers draw a line to their parent trigger, the region a StopPolicy child would
		// close.
		if (transform.parent != null && transform.parent.gameObject.GetComponent<CameraTrigger>() != null) {
			Gizmos.color = m_color;
			Gizmos.DrawLine(transform.parent.position, transform.position);
		}
	}
}
