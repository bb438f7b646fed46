/*
 * Drives one row of the invitation list. UpdateFromData reads the inherited data entry and display
 * type and picks which buttons and labels show. It renders the sender (src_user) or the recipient
 * (dest_user), then fills name, avatar, levels, companion icon and last-active time from that
 * user's meta dictionary. Selection only swaps two state objects and raises SelectionEvent so the
 * owning container can deselect the other rows. Button handlers post EventBus messages carrying
 * the invitation and leave the response to listeners.
 */
using UnityEngine;
using System;

using TalviNia;
using TalviNia.Patterns.Events;
using Rules;
using System.Xml.Serialization;
using online.common.services;
using online.common.services.invitation;

public class InviteListEntry : DataListEntry<InvitationDTO, InviteEntryState>, ISelectableObjectEntry
{
    //DataEntry is inherited and from type InvitationDTO

    public AvatarModule m_FriendAvatarModule = null;
    /// <summary>
    /// Companion portrait parts: the background is tinted by the companion's rarity, the frame gets
    /// a rarity border and the sprite gets the companion icon.
    /// </summary>
    public UISprite m_CompanionAvatar = null;
    public UISprite m_CompanionAvatarFrame = null;
    public UISprite m_CompanionAvatarBackground = null;

    public UILabel m_FriendNameLabel = null;
    public UILabel m_LastActiveValueLabel = null;
    /// <summary>
    /// Shown only for plain incoming invitations; every other state hides both last-active labels.
    /// </summary>
    public UILabel m_LastActiveLabel = null;
	public UILabel m_FriendLevelLabel = null;
	public UILabel m_CompanionLevelLabel = null;
    /// <summary>
    /// Shows an upper-cased localized status for the outgoing, accepting, declining and cancelling
    /// states, and is hidden for plain incoming invitations.
    /// </summary>
    public UILabel m_StatusLabel = null;

    public UIButton m_AcceptRequestButton = null;
    public UIButton m_DeclineRequestButton = null;
    public UIButton m_RevokeRequestButton = null;

    /// <summary>
    /// These two objects are toggled as a pair, one on and one off, mirroring m_IsSelected.
    /// </summary>
    public GameObject m_SelectedState = null;
    public GameObject m_DeselectedState = null;

    private bool m_IsSelected = false;

    //Callback for container
    private event SelectionEventDelegate m_SelectionEvent;

    /// <summary>
    /// Starts every new row deselected; the container can still call SetSelected afterwards to
    /// restore a remembered selection.
    /// </summary>
    public void Awake()
    {
        SetDeselected();
    }

    // Use this for initialization
    public void Start ()
	{
	
	}

    #region public methods
    //NOTES: implemented methods from DataListEntry

