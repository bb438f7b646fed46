/*
 * Redeems promotional codes for rewards by reusing the star reward popup flow of its base class. A
 * submitted code is reformatted, checked locally for format and checksum, and sent to the online
 * player service if it passes. The success handler turns each redeemed product into a StarReward
 * with its loot and drops the code from the saved pending list. It then puts the server's rewards
 * in the shared static list and shows the first one. Each failure, local or remote, pushes a
 * MarketingProblemPopup with a localised message.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Rules;
using Rules.StarRewards;
using TalviNia;
using carnage.client;
using carnage.common.services.players;
using online.common.services.productkey;
using online.client.bootstrap;

public class MarketingRewards : StarRewards
{

	/// <summary>
	/// Being static, this flag is shared by every instance; it is set before a redeem request and
	/// cleared by either response handler.
	/// </summary>
	private static bool lucyCallbacksSet = false;
    private carnage.client.CarnageClient lucyClient;

    /// <summary>
    /// Holds the code most recently sent, so the success handler can remove it from the saved
    /// pending codes.
    /// </summary>
    string lastAttemptedCode = string.Empty;

    public MarketingRewards() : base()
    {
    }
    // Virtual Functions
    public override void Start()
    {
        // The type is passed on to StarRewardPopup.SetRewardData; this override does not call
        // base.Start, so no star totals are computed here.
        m_currentType = 
            StarRewards.Type.MarketingReward;

        // Opening the input on start only when pending codes are saved means a logged-in player
        // sees the dropdown popup.
        if(Singleton<GameManager>.Instance.SavedData.PersistentPlayerData.marketingRedemptionCodes.Count > 0)
        {
        	PopupInput(null, null);
        }

    }

    private void OnEnable ()
    {
    	Singleton<EventBus>.Instance.AddListener<OnMarketingCodeSubmit>( HandleMarketingCodeSubmitted );
    	Singleton<EventBus>.Instance.SetListener<OnCollectRewardClick>( CollectReward );
    }
    
    private void OnDisable()
    {
    	Singleton<EventBus>.Instance.RemoveListener<OnMarketingCodeSubmit>( HandleMarketingCodeSubmitted );
    	Singleton<EventBus>.Instance.RemoveListener<OnCollectRewardClick>( CollectReward );
    }
    
    public void Update()
    {
    }    

    public void HandleMarketingCodeSubmitted(System.Object sender, OnMarketingCodeSubmit args)
    {
		// The code is normalised first, so the signature check and the saved-code lookup both see
		// the same formatted text.
		string redeemCode = ConvertToMarketingCode(args.MarketingCode);
        lastAttemptedCode = redeemCode;

        byte[] customSecretKey = System.Convert.FromBase64String("PLACEHOLDERSECRETKEY");

        // This check runs locally, before any request, so badly formed codes never reach the
        // server.
        online.common.services.productkey.ProductKeyHelper.ValidationResults validationResults = online.common.services.productkey.ProductKeyHelper.IsKeySignatureValid(customSecretKey, redeemCode);

        lucyClient = CarnageOnlineManager.Instance.Client;

        switch(validationResults)
        {
            case online.common.services.productkey.ProductKeyHelper.ValidationResults.UnknownFormat:
            	string unknownProductFormatDescription = LocManager.Instance.GetLocString("invalidCodeFormat");
                ScreenManager.Instance.PushScreen<MarketingProblemPopup>().SetErrorDescription(unknownProductFormatDescription);
                break;
            case online.common.services.productkey.ProductKeyHelper.ValidationResults.InvalidChecksum:
                string invalidChecksumCodeDescription = LocManager.Instance.GetLocString("invalidCodeChecksum");
                ScreenManager.Instance.PushScreen<MarketingProblemPopup>().SetErrorDescription(invalidChecksumCodeDescription);
                break;
            case online.common.services.productkey.ProductKeyHelper.ValidationResults.Valid:

                // The authenticator is attached only when the flag is clear, so repeated valid
                // submissions before a response do not set it again.
                if (!lucyCallbacksSet)
                {
                    lucyClient.SetPerCallAuthenticator(online.common.Headers.ExternalAuthProvider.Carnage, PlayerPrefs.GetString(GameAccountManager.ACCOUNT_SECRET_KEY), "1");
                    lucyCallbacksSet = true;
                }
                // The request is asynchronous; one of the two handlers runs later and pops the
                // WaitingScreen pushed just below.
                lucyClient.PlayerClient.CarnRedeemProductKey(redeemCode)
                      .WithSuccessHandler(OnRedeemProductKeySucceeded)
                      .WithFailureHandler(OnRedeemProductKeyFailed)
                      .Execute();

                ScreenManager.Instance.PushScreen<WaitingScreen>();
                break;
        }

        // Both input popups are popped whatever the validation result, so the player is left on
        // either the problem popup or the waiting screen.
        ScreenManager.Instance.PopScreen<RedeemInputPopup>();
        ScreenManager.Instance.PopScreen<RedeemInputDropdownPopup>();
    }

    void OnRedeemProductKeySucceeded(carnage.common.services.players.CarnRedeemProductKeyResponse response)
    {
        lucyCallbacksSet = false;
        ScreenManager.Instance.PopScreen<WaitingScreen>();

        if(response.keyResp.result == online.common.services.productkey.RedeemProductKeyResponse.Result.Success)
        {
            foreach (ProductKeyRedemption pkr in response.keyResp.productKeyRedemptions)
            {
                string rewardDescription = pkr.product.productDescription;
                StarReward starReward = RulesManager.Instance().GetByName<StarReward>(rewardDescription, false);
                if (starReward != null)
                {
                	// Each matching product overwrites nextLoot and nextStarReward, so with
                	// several products the last match is kept.
                	Loot l = RulesManager.Instance().GetByName<Loot>(starReward.loot, true);
                    nextLoot = l;
                    nextStarReward = starReward;

                    //remove from persistent data so we dont show the dropdown next time the user goes to the inventory screen.
                    if (Singleton<GameManager>.Instance.SavedData.PersistentPlayerData.marketingRedemptionCodes.Contains(lastAttemptedCode))
                    {
                        Singleton<GameManager>.Instance.SavedData.PersistentPlayerData.marketingRedemptionCodes.Remove(lastAttemptedCode);
                    }
                }
                else
                {
                    string reason = LocManager.Instance.GetLocString("invalidCodeDescription");
                    MarketingProblemPopup popup = ScreenManager.Instance.PushScreen<MarketingProblemPopup>();
                    // The localised text carries a "$" marker that is replaced with the product
                    // description that had no matching StarReward.
                    popup.SetErrorDescription(reason.Replace("$", rewardDescription));
                }
            }
            // The server's rewards replace the static list shared with the base class, and
            // CheckForWaitingReward shows the last entry first.
            rewardResults = response.rewards;
            CheckForWaitingReward(null, null);
        }
        else
        {
            // Results other than these four show no popup.
            switch (response.keyResp.result)
            {
                case online.common.services.productkey.RedeemProductKeyResponse.Result.Failure_KeyExpired:
                    string furtherReason1 = LocManager.Instance.GetLocString("codeServerResponseExpired");
                    ScreenManager.Instance.PushScreen<MarketingProblemPopup>().SetErrorDescription(furtherReason1);
                    break;
                case online.common.services.productkey.RedeemProductKeyResponse.Result.Failure_KeyInUse:
                    string furtherReason2 = LocManager.Instance.GetLocString("codeServerResponseInUse");
                    ScreenManager.Instance.PushScreen<MarketingProblemPopup>().SetErrorDescription(furtherReason2);
                    break;
                case online.common.services.productkey.RedeemProductKeyResponse.Result.Failure_KeyUnknown:
                    string furtherReason3 = LocManager.Instance.GetLocString("codeServerResponseKeyUnknown");
                    ScreenManager.Instance.PushScreen<MarketingProblemPopup>().SetErrorDescription(furtherReason3);
                    break;
                case online.common.services.productkey.RedeemProductKeyResponse.Result.Undefined:
                    string furtherReason4 = LocManager.Instance.GetLocString("codeServerResponseKeyUndefined");
                    ScreenManager.Instance.PushScreen<MarketingProblemPopup>().SetErrorDescription(furtherReason4);
                    break;
            }
        }
    }

    bool OnRedeemProductKeyFailed(IRequestInfo failedRequest, int reason, string description = null)
    {
        lucyCallbacksSet = false;
        ScreenManager.Instance.PopScreen<WaitingScreen>();
        string failureReason = LocManager.Instance.GetLocString("invalidCodeDescription");
        // Here the "$" marker is filled with the numeric failure reason instead of a product
        // description.
        string newFailureReason = failureReason.Replace("$", reason.ToString());
        ScreenManager.Instance.PushScreen<MarketingProblemPopup>().SetErrorDescription(newFailureReason);
        return false;
    }

    /// <summary>
    /// Both parameters may be null; a non-empty redeemCode is only used to pre-fill the plain input
    /// popup.
    /// </summary>
    public void PopupInput(GameObject button, string redeemCode)
    {
        if (CarnageOnlineManager.Instance.IsLoggedIn())
        {
            // With no pending codes saved, the player gets the free-text input; with any saved,
            // the dropdown is shown instead.
            if (Singleton<GameManager>.Instance.SavedData.PersistentPlayerData.marketingRedemptionCodes.Count == 0)
            {
                RedeemInputPopup inputPopup = ScreenManager.Instance.PushScreen<RedeemInputPopup>();

                if (!string.IsNullOrEmpty(redeemCode))
                {
                    inputPopup.SetRedeemCode(redeemCode);
                }
            }
            else
            {
                ScreenManager.Instance.PushScreen<RedeemInputDropdownPopup>();
            }
        }
        else
        {
            string notConnectedText = LocManager.Instance.GetLocString("codeNotConnected");
            ScreenManager.Instance.PushScreen<MarketingProblemPopup>().SetErrorDescription(notConnectedText);
        }
    }

    /// <summary>
    /// Inputs longer than 14 characters are rebuilt as three dash-separated groups: "abcde fghij
    /// klmno" loses its space, becomes "ABCDEFGHIJKLMNO", gets a dash at 10 and then at 5, giving
    /// "ABCDE-FGHIJ-KLMNO".
    /// </summary>
    public string ConvertToMarketingCode(string text)
    {
        if (text.Length > 14)
        {
			text = text.Replace("-", string.Empty);
			text = text.Replace(" ", string.Empty);
			
			text = text.ToUpper();
			
			// Inserting at index 10 before index 5 keeps the earlier index valid, since the first
			// dash lands after it.
			text = text.Insert(10, "-");
			text = text.Insert(5, "-");
        }
        // Text of 14 characters or fewer is returned as given; an already formatted 17-character
        // code passes through the rebuild unchanged.
        return text;
    }
}
