/*
 * Turns gamepad state into event-bus messages each frame: at most one stick-moved event,
 * preferring the right stick, plus one button event for every button reported pressed.
 */
using System;
using UnityEngine;

public class ControllerListener : MonoBehaviour
{
	public void Update()
	{
		CheckForAnalog();
		CheckForButtons();
	}
	
	// Checks if an analog stick has moved.
	// Sends an event if something has moved
	private void CheckForAnalog()
	{
		float analogX = Math.Abs(GamepadManager.Instance.getAnalog(ControllerAnalogs.RightStickX));
		float analogY = Math.Abs(GamepadManager.Instance.getAnalog(ControllerAnalogs.RightStickY));
		// Any nonzero deflection counts; no dead zone is applied here, so a stick resting slightly
		// off zero sends an event every frame.
		if(analogX > 0.0f || analogY > 0.0f)
		{
			OnControllerStickMove onStickMove = new OnControllerStickMove();
			onStickMove.StickMoved = OnControllerStickMove.ControllerStickMoved.ControllerRightStickMoved;
			Singleton<EventBus>.Instance.Send(onStickMove);
		}
		else
		{
			// The left stick is read only when the right stick is at rest, so when both sticks
			// move only the right-stick event is sent.
			analogX = Math.Abs(GamepadManager.Instance.getAnalog(ControllerAnalogs.LeftStickX));
			analogY = Math.Abs(GamepadManager.Instance.getAnalog(ControllerAnalogs.LeftStickY));
			if(analogX > 0.0f || analogY > 0.0f)
			{
				OnControllerStickMove onStickMove = new OnControllerStickMove();
				onStickMove.StickMoved = OnControllerStickMove.ControllerStickMoved.ControllerLeftStickMoved;
				Singleton<EventBus>.Instance.Send(onStickMove);
			}
		}
	}
	
	// Checks if a controller button is pressed.
	// Sends an event if a button is pressed
	private void CheckForButtons()
	{
		// Walks every ControllerButtons value, so several presses in one frame send several
		// events.
		Array values = Enum.GetValues(typeof(ControllerButtons));
		foreach(ControllerButtons controllerButton in values)
		{
			if(GamepadManager.Instance.isPressed(controllerButton))
			{
				OnControllerButtonPress onButtonPress = new OnControllerButtonPress();
				onButtonPress.PressedButton = controllerButton;
				Singleton<EventBus>.Instance.Send(onButtonPress);
			}
		}
	}
}
