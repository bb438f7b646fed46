/*
 * Fireteam screen that shows a column of slot buttons and a list of available missions, kept in
 * step through EventBus events. OnPush registers listeners, builds one FireteamSlotButton per slot
 * and requests missions from FireteamManager. Each OnUpdateFireteam rebuilds the mission list. A
 * slot or mission click sends OnFireteamUIRefresh, which this screen turns into
 * OnUpdateFireteamMissionGrid so that mission entries show or hide and the description label
 * matches the state. OnPop hides all entries and removes the listeners.
 */
using UnityEngine;
using carnage.common.services.fireteam;

public class FireteamInfoScreen : UIScreen
{
    public UIPanel                          m_panel;

    public ScrollViewModule                 m_slotsScrollViewModule;
    public ScrollViewModule                 m_missionsScrollViewModule;
    public GameObject                       m_slotPrefab;
    public GameObject                       m_missionPrefab;
    public GameObject                       m_descriptionPrefab;
    public UILabel                          m_descriptionLabel;

    private int                             numberOfSlots;
    /// <summary>
    /// Last non-None state chosen from a slot; reused when a refresh arrives with None and an
    /// invalid key.
    /// </summary>
    private SlotAction                      currentStateSelected;
    private FireteamSlotButton              slotOne;
    //--------------------------------------------------------------------------------------------------------------------------- / >

    public override void OnPush()
    {
        base.OnPush();
        // All three listeners registered here are removed again in OnPop.
        EventBus.Instance.AddListener<OnUpdateFireteam>(CreateMissions);

        EventBus.Instance.SetListener<OnFireteamUIRefresh>(FireteamUIRefresh);
        EventBus.Instance.SetListener<OnFireteamScreenReset>(DefaultToPlayerOwnMission);

        CreateSlots();
        // The slots are created first, so their buttons are already in place when mission data is
        // requested.
        FireteamManager.Instance.GetFTMission();
    }

    public override void OnPop()
    {
        base.OnPop();
        // A None state hides every mission entry, through FireteamMissionPrefab's default case,
        // before the screen goes away.
        EventBus.Instance.Send(new OnUpdateFireteamMissionGrid() { state = SlotAction.None, key = -1 });

        EventBus.Instance.RemoveListener<OnUpdateFireteam>(CreateMissions);

        EventBus.Instance.RemoveListener<OnFireteamUIRefresh>(FireteamUIRefresh);
        EventBus.Instance.RemoveListener<OnFireteamScreenReset>(DefaultToPlayerOwnMission);
    }

	void Awake () 
    {
        
	}
    //--------------------------------------------------------------------------------------------------------------------------- / >
  	void Start () 
    {
	    
	}
	
