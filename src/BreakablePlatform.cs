/*
 * Tests whether an object's position lies in an axis-aligned box centred at the platform position
 * plus an offset, and draws that box as an editor gizmo.
 */
using UnityEngine;

public class BreakablePlatform : MonoBehaviour {
	
	public Vector3 TriggerBoxSize = new Vector3(8f,7f,8.06f);
	public Vector3 TriggerBoxOffset = new Vector3(-0.5f,1.8f,-3.7f);
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	
	public bool ObjectAboveBreakablePlatform(GameObject testObject) {
		if (testObject == null) {
			return false;	
		}
		else {
			Vector3 boxCentre = transform.position + TriggerBoxOffset;
			Vector3 sub = boxCentre - testObject.transform.position;
			// The test compares each axis against the box's half-size, and points on an edge count
			// as inside. With the default size, a point 4 units off on x is still inside, since
			// 8/2 = 4. Rotation and scale of the transform are ignored.
			if (Mathf.Abs(sub.x) <= TriggerBoxSize.x/2 && Mathf.Abs(sub.y) <= TriggerBoxSize.y/2 && Mathf.Abs(sub.z) <= TriggerBoxSize.z/2) {
				return true;
			}
			return false;
		}
	}
	
	public void OnDrawGizmos() {
		// Origin to make finding the object easier
		Gizmos.color = Color.yellow;
		Gizmos.DrawSphere(transform.position, 0.5f);
		
		Gizmos.color = Color.red;
		Gizmos.DrawWireCube(transform.position + TriggerBoxOffset, TriggerBoxSize);
	}	
}
