/*
 * A results screen shown at level end. OnPush saves campaign data, then fills either the fireteam
 * panel or the campaign panel. In the campaign path, the stars, score and retry cost are set at
 * once, while the reward counters and inventory notice wait until the stars, background and loot
 * slides report completion through their public callbacks. The next button runs whichever method
 * m_nextButtonClickTarget holds: the fireteam path goes straight to the campaign scene, while the
 * campaign path first offers the level-up popup, then shows the mission story if there is one, and
 * only then leaves.
 */
using UnityEngine;
using StringUtils = TalviNia.StringUtils;
using Rules;
using System.Linq;
using carnage.common.services.players;
using Utilities;

public class LevelEndPopup : UIScreen
{
    delegate void NextButtonClickedDelegate();

    /// <summary>
    /// Set by one of the refresh paths during OnPush and replaced once the story is shown;
    /// NextButtonClicked calls it directly, so one of those paths must have run first.
    /// </summary>
    NextButtonClickedDelegate m_nextButtonClickTarget;

    [SerializeField]
    UICounterDisplay m_levelBonusValueLabel;
    [SerializeField]
    UICounterDisplay m_levelKillsValueLabel;
    [SerializeField]
    UILabel m_levelScoreValueLabel;
    [SerializeField]
    UIButton m_retryButton;
    [SerializeField]
    UILabel m_retryStaminaLabel;
    [SerializeField]
    UILabel m_fireteamScoreValueLabel;
    [SerializeField]
    UICounterDisplay m_fireteamBonusValueLabel;
    [SerializeField]
    UICounterDisplay m_fireteamKillsValueLabel;
    [SerializeField]
    CampaignNodeStarsContainer m_starsContainer;
    [SerializeField]
    GameObject m_newWargearNotification;
    [SerializeField]
    GameObject m_inventoryFullNotification;

    [SerializeField]
    GameObject m_levelStoryContent;
    [SerializeField]
    GameObject m_levelStarsContent;
    [SerializeField]
    GameObject m_levelLeaderboardsContent;
    [SerializeField]
    GameObject m_levelRewardsContenet;

    [SerializeField]
    GameObject m_campaignInfo;
    [SerializeField]
    GameObject m_fireteamInfo;

    [SerializeField]
    UISprite m_storyImage;
    [SerializeField]
    UILabel m_levelStoryLabel;
    [SerializeField]
    UILabel m_levelStoryHeader;

    [SerializeField]
    LevelLeaderboard m_levelLeaderboard;

    [SerializeField]
    ActiveFireteamInfo m_activeFireteamInfo;

    /// <summary>
    /// Starts true and is cleared when stamina is below the retry cost or the rewards would
    /// overfill the inventory; it decides whether the retry button is shown.
    /// </summary>
    bool m_retryAllowed = true;

    /// <summary>
    /// Each flag is set by the matching slide-completed callback and is polled by the result
    /// coroutines before results are revealed.
    /// </summary>
    bool m_starsInPlace;
    bool m_backgroundInPlace;
    bool m_lootInPlace;
    bool m_storyInPlace;

    void OnEnable()
    {
        // Cleared on every enable so the coroutines wait for this showing's slide animations and
        // not an earlier one's.
        m_starsInPlace = false;
        m_backgroundInPlace = false;
        m_lootInPlace = false;
        m_storyInPlace = false;
    }

    public override void OnPush()
    {

        // Campaign data is marked dirty and saved before the base push runs and before any panel
        // is filled.
        Singleton<GameManager>.Instance.SavedData.CampaignData.dirty = true;
        Singleton<GameManager>.Instance.SavedData.SaveCampaignData();
        base.OnPush();

        // Sessions whose game mode has the fireteam tag use the fireteam panel; every other
        // session gets the campaign results and the node's leaderboard.
        if (Singleton<GameModeManager>.Instance.ContainGameModeTag("fireteam"))
        {
            RefreshActiveFireteamMissionInfo();
        }
        else
        {
            RefreshLevelResultsForCurrentLevel();
            m_levelLeaderboard.RefreshLeaderboardForCurrentNode();
        }
    }

