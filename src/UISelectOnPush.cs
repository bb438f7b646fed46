/*
 * Makes its own GameObject the NGUI selection when the parent UIScreen is pushed, and also when
 * the screen returns if alsoOnReturn is set, switching to the controller scheme first. With
 * gamepadOnly set, this happens only while a gamepad is connected.
 */
using UnityEngine;

/*
 * This script is used to select this gameobject when the UIScreen reports that it has been pushed.
 */
public class UISelectOnPush : MonoBehaviour 
{
	public bool alsoOnReturn = false;
	public bool gamepadOnly = true;
	
	private UIScreen screen;
	
	void Awake()
	{
		screen = GetComponentInParent<UIScreen>();
		
		EventDelegate.Add(screen.OnPushed, ScreenPushed);
		EventDelegate.Add(screen.OnReturned, ScreenReturned);
		
		// This covers a screen that was already on top before Awake ran and whose push event was
		// therefore missed.
		if(screen.IsOnTop)
		{
			ScreenPushed();
		}
	}
	
	void OnDestroy()
	{
		if (screen != null)
		{
			EventDelegate.Remove(screen.OnPushed, ScreenPushed);
			EventDelegate.Remove(screen.OnReturned, ScreenReturned);
		}
	}
	
	private void ScreenPushed()
	{
		// Skipped while the component is disabled or the object is inactive, so hidden objects
		// never take the selection.
		if (enabled && NGUITools.GetActive(gameObject))
		{
			if (!gamepadOnly || GamepadManager.Instance.PadCount() > 0)
			{
				UICamera.currentScheme = UICamera.ControlScheme.Controller;
				UICamera.selectedObject = gameObject;
			}
		}
	}
	
	private void ScreenReturned()
	{
		if (alsoOnReturn && enabled && NGUITools.GetActive(gameObject))
		{
			if (!gamepadOnly || GamepadManager.Instance.PadCount() > 0)
			{
				UICamera.currentScheme = UICamera.ControlScheme.Controller;
				UICamera.selectedObject = gameObject;
			}
		}
	}
}
