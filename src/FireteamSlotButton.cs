/*
 * Slot button whose label, description and countdown follow the slot state reported by
 * FireteamManager. Init sets the slot index and a Locked look, and each OnUpdateFireteam reloads
 * the state and timestamp for that index. While the slot is in progress or on cooldown, Update
 * shows the remaining time; once the time runs out, it invalidates the fireteam cache and requests
 * missions a single time. Clicking sends OnFireteamUIRefresh with the current state and key, and
 * any refresh that carries a slot button highlights only that sender.
 */
using UnityEngine;
using online.common.services;
using GARLETOR;
using System;
using carnage.common.services.fireteam;

public class FireteamSlotButton : MonoBehaviour
{
    public UILabel ButtonLabel;
    public UILabel DescLabel;
    public UIButton Button;
    public UISprite Highlight;
    public GameObject BadgeIcon;

    /// <summary>
    /// End time for InProgress and Cooldown; UpdateSlot rejects a null value in those states.
    /// </summary>
    private DateTime? m_timeStamp;
    /// <summary>
    /// Prevents a new request on every frame after the countdown ends; UpdateSlot clears it.
    /// </summary>
    private bool requestSent = false;
    private long                m_key = -1;
    private int                 m_slotIndex = -1;
    private SlotAction          m_currentState = SlotAction.None;

    public SlotAction CurrentState { get { return m_currentState; } }
    //--------------------------------------------------------------------------------------------------------------------------- >
    void OnEnable()
    {
        // Listeners are added on enable and removed on disable, so a hidden slot receives no
        // updates.
        EventDelegate.Set(Button.onClick, new EventDelegate.Callback(this.ButtonClicked));
        Singleton<EventBus>.Instance.AddListener<OnFireteamUIRefresh>(SetHighlight);
        Singleton<EventBus>.Instance.AddListener<OnUpdateFireteam>(UpdateSlot);
        // The badge is hidden each time the slot is enabled and again on every click.
        BadgeIcon.SetActive(false);
    }

    void OnDisable()
    {
        if (Singleton<EventBus>.Exists)
        {
            // Both listeners added in OnEnable are removed here.
            Singleton<EventBus>.Instance.RemoveListener<OnFireteamUIRefresh>(SetHighlight);
            Singleton<EventBus>.Instance.RemoveListener<OnUpdateFireteam>(UpdateSlot);
        }
    }

    void Start()
    {

    }

    void Update()
    {
        // Only InProgress and Cooldown have per-frame work; every other state shows static text.
        switch (m_currentState)
        {
            case SlotAction.InProgress:
            case SlotAction.Cooldown:
                TimeSpan span = m_timeStamp.Value - GARLETOR.Time.GetTime();

                if (span.TotalSeconds > 0)
                {
                    // Shows two-digit hours, minutes and seconds, so 1h 5m 9s reads "01 : 05 : 09
                    // ". TimeSpan.Hours excludes whole days, so 26 hours shows as 02.
                    DescLabel.text = string.Format("{0,2:D2} : {1,2:D2} : {2,2:D2} "
                        , span.Hours
                        , span.Minutes
                        , span.Seconds);
                }
                else
                {
                    // Only the first frame after expiry clears the label and requests fresh data;
                    // the next OnUpdateFireteam re-arms this.
                    if (!requestSent)
                    {
                        DescLabel.text = "-- : -- : --";
                        requestSent = true;
                        CarnageOnlineManager.Instance.Client.FireteamClient.InvalidateCache();
                        FireteamManager.Instance.GetFTMission();
                    }
                }
                break;
        }
    }
    //--------------------------------------------------------------------------------------------------------------------------- >
    public void Init(int index)
    {
        // Until UpdateSlot runs, the slot shows the Locked texts without the star requirement
        // filled in.
        m_slotIndex = index;
        m_currentState = SlotAction.Locked;
        ButtonLabel.text = TalviNia.LocManager.Instance.GetLocString("fireteam_btn_lock_id").ToUpper();
        DescLabel.text = TalviNia.LocManager.Instance.GetLocString("fireteam_btn_lock_desc_id");
    }

    public void ButtonClicked()
    {
        // The key is -1 unless the slot is InProgress or Cooldown.
        Singleton<EventBus>.Instance.Send(new OnFireteamUIRefresh() { state = m_currentState, key = m_key, slotButton = this });
        BadgeIcon.SetActive(false);
    }

    void UpdateSlot(object sender, OnUpdateFireteam args)
    {
        // The key is reset first, so only InProgress and Cooldown slots end up with one.
        m_key = -1;
        // GetSlotInfo fills m_currentState through its out parameter and returns the timestamp.
        m_timeStamp = Singleton<FireteamManager>.Instance.GetSlotInfo(m_slotIndex, out m_currentState);
        switch (m_currentState)
        {
            case SlotAction.Create:
                ButtonLabel.text = TalviNia.LocManager.Instance.GetLocString("fireteam_btn_create_id").ToUpper();
                DescLabel.text = TalviNia.LocManager.Instance.GetLocString("fireteam_btn_create_desc_id");
                break;
            case SlotAction.Join:
                ButtonLabel.text = TalviNia.LocManager.Instance.GetLocString("fireteam_btn_join_id").ToUpper();
                DescLabel.text = TalviNia.LocManager.Instance.GetLocString("fireteam_btn_join_desc_id");
                break;
            case SlotAction.InProgress:
                ButtonLabel.text = TalviNia.LocManager.Instance.GetLocString("fireteam_btn_progress_id").ToUpper();
                // Update reads m_timeStamp.Value in this state, so a null timestamp is rejected
                // here.
                if (m_timeStamp == null)
                {
                    throw new System.NullReferenceException("fireteam mission timestamp is null for mission in progress!!");
                }
                m_key = Singleton<FireteamManager>.Instance.GetKeyOfMissionSlot(m_slotIndex);
                break;
            case SlotAction.Cooldown:
                ButtonLabel.text = TalviNia.LocManager.Instance.GetLocString("fireteam_btn_cooldown_id").ToUpper();
                if (m_timeStamp == null)
                {
                    throw new System.NullReferenceException("fireteam mission timestamp is null for mission on cooldown!!");
                }
                m_key = Singleton<FireteamManager>.Instance.GetKeyOfMissionSlot(m_slotIndex);
                break;
            case SlotAction.Locked:
                ButtonLabel.text = TalviNia.LocManager.Instance.GetLocString("fireteam_btn_lock_id").ToUpper();
                string text = TalviNia.LocManager.Instance.GetLocString("fireteam_btn_lock_desc_id");
                // Every '#' in the loc text is replaced with the star requirement; for example,
                // "Need # stars" with 30 becomes "Need 30 stars".
                DescLabel.text = text.Replace("#", Singleton<FireteamManager>.Instance.GetStarRequirementForSlot(m_slotIndex).ToString());
                break;
        }
        // Re-arms the expiry request for the newly loaded state.
        requestSent = false;
    }

    void SetHighlight(object sender, OnFireteamUIRefresh args)
    {
        // Events without a slot button, such as mission clicks, leave the highlight unchanged.
        if (args.slotButton != null)
        {
            Highlight.gameObject.SetActive(args.slotButton == this);
        }
    }
    //--------------------------------------------------------------------------------------------------------------------------- >
}
