using UnityEngine;

//this script shows how to control the lights from an outside script

[ExecuteInEditMode]
public class ToggleLightfader : MonoBehaviour
{
	/// <summary>
	/// With no target assigned, nothing runs, including in edit mode.
	/// </summary>
	public GameObject target;
	public bool on = true;
	
	public LightFader[] lightFaders = new LightFader[0];
	
	/// <summary>
	/// Match the target's active state to 'on' and toggle the light faders when it changes
	/// </summary>
    public void Update()
    {
        // Toggle target
        if( target && target.activeInHierarchy != on )
        {
            target.SetActive(on);

            // Toggle lightFaders
            foreach (LightFader lightFader in lightFaders)
            {
                // Faders are flipped, not set, so they must start in the state that matches the
                // target.
                lightFader.Toggle();
            }
        }
	}
}