    void RefreshActiveFireteamMissionInfo()
    {
        // Fireteam results skip the level-up and story steps, so Next goes straight to the
        // campaign scene.
        m_nextButtonClickTarget = GoToNextScene;

        m_campaignInfo.SetActive(false);
        m_fireteamInfo.SetActive(true);

        m_fireteamScoreValueLabel.text = Rules.RulesManager.Instance().callbacks.GetDisplayNumber(Singleton<GameManager>.Instance.SessionData.levelResultsData.levelScore);
        // The bonus counter is the total reward currency minus the part earned from kills; for
        // example, 500 total with 120 from kills shows 380 bonus and 120 kills.
        m_fireteamBonusValueLabel.Display(0, Singleton<GameManager>.Instance.SessionData.levelResultsData.levelRewardCurrency - Singleton<GameManager>.Instance.SessionData.levelResultsData.levelRewardCurrencyFromKills);
        m_fireteamKillsValueLabel.Display(0, Singleton<GameManager>.Instance.SessionData.levelResultsData.levelRewardCurrencyFromKills);

        m_activeFireteamInfo.SetMissionInfo(Singleton<FireteamManager>.Instance.CurrentMission);
    }

    void RefreshLevelResultsForCurrentLevel()
    {
        LevelProgress levelProgress = CarnageOnlineManager.Instance.Client.PlayerClient.activeCharacter.GetLevelProgressForID(Singleton<GameManager>.Instance.SessionData.currentNode.id);
        int challengeIndex = Singleton<GameManager>.Instance.SessionData.currentChallengeIndex;

        m_campaignInfo.SetActive(true);
        m_fireteamInfo.SetActive(false);

        // Retry stays hidden until the results are revealed, and then appears only if
        // m_retryAllowed is still true.
        m_retryButton.gameObject.SetActive(false);
        int staminaCost = 0;
        // The Stamina entry of the node's costs is the retry price; with no such entry the cost
        // stays 0, and if several entries are keyed Stamina the last one wins. int.Parse throws
        // when the value is not an integer.
        foreach (KeyValue entry in Singleton<GameManager>.Instance.SessionData.currentNode.costs)
        {
            if (entry.key == "Stamina")
            {
                m_retryStaminaLabel.text = string.Format("{0}", entry.value);
                staminaCost = int.Parse(entry.value);
            }
        }

        int currentStamina = CarnageOnlineManager.Instance.Client.GetActiveCharacterStaminaQuantity();

        // Example: a cost of 5 with 3 stamina clears m_retryAllowed, while a cost of 5 with 5
        // stamina leaves it set.
        if (currentStamina < staminaCost)
        {
            m_retryAllowed = false;
        }

        m_nextButtonClickTarget = HandleLevelUp;

        m_levelScoreValueLabel.text = Rules.RulesManager.Instance().callbacks.GetDisplayNumber(Singleton<GameManager>.Instance.SessionData.levelResultsData.levelScore);

        // The same star count goes in as both of the first two arguments, and the challenge index
        // is cast to the container's star type, so index values must line up with that enum.
        int numStars = levelProgress.GetStarsForChallengeIndex(challengeIndex);
        m_starsContainer.SetCampaignStars(numStars, numStars, (CampaignNodeStarsContainer.CampaignStarType)Singleton<GameManager>.Instance.SessionData.currentChallengeIndex);
        m_starsContainer.SetStarScoresThresholds(LevelHelper.ComputeStarThresholdsForCurrentMission(Singleton<GameManager>.Instance.SessionData.currentChallengeIndex));

        // Waits for the stars, background and loot flags; the story flag is not part of this
        // condition. Here retry is shown only for levels without a story, because the story path
        // shows it after the story slide completes.
        StartCoroutine(Coroutines.WaitForCondition(() =>
        {
            return m_starsInPlace && m_backgroundInPlace && m_lootInPlace;
        }, () =>
        {
            DisplayLevelResults();
            DisplayInventoryResults();

            if (!IsCurrentLevelWithStory())
            {
                m_retryButton.gameObject.SetActive(m_retryAllowed);
            }
        })
        );
    }

    void DisplayLevelResults()
    {
        m_starsContainer.AnimateCampaignStars();

        // Both amounts are read as float; the kills amount is cast back to int for its counter,
        // while the bonus is passed as a float.
        float totalRewardCurrency = Singleton<GameManager>.Instance.SessionData.levelResultsData.levelRewardCurrency;
        float rewardCurrencyFromKills = Singleton<GameManager>.Instance.SessionData.levelResultsData.levelRewardCurrencyFromKills;
        float rewardCurrencyFromBonus = totalRewardCurrency - rewardCurrencyFromKills;

        m_levelBonusValueLabel.Display(0, rewardCurrencyFromBonus);
        m_levelKillsValueLabel.Display(0, (int)rewardCurrencyFromKills);


        // The player bar refresh is sent with AnimateChange set, after both counters have been
        // started.
        RefreshPlayerBarEventArgs args = new RefreshPlayerBarEventArgs();
        args.AnimateChange = true;
        Singleton<EventBus>.Instance.Send<RefreshPlayerBarEventArgs>(args);
    }

