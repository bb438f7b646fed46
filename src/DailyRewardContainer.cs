/*
 * Runs the daily reward panel: it estimates server time, decides which day slot can be claimed,
 * counts down to the next claim and sends claim and reroll requests. OnEnable only sets a flag,
 * and LateUpdate then does the setup: PrepareDailyRewards computes the times and labels and calls
 * UpdateRewardsUI, which sets each DailyReward's state and reward. Update keeps the countdown text
 * current and turns the streak slot to Current once the time has passed. Rerolling starts
 * RollRewardsGUI so the unclaimed slots spin while the request is pending, and the reply handler
 * hands each slot its final server item.
 */
using System.Linq;

public class DailyRewardContainer : StarRewards
{
	public UIScreen parentScreen;

	public UILabel title;

	public UILabel eligibleLogins;

	public UILabel remainingTime;

	public UILabel rerollPriceLabel;

	public UIButton rerollButton;

	public float spinDelay = 0.5f;

	public DailyReward[] dailyRewards = new DailyReward[0];

	private string titleID = "dailyRewardsTitle";

	private string eligibleLoginsID = "dailyRewardEligibleLogins";

	private string remainingTimeID = "dailyRewardTimeRemaining";

	private string rerollConfirmationID = "dailyRewardRerollConfirmation";

	/// <summary>
	/// Seconds on the server-adjusted clock, counted from DateTime's zero tick; a claim is ready
	/// when targetSeconds is at or below this value.
	/// </summary>
	private double currentSeconds;

	/// <summary>
	/// Last claim time plus the tuned interval between claims, on the same seconds scale as
	/// currentSeconds.
	/// </summary>
	private double targetSeconds;

	private string rawEligible = string.Empty;

	private string rawTimeRemaining = string.Empty;

	private string rawRerollConfirmation = string.Empty;

	/// <summary>
	/// True when this character has no first-view PlayerPrefs key yet; it causes a one-time intro
	/// roll of all slots.
	/// </summary>
	private bool firstTimeViewing;

	/// <summary>
	/// Set by OnEnable and consumed by the next LateUpdate, so setup runs once per enable.
	/// </summary>
	private bool enabledThisFrame;

	/// <summary>
	/// Time of the last countdown text refresh, used to limit refreshes to about one per second.
	/// </summary>
	private double lastCheckedCurrentSeconds;

	private bool beingClaimed;

	private bool rerollRequested;

	private bool rollingRewards;

	public override void Start()
	{
		m_currentType = StarRewards.Type.DailyReward;
	}

	public void OnEnable()
	{
		if (!enabledThisFrame)
		{
			enabledThisFrame = true;
		}
	}

	private void LateUpdate()
	{
		if (enabledThisFrame)
		{
			enabledThisFrame = false;
			// The key is per character (name plus suffix), so each character gets its own first
			// view.
			firstTimeViewing = !UnityEngine.PlayerPrefs.HasKey(CarnageOnlineManager.Instance.Client.ActiveCharacterName + "_dailyRewardFirstView");
			PrepareDailyRewards();
			// The collect click event is routed to CollectDailyReward from here on.
			Singleton<EventBus>.Instance.SetListener<OnCollectDailyRewardClick>(CollectDailyReward);
		}
	}

