/*
 * On disable, rewinds every child tweener, inactive ones included, and enables each.
 */
using UnityEngine;

public class ResetTweensOnHide : MonoBehaviour {
	void OnDisable() {
		var t = GetComponentsInChildren<UITweener>(true);
		for(var i = t.Length-1; i > -1; i--) {
			t[i].ResetToBeginning();
			t[i].enabled = true;
		}
	}
}
