/*
 * Mission list entry that stores its mission key and whether the player owns the mission. It shows
 * mission details through a child ActiveFireteamInfo and toggles its own visibility on each
 * OnUpdateFireteamMissionGrid. Clicking it sends OnFireteamUIRefresh with state None and its key,
 * which the info screen uses to redraw the grid.
 */
using UnityEngine;
using carnage.common.services.fireteam;
using online.common.services;


public class FireteamMissionPrefab : MonoBehaviour
{
   
    private bool                isOwner = false;
    private UIButton            m_button;
    private long m_key = -1;
    private ActiveFireteamInfo m_fireteamInfo = null;
    //--------------------------------------------------------------------------------------------------------------------------- / >
    void Awake()
    {
        m_button = GetComponent<UIButton>();
        EventDelegate.Set(m_button.onClick, new EventDelegate.Callback(ButtonClicked));
        // The listener is added in Awake and removed only in OnDestroy, so hidden entries still
        // receive grid updates and can be shown again.
        Singleton<EventBus>.Instance.AddListener<OnUpdateFireteamMissionGrid>(UpdateMission);

    }

	void OnDestroy ()
	{
		// The bus may already be gone during teardown, in which case removal is skipped.
		if (Singleton<EventBus>.Exists)
		{
        	Singleton<EventBus>.Instance.RemoveListener<OnUpdateFireteamMissionGrid>(UpdateMission);
		}
	}

  	void OnEnable () 
    {
	}

    void OnDisable()
    {
        
    }

    void Start()
    {
        

    }

    void Update()
    {

    }
    //--------------------------------------------------------------------------------------------------------------------------- / > public API
    public void SetMission(int listIndex)
    {
        m_key = Singleton<FireteamManager>.Instance.GetKeyOfMissionAvailable(listIndex);

        FireteamMissionDTO mission = Singleton<FireteamManager>.Instance.GetMissionDtoByKey(m_key);
        // Ownership decides visibility: Create shows only owned missions and Join shows only the
        // others.
        isOwner = mission.IsOwner();

        // The child info component is looked up once and cached.
        if (m_fireteamInfo == null)
        {
            m_fireteamInfo = GetComponentInChildren<ActiveFireteamInfo>();
        } 

        m_fireteamInfo.SetMissionInfo(mission, SlotAction.None);
    }

    public void UpdateMission(object sender, OnUpdateFireteamMissionGrid args)
    {
        switch (args.state)
        {
            case SlotAction.Create:
                {
                    gameObject.SetActive(isOwner);
                }
                break;
            case SlotAction.Join:
                gameObject.SetActive(!isOwner);
                break;
            // Any other state, including None, hides the entry.
            default:
                gameObject.SetActive(false);
                break;
        }
    }

    public void ButtonClicked()
    {
        // State None marks this as a mission click rather than a slot click, so slots keep their
        // highlight.
        Singleton<EventBus>.Instance.Send(new OnFireteamUIRefresh() { state = SlotAction.None, key = m_key });
    }

    //--------------------------------------------------------------------------------------------------------------------------- / >
}
