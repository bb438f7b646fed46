/*
 * Shows one user as a friend or search-result row. UpdateFromData fills the name, avatar and
 * meta-based labels, then switches which buttons and status text are visible based on the
 * FriendEntryState. Selection swaps between two state objects, and clicks are sent out as EventBus
 * messages carrying the row's user.
 */
using System;
using TalviNia;
using online.common.services;

// Simple SelectableGridItem type.
// Offers two states, with built-in UISprite hookups for easy GUI management.
public class FriendListEntry : DataListEntry<UserInfo, FriendEntryState>, ISelectableObjectEntry
{
    /// <summary>
    /// Backs the explicit ISelectableObjectEntry event. OnEntrySelected invokes it without a null
    /// check, so it needs at least one subscriber.
    /// </summary>
    private event SelectionEventDelegate m_SelectionEvent;

    // NGUI Stuff.
    public AvatarModule m_FriendAvatarModule;

    // Information References.
    public UISprite m_CompanionAvatar;
    public UISprite m_CompanionAvatarFrame;
    public UISprite m_CompanionAvatarBackground;
    public UILabel  m_FriendNameLabel;
    public UILabel m_LastActiveLabel;
    public UILabel m_LastActiveValueLabel;
    public UILabel m_FriendLevelLabel;
    public UILabel m_CompanionLevelLabel;
    public UILabel m_StatusLabel;

    // Button Stuff.
    public UIButton m_AddFriendButton;
    public UIButton m_RemoveFriendButton;

    // Selection
    public UnityEngine.GameObject m_SelectedState;
    public UnityEngine.GameObject m_DeselectedState;
    /// <summary>
    /// Reloaded from Resources on every UpdateFromData. It stays null if the prefab is missing, and
    /// the CompanionName branch uses it without checking.
    /// </summary>
    RarityFrameColors rarityColors;
    bool m_IsSelected = false;
    
    public void Awake()
    {
        // Every entry starts deselected, so only the deselected state object is visible until
        // SetSelected runs.
        SetDeselected();
    }

    public void Start()
    {
    }