    public override void UpdateFromData()
    {
        // The user to render depends on direction: the sender for incoming states, the recipient
        // for outgoing ones. Only the five states below assign it, and it is read after the
        // branches, so m_EntryDisplayType must be one of them.
        UserInfo avatarInfo = null;//used to show avatar's requisites (exp: name, avatar, experience, companion
        // Hidden by default so that only the branches that set a status text show it.
        m_StatusLabel.gameObject.SetActive(false);
        if (m_EntryDisplayType == InviteEntryState.IncomingInviteEntry)
        {
            // Plain incoming invitation: accept and decline are offered and the last-active time
            // is shown.
            m_AcceptRequestButton.gameObject.SetActive(true);
            m_DeclineRequestButton.gameObject.SetActive(true);
            m_RevokeRequestButton.gameObject.SetActive(false);
            avatarInfo = m_DataEntry.src_user;
            m_LastActiveLabel.gameObject.SetActive(true);
            m_LastActiveValueLabel.gameObject.SetActive(true);
        }
        else if (m_EntryDisplayType == InviteEntryState.OutgoingInviteEntry)
        {
            m_AcceptRequestButton.gameObject.SetActive(false);
            m_DeclineRequestButton.gameObject.SetActive(false);
            // Plain outgoing invitation: only revoke is offered, with a pending status in place of
            // the last-active time.
            m_RevokeRequestButton.gameObject.SetActive(true);
            avatarInfo = m_DataEntry.dest_user;
            m_StatusLabel.gameObject.SetActive(true);
            m_StatusLabel.text = LocManager.Instance.GetLocString("pending_invite_id").ToUpper();
            m_LastActiveLabel.gameObject.SetActive(false);
            m_LastActiveValueLabel.gameObject.SetActive(false);
        }
        else if (m_EntryDisplayType == InviteEntryState.IncomingInviteAccepting)
        {
            // The accepting, declining and cancelling states hide all three buttons, so the row
            // offers no further action, and show a status string in place of the last-active time.
            m_AcceptRequestButton.gameObject.SetActive(false);
            m_DeclineRequestButton.gameObject.SetActive(false);
            m_RevokeRequestButton.gameObject.SetActive(false);
            avatarInfo = m_DataEntry.src_user;
            m_StatusLabel.gameObject.SetActive(true);
            m_StatusLabel.text = LocManager.Instance.GetLocString("incoming_invite_accepting_id").ToUpper();
            m_LastActiveLabel.gameObject.SetActive(false);
            m_LastActiveValueLabel.gameObject.SetActive(false);
        }
        else if (m_EntryDisplayType == InviteEntryState.IncomingInviteDeclining)
        {
            m_AcceptRequestButton.gameObject.SetActive(false);
            m_DeclineRequestButton.gameObject.SetActive(false);
            m_RevokeRequestButton.gameObject.SetActive(false);
            avatarInfo = m_DataEntry.src_user;
            m_StatusLabel.gameObject.SetActive(true);
            m_StatusLabel.text = LocManager.Instance.GetLocString("incoming_invite_declining_id").ToUpper();
            m_LastActiveLabel.gameObject.SetActive(false);
            m_LastActiveValueLabel.gameObject.SetActive(false);
        }
        else if (m_EntryDisplayType == InviteEntryState.OutgoingInviteCancelling)
        {
            m_AcceptRequestButton.gameObject.SetActive(false);
            m_DeclineRequestButton.gameObject.SetActive(false);
            m_RevokeRequestButton.gameObject.SetActive(false);
            avatarInfo = m_DataEntry.dest_user;
            m_StatusLabel.gameObject.SetActive(true);
            m_StatusLabel.text = LocManager.Instance.GetLocString("outgoing_invite_cancelling_id").ToUpper();
            m_LastActiveLabel.gameObject.SetActive(false);
            m_LastActiveValueLabel.gameObject.SetActive(false);
        }


        // rarityFrame stays null when the prefab cannot be loaded, and it is read below only when
        // the user has a CompanionName entry.
        UnityEngine.Object asset = UnityEngine.Resources.Load("Prefabs/RarityFrameColors");
        RarityFrameColors rarityFrame = null;
        if (asset != null)
        {
            rarityFrame = ((GameObject)asset).GetComponent<RarityFrameColors>();
        }
        //User Name
        m_FriendNameLabel.text = avatarInfo.displayName;
        //User Avatar
        m_FriendAvatarModule.SetUser(avatarInfo);
        // Each meta key is handled on its own. When a key is missing, its label keeps whatever
        // text it already had, except the last-active label, which is reset to a default first.
        if (avatarInfo.meta != null)
        {
            //Avatar's Character's Level
            if (avatarInfo.meta.ContainsKey("HighestCharacterLevel"))
            {
                // Convert.ToInt32 accepts both numeric values and numeric strings, so either
                // storage form works.
                int level = Convert.ToInt32(avatarInfo.meta["HighestCharacterLevel"]);
                m_FriendLevelLabel.text = "Lv." + Convert.ToString(level);
            }

            //Avatar's Companion's Level
            if (avatarInfo.meta.ContainsKey("CompanionLevel"))
            {
                int companionLvl = Convert.ToInt32(avatarInfo.meta["CompanionLevel"]);
                m_CompanionLevelLabel.text = "Lv." + Convert.ToString(companionLvl);
            }

            //Avatar's Companion
            if (avatarInfo.meta.ContainsKey("CompanionName"))
            {
				// The companion name is resolved to its Wargear definition, whose rarity picks
				// both the background color from RarityFrameColors and the frame border.
				Wargear companionGear = RulesManager.Instance().GetByName<Wargear>(avatarInfo.meta["CompanionName"],true);
				Color frameColor = rarityFrame.GetFrameColor(companionGear.rarity);
				m_CompanionAvatarBackground.color = frameColor;
				WargearIconHelper.SetFrameBorder(m_CompanionAvatarFrame, companionGear.rarity);
				WargearIconHelper.SetIcon(m_CompanionAvatar, companionGear.icon);
            }

            //Avatar's last active Info
			//Set Default Value
			m_LastActiveValueLabel.text = "00h 00m";
			// Without a LastActive entry the label keeps the default zero time.
			if (avatarInfo.meta.ContainsKey("LastActive"))
			{
				DateTime lastTime = Convert.ToDateTime(avatarInfo.meta["LastActive"]);
                // Elapsed time is measured from the local clock, DateTime.Now.
                TimeSpan diffTime = DateTime.Now.Subtract(lastTime);
                            
				string days = diffTime.Days + "d";
				string hours = diffTime.Hours + "h";
                string minutes = diffTime.Minutes + "m";
                //AD-HOC: add an extra zero for readability
                if (diffTime.Hours < 10) hours = "0" + hours;
                

                // Under a day the label shows hours and minutes, otherwise days and hours, each
                // padded to two digits. For example, 5 h 7 min gives "05h 07m", and 1 day 5 h 7
                // min gives "01d 05h".
                if (diffTime.Days == 0)
                {
                    if (diffTime.Minutes < 10) minutes = "0" + minutes;
                    m_LastActiveValueLabel.text = hours + " " + minutes;
                }
                else
                {
                    //AD-HOC:
                    if (diffTime.Days < 10) days = "0" + days;
                    m_LastActiveValueLabel.text = days + " " + hours;
                }
				
			}
        }
    }

