/*
 * Analog controller axes numbered from zero; None comes last, with the value 6.
 */
using UnityEngine;

public enum ControllerAnalogs
{
	LeftStickX,
	LeftStickY,
	RightStickX,
	RightStickY,
	LeftTrigger,
	RightTrigger,
	None
}
