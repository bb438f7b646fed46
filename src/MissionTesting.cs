/*
 * Toggles a static testing flag and a level modifier from the UI, and keeps the on and off buttons
 * showing the opposite of the flag.
 */
using UnityEngine;

public class MissionTesting : MonoBehaviour
{
	public static bool enabled = false;
	public static int levelModifier = 0;
	public GameObject turnOnButton;
	public GameObject turnOffButton;

	public void Start()
	{
		turnOnButton.SetActive(!enabled);
		turnOffButton.SetActive(enabled);
	}

	public void TurnOn()
	{
		turnOnButton.SetActive(false);
		turnOffButton.SetActive(true);
		enabled = true;
	}
	public void TurnOff()
	{
		turnOnButton.SetActive(true);
		turnOffButton.SetActive(false);
		enabled = false;
	}

	public void UpdateLevelModifier(UIInput input)
	{
		// int.Parse throws on empty or non-numeric text, and the modifier then keeps its old
		// value.
		levelModifier = int.Parse(input.value);
	}
}
