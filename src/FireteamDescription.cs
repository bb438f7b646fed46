/*
 * Shows the detail panel for one fireteam mission slot and routes its buttons to FireteamManager.
 * Awake builds the two reward grids once from tuning data at the active character's level and
 * wires the play, cancel, abort and skip buttons. Each OnUpdateFireteamMissionGrid event with a
 * valid key does four things: it stores the key in m_key, sets button visibility and play text
 * from the slot state, and passes the DTO and state to the child ActiveFireteamInfo. An invalid
 * key hides the panel. Play and leave then act on the stored key.
 */
using System.Collections.Generic;
using carnage.common.services.fireteam;
using TalviNia;
using Rules;
using UnityEngine;
using carnage.client;

public class FireteamDescription : MonoBehaviour
{

    public UILabel playLabel;
    public UILabel missionObjective;
    public UILabel minimumObjective;

    [SerializeField]
    private UIGrid minimumRewardsGrid;

    [SerializeField]
    private UIGrid completeRewardsGrid;

    [SerializeField]
    private GameObject rewardPrefab;

    public UILabel skipCostLabel;
    public UILabel abortCostLabel;

    public UIButton playButton;
    public UIButton cancelButton;
    public UIButton abortButton;
    public UIButton skipButton;

    public UIScrollView gameModesScrollView;

    public List<GameModeHelper> gameModes;

    private List<Reward> rewards = null;
    private List<Reward> minimumRewards = null;
    private ActiveFireteamInfo m_fireteamInfo;
    /// <summary>
    /// Stays -1 until an update event with a valid key arrives; the button handlers pass it to
    /// FireteamManager as it stands.
    /// </summary>
    private long m_key = -1;

    void Awake()
    {
        Singleton<EventBus>.Instance.AddListener<OnUpdateFireteamMissionGrid>(UpdateDescription);

        EventDelegate.Set(this.playButton.onClick, this.PlayButtonClicked);
        EventDelegate.Set(this.cancelButton.onClick, this.CancelButtonClicked);
        EventDelegate.Set(this.abortButton.onClick, this.LeaveButtonClicked);
        // Abort and skip share one handler, so both go through the same cost confirmation and
        // leave call.
        EventDelegate.Set(this.skipButton.onClick, this.LeaveButtonClicked);

        CarnageClient client = CarnageOnlineManager.Instance.Client;
        GameTuningData tuningData = GameTuningData.Get();

        // Rewards are generated once, at the level current when the panel wakes; later updates
        // rebuild neither grid.
        List<Reward> rewards = Reward.Generate(
            tuningData.fireteamData.missionCompleteRewards,
            client.ActiveCharacterLevel,
            Singleton<GameManager>.Instance.SessionData.InventoryPlayerObject.go);

        for (int i = 0, count = rewards.Count; i < count; i++)
        {
            Reward reward = rewards[i];

            GameObject newReward = NGUITools.AddChild(this.completeRewardsGrid.gameObject, rewardPrefab);
            RewardInstanceGUI rewardInstance = newReward.GetComponent<RewardInstanceGUI>();

            rewardInstance.SetReward(reward);

        }

        List<Reward> minimumRewards = Reward.Generate(
            tuningData.fireteamData.minimumGoalCompleteRewards,
            client.ActiveCharacterLevel,
            Singleton<GameManager>.Instance.SessionData.InventoryPlayerObject.go);

        for (int i = 0, count = minimumRewards.Count; i < count; i++)
        {
            Reward reward = minimumRewards[i];

            GameObject newReward = NGUITools.AddChild(this.minimumRewardsGrid.gameObject, rewardPrefab);
            RewardInstanceGUI rewardInstance = newReward.GetComponent<RewardInstanceGUI>();

            rewardInstance.SetReward(reward);

        }

        // Cost of action labels
        skipCostLabel.text = tuningData.fireteamData.skipCost.ToString();
        // Both labels show skipCost, which LeaveButtonClicked also charges for abort and skip
        // alike.
        abortCostLabel.text = tuningData.fireteamData.skipCost.ToString();
    }

    void OnDestroy()
    {
        if (Singleton<EventBus>.Exists)
        {
            Singleton<EventBus>.Instance.RemoveListener<OnUpdateFireteamMissionGrid>(UpdateDescription);
        }
    }

