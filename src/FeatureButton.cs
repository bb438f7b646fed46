/*
 * Drives a lockable menu button for one feature type. Awake shows the button locked and unbadged,
 * reads the initial badge from the feature's manager and subscribes to OnButtonStateChange on the
 * event bus. Lock, unlock and badge changes then arrive as events, filtered by feature type. A
 * click clears the badge through that same bus. It then opens the feature's screen, shows a
 * connection error, or, while locked, shows a stars-needed popup.
 */
using UnityEngine;
using carnage.common.services.fireteam;
using TalviNia;
using Rules;

public class FeatureButton : MonoBehaviour
{
	public enum FeatureType
	{
		Default,
		Fireteam,
		TimedQuest
	}

    public enum ButtonEventType
    {
        LockState = 1,
        Unlocking,
        Badging
    }

	public FeatureType m_FeatureType;

	public GameObject m_BadgeIcon;
	public GameObject m_LockState;
	public GameObject m_UnlockState;

    private UIButton m_button;
    private static System.Action ctm;
    private bool m_isUnlocked = false;
    /// <summary>
    /// Stays -1 until a LockState event supplies a stars count; while it is -1, a locked click
    /// shows no popup.
    /// </summary>
    private int m_starsRequirement = -1;
    /// <summary>
    /// Only Fireteam and TimedQuest set this; for Default it stays null.
    /// </summary>
    private string m_tutorialLockedId;

	// Use this for initialization
	private void Awake () 
    {
        // Initial Settings
        m_LockState.SetActive(true);
        m_UnlockState.SetActive(false);
        m_BadgeIcon.SetActive(false);
        m_isUnlocked = false;

        // Receives button event
        m_button = this.GetComponent<UIButton>();
        EventDelegate.Set(m_button.onClick, this.ButtonClicked);

        // Subscription
        Singleton<EventBus>.Instance.AddListener<OnButtonStateChange>(HandleButtonStateChange);
 
        // Updates locked/badge
        switch(m_FeatureType)
        {
            case FeatureType.Fireteam:
                m_tutorialLockedId = "tutorial_fireteam_locked_title_id";
                m_BadgeIcon.SetActive(Singleton<FireteamManager>.Instance.Badging);
                break;
            case FeatureType.TimedQuest:
                m_tutorialLockedId = "tutorial_timed_quest_locked_title_id";
                m_BadgeIcon.SetActive(Singleton<QuestManager>.Instance.Badging);
                break;
        }
	}

    private void OnDestroy()
    {
        // Checks Exists first, so removing the listener during teardown does not go through
        // Instance when no bus exists.
        if (Singleton<EventBus>.Exists)
        {
            Singleton<EventBus>.Instance.RemoveListener<OnButtonStateChange>(HandleButtonStateChange);
        }
    }
	
	private void Start () {
	
	}

    private void Update()
    {

    }

    private void HandleButtonStateChange(object sender, OnButtonStateChange args)
    {
        // Every button on the bus receives each event, so only events for this button's feature
        // type are applied.
        if (args.featureType == m_FeatureType)
        {
            switch(args.eventType)
            {
                case ButtonEventType.LockState:
                    m_starsRequirement = args.stars;
                    m_isUnlocked = args.condition;
                    // LockState toggles only the lock object; the unlock object keeps its current
                    // state and is shown only by an Unlocking event.
                    m_LockState.SetActive(!m_isUnlocked);
                    break;
                case ButtonEventType.Unlocking:
                    m_isUnlocked = true;
                    m_UnlockState.SetActive(m_isUnlocked);
                    m_LockState.SetActive(!m_isUnlocked);
                    m_BadgeIcon.SetActive(m_isUnlocked);
                    break;
                case ButtonEventType.Badging:
                    m_BadgeIcon.SetActive(args.condition);
                    break;
            }
        }
    }

    private void ButtonClicked()
    {
        // Sent through the bus rather than set directly, so every button of this feature type,
        // this one included, hides its badge.
        Singleton<EventBus>.Instance.Send<OnButtonStateChange>(new OnButtonStateChange()
            {
                featureType = m_FeatureType,
                eventType = ButtonEventType.Badging,
                condition = false
            });

        if (m_isUnlocked)
        {
            if (GameAccountManager.Instance.IsLoggedIn())
            {
                switch (m_FeatureType)
                {
                    // Fireteam needs a linked account. If linked, the fireteamDefault game mode is
                    // made current before the info screen opens; otherwise the account-creation
                    // screen is pushed.
                    case FeatureType.Fireteam:
                        if (CarnageOnlineManager.Instance.IsLinkedWithWrapper())
                        {
                            Rules.GameMode mode = Rules.RulesManager.Instance().GetByName<Rules.GameMode>("fireteamDefault");
                            Singleton<GameModeManager>.Instance.SetCurrentMode(mode);
                            ScreenManager.Instance.PushScreen<FireteamInfoScreen>();
                        }
                        else
                        {
                            BentoSocialUI.PushScreenIfNotOnTop<CreateAccountScreen>();
                        }
                        break;
                    case FeatureType.TimedQuest:
                        // Does not push a second QuestScreen when one is already the top screen.
                        if (ScreenManager.Instance.GetTopScreen() is QuestScreen)
                        {
                            // Do nothing
                        }
                        else
                        {
                            ScreenManager.Instance.PushScreen<QuestScreen>();
                        }
                        break;
                }
            }
            else
            {
                // When not logged in, an unlocked click shows a connection error dialog whose OK
                // button only pops it.
                ScreenManager.Instance.PushScreen<UIDialogScreen>().Setup(LocManager.Instance.GetLocString("connectionError_id"), LocManager.Instance.GetLocString("connectionErrorDescription_id"), new UIDialogScreen.ButtonParams[]{
                                new UIDialogScreen.ButtonParams(LocManager.Instance.GetLocString("BS_Ok"), UIDialogScreen.OK_COLOR, () => { ScreenManager.Instance.PopScreen(); })});
            }
        }
        else
        {
            if (m_starsRequirement != -1)
            {
                FeatureLockedPopup(m_tutorialLockedId, m_starsRequirement);
            }
        }   
    }

    private void FeatureLockedPopup(string titleId, int starsRequired)
    {
        // The description substitutes ${num_items} with the stars count, so a requirement of 12
        // puts 12 there; the title is upper-cased.
        PopupInfo PopInfo = new PopupInfo(
            string.Empty,
            LocManager.Instance.GetLocString(titleId).ToUpper(),
            LocManager.Instance.GetSubstitutedLocString("tutorial_locked_description_id", new string[1] { "${num_items}" }, new object[1] { starsRequired }),
            string.Empty,   // Content Icon
            100,
            100,
            false,
            false,
            true,
            -1, -1,
            string.Empty
            ,"loc_id"
            , PopupInfo.ButtonsEnabled.CLOSE);

        TalviNia.Popup pup = ScreenManager.Instance.PushScreen("GenericTutorialPopup") as TalviNia.Popup;
        pup.SetPopupInfo(PopInfo);
    }
}
