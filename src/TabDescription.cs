/*
 * Chooses a localized description each time the tab is enabled, by matching its label text against
 * the Supply Cache and Blood Ore names. ChangeDescription then sends that description through the
 * static onSelect event.
 */
using UnityEngine;

using TalviNia.Tags;

public class TabDescription : MonoBehaviour
{
	public delegate void TabnSelected(string desc);
	public static event TabnSelected onSelect;

	[HideInInspector]
	[RagTag("Tab Label")]public UILabel TabLabel;
	private string desc;
	public string SupplyCache = "Supply Cache";
	public string BloodOre = "Blood Ore";

	void OnEnable()
	{
		if(TabLabel.text.Equals(SupplyCache))
		{
			desc = TalviNia.LocManager.Instance.GetLocString("supply_cache_desc_new");
		}
		else if (TabLabel.text.Equals(BloodOre))
		{
			desc = TalviNia.LocManager.Instance.GetLocString("bloodOreCategory");
		} else 
		{
			// Any other label text gets the purchaseMiddle_id string.
			desc = TalviNia.LocManager.Instance.GetLocString("purchaseMiddle_id");
		}
	}

	public void ChangeDescription()
	{
		if(onSelect != null)
			onSelect(desc); 
	}

	public string getDesc()
	{
		return desc;
	}

}