	public void PrepareDailyRewards()
	{
		// serverTimeDiff is subtracted from the local UTC time to estimate the server clock.
		System.DateTime serverNow = System.DateTime.UtcNow.AddSeconds(-CarnageOnlineManager.Instance.Client.ItemTxClient.serverTimeDiff);
		currentSeconds = new System.TimeSpan(serverNow.Ticks).TotalSeconds;
		// With no recorded claim this stays 0, so targetSeconds is only the interval and is long
		// past, which makes the reward ready at once.
		double lastClaimedSeconds = 0.0;
		if (CarnageOnlineManager.Instance.Client.PlayerClient.activeCharacter.dailyRewardLastClaimed.HasValue)
		{
			lastClaimedSeconds = new System.TimeSpan(CarnageOnlineManager.Instance.Client.PlayerClient.activeCharacter.dailyRewardLastClaimed.Value.Ticks).TotalSeconds;
		}
		// For example, a last claim at second 1000 with an interval of 100 gives a target of 1100,
		// and the reward is ready from second 1100 on.
		targetSeconds = lastClaimedSeconds + Rules.GameTuningData.Get().dailyRewardSecondsBetweenClaims;
		rawEligible = TalviNia.LocManager.Instance.GetLocString(eligibleLoginsID);
		rawTimeRemaining = TalviNia.LocManager.Instance.GetLocString(remainingTimeID);
		rawRerollConfirmation = TalviNia.LocManager.Instance.GetLocString(rerollConfirmationID);
		UpdateRewardsUI();
		// When ready, the shown count is streak plus one because the pending claim will extend the
		// streak; otherwise the current streak and a countdown are shown.
		if (targetSeconds <= currentSeconds)
		{
			eligibleLogins.text = rawEligible.Replace("$", (CarnageOnlineManager.Instance.Client.PlayerClient.activeCharacter.dailyRewardStreak + 1).ToString());
			remainingTime.text = rawTimeRemaining.Replace("$", TalviNia.LocManager.Instance.GetLocString("availableNow"));
		}
		else
		{
			eligibleLogins.text = rawEligible.Replace("$", CarnageOnlineManager.Instance.Client.PlayerClient.activeCharacter.dailyRewardStreak.ToString());
			remainingTime.text = rawTimeRemaining.Replace("$", RulesSystemCallbacks.GetTimeBetween(currentSeconds, targetSeconds));
		}
		string titleFormat = TalviNia.LocManager.Instance.GetLocString(titleID);
		Rules.Object objectAsset = Rules.RulesManager.Instance().GetByName<Rules.Object>(CarnageOnlineManager.Instance.Client.ActiveCharacterName, true);
		string characterName = TalviNia.LocManager.Instance.GetLocString(objectAsset.locName.id);
		title.text = titleFormat.Replace("$", characterName);
	}

	private void UpdateRewardsUI()
	{
		Rules.GameTuningData gameTuningData = Rules.GameTuningData.Get();
		string dayFormat = TalviNia.LocManager.Instance.GetLocString("dailyDay");

		for (int i = 0; i < dailyRewards.Length; i++)
		{
			DailyReward dailyReward = dailyRewards[i];
			dailyReward.dayLabel.text = dayFormat.Replace("$", (i + 1).ToString());

			// Slots below the streak are collected, the slot at the streak index is current only
			// if ready, and the rest are future; with a streak of 2, slots 0 and 1 are collected
			// and slot 2 is current when ready.
			if (i < CarnageOnlineManager.Instance.Client.PlayerClient.activeCharacter.dailyRewardStreak)
			{
				dailyReward.SetState(DailyRewardState.Collected);
			}
			else if (i == CarnageOnlineManager.Instance.Client.PlayerClient.activeCharacter.dailyRewardStreak && targetSeconds <= currentSeconds)
			{
				dailyReward.SetState(DailyRewardState.Current);
			}
			else
			{
				dailyReward.SetState(DailyRewardState.Future);
			}
		}
		// Holding at least one reroll token makes the reroll free, so the price shows 0; otherwise
		// it shows the tuned hard-currency cost.
		if (CarnageOnlineManager.Instance.Client.GetCurrencyCount(GameConst.Currency.DailyReroll) > 0)
		{
			rerollPriceLabel.text = 0.ToString();
		}
		else
		{
			rerollPriceLabel.text = gameTuningData.dailyRewardRerollCost.ToString();
		}
		// First view with no streak: the PlayerPrefs key is saved so this runs once, each slot
		// gets its server item as its final reward (so its roll can finish without waiting), and
		// amounts stay hidden until the roll ends.
		if (CarnageOnlineManager.Instance.Client.PlayerClient.activeCharacter.dailyRewardStreak == 0 && firstTimeViewing)
		{
			UnityEngine.PlayerPrefs.SetInt(CarnageOnlineManager.Instance.Client.ActiveCharacterName + "_dailyRewardFirstView", 1);
			UnityEngine.PlayerPrefs.Save();
			for (int j = 0; j < dailyRewards.Length; j++)
			{
				var d = dailyRewards[j];
				d.SetFinalRewardFromServer(CarnageOnlineManager.Instance.Client.PlayerClient.activeCharacter.dailyRewardItems[j]);
				if (d.amountLabel != null)
				{
					d.amountLabel.gameObject.SetActive(false);
				}
			}

			StartCoroutine(RollRewardsGUI());
		}
		else
		{
			// The loop is bounded by the server item count, so dailyRewards must have at least
			// that many slots.
			for (int k = 0; k < CarnageOnlineManager.Instance.Client.PlayerClient.activeCharacter.dailyRewardItems.Length; k++)
			{
				dailyRewards[k].SetReward(CarnageOnlineManager.Instance.Client.PlayerClient.activeCharacter.dailyRewardItems[k]);
			}
		}
	}

