/*
 * Shows the timed quest: rows of sub-quests, matching reward cells and a countdown to the quest's
 * end. While pushed, it listens for OnTimedQuestUpdate and rebuilds everything from the quest the
 * client holds. When the countdown runs out, Update sends one refresh request, and the next
 * rebuild re-arms it. The refresh button confirms the reroll purchase before asking QuestManager
 * for a new quest.
 */
using GARLETOR;
using TalviNia;
using Rules;
using UnityEngine;
using System;
using carnage.common.services.carnquest;

public class QuestScreen : UIScreen
{
	//inspector
	public UILabel				m_QuestTimerValue;
	public UILabel				m_RefreshCost;
	public UIButton				m_RefreshButton;
	public ScrollViewModule 	m_QuestScrollViewModule = null;
	public GameObject 			m_QuestContentPrefab = null;
	public ScrollViewModule		m_RewardScrollViewModule;
	public GameObject			m_RewardClaimExtraPrefab;
	public BoostsBarModule		m_BoostBarModule;

	//private
	private System.DateTime? timeStamp = null;
	/// <summary>
	/// Set when the countdown expires, so Update sends only one refresh. UpdateQuestUI resets it.
	/// </summary>
	private bool requestSent = false;

	public override void OnPush()
	{
		base.OnPush();

		EventBus.Instance.SetListener<OnTimedQuestUpdate>(UpdateQuestUI);

		EventDelegate.Set(m_RefreshButton.onClick, RefreshQuestClicked);

		QuestManager.Instance.GetQuest();
	}
	
	public override void OnPop()
	{
		base.OnPop();

		EventBus.Instance.RemoveListener<OnTimedQuestUpdate>(UpdateQuestUI);

		QuestManager.Instance.isNew = false;
	}

	void Start()
	{
		QuestData timedQuestData = GameTuningData.Get().timedQuestData;
		m_RefreshCost.text = System.Convert.ToString(timedQuestData.reRollCost);
	}

	void Update()
	{
		if(timeStamp != null)
		{
            // The remaining time is the quest's end date minus the game clock.
            System.TimeSpan timespan = (System.DateTime)timeStamp - GARLETOR.Time.GetTime();
			if(timespan.TotalSeconds > 0)
			{
				// 1 h 5 min 9 s shows as "01 : 05 : 09 ". Hours is the hours component, so whole
				// days are not shown.
				m_QuestTimerValue.text = string.Format("{0,2:D2} : {1,2:D2} : {2,2:D2} ", timespan.Hours, timespan.Minutes, timespan.Seconds);
			}
			else if (!requestSent)
			{
				//send request to see if we should change the quest
				m_QuestTimerValue.text = "-- : -- : --";
				requestSent = true;
				QuestManager.Instance.RefreshQuests();
			}
		}
	}

	//private function
	private void UpdateQuestUI(object sender = null, OnTimedQuestUpdate args = null)
	{
        CarnTimedQuestDTO timedQuestsDTO = CarnageOnlineManager.Instance.Client.QuestsClient.GetQuest(CarnageOnlineManager.Instance.Client.PlayerClient.activeCharacter.id);
		timeStamp = timedQuestsDTO.endDate;

		//clear exist quests
		m_QuestScrollViewModule.RemoveAll();
		m_RewardScrollViewModule.RemoveAll();

		Quest quest = timedQuestsDTO.quest;
		UIPanel parentPanel = GetComponent<UIPanel>();
		// Sub-quest i is paired with reward i. A sub-quest without a reward still gets a row and
		// logs an error.
		for (int i = 0; i < quest.subQuests.Count; ++i)
		{
			GameObject questObj = m_QuestScrollViewModule.AddItem(m_QuestContentPrefab, parentPanel);
			QuestContent qCont = questObj.GetComponent<QuestContent>();
			qCont.SetQuest(quest.subQuests[i]);

			if(i < quest.rewards.Count)
			{
				GameObject rewardObj = m_RewardScrollViewModule.AddItem(m_RewardClaimExtraPrefab, parentPanel);
				RewardClaimExtra rewardCont = rewardObj.GetComponent<RewardClaimExtra>();
				rewardCont.SetReward(quest.rewards[i], i);
			}
			else
			{
				GARLETORDebug.LogError("Quest generated without a reward! " + quest.subQuests[i].GetData().name);
			}
		}

		m_QuestScrollViewModule.Reposition();
		m_RewardScrollViewModule.Reposition();

		// A new quest state re-arms the countdown refresh.
		requestSent = false;

		EventBus.Instance.Send(new RefreshPlayerBarEventArgs {AnimateChange = true});
	}

	//public functions
	public void RefreshQuestClicked()
	{
		QuestData timedQuestData = GameTuningData.Get().timedQuestData;
		//Check for timed currency
		GameConst.Currency currency = (GameConst.Currency)Enum.Parse(typeof(GameConst.Currency), timedQuestData.reRollCurrency);

		// The purchase confirmation popup calls RefreshQuest only if the player accepts. The
		// currency comes from parsing the tuning name into the enum.
		GameLogicFunctions.PushPurchaseConfirmationPopup(currency, timedQuestData.reRollCost
		                   , RefreshQuest, LocManager.Instance.GetLocString("purchase_confirmation_popup_quests_id"));
	}
	
	public void RefreshQuest()
	{
		QuestManager.Instance.GetNewQuest();
	}

	public void BackButtonClicked()
	{
		// Pops only when this screen is on top.
		if (IsOnTop)
		{
			PopMe();
		}
	}


}