    void DisplayInventoryResults()
    {
        //get how many new rewards and how many items are in the inventory:
        int rewardItemCount = CarnageOnlineManager.Instance.Client.GetActiveCharacterRewardItems().Count();
        int activeCharacterInventoryItem = CarnageOnlineManager.Instance.Client.GetActiveCharacterInventoryItems().Count();
        int maxItems = CarnageOnlineManager.Instance.Client.GetActiveCharacterInventorySize();

        if (rewardItemCount <= 0) //no new items so no message needs to be shown
        {
            m_inventoryFullNotification.SetActive(false);
            m_newWargearNotification.SetActive(false);
        }
        else if (activeCharacterInventoryItem + rewardItemCount > maxItems)
        {
            //inventory is going to left to many items. show the over warning message
            m_inventoryFullNotification.SetActive(true);
            m_newWargearNotification.SetActive(false);
            // Example: 18 held plus 3 rewards against 20 slots is over, so the full notice shows
            // and retry is withdrawn; 17 plus 3 fits exactly and shows the new-items notice
            // instead.
            m_retryAllowed = false;
        }
        else //inventory has capacity for the new items so display the normal "new items message"
        {
            m_inventoryFullNotification.SetActive(false);
            m_newWargearNotification.SetActive(true);
        }
    }

    void HandleLevelUp()
    {
        // The level is read before Display runs, because Display compares it with the level stored
        // before the mission and then overwrites that stored value.
        int currentLevel = Singleton<LevelManager>.Instance.MainPlayer.combatData.m_level;
        System.Action onClickAction = new System.Action(() =>
            {
                if (IsCurrentLevelWithStory())
                {
                    DisplayLevelStory();
                }
                else
                {
                    GoToNextScene();
                }
            });

        // Display pushes nothing and returns false when there is no level gain, so the follow-up
        // action runs here directly; otherwise the popup runs it when clicked.
        bool isLeveledUp = LevelUpPopup.Display(currentLevel, onClickAction);

        if (isLeveledUp == false)
        {
            onClickAction();
        }
    }

    void DisplayLevelStory()
    {
        // The stars, leaderboard and rewards panels are hidden so that only the story panel
        // remains.
        m_levelStarsContent.SetActive(false);
        m_levelLeaderboardsContent.SetActive(false);
        m_levelRewardsContenet.SetActive(false);

        string charName = CarnageOnlineManager.Instance.Client.ActiveCharacterName;
        // The active character's name is used as the localization key for the header.
        m_levelStoryHeader.text = TalviNia.LocManager.Instance.GetLocString(charName);

        m_levelStoryLabel.text = GetCurrentLevelStory();
        m_levelStoryContent.SetActive(true);

        // Unity cannot start a coroutine on an inactive object, so the wait is skipped when the
        // popup is inactive, which leaves Next and retry unchanged.
        if (gameObject.activeInHierarchy == true)
        {
            StartCoroutine(Coroutines.WaitForCondition(() =>
            {
                return m_storyInPlace;
            }, () =>
            {
                // Once the story has slid in, Next leaves for the campaign scene instead of
                // showing the story again.
                m_nextButtonClickTarget = GoToNextScene;
                m_retryButton.gameObject.SetActive(m_retryAllowed);
            })
            );
        }

    }

    bool IsCurrentLevelWithStory()
    {
        // The check reads the description's text, while GetCurrentLevelStory looks the story up by
        // the description's id.
        return (Singleton<GameManager>.Instance.SessionData.currentMission.locDescription.text != null) && (Singleton<GameManager>.Instance.SessionData.currentMission.locDescription.text.Length > 0);
    }

    string GetCurrentLevelStory()
    {
        return TalviNia.LocManager.Instance.GetLocString(Singleton<GameManager>.Instance.SessionData.currentMission.locDescription.id);
    }

    public void RetryButtonClicked()
    {
        Singleton<GameModeManager>.Instance.StartGameSession(null);
    }

    public void NextButtonClicked()
    {
        m_nextButtonClickTarget();
    }

    void GoToNextScene()
    {
        Singleton<GameManager>.Instance.TransitionScene("campaign_screen", false);
        Singleton<Audio.AudioManager>.Instance.stopLoopingMusic = false;
    }

    public void StarsSlideCompleted()
    {
        // Called when the stars slide finishes; the campaign results coroutine waits on this flag
        // together with the background and loot flags.
        m_starsInPlace = true;
    }

    public void BackgroundSlideCompleted()
    {
        m_backgroundInPlace = true;
    }

    public void LootSlideCompleted()
    {
        m_lootInPlace = true;
    }

    public void StorySlideCompleted()
    {
        // Only the story coroutine in DisplayLevelStory waits on this flag.
        m_storyInPlace = true;
    }
}
