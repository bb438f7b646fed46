/*
 * Payload types for the event bus around the campaign map and its HUD; the classes with no fields
 * signal by their type alone.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TalviNia;
using carnage.client;
using Rules;
using GARLETOR;

public class OnButtonStateChange : System.EventArgs
{
    /// <summary>
    /// FeatureButton reads condition as the unlocked flag for LockState and as badge visibility for
    /// Badging; it reads stars only with LockState.
    /// </summary>
    public FeatureButton.FeatureType featureType;
    public FeatureButton.ButtonEventType eventType;
    public bool condition;
    public int stars;
}

public class OnPlayerBarStoreButtonClicked : System.EventArgs
{

}

public class OnPlayerBarBackButtonClicked : System.EventArgs
{

}

public class OnCampaignMapFocusChanged : System.EventArgs
{
    public CampaignScreenContext.CampaignComponentFocus NewCampaignFocus;
}

public class OnCampaignMapHUDFocus : System.EventArgs
{

}

public class OnTreasureCollected : System.EventArgs
{

}

public class OnTriggerAbility : EventArgs
{
    public int abilityNumber;
}

public class OnDisplayStatusEventDescription : EventArgs
{
    public List<string> descriptions;
}

public class OnEnterCampaignMap : EventArgs
{

}
