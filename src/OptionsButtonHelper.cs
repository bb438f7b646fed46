/*
 * Each frame, turns the sibling key binding on only while the campaign screen is the top screen.
 */
using UnityEngine;

public class OptionsButtonHelper : MonoBehaviour
{
	private UIKeyBinding ukb;

	private void Awake()
	{
		// A UIKeyBinding must be on the same object.
		ukb = GetComponent<UIKeyBinding>();
	}

	private void Update()
	{
		if (ScreenManager.Instance.GetTopScreen() is CampaignScreenContext)
		{
			ukb.enabled = true;
		}
		else
		{
			ukb.enabled = false;
		}
	}
}
