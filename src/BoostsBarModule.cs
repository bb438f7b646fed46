/*
 * Shows the player's boost stocks as "current/max" labels. OnEnable caches the inventory player's
 * rules mixin, and RefreshBoosts needs that cache first. RefreshBoosts updates each BoostGUI,
 * reads quantities from the online client and caps from the mixin's container modifiers, then
 * writes three labels.
 */
using carnage.client;
using Rules;
using UnityEngine;

public class BoostsBarModule : ModuleContext
{
    private RulesMixin playerMixin;

    public BoostGUI[] boostGUIElements = new BoostGUI[0];

    public void OnEnable()
    {
        playerMixin = Singleton<GameManager>.Instance.SessionData.InventoryPlayerObject.combatData.rulesMixin;
    }

    public void RefreshBoosts()
    {
        for(int i = 0, count = boostGUIElements.Length; i < count; i++)
        {
            boostGUIElements[i].UpdateBoostGUI();
        }
        carnage.client.CarnageClient client = CarnageOnlineManager.Instance.Client;

        // The casts drop the fraction of each modifier value, so a cap of 2.9 shows as 2.
        int maxHealthPacks = (int)playerMixin.GetModifier(ModifierType.HealthPackContainer);
        int maxRage = (int)playerMixin.GetModifier(ModifierType.RageContainer);
        int maxGrenades = (int)playerMixin.GetModifier(ModifierType.GrenadeContainer);

        SetElementValue("healthBoostValue", client.GetActiveCharacterBoostQuantity("healthPack"), maxHealthPacks);
        SetElementValue("enrageBoostValue", client.GetActiveCharacterBoostQuantity("rage"), maxRage);
        SetElementValue("grenadeBoostValue", client.GetActiveCharacterBoostQuantity("grenade"), maxGrenades);
    }

    private void SetElementValue(string elementName, int current, int max)
    {
        string currentString = current.ToString();
        string maxString = max.ToString();

        // Crude fitting of a digit into 2 numbers
        if (current > 99)
            currentString = "**";

        if (max > 99)
            maxString = "**";

        GetLabel(elementName).text = currentString + '/' + maxString;
    }
}
