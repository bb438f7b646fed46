/*
 * Tracks the player's star total and hands out star rewards through a StarRewardPopup. Start and
 * UpdateStars sum stars over the active character's level progress, pick the next unclaimed reward
 * and feed the in-progress display. They then show any reward waiting in the static rewardResults
 * list, which every instance shares, MarketingRewards included. Collecting a reward applies it and
 * fires unlock events, then either shows the next queued reward or closes the popup, reruns Start
 * and saves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rules.StarRewards;
using UnityEngine;
using Rules;
using TalviNia;
using carnage.common.services.players;

public class StarRewards : MonoBehaviour
{
    public enum Type
    {
        StarReward,
        DailyReward,
        MarketingReward,
    }

    /// <summary>
    /// Used as a stack: CheckForWaitingReward takes the last entry, so rewards are shown in reverse
    /// order of the list.
    /// </summary>
    public static List<Reward> rewardResults = new List<Reward>();
    protected int totalCurrentStars;
    /// <summary>
    /// Star count of the last claimed reward already reached; GetNextStarReward updates it and the
    /// progress display starts from it.
    /// </summary>
    protected int previousStarRewardTarget;
    protected int nextStarRewardTarget;

    public StarRewardsInProgress inProgress;

    protected StarReward nextStarReward;
    protected Loot nextLoot;

    public RarityFrameColors rarityColors;

    public CampaignScreenContext campaignScreenContext;
    protected StarRewards.Type m_currentType;
    protected Reward currentReward;
    protected List<ComplexLootResult> complexLootResults = new List<ComplexLootResult>();

    protected bool needResults = true;

    // Functions
    public StarRewards()
    {
    }

    // Virtual Functions
    public virtual void Start()
    {
        m_currentType = 
            StarRewards.Type.StarReward;

        UpdateStars();
    }

    private void OnEnable ()
    {
    	Singleton<EventBus>.Instance.SetListener<StarRewardsReceived>( CheckForWaitingReward );
    	Singleton<EventBus>.Instance.SetListener<OnCollectRewardClick>( CollectReward );
    }
    
    private void OnDisable()
    {
    	Singleton<EventBus>.Instance.RemoveListener<StarRewardsReceived>( CheckForWaitingReward );
    	Singleton<EventBus>.Instance.RemoveListener<OnCollectRewardClick>( CollectReward );
    }

    public void UpdateStars()
    {
        // Recomputed from level progress on every call rather than accumulated, so repeated calls
        // give the same total.
        totalCurrentStars = CalculateTotalStarsEarned();

        nextStarReward = GetNextStarReward();

        // When no reward remains, neither nextLoot nor the display is touched and they keep their
        // earlier values.
        if (nextStarReward != null)
        {
            nextLoot = RulesManager.Instance().GetByName<Loot>(nextStarReward.loot, true);
            nextStarRewardTarget = nextStarReward.stars;
            inProgress.PrepareDisplay(totalCurrentStars, nextStarRewardTarget, previousStarRewardTarget);
        }

        CheckForWaitingReward(null, null);
    }

    public void CheckForWaitingReward(System.Object sender, StarRewardsReceived args)
    {
        // While the inventory screen is on top, nothing is taken from the list, so the rewards
        // wait for a later call.
        if (rewardResults.Count == 0 || ScreenManager.Instance.GetTopScreen().GetType() == typeof(InventoryScreen))
        {
           return;
        }

        currentReward = rewardResults.Last();
        rewardResults.RemoveAt(rewardResults.Count - 1);

        // An existing popup on top is reused and refilled, so showing several rewards in a row
        // never stacks popups.
        StarRewardPopup rewardPop = ScreenManager.Instance.GetTopScreen() as StarRewardPopup;
        if (rewardPop == null)
        {
            rewardPop = ScreenManager.Instance.PushScreen<StarRewardPopup>();
        }

        rewardPop.SetRewardData(currentReward.GetName(), currentReward.GetDescription(), currentReward.GetIcon(), rarityColors, currentReward.GetRarity(), currentReward.type == RewardType.CHARACTER, m_currentType);
    }

    public void CollectReward(object senderButton, OnCollectRewardClick args)
    {
    	CollectRewardBase();
    }
    
    public void CollectRewardBase()
    {		
        Singleton<GameManager>.Instance.UpdateClientRewards(currentReward, "Star Reward");

        // The reward is applied before the UI moves on, so unlock events are sent before the next
        // popup or the closing Start.
        SaveRewardClaimed( currentReward );

        CollectRewardBaseUI();
    }

    public void CollectRewardBaseUI()
    {
        // The popup stays open while rewards remain; only the last one closes it, resets the next
        // reward and saves.
        if (rewardResults.Count > 0)
        {
            // If there are more rewards to display. Lets show the next one now.
            CheckForWaitingReward(null, null);
        }
        else
        {
            nextStarReward = null;
            needResults = true;
            RemovePopup();
        	Singleton<GameManager>.Instance.Save();
        }
    }

    public virtual void RemovePopup()
    {
        // Start is virtual, so in MarketingRewards this reruns that override and may reopen the
        // code dropdown.
        Start();
        ScreenManager.Instance.PopScreen<StarRewardPopup>();
    }

    public void SaveRewardClaimed( Reward reward )
    {
        RewardDescription description = Rules.RulesManager.Instance().GetByID<RewardDescription>(reward.id, false);

        // Rewards with no description in the rules data cause no events.
        if( description == null )
        {
        	return;
        }
        switch( description.name )
        {
            case "fireteamUnlocked":
            	Singleton<EventBus>.Instance.Send<OnCampaignMapHUDFocus> ( new OnCampaignMapHUDFocus ( ) );
            	Singleton<EventBus>.Instance.Send<OnButtonStateChange> ( new OnButtonStateChange ( ) { featureType = FeatureButton.FeatureType.Fireteam, eventType = FeatureButton.ButtonEventType.Unlocking, condition = true} );
            	break;
            case "dailyQuestsUnlocked":
            	Singleton<EventBus>.Instance.Send<OnCampaignMapHUDFocus> ( new OnCampaignMapHUDFocus ( ) );
            	Singleton<EventBus>.Instance.Send<OnButtonStateChange> ( new OnButtonStateChange ( ) { featureType = FeatureButton.FeatureType.TimedQuest, eventType = FeatureButton.ButtonEventType.Unlocking, condition = true} );
            	break;
            case "fireteamSlot":
				Singleton<EventBus>.Instance.Send<OnButtonStateChange> ( new OnButtonStateChange ( ) { featureType = FeatureButton.FeatureType.Fireteam, eventType = FeatureButton.ButtonEventType.Badging, condition = true} );
            	break;
            case "dailyRewardUnlocked":
            	ScreenManager.Instance.PushScreen<DailyRewards_DaysPopup> ();
            	break;
         }
    }

    /// <summary>
    /// Walks the reward list in order and returns the first unclaimed reward, reached or not; with
    /// targets 5, 10 and 20, 12 stars and only 5 claimed, it sets the previous target to 5 and
    /// returns 10.
    /// </summary>
    public StarReward GetNextStarReward()
    {
        GameTuningData gameTuning = Rules.GameTuningData.Get();

        StarReward result = null;
        for (var i = 0; i < gameTuning.starRewards.rewardList.Count; ++i)
        {
            var starReward = gameTuning.starRewards.rewardList[i];

            bool starRewardClaimed = false;

            // With a null claimed list every reward counts as unclaimed, so the first entry is
            // returned.
            if (CarnageOnlineManager.Instance.Client.PlayerClient.activeCharacter.starRewardsClaimed != null)
            {
                starRewardClaimed = CarnageOnlineManager.Instance.Client.PlayerClient.activeCharacter.starRewardsClaimed.Contains(starReward.id);
            }
            if (starReward.stars <= totalCurrentStars)
            {
                if (starRewardClaimed)
                {
                    // Only claimed rewards already reached move the previous target; it is not
                    // reset first, so it keeps the value from any earlier call.
                    previousStarRewardTarget = starReward.stars;
                    continue;
                }
                result = starReward;
                break;
            }
            else
            {
                if (!starRewardClaimed)
                {
                    result = starReward;
                    break;
                }
            }
        }

        // Null when every reward in the list is claimed.
        return result;
    }
    
    public static int CalculateTotalStarsEarned()
    {
        int totalStars = 0;
        // Without level progress the total is zero.
        if (CarnageOnlineManager.Instance.Client.PlayerClient.activeCharacter.levelProgress != null)
        {
            foreach (LevelProgress levelProg in CarnageOnlineManager.Instance.Client.PlayerClient.activeCharacter.levelProgress)
            {
                int totalLevelStars = CarnageDTOExtensions.totalLevelStars(levelProg);
                totalStars += totalLevelStars;
            }
        }
        return totalStars;
    }
}
