/*
 * Shows a localized string with its $ARMORPERCENT token replaced by a capped percentage derived
 * from a shared armor value and the active character level. SetCurrentArmorValue stores that value
 * in a static field, and OnEnable uses whatever was stored last.
 */
using TalviNia;
using UnityEngine;

public class ArmorCalculationLabel : MonoBehaviour
{
    public UILabel sourceLabel;
    public string locID = string.Empty;

    public static float currentArmorValue = 0;

    void OnEnable()
    {
        if (sourceLabel == null)
        {
            sourceLabel = GetComponent<UILabel>();
        }

        var strng = TalviNia.LocManager.Instance.GetLocString(locID);
        var currentArmorText = GetComponent<CopyLabel>().otherLabel.text;
        //X = min( currentArmorValue / (50 * playerLevel + currentArmorValue), 0.8) * 100

        float damageReceivedPercentage = Mathf.Min(currentArmorValue / (50f * (CarnageOnlineManager.Instance.Client.ActiveCharacterLevel) + currentArmorValue), .8f);
        // For example, armor 500 at level 10 gives 500/(500+500) = 0.5, shown as 50. The ratio is
        // capped at 0.8 and the percentage is truncated.
        int damageReceived = (int)(damageReceivedPercentage * 100);

        strng = strng.Replace("$ARMORPERCENT", damageReceived.ToString());
        sourceLabel.text = strng;
    }

    public static void SetCurrentArmorValue(GameObject target)
    {
        Rules.RulesMixin mixin = ComponentAccessor.GetAccessor(target).combatData.rulesMixin;
        currentArmorValue = mixin.GetModifier(Rules.ModifierType.Armor);
        // Flat armor is raised by the armor-percent modifier, so 200 with 25 gives 200 + 50 = 250.
        currentArmorValue = currentArmorValue + (currentArmorValue * mixin.GetModifier(Rules.ModifierType.ArmorPercent)) * .01f;
    }
}