    void OnEnable()
    {
    }

    void OnDisable()
    {
    }

    private void Start()
    {

    }

    private void Update()
    {

    }

    public void UpdateDescription(object sender, OnUpdateFireteamMissionGrid args)
    {
        if (Singleton<FireteamManager>.Instance.IsValidKey(args.key))
        {
            m_key = args.key;
            FireteamMissionDTO dto = Singleton<FireteamManager>.Instance.GetMissionDtoByKey(m_key);

            // Buttons active settings
            playButton.gameObject.SetActive(args.state != SlotAction.Cooldown);
            skipButton.gameObject.SetActive(args.state == SlotAction.Cooldown);
            abortButton.gameObject.SetActive(args.state == SlotAction.InProgress);
            cancelButton.gameObject.SetActive(args.state == SlotAction.None);

            // The label checks in this order: InProgress always reads play, then the owner reads
            // create, and anyone else reads join.
            if (args.state == SlotAction.InProgress)
            {
                playLabel.text = LocManager.Instance.GetLocString("fireteam_btn_play_id").ToUpper();
            }
            else if (dto.IsOwner())
            {
                playLabel.text = LocManager.Instance.GetLocString("fireteam_btn_create_id").ToUpper();
            }
            else
            {
                playLabel.text = LocManager.Instance.GetLocString("fireteam_btn_join_id").ToUpper();
            }

            // The panel is activated before the lookup below because GetComponentInChildren
            // without includeInactive skips children that are inactive in the hierarchy.
            this.gameObject.SetActive(true);
            if (m_fireteamInfo == null)
            {
                m_fireteamInfo = this.GetComponentInChildren<ActiveFireteamInfo>();
            }

            // ActiveFireteamInfo fills its own game-mode helpers. This panel fills its separate
            // gameModes list the same way, then resets the scroll view.
            m_fireteamInfo.SetMissionInfo(dto, args.state);

            List<Rules.ChallengeGameplay> modifiers = dto.GetGameModes();
            for (int i = 0; i < gameModes.Count; i++)
            {
                if (i < modifiers.Count)
                {
                    gameModes[i].SetGameplayModifier(modifiers[i]);
                    gameModes[i].gameObject.SetActive(true);
                }
                else
                {
                    gameModes[i].gameObject.SetActive(false);
                }
            }
            gameModesScrollView.ResetPosition();


            // Quest text and result

            string missionDescription;
            string goalDescription;
            string progressResult=string.Empty;
            // Only the first two outputs are used here; the progress text is discarded.
            dto.GetFireteamQuest(out missionDescription,out goalDescription, out progressResult);
            missionObjective.text = missionDescription;
            minimumObjective.text = goalDescription;

        }
        else
        {
            // A key that FireteamManager rejects hides the whole panel.
            this.gameObject.SetActive(false);
        }
    }

    public void PlayButtonClicked()
    {
        Singleton<FireteamManager>.Instance.StartFireteamMissionByKey(m_key);
    }

    public void CancelButtonClicked()
    {
        // Clears the selection by sending state None with key -1 on the bus.
        Singleton<EventBus>.Instance.Send<OnFireteamUIRefresh>(new OnFireteamUIRefresh()
        {
            state = SlotAction.None,
            key = -1
        });
    }

    public void LeaveButtonClicked()
    {
        // With a positive skip cost, leaving waits for a purchase confirmation in the currency
        // named by skipCurrency, with LeaveMission as its callback; a cost of zero or less leaves
        // at once.
        if (GameTuningData.Get().fireteamData.skipCost > 0)
        {
            GameConst.Currency curr = ReflectionCache.Instance.StringToEnum<GameConst.Currency>(GameTuningData.Get().fireteamData.skipCurrency);

            GameLogicFunctions.PushPurchaseConfirmationPopup(
                curr,
                GameTuningData.Get().fireteamData.skipCost, 
                LeaveMission
            );
        }
        else
        {
            this.LeaveMission();
        }
    }

    public void LeaveMission()
    {
        Singleton<FireteamManager>.Instance.LeaveFireteamMission(m_key);
    }
}
