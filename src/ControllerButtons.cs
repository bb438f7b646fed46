/*
 * Controller buttons numbered from zero; None comes last, with the value 14.
 */
using UnityEngine;

public enum ControllerButtons
{
	LeftStickClick,
	RightStickClick,
	X,
	Y,
	A,
	B,
	DPadUp,
	DPadDown,
	DPadLeft,
	DPadRight,
	LeftShoulder,
	RightShoulder,
	LeftSpecial,
	RightSpecial,
	None
}
