/*
 * Binds ability statuses to on-screen buttons through two per-type lists on the level manager:
 * enabled buttons and registered statuses. A status registered while a free button exists binds to
 * the first one; a button enabled later takes the first registered status no button holds; a
 * disabled or destroyed button hands its status to a free button of its type. A bound button shows
 * the status icon, value and cooldown fill and fires the status trigger when the event bus sends
 * its ability number.
 */
using UnityEngine;
using System.Collections.Generic;
using Rules;

public class RulesAbility : MonoBehaviour 
{
    // Used to stitch up to a prefab action button and a definined Status.
    public string buttonType = "please enter a button type"; // Sync with new setup

    public UISprite abilitySprite;
    public UISprite filledSprite;
    public UILabel displayStatusValue;
    public int abilityNumber;
    public GameObject[] onlyShowIfRegisteredAbility = new GameObject[0];
    /// <summary>
    /// While true, the next frame with cooldown time left takes a fresh snapshot of the cooldown
    /// length; cleared once taken and set again when the cooldown runs out.
    /// </summary>
    bool updateCooldownTotal = true;
    float cooldownTotal = 0.0001f;
    float cooldownTargetTime;
    internal StatusInstance status;
    RulesMixin rulesMixin;

    /// <summary>
    /// Returns true for every status, so the player check in the register methods passes whenever a
    /// LevelManager exists.
    /// </summary>
    public static bool IsCurrentPlayer(StatusInstance statusInstance)
    {
        return true;
    }

    public static void RegisterStatus(StatusInstance statusInstance)
    {
        if (Singleton<LevelManager>.Exists && IsCurrentPlayer(statusInstance))
        {
            // Every status is kept in the per-type list even when no button takes it, so a button
            // enabled later can still bind it in OnEnable.
            if (Singleton<LevelManager>.Instance.abilityRegisteredStatuses.ContainsKey(statusInstance.status.buttonType))
            {
                // Log all statuses that would nerfed on single button.
                Singleton<LevelManager>.Instance.abilityRegisteredStatuses[statusInstance.status.buttonType].Add(statusInstance);
            }
            else
            {
                Singleton<LevelManager>.Instance.abilityRegisteredStatuses.Add(statusInstance.status.buttonType, new List<StatusInstance>() { statusInstance });
            }

            if (Singleton<LevelManager>.Instance.abilityButtonLookup.ContainsKey(statusInstance.status.buttonType))
            {
                var abilityButtonLooup = Singleton<LevelManager>.Instance.abilityButtonLookup[statusInstance.status.buttonType];
                // Binds to the first button with no status; the error is logged only when the last
                // button is reached and it is still bound. An empty button list logs nothing.
                for (int i = 0, imax = abilityButtonLooup.Count; i < imax; i++)
                {
					var rulesAbility = abilityButtonLooup [i];
                    if (rulesAbility.status == null)
                    {
                        RulesAbility buttonReg = rulesAbility;
                        buttonReg.RegisterAbility(statusInstance);
                        break;
                    }
                    else if (i == abilityButtonLooup.Count - 1)
                    {
                        GARLETORDebug.LogError("Tried to register an ability but ran out of buttons! buttonType: " + statusInstance.status.buttonType +
                            " abilityTrigger: " + statusInstance.status.abilityTrigger);
                    }
                }
            }
        }
    }

    public static void UnRegisterStatus(StatusInstance statusInstance)
    {
        if (Singleton<LevelManager>.Exists && IsCurrentPlayer(statusInstance))
        {
            if (Singleton<LevelManager>.Instance.abilityRegisteredStatuses.ContainsKey(statusInstance.status.buttonType))
            {
                Singleton<LevelManager>.Instance.abilityRegisteredStatuses[statusInstance.status.buttonType].Remove(statusInstance);
            }
            if (Singleton<LevelManager>.Instance.abilityButtonLookup.ContainsKey(statusInstance.status.buttonType))
            {
                // Clears only the button holding this exact instance and hides its extra art; the
                // status is not handed to another button.
                foreach (RulesAbility rulesAbility in Singleton<LevelManager>.Instance.abilityButtonLookup[statusInstance.status.buttonType])
                {
                    if (rulesAbility.status == statusInstance)
                    {
                        rulesAbility.status = null;
                        rulesAbility.rulesMixin = null;
                        rulesAbility.DisplayArt(false);
                        break;
                    }
                }
            }
        }
    }

    private static bool IsStatusClaimed(List<RulesAbility> abilities, StatusInstance statusInstance)
    {
        foreach (RulesAbility rulesAbility in abilities)
        {
            if (rulesAbility.status == statusInstance)
            {
                return true;
            }
        }
        return false;
    }

    void OnEnable()
    {
        // Extra art stays hidden until a status binds, since RegisterAbility is the only place
        // that shows it.
        DisplayArt(false);
        Singleton<EventBus>.Instance.AddListener<OnTriggerAbility>(TriggerButton);

        if (Singleton<LevelManager>.Exists)
        {
            if (!Singleton<LevelManager>.Instance.abilityButtonLookup.ContainsKey(buttonType))
            {
                Singleton<LevelManager>.Instance.abilityButtonLookup.Add(buttonType, new List<RulesAbility>());
            }
            var abilityButtonLooup = Singleton<LevelManager>.Instance.abilityButtonLookup[buttonType];

            // Register Action button.
            abilityButtonLooup.Add(this);

            // If there is a active status try and register to the action button.
            if (Singleton<LevelManager>.Instance.abilityRegisteredStatuses.ContainsKey(buttonType))
            {
                var abilityRegisteredStatus = Singleton<LevelManager>.Instance.abilityRegisteredStatuses[buttonType];
				for (int i = 0, imax = abilityRegisteredStatus.Count; i < imax; i++)
                {
					var status = abilityRegisteredStatus [i];
                    // Takes the first registered status no button of this type holds: with
                    // statuses A and B and A already on another button, this button takes B.
                    if (!IsStatusClaimed(abilityButtonLooup, status))
                    {
                        RegisterAbility(status);
                        break;
                    }
                }
            }
        }
    }

