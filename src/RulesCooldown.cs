/*
 * Pairs one cooldown fill sprite with one status per button type through two static dictionaries
 * shared by every instance. Registering a status stores it by type and, if a button of that type
 * is enabled, binds it there; enabling a button picks up any stored status and records the button
 * under its type. Update then drains the fill from 1 to 0 over the remaining cooldown.
 */
using UnityEngine;
using System.Collections.Generic;
using Rules;

public class RulesCooldown : MonoBehaviour
{
    // Used to stitch up to a prefab action button and a definined status.
    public string buttonType = "please enter a button type"; // Sync with new setup
    public UISprite filledSprite;
    bool updateCooldownTotal = true;
    float cooldownTotal = 0.0001f;
    float cooldownTargetTime;
    internal StatusInstance status;
    RulesMixin rulesMixin;

    /// <summary>
    /// Static, so entries stay until removed, independent of any one component; one entry per type,
    /// and a later registration or enable replaces the earlier one.
    /// </summary>
    private static Dictionary<string, StatusInstance> registeredStatuses = new Dictionary<string, StatusInstance>();
    private static Dictionary<string, RulesCooldown> buttonLookup = new Dictionary<string, RulesCooldown>();

    /// <summary>
    /// Ignores the status and reports only whether a LevelManager exists.
    /// </summary>
    public static bool IsCurrentPlayer(StatusInstance statusInstance)
    {
        return Singleton<LevelManager>.Exists;
    }

    public static void RegisterStatus(StatusInstance statusInstance)
    {
        if (IsCurrentPlayer(statusInstance))
        {
            if (registeredStatuses.ContainsKey(statusInstance.status.buttonType))
            {
                registeredStatuses[statusInstance.status.buttonType] = statusInstance;
            }
            else
            {
                registeredStatuses.Add(statusInstance.status.buttonType, statusInstance);
            }
            if (buttonLookup.ContainsKey(statusInstance.status.buttonType))
            {
                buttonLookup[statusInstance.status.buttonType].status = statusInstance;
                buttonLookup[statusInstance.status.buttonType].rulesMixin = RulesManager.Instance().callbacks.GetRulesMixin(statusInstance.target);
            }
        }
    }

    public static void UnRegisterStatus(StatusInstance statusInstance)
    {
        if (IsCurrentPlayer(statusInstance))
        {
            registeredStatuses.Remove(statusInstance.status.buttonType);
            if (buttonLookup.ContainsKey(statusInstance.status.buttonType))
            {
                // Only the rules link is cleared; the status field stays, and with no link Update
                // shows an empty fill.
                buttonLookup[statusInstance.status.buttonType].rulesMixin = null;
            }
        }
    }

    void OnEnable()
    {
        if (registeredStatuses.ContainsKey(buttonType))
        {
            status = registeredStatuses[buttonType];
            // Without a LevelManager the status is kept but has no rules link, so Update shows an
            // empty fill until RegisterStatus binds one.
            if (IsCurrentPlayer(status))
            {
                rulesMixin = RulesManager.Instance().callbacks.GetRulesMixin(status.target);
            }
        }

        buttonLookup[buttonType] = this;
    }

    void OnDisable()
    {
        // Removes whichever button is stored under this type.
        buttonLookup.Remove(buttonType);
    }

    void Update()
    {
        if (status != null && status.id > 0 && filledSprite != null && rulesMixin != null)
        {
            //update cooldown
            float remainingTime = status.cooldownTimerNext - rulesMixin.totalElapsedTimeInSeconds;
            if (remainingTime > 0)
            {
                if (updateCooldownTotal)
                {
                    cooldownTotal = remainingTime;
                    cooldownTargetTime = Time.time + remainingTime;
                    updateCooldownTotal = false;
                }
                // Same snapshot as RulesAbility: 6 s left gives cooldownTotal 6, and 1.5 s later
                // fill is 4.5/6 = 0.75.
                float fillAmount = (cooldownTargetTime - Time.time) / cooldownTotal;
                if (fillAmount <= 0)
                {
                    updateCooldownTotal = true;
                    fillAmount = 0;
                }
                if (filledSprite.fillAmount != fillAmount) filledSprite.fillAmount = fillAmount;

            }
            else
            {
                updateCooldownTotal = true;
                if (filledSprite.fillAmount != 0) filledSprite.fillAmount = 0;
            }
        }
        else if (filledSprite != null && filledSprite.fillAmount != 0)
        {
            filledSprite.fillAmount = 0;
        }
    }
}
