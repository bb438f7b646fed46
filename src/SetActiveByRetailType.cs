/*
 * Once per enable, in the first LateUpdate, sets the object's active state according to its retail
 * type.
 */
using UnityEngine;

public class SetActiveByRetailType : MonoBehaviour
{
	public enum RetailType
	{
		FreeToPlay,
		Premium,
		All
	}

	private bool executed;

	public RetailType retailType = RetailType.All;

	private void OnEnable()
	{
		// Reset on each enable so the check runs again.
		executed = false;
	}

	private void LateUpdate()
	{
		if (!executed)
		{
			// All leaves the object unchanged. Premium ends inactive. FreeToPlay is switched off
			// and back on, ending active.
			if (retailType != RetailType.All)
			{
				base.gameObject.SetActive(false);
				if (retailType == RetailType.FreeToPlay)
				{
					base.gameObject.SetActive(true);
				}
			}
			// Set after the toggling, because re-enabling calls OnEnable, which clears the flag.
			executed = true;
		}
	}
}
