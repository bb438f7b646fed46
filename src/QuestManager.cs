/*
 * Coordinates the timed quest through the server quest client and the EventBus. GetQuest uses the
 * quest already held by the client for the active character, or asks for a refresh when there is
 * none. Refreshes and reroll purchases end by sending OnTimedQuestUpdate so the UI rebuilds.
 * Initialize must run first so Badging follows OnButtonStateChange events. Quest rewards are
 * applied, cached under the Quest source and later consumed into a claim popup.
 */
using UnityEngine;
using System.Collections.Generic;
using TalviNia;
using carnage.common.services.carnquest;
using carnage.client;
using Rules;

/// <summary>
/// This class uses the singleton pattern to share attributes required for timed 
/// quests.  This class is accessible from anywhere in the codebase via 
/// QuestManager.Instance
/// </summary>
public class QuestManager : Singleton<QuestManager>
{
	
	//inspector
	public bool Badging = false;
	/// <summary>
	/// Set after a reroll and cleared when QuestScreen pops. Quest rows and reward cells read it to
	/// show their "new" state.
	/// </summary>
	public bool isNew = false;
	
	public void Initialize()
	{
		EventBus.Instance.AddListener<OnButtonStateChange>(HandleButtonStateChange);
	}

	public void GetQuest()
	{
		// A quest held for the active character only triggers a UI update. Otherwise a refresh
		// request goes out.
		CarnTimedQuestDTO acquiredQuestDTO = CarnageOnlineManager.Instance.Client.QuestsClient.GetQuest(CarnageOnlineManager.Instance.Client.PlayerClient.activeCharacter.id);
		if (acquiredQuestDTO != null)
		{
			EventBus.Instance.Send(new OnTimedQuestUpdate());
		}	
		else
		{
			RefreshQuests();
		}
    }

	public void RefreshQuests()
    {
		var request = CarnageOnlineManager.Instance.Client.QuestsClient.RefreshTimedQuest().
		WithSuccessHandler((RefreshTimedQuestsResponse r) =>
		                   {
			// A refresh turns the timed quest badge on and then updates the UI.
			OnGetQuestSuccess();
		});

		LucyRequestDispatcher.Instance.Call(request);
	}
	
	public void OnGetQuestSuccess()
	{
		//send to limited quest badging
		EventBus.Instance.Send(new OnButtonStateChange(){featureType = FeatureButton.FeatureType.TimedQuest, eventType = FeatureButton.ButtonEventType.Badging, condition = true});
		
		//dirty the timed quest UI
		EventBus.Instance.Send(new OnTimedQuestUpdate());
	}

	public void GetNewQuest()
	{
		// Purchase reroll
		var callback = CarnageOnlineManager.Instance.Client.QuestsClient.PurchaseTimedQuestReroll().
		WithSuccessHandler((PurchaseTimedQuestResetResponse r) =>
		                   {
			QuestData timedQuestData = GameTuningData.Get().timedQuestData;
			GameConst.Currency currencyType = ReflectionCache.Instance.StringToEnum<GameConst.Currency>(timedQuestData.reRollCurrency);
			// The analytics event logs the tuning-data cost and currency, not a figure from the
			// reply.
			CarnageLeanplum.VirtualCurrencyEvent(currencyType, timedQuestData.reRollCost, "Quest Re-Roll");
			OnGetNewQuestSuccess();
		});

		LucyRequestDispatcher.Instance.Call(callback);
	}
	
	public void OnGetNewQuestSuccess()
	{
		isNew = true;
		//dirty the timed quest UI
		EventBus.Instance.Send(new OnTimedQuestUpdate());
	}

	private void HandleButtonStateChange(object sender, OnButtonStateChange args)
	{
		switch(args.featureType)
		{
		case FeatureButton.FeatureType.TimedQuest:
			if(args.eventType == FeatureButton.ButtonEventType.Unlocking ||
			   args.eventType == FeatureButton.ButtonEventType.Badging)
			{
				// Only TimedQuest unlocking or badging events change Badging, which then follows
				// the event's condition.
				Badging = args.condition;
			}
			break;
		default:
			break;
		}
	}

	public void ProcessQuestUpdate(carnage.common.services.carnquest.CarnTimedQuestDTO questResults)
	{
		if (questResults != null && questResults.newRewards != null)
		{
			// Rewards are applied, then each is cached under the Quest source, and the cache is
			// saved, so ProcessQuestReward can show them later.
			GameManager.Instance.UpdateClientRewards(questResults.newRewards, "Reward source not declared");

			foreach (Reward reward in questResults.newRewards)
			{
				GameManager.Instance.rewardCache.Add(reward, RewardSource.Quest);
			}
			GameManager.Instance.rewardCache.Save();
		}
	}
	
	public void ProcessQuestReward()
	{
		List<Reward> quest_rewards = GameManager.Instance.rewardCache.Consume(RewardSource.Quest);
		// Consume takes the Quest rewards out of the cache. With three rewards, the popup text
		// substitutes 3 for the item count. An empty list shows nothing.
		if (quest_rewards.Count > 0)
		{
			string localizedFormat = LocManager.Instance.GetSubstitutedLocString("claim_popup_num_quest_ojectives_met_id", new string[]{"${num_items}"}, new object[]{quest_rewards.Count}, true);
			
			ClaimPopup popup = ScreenManager.Instance.PushScreen<ClaimPopup>();
			popup.SetupPopup(localizedFormat, quest_rewards, true);
		}
	}
}
