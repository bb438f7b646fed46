/*
 * Shows the active character's level and experience, refreshed from Update about every
 * refreshDelay seconds, and toggles an armor description popup. Update records whether the popup
 * was visible each frame. OpenArmorDescription then toggles the popup against that recorded state,
 * not against any change made during the current frame.
 */
using System;
using Rules;
using UnityEngine;

public class CharacterInfoModule : ModuleContext
{
    public UILabel levelLabel;
    public UILabel expLabel;
    public UISprite expBarFill;
    public GameObject armorDescriptionPopup;
    public UILabel armorDescriptionLabel;
    bool wasArmorPopupActiveLastFrame = false;

    float refreshTimer;
    public float refreshDelay = 0.5f;

    void Start()
    {

    }

    public void UpdateCharacterInfo()
    {
        int level = CarnageOnlineManager.Instance.Client.ActiveCharacterLevel;
        float exp = CarnageOnlineManager.Instance.Client.ActiveCharacterExp;

        levelLabel.text = level.ToString();

        // Below the tuning data's max level, the bar shows progress toward expRequired. At max
        // level, the label shows a localized string and the bar is full and green.
        if (level < GameTuningData.Get().characterMaxLevel)
        {
            expLabel.text = exp.ToString();
            CombatData combatData = Singleton<GameManager>.Instance.SessionData.InventoryPlayerObject.combatData;
            if (combatData != null)
            {
                // For example, 250 exp with 1000 required gives a fill of 0.25.
                expBarFill.fillAmount = exp / combatData.expRequired;
            }
        }
        else
        {
            expLabel.text = TalviNia.LocManager.Instance.GetLocString("maximumLevel");
            expBarFill.fillAmount = 1.0f;
            expBarFill.color = Color.green;
        }
    }

    public void Update()
    {
        if( armorDescriptionPopup != null )
        {
            wasArmorPopupActiveLastFrame = armorDescriptionPopup.activeInHierarchy;
        }

        // refreshTimer starts at 0, so the first Update refreshes at once. After that the timer
        // counts down by frame time, so a 0.5 delay refreshes roughly twice a second.
        if (refreshTimer <= 0f)
        {
            refreshTimer = refreshDelay;
            UpdateCharacterInfo();
        }
        else
        {
            refreshTimer -= Time.deltaTime;
        }
    }

    public void OpenArmorDescription(GameObject sender)
    {
        if( wasArmorPopupActiveLastFrame )
        {
            armorDescriptionPopup.SetActive(false);
        }
        else
        {
            armorDescriptionPopup.SetActive(true);
            int level = CarnageOnlineManager.Instance.Client.ActiveCharacterLevel;
            float exp = CarnageOnlineManager.Instance.Client.ActiveCharacterExp;

            int totalDamageReceived = 0;
            // With totalDamageReceived at 0 and a level above zero, the ratio is 0 and $VALUE
            // reads 0. The ratio is capped at 0.8, or 80 percent.
            float absolutePercent = Mathf.Min((float)totalDamageReceived / ((level * 50.0f) + totalDamageReceived), 0.8f);
            
            string percentString = TalviNia.LocManager.Instance.GetLocString("armorPopupDescription");
            // The percent is truncated before it goes into the text, so 0.456 becomes "45".
            percentString = percentString.Replace("$VALUE", ((int)(absolutePercent * 100f)).ToString());
            percentString = percentString.Replace("$LEVEL", level.ToString());

            armorDescriptionLabel.text = percentString;
        }
    }
}
