/*
 * Controller input events: which stick moved, exposed as an enum property, and which button was
 * pressed.
 */
using System;
using UnityEngine;


public class OnControllerStickMove : EventArgs
{
	public enum ControllerStickMoved
	{
		ControllerLeftStickMoved,
		ControllerRightStickMoved
	}
	public ControllerStickMoved StickMoved{ get; set;}
}

public class OnControllerButtonPress: EventArgs
{
	public ControllerButtons PressedButton;
}
