/*
 * On enabling, switches NGUI input to controller mode and selects this object.
 */
using UnityEngine;

public class FriendsListSelectionHelper : MonoBehaviour {
    public void OnEnable() {
        UICamera.currentScheme = UICamera.ControlScheme.Controller;
        UICamera.selectedObject = this.gameObject;
    }
}