	private void Update()
	{
		System.DateTime serverNow = System.DateTime.UtcNow.AddSeconds(-CarnageOnlineManager.Instance.Client.ItemTxClient.serverTimeDiff);
		currentSeconds = new System.TimeSpan(serverNow.Ticks).TotalSeconds;
		// While the target is still ahead, only the countdown changes; past it, the code falls
		// through to enable the current slot.
		if (targetSeconds >= currentSeconds)
		{
			// Refreshes the countdown text only after more than one second has passed since the
			// last refresh.
			if (currentSeconds > lastCheckedCurrentSeconds + 1.0)
			{
				lastCheckedCurrentSeconds = currentSeconds;
				remainingTime.text = rawTimeRemaining.Replace("$", RulesSystemCallbacks.GetTimeBetween(currentSeconds, targetSeconds));
			}

			return;
		}
		// Indexed by the streak, so the array must hold a slot at that index; the state check
		// makes this run once when the timer expires.
		if (dailyRewards[CarnageOnlineManager.Instance.Client.PlayerClient.activeCharacter.dailyRewardStreak].dailyRewardState != DailyRewardState.Current)
		{
			dailyRewards[CarnageOnlineManager.Instance.Client.PlayerClient.activeCharacter.dailyRewardStreak].SetState(DailyRewardState.Current);
			eligibleLogins.text = rawEligible.Replace("$", (CarnageOnlineManager.Instance.Client.PlayerClient.activeCharacter.dailyRewardStreak + 1).ToString());
			remainingTime.text = rawTimeRemaining.Replace("$", TalviNia.LocManager.Instance.GetLocString("availableNow"));
		}
	}

	public void ClaimReward()
	{
		// beingClaimed stops a second claim request while one is pending; the success handler
		// clears it on both result paths.
		if (!beingClaimed)
		{
			beingClaimed = true;
			Singleton<LucyRequestDispatcher>.Instance.Call(
				CarnageOnlineManager.Instance.Client.PlayerClient.ClaimDailyReward().WithSuccessHandler(r =>
				{
					HandleClaimDailyReward(r);
				}), "lucyDiedInAFireMessage", "lucyDiedInAFireTitle"
				);
		}
	}

	private void HandleClaimDailyReward(carnage.common.services.players.ClaimDailyRewardResponse resp)
	{
		// On success the days popup is closed and the returned reward goes to the client state
		// before the base collect UI runs.
		if (resp.result == carnage.common.services.players.ClaimDailyRewardResult.Success)
		{
			beingClaimed = false;
			ScreenManager.Instance.PopScreen<DailyRewards_DaysPopup>();
			currentReward = resp.reward;
			Singleton<GameManager>.Instance.UpdateClientRewards(currentReward, "Daily Reward");
			CollectRewardBaseUI();
			return;
		}
		string title = "Server Error";
		string message = string.Empty;
		if (resp.result == carnage.common.services.players.ClaimDailyRewardResult.Failure_CannotClaimDailyRewardYet)
		{
			message = "Daily reward is not ready yet";
		}
		else if (resp.result == carnage.common.services.players.ClaimDailyRewardResult.Failure_TxError)
		{
			// Single() requires exactly one transaction output and throws otherwise.
			message = "ItemTx error " + resp.txOutput.txInstanceOutputs.Single().result;
		}
		else
		{
			message = "Internal error, can not save to database";
		}
		ScreenManager.Instance.PushScreen<UIDialogScreen>().Setup(
			title, message, new UIDialogScreen.ButtonParams[1]
			{
				new UIDialogScreen.ButtonParams(TalviNia.LocManager.Instance.GetLocString("BS_Ok"), UIDialogScreen.OK_COLOR, delegate
				{
					ScreenManager.Instance.PopScreen();
				})
			});
		beingClaimed = false;
	}

	public void CollectDailyReward(object senderButton, OnCollectDailyRewardClick args)
	{
		CollectRewardBaseUI();
	}

	public void ReRollRewards()
	{
		// Without a reroll token the player must confirm paying hard currency, and the callback
		// runs on confirmation; with a token the reroll starts at once.
		if (CarnageOnlineManager.Instance.Client.GetCurrencyCount(GameConst.Currency.DailyReroll) <= 0)
		{
			GameLogicFunctions.PushPurchaseConfirmationPopup(
				GameConst.Currency.Hard, Rules.GameTuningData.Get().dailyRewardRerollCost,
				ReRollRewardsCallback, rawRerollConfirmation
				);
		}
		else
		{
			ReRollRewardsCallback();
		}
	}

