using UnityEngine;

/// <summary>
/// On an item that controller navigation can move between areas (inventory, equipment slots):
/// once ShouldUpdateGamepadArea is set, the controller selection follows the item into the area it
/// now stands in.
/// </summary>
public class UIGamepadAreaKeyNavigation : MonoBehaviour
{
    public bool ShouldUpdateGamepadArea = false;

    void LateUpdate()
    {
        if (ShouldUpdateGamepadArea)
        {
            ShouldUpdateGamepadArea = false;
            if (gameObject.activeInHierarchy)
            {
                UICamera.currentScheme = UICamera.ControlScheme.Controller;
                UICamera.selectedObject = gameObject;
            }
        }
    }
}