    public override void UpdateFromData()
    {
        UnityEngine.GameObject colorPrefab = (UnityEngine.GameObject)UnityEngine.Resources.Load("Prefabs/RarityFrameColors");
        if(colorPrefab != null){
            rarityColors = colorPrefab.GetComponent<RarityFrameColors>();
        }

        // Update Name Label
        m_FriendNameLabel.text = m_DataEntry.displayName;
        m_FriendAvatarModule.SetUser(m_DataEntry);

        // Update Meta Items
        if (m_DataEntry.meta != null)
        {
            // HighestCharacterLevel
            if (m_DataEntry.meta.ContainsKey("HighestCharacterLevel"))
            {
                // The meta value goes through Convert.ToInt32, so a value of 12 shows as "Lv.12".
                // A value that cannot be converted throws.
                int characterLevel = Convert.ToInt32(m_DataEntry.meta["HighestCharacterLevel"]);
                m_FriendLevelLabel.text = "Lv." + Convert.ToString(characterLevel);
            }

            // CompanionLevel
            if (m_DataEntry.meta.ContainsKey("CompanionLevel"))
            {
                int companionLevel = Convert.ToInt32(m_DataEntry.meta["CompanionLevel"]);
                m_CompanionLevelLabel.text = "Pwr." + Convert.ToString(companionLevel);
            }

            // CompanionName
            if (m_DataEntry.meta.ContainsKey("CompanionName"))
            {
                Rules.Wargear wargear = Rules.RulesManager.Instance().GetByName<Rules.Wargear>(m_DataEntry.meta["CompanionName"], true);
                // The frame background colour, border and icon all come from the wargear found by
                // the companion's name.
                UnityEngine.Color frameBackground = rarityColors.GetFrameColor(wargear.rarity);
                m_CompanionAvatarBackground.color = frameBackground;
                WargearIconHelper.SetFrameBorder(m_CompanionAvatarFrame, wargear.rarity);
                WargearIconHelper.SetIcon(m_CompanionAvatar, wargear.icon); 
            }

            // LastActive
            m_LastActiveValueLabel.text = "00h 00m";
            if (m_DataEntry.meta.ContainsKey("LastActive"))
            {
                DateTime lastActiveDate = Convert.ToDateTime(m_DataEntry.meta["LastActive"]);
                // Elapsed time is measured against the local clock.
                TimeSpan lastActive = DateTime.Now.Subtract(lastActiveDate);

                string lastActiveDays = lastActive.Days + "d";
                string lastActiveHours = lastActive.Hours + "h";
                string lastActiveMinutes = lastActive.Minutes + "m";
                // Hours are zero-padded in both formats. The same-day format is hours plus
                // minutes, so 0 days, 3 h and 4 m shows "03h 04m". Otherwise it is days plus
                // hours, so 2 days, 5 h and 7 m shows "02d 05h", and minutes are not shown.
                if(lastActive.Hours < 10)
                {
                    lastActiveHours = "0" + lastActiveHours;
                }
                if (lastActive.Days == 0)
                {
                    if(lastActive.Minutes < 10)
                    {
                        lastActiveMinutes = "0" + lastActiveMinutes;
                    }
                    m_LastActiveValueLabel.text = lastActiveHours + " " + lastActiveMinutes;
                }
                else
                {
                    if(lastActive.Days < 10)
                    {
                        lastActiveDays = "0" + lastActiveDays;
                    }
                    m_LastActiveValueLabel.text = lastActiveDays + " " + lastActiveHours;
                }
            }
        }

        // Handle Entry Types
        if(m_EntryDisplayType == FriendEntryState.FriendEntry)
        {
            // Update Buttons
            m_AddFriendButton.gameObject.SetActive(false);
            m_RemoveFriendButton.gameObject.SetActive(true);
            m_StatusLabel.gameObject.SetActive(false);
            m_LastActiveValueLabel.gameObject.SetActive(true);
        }
        else if(m_EntryDisplayType == FriendEntryState.FriendEntryRemoving)
        {
            // Update Buttons
            m_AddFriendButton.gameObject.SetActive(false);
            m_RemoveFriendButton.gameObject.SetActive(false);
            m_StatusLabel.gameObject.SetActive(true);
            // Status text is the localized string, upper-cased.
            m_StatusLabel.text = LocManager.Instance.GetLocString("removing_friend_id").ToUpper();
            m_LastActiveLabel.gameObject.SetActive(false);
            m_LastActiveValueLabel.gameObject.SetActive(false);
        }
        else if(m_EntryDisplayType == FriendEntryState.SearchResultEntry)
        {
            // Update Buttons
            m_AddFriendButton.gameObject.SetActive(true);
            m_RemoveFriendButton.gameObject.SetActive(false);
            m_StatusLabel.gameObject.SetActive(false);
            m_LastActiveLabel.gameObject.SetActive(true);
            m_LastActiveValueLabel.gameObject.SetActive(true);
        }
        else if(m_EntryDisplayType == FriendEntryState.SearchResultEntrySendingInvite)
        {
            // Update Buttons
            m_AddFriendButton.gameObject.SetActive(false);
            m_RemoveFriendButton.gameObject.SetActive(false);
            m_StatusLabel.gameObject.SetActive(true);
            m_StatusLabel.text = LocManager.Instance.GetLocString("sending_invite_id").ToUpper();
            m_LastActiveLabel.gameObject.SetActive(false);
            m_LastActiveValueLabel.gameObject.SetActive(false);
        }
        else if(m_EntryDisplayType == FriendEntryState.SearchResultEntryInviteSent)
        {
            // Update Buttons
            m_AddFriendButton.gameObject.SetActive(false);
            m_RemoveFriendButton.gameObject.SetActive(false);
            m_StatusLabel.gameObject.SetActive(true);
            m_StatusLabel.text = LocManager.Instance.GetLocString("invite_sent_id").ToUpper();
            m_LastActiveLabel.gameObject.SetActive(false);
            m_LastActiveValueLabel.gameObject.SetActive(false);
        }
        else if(m_EntryDisplayType == FriendEntryState.SearchResultEntryAlreadyFriend)
        {
            // Update Buttons
            m_AddFriendButton.gameObject.SetActive(false);
            m_RemoveFriendButton.gameObject.SetActive(false);
            m_StatusLabel.gameObject.SetActive(true);
            m_StatusLabel.text = LocManager.Instance.GetLocString("friends_already_id").ToUpper();
            m_LastActiveLabel.gameObject.SetActive(false);
            m_LastActiveValueLabel.gameObject.SetActive(false);
        }
    }

    public void SetSelected()
    {
        // The flag and both state objects are always switched together, so IsSelected matches what
        // is shown.
        m_IsSelected = true;
        m_SelectedState.SetActive(true);
        m_DeselectedState.SetActive(false);
    }

    public void SetDeselected()
    {
        m_IsSelected = false;
        m_SelectedState.SetActive(false);
        m_DeselectedState.SetActive(true);
    }

    public bool IsSelected()
    {
        return m_IsSelected;
    }

    event SelectionEventDelegate ISelectableObjectEntry.SelectionEvent
    {
        add { m_SelectionEvent += value; }
        remove { m_SelectionEvent -= value; }
    }

    UnityEngine.GameObject ISelectableObjectEntry.GetGameObject()
    {
        return gameObject;
    }

    public void OnEntrySelected()
    {
        // OnFriendSelect goes out on the EventBus before the container's selection handlers run.
        Singleton<EventBus>.Instance.Send(new OnFriendSelect()
        {
             Id = m_DataEntry.id
        });
        m_SelectionEvent(this.gameObject);
    }

    public void OnAddFriendButtonClicked()
    {
        // The invite event carries both the id and the full UserInfo of this row.
        Singleton<EventBus>.Instance.Send(new OnSendFriendInviteClick()
        {
            Id = m_DataEntry.id,
            DestUser = m_DataEntry
        });
    }

    public void OnRemoveFriendButtonClicked()
    {
        Singleton<EventBus>.Instance.Send(new OnRemoveFriendClick()
        {
            Id = m_DataEntry.id,
            FriendUser = m_DataEntry
        });
    }
}
