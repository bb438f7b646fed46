/*
 * Visual row for one friend entry. Other code drives it through SetSelected, SetDeselected,
 * Activate, Deactivate and SetGameMode, and the row keeps only its own selected flag.
 */
using UnityEngine;

public class FireteamFriendEntry : MonoBehaviour
{
	public AvatarModule m_PlayerAvatarModule;
	
	public UISprite m_CompanionAvatar;
	
	public UISprite m_CompanionAvatarFrame;
	
	public UISprite m_CompanionAvatarBackground;
	
	public GameObject m_SelectedState;
	
	public GameObject m_DeselectedState;
	
	public GameObject m_FriendState;
	
	public GameObject m_indicatorInviteAvail;
	
	public GameObject m_indicatorInvited;
	
	public UILabel m_CompanionLevelValueLabel;
	
	public UILabel m_PlayerLevelValueLabel;
	
	public UILabel m_PlayerNameLabel;

    public UILabel m_ScoreValueLabel;
	
	public GameObject[] m_GameModes;

	public string id;
	
	private bool m_IsSelected;
	
	public void Awake()
	{
		// Starts deselected with the friend-state object hidden, so a fresh row shows no selection
		// or invited marker.
		SetDeselected();
		m_FriendState.SetActive(false);
	}
	
	public void Start()
	{	
	}
	
	public void Update()
	{
	}
	
	public void SetSelected()
	{
		m_IsSelected = true;
		// Selection and the invited indicator switch together; the invite-available indicator is
		// handled separately by Activate and Deactivate.
		m_indicatorInvited.SetActive(true);
		m_SelectedState.SetActive(true);
	}
	
	public void SetDeselected()
	{
		m_IsSelected = false;
		m_indicatorInvited.SetActive(false);
		m_SelectedState.SetActive(false);
	}
	
	public void SetGameMode(int mode)
	{
		// Mode is 1-based: mode 1 shows m_GameModes[0], while 0 or any value past the array hides
		// every game-mode object.
		mode--;
		for(int i = 0; i < m_GameModes.Length; ++i)
		{
			m_GameModes[i].SetActive(i == mode);
		}
	}
	
	public void Activate()
	{
		m_indicatorInviteAvail.SetActive(true);
	}
	
	public void Deactivate()
	{
		m_indicatorInviteAvail.SetActive(false);
	}
	
	public bool IsSelected()
	{	
		return m_IsSelected;
	}
	
	private void DisableAllChildren()
	{
		for(int i = 0; i < transform.childCount; ++i)
		{
			transform.GetChild(i).gameObject.SetActive(false);
		}
	}
}
