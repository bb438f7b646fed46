using UnityEngine;

/*
 * Triggers the configured in-game boost when the button is clicked
 */
public class BoostButtonPress : MonoBehaviour
{
	/// <summary>
	/// Explicit values keep the serialized choice stable in the inspector if members are reordered.
	/// </summary>
	public enum BoostType
	{
		Rage = 0,	
		Grenade = 1,
		HealthPack = 2
	}
	/// <summary>
	/// Determines which trigger function to call
	/// </summary>
	public BoostType BoostButtonType;
	
	void Start()
	{
		// Subscribes in Start and never unsubscribes; the listener lives with this object.
		UIEventListener.Get(gameObject).onClick += ButtonClick;
	}
	
	/// <summary>
	/// When button is clicked, we determine which trigger function to call
	/// </summary>
	/// <param name="go">Go.</param>
	private void ButtonClick(GameObject go)
	{
		// Any value outside the three listed types does nothing on click.
		switch(BoostButtonType)
		{
			case BoostType.Rage:
				BoostCombatHelpers.TriggerRageBoost();
				break;
			case BoostType.Grenade:
				BoostCombatHelpers.TriggerGrenadeBoost();
				break;
			case BoostType.HealthPack:
				BoostCombatHelpers.TriggerHealthPackBoost();
				break;
		}
	}
}