    #endregion
    #region ISelectableObjectEntry
    /// <summary>
    /// Only changes the look and the flag and raises no event, so the container can call it on
    /// every row while updating selection.
    /// </summary>
    public void SetSelected()
    {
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

    GameObject ISelectableObjectEntry.GetGameObject()
    {
        return gameObject;
    }

    /// <summary>
    /// Explicit interface event backed by the private field, so subscribers attach through
    /// ISelectableObjectEntry, as the container does.
    /// </summary>
    event SelectionEventDelegate ISelectableObjectEntry.SelectionEvent
    {
        add
        {
            m_SelectionEvent += value;
        }
        remove
        {
            m_SelectionEvent -= value;
        }
    }
    #endregion

    #region user interaction
    /// <summary>
    /// Posts OnFriendSelect with the invitation id as a string, then hands this row's GameObject to
    /// the subscribed container, which matches it against its rows to move the selection.
    /// </summary>
    public void OnEntrySelected()
    {
        Singleton<EventBus>.Instance.Send<OnFriendSelect>(new OnFriendSelect() { Id = m_DataEntry.id.ToString() });
        //Here the methods uses the container's method which is not really pretty, but that just the way the framework is
        if (m_SelectionEvent != null)
        {
            m_SelectionEvent(this.gameObject);
        }
    }

    #endregion

    #region buttons callback
    /// <summary>
    /// Each button posts the invitation id together with the whole invitation; the row changes
    /// nothing itself.
    /// </summary>
    public void OnAcceptInviteButtonClicked()
    {
        Singleton<EventBus>.Instance.Send<OnAcceptFriendInviteClick>(new OnAcceptFriendInviteClick() { Id = m_DataEntry.id, Invitation = m_DataEntry });
    }

    public void OnDeclineInviteButtonClicked()
    {
        Singleton<EventBus>.Instance.Send<OnDeclineFriendInviteClick>(new OnDeclineFriendInviteClick() { Id = m_DataEntry.id, Invitation = m_DataEntry });
    }

    public void OnRevokeInviteButtonClicked()
    {
        Singleton<EventBus>.Instance.Send<OnRevokeFriendInviteClick>(new OnRevokeFriendInviteClick() { Id = m_DataEntry.id, Invitation = m_DataEntry });
    }
    #endregion
}
