/*
 * Fills optional UI fields for one boost that is looked up by name in the rules data: icon,
 * localized name, description lines, owned count and container limit. Awake resolves the
 * description once and refreshes the view, and OnEnable refreshes it again; any field left
 * unassigned is skipped. The count comes from the client's character data, but inside a level the
 * level's own tally is used instead.
 */
using System.Collections.Generic;
using Rules;
using TalviNia;
using UnityEngine;

public class BoostGUI : MonoBehaviour
{
	private const string defaultGUIGlue = "NEEDS DATA"; // this string is used to indicate that data is never set and thus in error.

	public UISprite icon;
	public UISprite iconDropShadow;
	public UISprite smallIcon;

	public UILabel name;
	public UILabel description;

	public UILabel currentAmount;
	public UILabel containerAmount;
	public UILabel currentAndContainerAmount;

	public string boostName = defaultGUIGlue;

	private Rules.BoostDescription boostDesc;
	
	void Awake()
	{
		// The placeholder means the name was never set; this is only logged, and the lookup still
		// runs.
		if(boostName == defaultGUIGlue)
		{
			GARLETORDebug.LogError("BoostGUI: BAD BOOST NAME - BoostGUI cannot work with default data. Current boost name: " + boostName);
		}

		boostDesc = RulesManager.instance.GetByName<BoostDescription>(boostName);
		
		UpdateBoostGUI();
	}

    void OnEnable()
    {
        UpdateBoostGUI();
    }

    public void UpdateBoostGUI()
    {
		var inventoryPlayerObject = GameManager.Instance.SessionData.InventoryPlayerObject;
		if(icon != null)
		{
			icon.spriteName = boostDesc.icon.path;

			if(iconDropShadow != null)
			{
				iconDropShadow.spriteName = boostDesc.icon.path;
			}
		}

		if(name != null)
		{
			name.text = TalviNia.LocManager.Instance.GetLocString(boostDesc.locName.id);
		}

		if(description != null)
		{
			string descriptionStr = string.Empty;
			List<string> experimentalDescriptions = boostDesc.GetRulesLocDescriptions(inventoryPlayerObject.go, CarnageOnlineManager.Instance.Client.ActiveCharacterLevel);
			// Lines are joined with newlines, with none after the last, so "A","B" gives "A\nB".
			for(int i = 0, iMax = experimentalDescriptions.Count; i < iMax; i++)
			{
				descriptionStr += experimentalDescriptions[i];
				if(i != experimentalDescriptions.Count - 1)
				{
					descriptionStr += "\n";
				}
			}

			description.text = descriptionStr;
		}

		online.common.ObfuscatedInt boostCount = CarnageOnlineManager.Instance.Client.GetActiveCharacterBoostQuantity(boostDesc.name); 
		// Inside a level, the level's per-boost tally, keyed by boost id, replaces the client's
		// count.
		if(LevelManager.Exists)
		{
			LevelManager.Instance.playerBoosts.TryGetValue(boostDesc.id, out boostCount);
		}

		if(currentAmount != null)
		{
			currentAmount.text = boostCount.ToString();
		}

		if(containerAmount != null)
		{
			containerAmount.text = ((int)inventoryPlayerObject.go.GetComponent<ObjectDescription>().rulesMixin.GetModifier(boostDesc.modifierLimiter)).ToString();
		}

		if(currentAndContainerAmount != null)
		{
			// Shown as the count over the limit taken from the inventory object's limiter
			// modifier, for example "3/5".
			int maxBoostCount = (int)inventoryPlayerObject.go.GetComponent<ObjectDescription>().rulesMixin.GetModifier(boostDesc.modifierLimiter);
			currentAndContainerAmount.text = (boostCount.ToString()) + "/" + (maxBoostCount.ToString());
		}
    }
}
