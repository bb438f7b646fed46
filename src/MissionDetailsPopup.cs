/*
 * Mission details for the current campaign node: name, optional story, stamina cost, difficulty
 * choice and leaderboard. Awake subscribes to the difficulty selector, whose callback enables or
 * disables the start button and gamepad selection. A full inventory blocks starting by opening the
 * over-limit popup. Otherwise the start buttons are disabled and a start event is sent, and they
 * are enabled again only when the screen returns from the stamina purchase popup.
 */
using UnityEngine;

public class MissionDetailsPopup : UIScreen
{
    [SerializeField]
    UILabel m_missionNameLabel = null;
    [SerializeField]
    UILabel m_missionDescriptionLabel = null;
    [SerializeField]
    GameObject m_storyContent = null;
    [SerializeField]
    UILabel m_staminaCostLabel = null;
    [SerializeField]
    UIButton m_startButton = null;
    [SerializeField]
    LevelLeaderboard m_levelLeaderboard = null;
    [SerializeField]
    ChallengeDifficultySelect m_challengeDifficultySelect = null;
    [SerializeField]
    TabPanel m_tabPanel = null;

    void Awake()
    {
        // Assigned with = rather than +=, so this screen replaces any other listener on the
        // selector.
        m_challengeDifficultySelect.ChallengeDifficultySelectionChanged = ChallengeDifficultySelectionChanged;
    }

    public override void OnPush()
    {
        base.OnPush();

        // Each push resets to the first tab before the content is refreshed.
        m_tabPanel.SetActiveTab((uint)0);
        RefreshMissionDetailsForCurrentNode();
        m_challengeDifficultySelect.RefreshChallengeDifficultiesForCurrentNode();
        m_levelLeaderboard.RefreshLeaderboardForCurrentNode();
    }

    void RefreshMissionDetailsForCurrentNode()
    {
        m_missionNameLabel.text = TalviNia.LocManager.Instance.GetLocString(Singleton<GameManager>.Instance.SessionData.currentNode.locName.id);

        // The story panel is shown only when the node has a description with a non-empty id; every
        // $ in that text is replaced with the node's location.
        if (Singleton<GameManager>.Instance.SessionData.currentNode.locDescription != null &&
            string.IsNullOrEmpty(Singleton<GameManager>.Instance.SessionData.currentNode.locDescription.id) == false)
        {
            m_storyContent.SetActive(true);
            m_missionDescriptionLabel.text = TalviNia.LocManager.Instance.GetSubstitutedLocString(Singleton<GameManager>.Instance.SessionData.currentNode.locDescription.id, new string[] { "$" }, new object[] { Singleton<GameManager>.Instance.SessionData.currentNode.location }, true);
        }
        else
        {
            m_storyContent.SetActive(false);
        }

        // When the node has no Stamina cost entry, the label keeps whatever text it already had.
        foreach (Rules.KeyValue entry in Singleton<GameManager>.Instance.SessionData.currentNode.costs)
        {
            if (entry.key == "Stamina")
            {
                m_staminaCostLabel.text = entry.value;
            }
        }
    }

    void ChallengeDifficultySelectionChanged(bool challengeUnlocked)
    {
        UIButtonColor.State state = UIButtonColor.State.Normal;

        if (challengeUnlocked)
        {
            // With a gamepad connected, an unlocked start button is put in the hover state;
            // without one it stays in the normal state.
            if (GamepadManager.Instance.PadCount() > 0)
            {
                state = UIButtonColor.State.Hover;
            }
            else
            {
                state = UIButtonColor.State.Normal;
            }
        }
        else
        {
            state = UIButtonColor.State.Disabled;
        }

        // Passing true includes inactive children, so every UIButton under the start button,
        // itself included, is updated.
        foreach (UIButton button in m_startButton.gameObject.GetComponentsInChildren<UIButton>(true))
        {
            button.enabled = challengeUnlocked;
            button.SetState(state, true);
        }

        if (challengeUnlocked)
        {
            // The start button becomes the UI selection when the challenge is unlocked; when it is
            // locked, nothing is selected.
            UICamera.selectedObject = m_startButton.gameObject;
        }
        else
        {
            UICamera.selectedObject = null;
        }
    }

    public void StartButtonClicked()
    {
        // A full inventory opens the over-limit popup in campaign mode, whose expand button closes
        // this screen and opens the inventory.
        if (CarnageOnlineManager.Instance.Client.IsActiveCharacterInventoryFull() == true)
        {
            InventoryOverLimitPopup inventoryOver = ScreenManager.Instance.PushScreen<InventoryOverLimitPopup>();
            inventoryOver.ShownFrom(InventoryOverLimitPopup.InventoryOverLimitShownFrom.InventoryOverLimitCampaign);
            return;
        }

        // The buttons are disabled before the event is sent so that a second click cannot send
        // another start event.
        foreach (UIButton button in m_startButton.gameObject.GetComponentsInChildren<UIButton>(true))
        {
            button.enabled = false;
            button.SetState(UIButtonColor.State.Disabled, true);
        }

        Singleton<EventBus>.Instance.Send(new OnStartMissionClick());
    }

    public override void OnReturn(UIScreen fromScreen)
    {
        base.OnReturn(fromScreen);

        // Only a return from the stamina purchase popup re-enables the start buttons; returns from
        // other screens leave them as they are.
        if (fromScreen.GetType() == typeof(PurchaseStaminaPopup))
        {
            foreach (UIButton button in m_startButton.gameObject.GetComponentsInChildren<UIButton>(true))
            {
                button.enabled = true;
                button.SetState(UIButtonColor.State.Normal, true);
            }
        }
    }
}