	public void ReRollRewardsCallback()
	{
		// Both flags must be clear, so a reroll cannot start while a request is pending or slots
		// are still rolling.
		if (!rerollRequested && !rollingRewards)
		{
			rerollRequested = true;

			// The roll starts before the request, so slots spin while waiting; each slot keeps
			// spinning until SetFinalRewardFromServer reaches it.
			StartCoroutine(RollRewardsGUI());

			Singleton<LucyRequestDispatcher>.Instance.Call(
				CarnageOnlineManager.Instance.Client.PlayerClient.RerollDailyReward().WithSuccessHandler(r =>
				{
					HandleRerollDailyReward(r);
				}), "lucyDiedInAFireMessage", "lucyDiedInAFireTitle");
		}
	}

	private System.Collections.IEnumerator RollRewardsGUI()
	{
		rollingRewards = true;
		var loots = Rules.GameTuningData.Get().dailyRewardLoots;
		rerollButton.enabled = false;
		rerollButton.SetState(UIButtonColor.State.Disabled, immediate: true);

		// Rolling starts at the streak index, so collected slots keep their rewards; each slot
		// starts spinDelay seconds after the one before.
		for (int i = CarnageOnlineManager.Instance.Client.PlayerClient.activeCharacter.dailyRewardStreak;
			i < CarnageOnlineManager.Instance.Client.PlayerClient.activeCharacter.dailyRewardItems.Length; i++)
		{
			dailyRewards[i].Roll(loots[i]);
			yield return new UnityEngine.WaitForSeconds(spinDelay);
		}
		// Only the last slot is polled; it started last, and the reroll button stays disabled
		// until it stops.
		while (dailyRewards[dailyRewards.Length - 1].isRolling)
		{
			yield return new UnityEngine.WaitForSeconds(spinDelay);
		}
		rerollButton.enabled = true;
		rerollButton.SetState(UIButtonColor.State.Normal, immediate: true);

		rollingRewards = false;
	}

	private void HandleRerollDailyReward(carnage.common.services.players.RerollDailyRewardResponse resp)
	{
		if (resp.result == carnage.common.services.players.RerollDailyRewardResult.Success)
		{
			carnage.client.CarnageClient client = CarnageOnlineManager.Instance.Client;

			// The price is refreshed because the reroll may have used up the last token.
			if (client.GetCurrencyCount(GameConst.Currency.DailyReroll) > 0)
			{
				rerollPriceLabel.text = 0.ToString();
			}
			else
			{
				rerollPriceLabel.text = Rules.GameTuningData.Get().dailyRewardRerollCost.ToString();
			}
			long rerollTokenDBID = carnage.common.services.players.CarnTxUtil.GetCurrencyDBID(GameConst.Currency.DailyReroll);
			long hardCurrencyDBID = carnage.common.services.players.CarnTxUtil.GetCurrencyDBID(GameConst.Currency.Hard);

			// Changed items are matched by currency database ID to report whether a token or hard
			// currency paid for the reroll.
			foreach (online.common.services.itemtx.ItemInstanceDTO itemInstanceDTO in resp.txOutput.txInstanceOutputs.Single().itemsChanged)
			{
				if (itemInstanceDTO.itemDef_id == rerollTokenDBID)
				{
					CarnageLeanplum.VirtualCurrencyEvent(GameConst.Currency.DailyReroll, 1f, "Daily Reward Re-Roll");
				}
				else if (itemInstanceDTO.itemDef_id == hardCurrencyDBID)
				{
					CarnageLeanplum.VirtualCurrencyEvent(GameConst.Currency.Hard, Rules.GameTuningData.Get().dailyRewardRerollCost, "Daily Reward Re-Roll");
				}
			}
			for (int i = 0; i < dailyRewards.Length; i++)
			{
				dailyRewards[i].SetFinalRewardFromServer(CarnageOnlineManager.Instance.Client.PlayerClient.activeCharacter.dailyRewardItems[i]);
			}
		}
		else
		{
			GARLETORDebug.LogError("Daily Rewards HandleRerollDailyReward got a non-success response, response was: " + resp.result.ToString());
		}

		// Runs on both success and failure, so every slot gets a final reward and can stop
		// spinning.
		for (int j = 0; j < dailyRewards.Length; j++)
		{
			dailyRewards[j].SetFinalRewardFromServer(CarnageOnlineManager.Instance.Client.PlayerClient.activeCharacter.dailyRewardItems[j]);
		}

		// Cleared last so a new reroll can be requested once this reply is handled.
		rerollRequested = false;
	}
}
