/*
 * Each frame, while this object is selected or hovered in UICamera, activates every entry of
 * enableObjects and deactivates every entry of disableObjects. When it is neither, it does the
 * reverse. Null entries are skipped.
 */
using UnityEngine;

public class SetActiveOnSelect : MonoBehaviour {
	
	public GameObject[] enableObjects;
	public GameObject[] disableObjects;
	public bool enterMap;

	void Update () {
		if(gameObject == UICamera.selectedObject || gameObject == UICamera.hoveredObject) {
			// Needs enableObjects[0] to exist and to have a UIWidget when enterMap is true.
			if (enterMap) enableObjects[0].GetComponent<UIWidget>().alpha = 1f;

			int cachedEnableObjectsLength = enableObjects.Length;
			for (int e = 0; e < cachedEnableObjectsLength; e ++) {
				if (enableObjects[e] != null) {
					// activeInHierarchy, not activeSelf: if an entry's parent is inactive,
					// SetActive(true) is called again on every frame.
					if (enableObjects[e].activeInHierarchy == false) {
						enableObjects[e].SetActive (true);
					}
				}
			}
			int cachedDisableObjectsLength = disableObjects.Length;
			for (int d = 0; d < cachedDisableObjectsLength; d ++) {
				if (disableObjects[d] != null) {
					if (disableObjects[d].activeInHierarchy == true) {
						disableObjects[d].SetActive (false);
					}
				}
			}
		} else {
			int cachedEnableObjectsLength = enableObjects.Length;
			for (int e = 0; e < cachedEnableObjectsLength; e ++) {
				if (enableObjects[e] != null) {
					if (enableObjects[e].activeInHierarchy == true) {
						enableObjects[e].SetActive (false);
					}
				}
			}
			int cachedDisableObjectsLength = disableObjects.Length;
			for (int d = 0; d < cachedDisableObjectsLength; d ++) {
				if (disableObjects[d] != null) {
					if (disableObjects[d].activeInHierarchy == false) {

						disableObjects[d].SetActive (true);
					}
				}
			}
		}
	}
}
