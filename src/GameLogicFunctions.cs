/*
 * Static helpers for spending currency and the UI around it. PushPurchaseConfirmationPopup checks
 * whether the player can afford a price. It then either runs the callback directly, asks for
 * confirmation above a per-currency threshold, or maps the shortfall to a CostCheckResult that
 * ApplyCostFailPopups turns into a popup. Those shortfall popups send the player to the real-money
 * store through SwitchToPurchaseScreen when OK is pressed. The class also holds a static event
 * fired by CheckInternetConnection, a wargear level lookup and a modifier icon lookup.
 */
using System;
using System.Collections.Generic;
using Rules;
using TalviNia;
using TalviNia.Store;

public static class GameLogicFunctions
{

    /// <summary>
    /// ApplyCostFailPopups shows no popup for Success.
    /// </summary>
    public enum CostCheckResult
    {
        Success,
        Not_Enough_PvPCurrency,
        Not_Enough_Credits,
        Not_Enough_Gold,
        Cannot_Process_Gold
    }

    public static void ApplyCostFailPopups(List<CostCheckResult> failTypes)
    {
        // Only the first result is shown; an empty list, or a list whose first entry is Success,
        // shows nothing.
        if (failTypes.Count > 0)
        {
            switch (failTypes[0])
            {
                case CostCheckResult.Not_Enough_Credits:
                    PopupDesc inGamePopup = Rules.RulesManager.instance.GetByName<PopupDesc>("notEnoughCurrency", true);
                    inGamePopup.icon = "ui_shared_currencyIcon_inGame";
                    // The OK delegate opens the store; every other delegate slot is null.
                    inGamePopup.Execute(null, null, null, null, (PopupInfo pi) => { SwitchToPurchaseScreen(); }, null, null);
                    break;
                case CostCheckResult.Not_Enough_Gold:
                    PopupDesc premiumPopup = Rules.RulesManager.instance.GetByName<PopupDesc>("notEnoughGold", true);
                    premiumPopup.icon = "ui_shared_currencyIcon_premium";
                    premiumPopup.Execute(null, null, null, null, (PopupInfo pi) => { SwitchToPurchaseScreen(); }, null, null);
                    break;
                case CostCheckResult.Not_Enough_PvPCurrency:
                    PopupDesc inGamePvPPopup = Rules.RulesManager.instance.GetByName<PopupDesc>("notEnoughPvpCurrency", true);
                    inGamePvPPopup.icon = "ui_shared_currencyIcon_pvp";
                    inGamePvPPopup.Execute(null, null, null, null, (PopupInfo pi) => { SwitchToPurchaseScreen(); }, null, null);
                    break;
                case CostCheckResult.Cannot_Process_Gold:
                    PopupDesc generalErrorPopup = Rules.RulesManager.instance.GetByName<PopupDesc>("connectionRequired", true);
                    // This case changes no icon and has no OK action.
                    generalErrorPopup.Execute();
                    break;
            }
        }
    }

    public static void SwitchToPurchaseScreen()
    {
        // If the store is already the top screen, nothing is pushed, so repeated shortfall popups
        // do not stack store screens.
        RealMoneyStoreScreen2 store = ScreenManager.Instance.GetTopScreen() as RealMoneyStoreScreen2;
        if (store == null)
        {
            store = ScreenManager.Instance.PushScreen<RealMoneyStoreScreen2>(null) as RealMoneyStoreScreen2;
            // The store opens on tab index 0 with the catalogs from IAPManager.
            store.Setup(Singleton<IAPManager>.Instance.getTabbedStoreCatalogs(), 0);
        }
    }

    public static void CheckInternetConnection()
    {
        // Invokes every handler subscribed to actionOnHold, if there are any; handlers stay
        // subscribed until ClearActionOnHold is called.
        if(actionOnHold != null)
            actionOnHold();
    }

    public static void ClearActionOnHold()
    {
        // Setting the event to null drops all subscribers at once.
        actionOnHold = null;
    }

    public static event Action actionOnHold = null;

    public static int GetCurrentAverageWargearLevel()
    {
        // Cached value of the active set of wargear, all leveled to the same level
        int wargearCost = -1;
        // Returns -1 when there is no GameManager or no inventory player object.
        if (Singleton<GameManager>.Exists && Singleton<GameManager>.Instance.SessionData.InventoryPlayerObject != null)
        {
            WargearManager inventory = Singleton<GameManager>.Instance.SessionData.InventoryPlayerObject.go.GetComponent<WargearManager>();
            // The number of items averaged comes from tuning data.
            wargearCost = inventory.GetTopAverageLevel(Rules.GameTuningData.Get().wargearNumForAverageLevel);
        }
        return wargearCost;
    }

    public static string GetIconSpriteForModifier(string challengeDetail)
    {
        string icon = String.Empty;
        // There is no case besides default, so every input logs an error and gets the PvP currency
        // icon.
        switch(challengeDetail)
        {

            default: 
                GARLETORDebug.LogError("Challenge Detail (" + challengeDetail + ") does not have an icon associated with it");
                icon = "ui_shared_currencyIcon_pvp";
                break;
        }
        return icon;
    }

    public delegate void PurchaseConfirmationCallback();

