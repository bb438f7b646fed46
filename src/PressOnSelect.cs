/*
 * When a gamepad is connected and this object becomes selected, fakes a controller Return press on
 * the selected object over two frames. Selecting the object therefore acts like clicking it.
 */
using System.Collections;
using UnityEngine;

public class PressOnSelect : MonoBehaviour
{
	private void OnSelect(bool selected)
	{
		if (GamepadManager.Instance.PadCount() != 0 && selected)
		{
			StartCoroutine(SimulateClick());
		}
	}

	public IEnumerator SimulateClick()
	{
		FakePress(true, false);
		// The press and the release happen on separate frames, so the release is processed after
		// the press.
		yield return null;
		FakePress(false, true);
		yield return null;
	}

	private void FakePress(bool pressed, bool unpressed)
	{
		UICamera.currentScheme = UICamera.ControlScheme.Controller;
		UICamera.currentKey = KeyCode.Return;
		UICamera.currentTouch = UICamera.controller;
		// Points the controller touch at the selected object for ProcessTouch, then clears the
		// touch and the key so later input starts from a blank state.
		UICamera.currentTouch.last = UICamera.currentTouch.current;
		UICamera.currentTouch.current = UICamera.selectedObject;
		ScreenManager.Instance.MainUICamera.ProcessTouch(pressed, unpressed);
		UICamera.currentTouch.last = null;
		UICamera.currentTouch = null;
		UICamera.currentKey = KeyCode.None;
	}
}
