/*
 * Builds the companion-selection leaderboard for the current mission and feeds it into a
 * CompanionLeaderboardGrid. Refresh clears the grid and the session's companion choice, then asks
 * the leaderboards service for the friends' scores on that mission. The success handler turns the
 * response into exactly three ranked podium rows, padding with placeholders when needed. It then
 * requests companion selections for those ids and fills the grid with the podium rows plus two
 * lists: friend companions and other player companions. Every asynchronous handler stops early
 * unless the next scene is "campaign_screen". HandleCompanionWargearChoice copies each companion
 * choice from the EventBus into the session data.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using online.common.services;
using online.common.services.leaderboards;

public class CompanionSelectionLeaderboard : MonoBehaviour
{
    public GameObject m_CompanionLeaderboardEntryPrefab;
    public UILabel m_LeaderboardErrorLabel;
    public GameObject m_LeaderboardLoadingObject;
    public CompanionLeaderboardGrid m_CompanionLeaderboardGrid;
    /// <summary>
    /// Sent to the leaderboards request as its match type.
    /// </summary>
    const string m_MatchType = "score";
    /// <summary>
    /// Used both as the count passed to the leaderboard request and as the exact length of the
    /// podium list. The Gold, Silver and Bronze steps index slots 0 to 2 directly, so this value
    /// must stay at least 3.
    /// </summary>
    const int m_LeaderboardTopFriendsCount = 3;
    /// <summary>
    /// The mission the grid currently shows. Refresh compares against it, and
    /// HandleCompanionWargearChoice stamps it onto each non-null companion choice.
    /// </summary>
    string m_CurrentFullMissionName = string.Empty;
    /// <summary>
    /// Set when a request starts. Cleared by the failure handler, and at the end of the success
    /// handler unless that handler returns early. While set, Refresh does nothing for the same
    /// mission.
    /// </summary>
    bool m_IsRefreshInProgress;

    /// <summary>
    /// Starts as an empty delegate, so invoking it with no subscribers does not throw. It receives
    /// the local player's leaderboard entry, or null when the player is not in the returned list.
    /// </summary>
    public OnPlayerDataReadyCallback OnPlayerDataReady = delegate { };

    /// <summary>
    /// Hides the error label and configures the grid before any data arrives. It registers the
    /// wargear listener, which also receives the reset that Refresh sends.
    /// </summary>
    public void Awake()
    {
        m_LeaderboardErrorLabel.gameObject.SetActive(false);
        m_CompanionLeaderboardGrid.m_DisplayedEntryPrefab = m_CompanionLeaderboardEntryPrefab;
        m_CompanionLeaderboardGrid.PreservePreviousSelection = false;
        Singleton<EventBus>.Instance.SetListener<OnCompanionWargearChoice>(HandleCompanionWargearChoice);
    }

    public void Start()
    {
        Refresh();
    }

    public void Update()
    {
        // The grid is advanced from this component's Update, once per frame.
        m_CompanionLeaderboardGrid.Update();
    }

    public void Refresh()
    {
        string fullMissionName = Utilities.LevelHelper.GetMapNameFromNodeDefinition(GameManager.Instance.SessionData.currentNode);
        // A second Refresh for the same mission is skipped while a request is pending. A different
        // mission always restarts the load, even if an earlier request is still outstanding.
        if (fullMissionName != m_CurrentFullMissionName || !m_IsRefreshInProgress)
        {
            m_LeaderboardErrorLabel.gameObject.SetActive(false);
            m_LeaderboardLoadingObject.SetActive(true);
            
            // Always reset so that we are not loading data forever.
            Singleton<EventBus>.Instance.Send(new OnCompanionWargearChoice() { CustomCompanionInfo = null });
            // The grid is emptied before the new mission name is stored, so rows from the previous
            // mission never stay on screen under the new one.
            m_CompanionLeaderboardGrid.RemoveAllDataEntries();
            m_CurrentFullMissionName = fullMissionName;
            
            m_IsRefreshInProgress = true;
            
            // The recently used companion set is refreshed before the request. The success handler
            // reads it through WasCompanionRecentlyUsed to add the cooldown flag.
            Singleton<FriendsList>.Instance.UpdateRecentlyUsedCompanions(m_CurrentFullMissionName);
            
            GetTopNFriendsLeaderboard(m_CurrentFullMissionName, m_MatchType);
        }
    }

    bool HandleGetTopNFriendsLeaderboardFailure(online.client.bootstrap.IRequestInfo info, int reason, string description)
    {
        // If the player is leaving for another scene, no UI is touched. The in-progress flag also
        // stays set in that case.
        if (GameManager.Instance.GetNextSceneName() != "campaign_screen")
        {
            return true;
        }
        
        m_CompanionLeaderboardGrid.RemoveAllDataEntries();
        m_LeaderboardErrorLabel.gameObject.SetActive(true);
        
        m_LeaderboardLoadingObject.SetActive(false);
        m_IsRefreshInProgress = false;
        return true;
    }

    void HandleGetTopNFriendsLeaderboardSuccess(LeaderboardsByMapResponse response)
    {
        if (GameManager.Instance.GetNextSceneName() != "campaign_screen")
        {
            return;
        }
        
        m_LeaderboardErrorLabel.gameObject.SetActive(false);
        
        // The mission mode is the last "__"-separated segment of the map name. For example,
        // "a__b__2" splits into ["a","b","2"], which gives 2. A last segment that is not numeric
        // makes int.Parse throw.
        string[] split = response.map.Split(new string[] { "__" }, StringSplitOptions.RemoveEmptyEntries);
        int missionmodeNum = int.Parse(split.Last());

        // Formulate mission mode information.
        CompanionLeaderboardEntryState missionModeState = CompanionLeaderboardEntryState.None;
        // Only modes 1, 2 and 3 get a flag. Any other number leaves None, so rows carry no
        // mission-mode bit.
        switch (missionmodeNum)
        {
            case 1:
                missionModeState = CompanionLeaderboardEntryState.MissionMode1Entry;
                break;
            case 2:
                missionModeState = CompanionLeaderboardEntryState.MissionMode2Entry;
                break;
            case 3:
                missionModeState = CompanionLeaderboardEntryState.MissionMode3Entry;
                break;
        }

        List<Pair<LeaderboardEntry, CompanionLeaderboardEntryState>> topNEntries = new List<Pair<LeaderboardEntry, CompanionLeaderboardEntryState>>();
        // Exactly one leaderboard counts as data. A response with zero leaderboards, or more than
        // one, takes the placeholder branch below.
        if (response.leaderboards.Length == 1)
        {
            // We've got some data we can work with...

            // Get the local player data.
            LeaderboardEntry localUserData = null;
            // Entries are walked in reverse response order. For A, B, C, D the list becomes D, C,
            // B, A, which sets the podium order before trimming.
            foreach (LeaderboardEntry entry in response.leaderboards[0].entries.Reverse().ToList())
            {
                // The local player is flagged MeEntry instead of TopNLeaderboardEntry, and never
                // gets the cooldown flag.
                if (entry.userInfo.id == GameAccountManager.Instance.LoginUserId)
                {
                    topNEntries.Add(new Pair<LeaderboardEntry, CompanionLeaderboardEntryState>() 
                    {
                        First = entry,
                        Second = (CompanionLeaderboardEntryState.MeEntry | missionModeState)
                    });
                    localUserData = entry;
                }
                else
                {
                    // Check to see if this companion has been recently used.
                    CompanionLeaderboardEntryState companionUsedState = CompanionLeaderboardEntryState.None;
                    if (Singleton<FriendsList>.Instance.WasCompanionRecentlyUsed(entry.userInfo.id))
                    {
                        companionUsedState = CompanionLeaderboardEntryState.CompanionCooldownEntry;
                    }

                    // Add the entry.
                    topNEntries.Add(new Pair<LeaderboardEntry, CompanionLeaderboardEntryState>() 
                    {
                        First = entry,
                        Second = (CompanionLeaderboardEntryState.TopNLeaderboardEntry | missionModeState | companionUsedState)
                    });
                }
            }

            // Invoke the data ready event.
            OnPlayerDataReady(localUserData);

            // Remove Extra Entries.
            while (topNEntries.Count > m_LeaderboardTopFriendsCount)
            {
                // Trimming drops items from the end of the reversed list. With D, C, B, A and a
                // count of 3, the podium is D, C, B.
                topNEntries.RemoveAt(topNEntries.Count - 1);
            }

            // Generate Desired Data.
            System.Random filler = new System.Random();
            // Slots the leaderboard could not fill get placeholder rows. Each placeholder has a
            // random numeric id, so the long.Parse below still succeeds.
            while (topNEntries.Count < m_LeaderboardTopFriendsCount)
            {
                topNEntries.Add(new Pair<LeaderboardEntry, CompanionLeaderboardEntryState>() 
                {
                    First = new LeaderboardEntry()
                    {
                        userInfo = new UserInfo()
                        {
                            id = filler.Next(Int32.MaxValue).ToString()
                        }
                    },
                    Second = CompanionLeaderboardEntryState.PlaceholderEntry
                });
            }
            // The medal flags are OR-ed onto whatever state each slot already has, placeholder or
            // real.
            topNEntries[0].Second |= CompanionLeaderboardEntryState.GoldEntry;
            topNEntries[1].Second |= CompanionLeaderboardEntryState.SilverEntry;
            topNEntries[2].Second |= CompanionLeaderboardEntryState.BronzeEntry;

            // Pull the local player id out of the user infos.
            List<long> topNIds = topNEntries.Select(i => {
                // Every podium id must be a numeric string, or long.Parse throws.
                return long.Parse(i.First.userInfo.id);
            }).ToList();
            // The local player's id is always appended, even when that player already sits on the
            // podium.
            topNIds.Add(long.Parse(GameAccountManager.Instance.LoginUserId));

            // Get the results.
            Singleton<FriendsList>.Instance.GetCompanionSelectionsForLevel(response.map, topNIds, delegate(Pair<List<UserInfo>> results)
            {
                if (GameManager.Instance.GetNextSceneName() != "campaign_screen")
                {
                    return;
                }
                
                // The loading indicator hides only once companion selections arrive. The grid is
                // cleared again so the podium rows appear first, followed by the two companion
                // sources.
                m_LeaderboardLoadingObject.SetActive(false);
                m_CompanionLeaderboardGrid.RemoveAllDataEntries();
                foreach (Pair<LeaderboardEntry, CompanionLeaderboardEntryState> result in topNEntries)
                {
                    m_CompanionLeaderboardGrid.AddDataEntry(result.First, result.Second);
                }

                // The first result list is tagged as friend companions and the second as other
                // player companions. Both carry the same mission-mode flag as the podium.
                m_CompanionLeaderboardGrid.AddDataSource((results.First.Select(i =>
                {
                    return new LeaderboardEntry()
                    {
                        userInfo = i
                    };
                }).ToList()), (CompanionLeaderboardEntryState.FriendCompanionEntry | missionModeState));

                m_CompanionLeaderboardGrid.AddDataSource((results.Second.Select(i =>
                {
                    return new LeaderboardEntry()
                    {
                        userInfo = i
                    };
                }).ToList()), (CompanionLeaderboardEntryState.CarnagePlayerCompanionEntry | missionModeState));
            });
        
        }
        else
        {
            // Special Case: 0 Users

            // Invoke the data missing event.
            OnPlayerDataReady(null);

            // Generate Desired Data.
            System.Random filler = new System.Random();
            // With no usable leaderboard, all three podium slots are placeholders with random ids.
            for (int i = 0; i < m_LeaderboardTopFriendsCount; i++)
            {
                topNEntries.Add(new Pair<LeaderboardEntry, CompanionLeaderboardEntryState>() 
                {
                    First = new LeaderboardEntry()
                    {
                        userInfo = new UserInfo()
                        {
                            id = filler.Next(Int32.MaxValue).ToString()
                        }
                    },
                    Second = CompanionLeaderboardEntryState.PlaceholderEntry
                });
            }
            topNEntries[0].Second |= CompanionLeaderboardEntryState.GoldEntry;
            topNEntries[1].Second |= CompanionLeaderboardEntryState.SilverEntry;
            topNEntries[2].Second |= CompanionLeaderboardEntryState.BronzeEntry;

            // Pull the local player id out of the user infos.
            List<long> topNIds = new List<long>();
            // Only the local player's id is sent here, because no real podium ids exist.
            topNIds.Add(long.Parse(GameAccountManager.Instance.LoginUserId));

            // Get the results.
            Singleton<FriendsList>.Instance.GetCompanionSelectionsForLevel(response.map, topNIds, delegate(Pair<List<UserInfo>> results)
            {
                if (GameManager.Instance.GetNextSceneName() != "campaign_screen")
                {
                    return;
                }
                
                m_LeaderboardLoadingObject.SetActive(false);
                m_CompanionLeaderboardGrid.RemoveAllDataEntries();
                foreach (Pair<LeaderboardEntry, CompanionLeaderboardEntryState> result in topNEntries)
                {
                    m_CompanionLeaderboardGrid.AddDataEntry(result.First, result.Second);
                }

                m_CompanionLeaderboardGrid.AddDataSource((results.First.Select(i =>
                {
                    return new LeaderboardEntry()
                    {
                        userInfo = i
                    };
                }).ToList()), (CompanionLeaderboardEntryState.FriendCompanionEntry | missionModeState));

                m_CompanionLeaderboardGrid.AddDataSource((results.Second.Select(i =>
                {
                    return new LeaderboardEntry()
                    {
                        userInfo = i
                    };
                }).ToList()), (CompanionLeaderboardEntryState.CarnagePlayerCompanionEntry | missionModeState));
            });
        }

        // The flag is cleared right after GetCompanionSelectionsForLevel is called, not inside its
        // callback.
        m_IsRefreshInProgress = false;
    }

    void GetTopNFriendsLeaderboard(string fullMissionName, string matchType)
    {
        // Pull friend ids of the back for filter.
        string[] friendIds = new string[Singleton<FriendsList>.Instance.Friends.Keys.Count];
        int index = 0;
        foreach (string friendId in Singleton<FriendsList>.Instance.Friends.Keys)
        {
            friendIds[index++] = friendId;
        }

        // Start the request to the server.
        var request = CarnageOnlineManager.Instance.Client.LeaderboardsClient.GetLeaderboardsByMap
        (
            fullMissionName,
            matchType,
            friendIds,
            null,
            null,
            0,
            m_LeaderboardTopFriendsCount
        );
        // Both handlers are attached before Execute, so whichever result comes back has a handler
        // to run.
        request.WithFailureHandler(HandleGetTopNFriendsLeaderboardFailure);
        request.WithSuccessHandler(HandleGetTopNFriendsLeaderboardSuccess);
        request.Execute();
    }

    void HandleCompanionWargearChoice(object sender, OnCompanionWargearChoice args)
    {
        // The session always takes the latest choice, including the null that Refresh sends to
        // reset it.
        GameManager.Instance.SessionData.CustomCompanionChoice = args.CustomCompanionInfo;
        if (GameManager.Instance.SessionData.CustomCompanionChoice != null)
        {
            // A non-null choice is tagged with the mission this component last refreshed for.
            GameManager.Instance.SessionData.CustomCompanionChoice.FullMissionName = m_CurrentFullMissionName;
        }
    }
}