    /// <summary>
    /// The callback runs immediately, after the player confirms, or never (when the price is
    /// unaffordable or the popup is dismissed), so callers cannot count on it running.
    /// </summary>
    public static void PushPurchaseConfirmationPopup(GameConst.Currency currencyType, int price, PurchaseConfirmationCallback callback, string extraDescription = null, bool confirmEvenIfNotEnoughCurrency = false)
    {
        // When confirmEvenIfNotEnoughCurrency is set, the affordability check is skipped, so the
        // confirmation or the callback runs even when the balance is below the price.
        if (price <= CarnageOnlineManager.Instance.Client.GetCurrencyCount(currencyType) || confirmEvenIfNotEnoughCurrency)
        {
            {
                int thresholdNoConfirmation = 0;
                string confirmationTxt = string.Empty;
                string currencyIconTexture = string.Empty;

                // A currency outside these three keeps a threshold of 0 and empty text and icon,
                // so any positive price still shows the popup.
                switch (currencyType)
                {
                    case GameConst.Currency.Soft:
                    {
                        thresholdNoConfirmation = GameTuningData.Get().purchaseConfirmationThreshold.currency;
                        confirmationTxt = LocManager.Instance.GetLocString("you_sure_you_want_to_spend_silver_id");
                            currencyIconTexture = "ui_shared_currencyIcon_inGame";
                        break;
                    }
                    case GameConst.Currency.Hard:
                    {
                        thresholdNoConfirmation = GameTuningData.Get().purchaseConfirmationThreshold.premiumCurrency;
                        confirmationTxt = LocManager.Instance.GetLocString("you_sure_you_want_to_spend_gold_id");
                            currencyIconTexture = "ui_shared_currencyIcon_premium";
                        break;
                    }
                    case GameConst.Currency.Social:
                    {
                        thresholdNoConfirmation = GameTuningData.Get().purchaseConfirmationThreshold.pvpCurrency;
                        confirmationTxt = LocManager.Instance.GetLocString("you_sure_you_want_to_spend_bloodore_id");
                        currencyIconTexture = "ui_shared_currencyIcon_pvp";
                        break;
                    }
                }

                // A negative threshold turns confirmation off. For example, with a threshold of
                // 50, a price of 60 shows the popup and a price of 50 runs the callback at once;
                // with a threshold of 0, any price above 0 asks.
                if (thresholdNoConfirmation >= 0 && price > thresholdNoConfirmation)
                {
                    PopupInfo popupInfo = new PopupInfo(
                                              string.Empty,       // string title,
                                              LocManager.Instance.GetLocString("confirm_purchase_id").ToUpper(), // string TT_ID,
                                              confirmationTxt,    // string desc,
                                              extraDescription,   // extra desc
                                              100,                // int titleCoordOverride_X = 100,
                                              100,                // int titleCoordOverride_Y = 100, 
                                              false,              // bool hasContentAboveButtons = false, 
                                              false,              // bool hideDefaultPWIcon = false,
                                              true,               // bool useTTIDModifier = true 
                                              -1.0f,              // float titleReduceScaleWhenTextRefreshIsMoreThan = -1.0f,
                                              -1.0f,              // float aspectRatioOverride = -1
                                              string.Empty,       // string linkText = "__EMPTY__"
                                              "loc_id",           // string linkURL = "loc_id"
                                              PopupInfo.ButtonsEnabled.OK_CANCEL,        // ButtonsEnabled buttons                                      
                                              currencyIconTexture,// string buttonImage = ""
                                              null,               // Rules.PopupDesc stackReferenceToPush
                                              (PopupInfo pi) => { callback(); }, // PopupDesc.OnPopupOkClickDelegate OKClickDelegate
                                              null,               // PopupDesc.OnPopupCancelClickDelegate cancelClickDelegate
                                              null,               // PopupDesc.OnPopupCloseClickDelegate closeClickDelegate
                                              -1.0f,              // titleFontSize
                                              price.ToString()    // data
                    );


                    // The popup is pushed by prefab name and filled in afterward; the callback
                    // runs only on OK, and no cancel or close action is passed from here.
                    Popup purchaseConfirmationPopup = ScreenManager.Instance.PushScreen("PurchaseConfirmationPopup", null) as Popup;
                    purchaseConfirmationPopup.SetPopupInfo(popupInfo);
                }
                else
                {
                    // At or below the threshold, the purchase goes ahead without asking.
                    callback();
                }
            }
        }
        else
        {
            CostCheckResult checkResult;
            switch (currencyType)
            {
                case GameConst.Currency.Hard:
                    checkResult = CostCheckResult.Not_Enough_Gold;
                    break;
                case GameConst.Currency.Social:
                    checkResult = CostCheckResult.Not_Enough_PvPCurrency;
                    break;
                case GameConst.Currency.Soft:
                    checkResult = CostCheckResult.Not_Enough_Credits;
                    break;
                default:
                    // Any other currency is reported as Cannot_Process_Gold, which shows the
                    // connection-required popup.
                    checkResult = CostCheckResult.Cannot_Process_Gold;
                    break;
            }
            ApplyCostFailPopups(new List<CostCheckResult>() { checkResult });
        }
    }
}