    void OnDisable()
    {
        Singleton<EventBus>.Instance.RemoveListener<OnTriggerAbility>(TriggerButton);
        // UnRegister runs here and again in OnDestroy; by the second call this button is out of
        // the list and its status is null, so that call hands nothing over.
        UnRegister();
    }

    /// <summary>
    /// The event listener added in OnEnable is removed on disable and again on destroy.
    /// </summary>
    void OnDestroy()
    {
        Singleton<EventBus>.Instance.RemoveListener<OnTriggerAbility>(TriggerButton);
        UnRegister();
    }

    /// <summary>
    /// The first remaining button of this type that has no status takes this button's status. This
    /// button then ends up with neither a status nor a rules link.
    /// </summary>
    void UnRegister()
    {
        if (Singleton<LevelManager>.Exists && Singleton<LevelManager>.Instance.abilityButtonLookup.ContainsKey(buttonType))
        {
            Singleton<LevelManager>.Instance.abilityButtonLookup[buttonType].Remove(this);
            if (status != null)
            {
                foreach (RulesAbility rulesAbility in Singleton<LevelManager>.Instance.abilityButtonLookup[buttonType])
                {
                    // Rebind new button to old buttons sattus.
                    if (rulesAbility.status == null)
                    {
                        rulesAbility.RegisterAbility(status);
                        break;
                    }
                }
            }
        }
        status = null;
        rulesMixin = null;
    }

    /// <summary>
    /// Drives the fill sprite from the status cooldown: full while the ability conditions fail,
    /// draining from 1 to 0 while time remains, and empty otherwise or when no status with a
    /// positive id and rules link is bound.
    /// </summary>
    void Update()
    {
        if (status != null && status.id > 0 && filledSprite != null && rulesMixin != null)
        {
            //update cooldown
            if (!status.status.abilityConditions.Evaluate(buttonType, status.target, status.target))
            {
                filledSprite.fillAmount = 1;
                return;
            }
            // remainingTime is on the rules mixin's clock; the snapshot below maps its end onto
            // Time.time, and the fill is measured against that fixed end.
            float remainingTime = status.cooldownTimerNext - rulesMixin.totalElapsedTimeInSeconds;
            if (remainingTime > 0)
            {
                if(updateCooldownTotal)
                {
                    cooldownTotal = remainingTime;
                    cooldownTargetTime = Time.time + remainingTime;
                    updateCooldownTotal = false;
                }
                // Example: 4 s remaining at the snapshot gives cooldownTotal 4; one second later
                // fill is 3/4 = 0.75. cooldownTotal is positive here because it was taken from a
                // remainingTime above zero.
                float fillAmount = (cooldownTargetTime - Time.time) / cooldownTotal;
                // Once Time.time passes the snapshot's end the fill stops at 0, and the next frame
                // with time left takes a new snapshot.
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

    public void TriggerAbility()
    {
        // The status target serves as both source and target, for the condition check and for the
        // fired event.
        if (status != null && rulesMixin != null && !string.IsNullOrEmpty(status.status.abilityTrigger) &&
            status.status.abilityConditions.Evaluate(buttonType, status.target, status.target))
        {
            rulesMixin.OnEvent(status.status.abilityTrigger, status.target, status.target, null);
            // Unlike RegisterAbility, this refresh shows the raw value with no "*" for values over
            // 99.
            displayStatusValue.text = status.runtimeValue.ToString();
        }
    }

    void DisplayArt(bool display)
    {
		for (int i = 0, imax = onlyShowIfRegisteredAbility.Length; i < imax; i++) 
		{
			onlyShowIfRegisteredAbility[i].SetActive(display);
		}
    }

    /// <summary>
    /// Binds the status, looks up the rules link for the status target, shows the extra art and
    /// fills the value label and icon.
    /// </summary>
    void RegisterAbility(StatusInstance status)
    {
        this.status = status;
        this.rulesMixin = RulesManager.Instance().callbacks.GetRulesMixin(this.status.target);
        DisplayArt(true);
        string statusValue = status.runtimeValue.ToString();
        // Values above 99 show as "*": 99 shows "99", 100 shows "*".
        if (status.runtimeValue > 99)
        {
            statusValue = "*";
        }
        displayStatusValue.text = statusValue;

        if (!string.IsNullOrEmpty(status.status.icon.path))
        {
            abilitySprite.spriteName = status.status.icon.path;
        }
    }

    // Call action from pressing Ability Button on gui.
    void TriggerButton(object sender, OnTriggerAbility args)
    {
        // Every button hears each OnTriggerAbility event and reacts only to its own abilityNumber.
        if (args.abilityNumber == abilityNumber)
        {
            TriggerAbility();
        }
    }
}
