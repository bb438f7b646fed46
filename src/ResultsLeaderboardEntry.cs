/*
 * Fills one row of the results leaderboard from a LeaderboardEntry: name, score, rank, avatar, a
 * badge for ranks under four, a chapter icon, a marker for the local player or a friend, and the
 * current game-mode object. The selection members do nothing and IsSelected always returns false,
 * so the container's selection has no visible effect on these rows.
 */
using UnityEngine;

using TalviNia;
using online.common.services;

public class ResultsLeaderboardEntry : DataListEntry<LeaderboardEntry, ResultsLeaderboardEntryState>, ISelectableObjectEntry
{
	public UISprite         m_chapter_icon;
	public UILabel          m_label_username;
    public UITexture        m_avatar;
    public GameObject       m_new_record_vfx;
	
    public UILabel          m_label_rank_value;
    public UILabel          m_label_lv_value;
	public UILabel          m_label_score_value;

    public GameObject[]     m_gamemode;

    public GameObject       m_state_you;
    public GameObject       m_state_friend;
	/// <summary>
	/// Indexed by rank minus one, so ranks 1 to 3 light elements 0 to 2; for example, rank 2 lights
	/// element 1.
	/// </summary>
	public GameObject[]     m_award_state;

    public FriendEntryActionDelegate m_ResultsEntrySelectedCallback;
    //Callback for container
    private event SelectionEventDelegate m_SelectionEvent;

    public void Awake()
    {
        SetDeselected();
    }

    // Use this for initialization
    public void Start ()
	{

	}

    public void Update()
    {
    }

    #region ISelectableObjectEntry
    public void SetSelected()
    {
    }

    public void SetDeselected()
    {
    }
    GameObject ISelectableObjectEntry.GetGameObject()
    {
        return gameObject;
    }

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
    public bool IsSelected()
    {
        return false;
    }
    #endregion

    #region Public methods
    public override void UpdateFromData()
    {
        //Player Name
        m_label_username.text = m_DataEntry.userInfo.displayName;

		//Current Player Score
        m_label_score_value.text = m_DataEntry.statValue.ToString();

		//Host rank
		m_label_rank_value.text = m_DataEntry.rank.ToString();

		//Showing user
        UserInfoExtention.GetPicture(m_DataEntry.userInfo,m_avatar);

		//award state
 		if(m_DataEntry.rank <4)
			m_award_state[m_DataEntry.rank-1].SetActive(true);

		//Chapter icon
		string chapter_str = null;
		// The sprite name is built from the characterName meta value; without that value the row
		// shows "currency_bar_ultraMarine".
		if (m_DataEntry.reportInfo.meta.ContainsKey("characterName"))
		{
			chapter_str = m_DataEntry.reportInfo.meta["characterName"];
		}
		else 
		{
			chapter_str = "ultraMarine";
		}
		m_chapter_icon.spriteName = "currency_bar_"+chapter_str;

        //Checking if its Friend or You
        string playerId = m_DataEntry.userInfo.id;
        // The local player takes priority over the friend check. A row that is neither keeps both
        // markers as the prefab set them, since nothing here deactivates them.
        if (playerId == GameAccountManager.Instance.LoginUserId)
        {
            m_state_you.SetActive(true);
        }
        else if (Singleton<FriendsList>.Instance.Friends.ContainsKey(playerId))
        {
            m_state_friend.SetActive(true);
        }
		
		//set game mode
		int challenge_index=Singleton<GameManager>.Instance.SessionData.currentChallengeIndex;
		// m_gamemode needs an element for every challenge index the session can hold.
		m_gamemode[challenge_index].SetActive(true);
	}
    #endregion

    #region user interaction
    public void OnEntrySelected()
    {
    }
    #endregion
}