	void Update () 
    {
	
	}
    //--------------------------------------------------------------------------------------------------------------------------- / > create slots
    void CreateSlots()
    {
        // Button i is given index i, and index 0 is kept as slotOne for DefaultToPlayerOwnMission.
        numberOfSlots = FireteamManager.Instance.NumberOfTotalSlots;

        m_slotsScrollViewModule.RemoveAll();
        for (int i = 0; i < numberOfSlots; ++i)
        {
            GameObject slot = m_slotsScrollViewModule.AddItem(m_slotPrefab);
            FireteamSlotButton button = slot.GetComponentInChildren<FireteamSlotButton>();
            button.Init(i);

            // HACK since dynamic instantiation does not work properly
            UIPanel[] panels = slot.GetComponentsInChildren<UIPanel>(true);

            if (m_panel != null)
            {
                foreach (UIPanel panel in panels)
                {
                    // Raises each nested panel above the screen panel. With m_panel.depth 10, a
                    // child panel at depth 2 becomes 13, because += keeps the prefab's own depth.
                    panel.depth += m_panel.depth + 1;
                }
            }
            // End Hack
            if (i == 0) slotOne = button;
        }
        // Lays the items out after all of them have been added.
        m_slotsScrollViewModule.Reposition();
    }
    //--------------------------------------------------------------------------------------------------------------------------- / > create missions
    void CreateMissions(object sender, OnUpdateFireteam args)
    {
        // Rebuilt from scratch on every OnUpdateFireteam: the description item comes first, then
        // one entry per available mission index.
        m_missionsScrollViewModule.RemoveAll();
        // description
        GameObject description = m_missionsScrollViewModule.AddItem(m_descriptionPrefab);
        // HACK since dynamic instantiation does not work properly
        UIPanel[] descriptionPanels = description.GetComponentsInChildren<UIPanel>(true);
        foreach (UIPanel panel in descriptionPanels)
        {
            // Here m_panel is required to be assigned, since it is used without the null check
            // found in CreateSlots.
            panel.depth += m_panel.depth + 1;
        }
        // End Hack

        for (int i = 0; i < FireteamManager.Instance.GetNumberOfFireteamMissionAvailable(); ++i)
        {
            GameObject mission = m_missionsScrollViewModule.AddItem(m_missionPrefab);
            FireteamMissionPrefab missionInfo = mission.GetComponent<FireteamMissionPrefab>();

            // SetMission maps the list index to a mission key through FireteamManager.
            missionInfo.SetMission(i);

            // HACK since dynamic instantiation does not work properly
            UIPanel[] panels = mission.GetComponentsInChildren<UIPanel>(true);
            foreach (UIPanel panel in panels)
			{
				panel.depth += m_panel.depth + 1;
			}
			// End Hack
        }
    }
    //--------------------------------------------------------------------------------------------------------------------------- / > update fireteam ui
    public void FireteamUIRefresh(object sender, OnFireteamUIRefresh args)
    {
        // A slot click sends its own state, while a mission click sends None together with its
        // key.
        if (args.state != SlotAction.None)
        {
            //args.state might be the same value in the enum but if the FireteamSlot that fire the event is not the UI holder ones
            //the UI holder should be the one sending the event with a SlotAction.None aslove that issue
            currentStateSelected = args.state;
        }
        else
        {
            // A None event with an invalid key falls back to the last slot state, so the grid is
            // redrawn for that slot.
            if (!FireteamManager.Instance.IsValidKey(args.key))
            {
                //this will force refresh the mission grid
                args.state = currentStateSelected;
            }
        }
        // Mission entries show or hide in response to this event, so Reposition follows to close
        // the gaps left by hidden items.
        EventBus.Instance.Send(new OnUpdateFireteamMissionGrid() { state = args.state, key = args.key });
        m_missionsScrollViewModule.Reposition();

        // A None state leaves the label text unchanged.
        switch (args.state)
        {
            case SlotAction.Create:
                m_descriptionLabel.text = TalviNia.LocManager.Instance.GetLocString("fireteam_mission_create_id").ToUpper();
                break;
            case SlotAction.Join:
                m_descriptionLabel.text = TalviNia.LocManager.Instance.GetLocString("fireteam_mission_join_id").ToUpper();
                break;
            case SlotAction.InProgress:
                m_descriptionLabel.text = TalviNia.LocManager.Instance.GetLocString("fireteam_mission_progress_id").ToUpper();
                break;
            case SlotAction.Cooldown:
                m_descriptionLabel.text = TalviNia.LocManager.Instance.GetLocString("fireteam_mission_cooldown_id").ToUpper();
                break;
            case SlotAction.Locked:
                m_descriptionLabel.text = string.Empty;
                break;
        }
    }

    public void DefaultToPlayerOwnMission(object sender = null, OnFireteamScreenReset args = null)
    {
        // Simulates a click on the first slot, returning the screen to that slot's state and
        // highlight.
        if(slotOne!=null) slotOne.ButtonClicked();
        // Rewards carried by the reset event are shown in a ClaimPopup; a call without args only
        // reselects slot one.
        if (args != null && args.rewards != null && args.rewards.Length>0)
        {
            string text = TalviNia.LocManager.Instance.GetLocString("claim_popup_num_fireteam_ojectives_met_id"); 
            System.Collections.Generic.List<Reward> rewards = new System.Collections.Generic.List<Reward>(args.rewards);
            ClaimPopup popup = ScreenManager.Instance.PushScreen<ClaimPopup>(null);
            popup.SetupPopup(text, rewards, true);
        }
        
    }
}
