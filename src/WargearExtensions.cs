/*
 * Extension methods on Wargear that turn its rarity, first slot and archetype into localized
 * strings through LocManager.
 */
using TalviNia;
using Rules;
using UnityEngine;

public static class WargearExtensions
{
	public static string GetRarityLevelText(this Wargear wargear)
	{
		// Rarities 0 and 1 both give the common string; anything outside 0–5 returns a fixed,
		// untranslated error text.
		switch (wargear.rarity)
		{
		case 0:
			return LocManager.Instance.GetLocString("common_rarity_id");
		case 1:
			return LocManager.Instance.GetLocString("common_rarity_id");
		case 2:
			return LocManager.Instance.GetLocString("superior_rarity_id");
		case 3:
			return LocManager.Instance.GetLocString("rare_rarity_id");
		case 4:
			return LocManager.Instance.GetLocString("epic_rarity_id");
		case 5:
			return LocManager.Instance.GetLocString("mastercraft_rarity_id");
		default:
			return "Rarity Level Error";
		}
	}

	public static string GetSlotLocString(this Wargear wargear)
	{
		// The key is the first slot's name plus "_id", so the wargear needs at least one slot.
		return LocManager.Instance.GetLocString(wargear.slots[0].slot + "_id");
	}

	public static string GetArchetypeLocString(this Wargear wargear)
	{
		return LocManager.Instance.GetLocString(wargear.archetype);
	}
}
