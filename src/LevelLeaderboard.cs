/*
 * Shows a friends leaderboard for the current map node. RefreshLeaderboardForCurrentNode clears
 * the grid and asks the leaderboard service for the node's map ranked by score, passing the friend
 * ids and requesting the characterName field. The success handler splits the returned entries
 * around the logged-in player and feeds them to the grid. When data arrives while this object is
 * inactive, m_scrollViewNeedsReposition defers the scroll reset to OnEnable.
 */
using UnityEngine;
using System.Linq;
using online.client.bootstrap;
using online.common.services;
using online.common.services.leaderboards;
using System.Collections.Generic;

public class LevelLeaderboard : MonoBehaviour 
{
	[SerializeField]
	private GameObject m_leaderboardItemPrefab;
	
	[SerializeField]
	private ResultsLeaderboardGrid m_leaderboardGrid;
	
	[SerializeField]
	private UIScrollView m_leaderboardScrollView;

	private bool m_scrollViewNeedsReposition = false;
	
	public int NumberOfUsersToFetch = 10;
	
	void Awake()
	{
		m_leaderboardGrid.m_DisplayedEntryPrefab = m_leaderboardItemPrefab;
		
	}
	
	void Update()
	{
		// The grid's Update is invoked from here every frame.
		m_leaderboardGrid.Update();
	}
	
	void OnEnable()
	{
		if (m_scrollViewNeedsReposition) 
		{
			// Waits one frame before ResetPosition; the flag records that data arrived while this
			// object was inactive.
			StartCoroutine(Coroutines.DelayOneFrame(()=>
			{
				m_leaderboardScrollView.ResetPosition();
			}));
			m_scrollViewNeedsReposition = false;
		}
	}

	public void RefreshLeaderboardForCurrentNode()
	{
		m_leaderboardGrid.RemoveAllDataEntries();

		string leaderboardName = Utilities.LevelHelper.GetMapNameFromNodeDefinition(Singleton<GameManager>.Instance.SessionData.currentNode);
		string score = "score";
		
		var friendsList = new List<string>();
		friendsList.AddRange(Singleton<FriendsList>.Instance.Friends.Keys);
		
		var extraFields = new List<string> {"characterName"};

		CarnageOnlineManager.Instance.Client.LeaderboardsClient.GetLeaderboardsByMap(leaderboardName, score,
			friendsList.ToArray(), 
			null,
			extraFields.ToArray(),
			0, NumberOfUsersToFetch )
			.WithFailureHandler(LeaderboardGetFailureHandler)
			.WithSuccessHandler(LeaderboardGetSuccessHandler)
			.Execute();
	}

	private bool LeaderboardGetFailureHandler (IRequestInfo failedRequest, int reason, string description)
	{
		// Returns false for any failure; nothing is shown and no retry happens here.
		return false;
	}
	
	private void LeaderboardGetSuccessHandler(LeaderboardsByMapResponse response)
	{
		// Anything other than exactly one leaderboard is ignored, and the grid stays empty after
		// the clear in RefreshLeaderboardForCurrentNode.
		if(response.leaderboards.Length != 1)
			return;
		
		// Walking from the last entry to the first, entries seen before the player go into
		// friendsList and entries after go into friendsBelowList. The grid shows friendsList, then
		// the player, then friendsBelowList, which reverses the response order: [A, me, B] shows
		// B, me, A. Without the player, every other entry lands in friendsList.
		var friendsList = new List<LeaderboardEntry>();
		LeaderboardEntry me = null;
		var friendsBelowList = new List<LeaderboardEntry>();
		
		// loop backwards through the response 
		for(int i = response.leaderboards[0].entries.Length - 1; i >= 0; --i) 
		{
			LeaderboardEntry ple = response.leaderboards[0].entries[i];
			if(ple.userInfo.id == GameAccountManager.Instance.AccountsClient.loginResponse.user.id)
			{
				me = ple;
				var curSession = Singleton<GameManager>.Instance.SessionData;
				// A player with no linked external identity and no email is shown as Guest.
				if(GameAccountManager.Instance.AccountsClient.externalIdentities.Length == 0 && string.IsNullOrEmpty(GameAccountManager.Instance.AccountsClient.loginResponse.user.email))
				{
					me.userInfo.displayName = "Guest";
				}
			}
			else
			{
				if(me == null)
				{
					friendsList.Add(ple);	
				}
				else
				{
					friendsBelowList.Add(ple);
				}
			}
		}
		
		m_leaderboardGrid.SetDataSource(friendsList, ResultsLeaderboardEntryState.FriendEntry);
		
		// The player's row and the entries after it are added only when the player is in the
		// response.
		if(me != null)
		{
			m_leaderboardGrid.AddDataEntry(me, ResultsLeaderboardEntryState.MeEntry);
			m_leaderboardGrid.AddDataSource(friendsBelowList, ResultsLeaderboardEntryState.FriendEntry);
		}

		// An inactive object cannot start coroutines, so the reset waits for OnEnable.
		if(isActiveAndEnabled)
		{
			StartCoroutine(Coroutines.DelayOneFrame(()=>
			    {
			    	m_leaderboardScrollView.ResetPosition();
			    }));
		}
		else
		{
			m_scrollViewNeedsReposition = true;
		}
	}
}
