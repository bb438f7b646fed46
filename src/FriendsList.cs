/*
 * Keeps the player's friend list from the relation service and picks, per mission, up to five
 * friends and up to five leaderboard players as companions. Friend data arrives asynchronously in
 * HandleFriendsGetSuccess, which rebuilds three lookups: one keyed by user id string, one by
 * relation id, and one by parsed user id. The per-mission selections, the times entries were added
 * and the recently used times live in one persisted object. Initialize reloads that object and
 * drops it when it is older than 24 hours, and SavePersistentData writes it back to
 * DailyFriendsSelection.dat. Initialize must run first, because it creates the dictionaries and
 * the handler delegates the requests use. GetCompanionSelectionsForLevel expires stale or recently
 * used entries, tops up friends synchronously, then tops up leaderboard players, possibly through
 * a leaderboard request, and hands both lists to a callback.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

using Common.Util;

using online.common.services;
using online.common.services.relation;
using online.common.services.social;
using online.common.services.leaderboards;

using online.client.bootstrap;

using TalviNia;

public class FriendsList : Singleton<FriendsList>
{
    /// <summary>
    /// Keyed by the friend's user id string exactly as received; the long keys used elsewhere are
    /// long.Parse of this same string, so friend ids must be numeric.
    /// </summary>
    private Dictionary<string, UserInfo> m_Friends;
    /// <summary>
    /// Keyed by relation id; cleared and rebuilt on every friend list response.
    /// </summary>
    private Dictionary<long, RelationDTO> m_FriendRelations;
    /// <summary>
    /// Keyed by the friend's parsed user id; RemoveFriend uses it to find the relation id to
    /// delete.
    /// </summary>
    private Dictionary<long, RelationDTO> m_FriendsToRelations;

    /// <summary>
    /// UserInfo for leaderboard and reported players, keyed by parsed user id; entries are only
    /// added or overwritten here, never removed.
    /// </summary>
    private Dictionary<long, UserInfo> m_CachedGARLETORPlayers;

    /// <summary>
    /// One 24-hour window serves three rules: discarding a saved selection on load, expiring
    /// selected companions, and the cooldown after a companion is used.
    /// </summary>
    private readonly TimeSpan m_TimeBetweenFriendRenew = new TimeSpan(24, 0, 0);

    /// <summary>
    /// UpdateCompanionFriendsSelectionForLevel stops adding once a mission holds exactly this many
    /// friends.
    /// </summary>
    private const int m_CompanionFriendsCount = 5;
    private const int m_CompanionGARLETORPlayersCount = 5;

    private const string m_LastTimeSaveFileName = "DailyFriendsSelection.dat";

    private const string m_GARLETORPlayersLeaderboardMatchType = "matchmaking";
    private const string m_GARLETORPlayersLeaderboardMapName = "matchmaking"; //missionName too long for online.gen's constraints

    private PersistentCompanionFriendsSelection m_CompanionFriendsSelection;

    /// <summary>
    /// Starting at -float.MaxValue lets the first RefreshFriends call pass the throttle, since
    /// adding 60 still leaves it below any Time.time.
    /// </summary>
    private float m_TimeSinceLastFriendsRefresh = -float.MaxValue;
    /// <summary>
    /// Minimum seconds of Time.time between two friend list requests.
    /// </summary>
    private const float m_TimeBetweenFriendsRefresh = 60.0f;

    /// <summary>
    /// Set once the first friend list has been handled; it gates the one-time pruning of saved
    /// companions who are no longer friends.
    /// </summary>
    private bool m_FriendsReceived;

    public Dictionary<string, UserInfo> Friends
    {
        get { return m_Friends; }
    }

    public bool FriendsReceived
    {
        get { return m_FriendsReceived; }
    }

    //Types
    private delegate void GetMatchmakingLeaderboardSuccessHandler(LeaderboardsByMapResponse response);

    public void Awake()
    {

    }

    public void Start()
    {

    }

    public void Initialize()
    {
        m_Friends = new Dictionary<string, UserInfo>();
        m_FriendRelations = new Dictionary<long, RelationDTO>();
        m_FriendsToRelations = new Dictionary<long, RelationDTO>();
        m_CachedGARLETORPlayers = new Dictionary<long, UserInfo>();

        // RefreshFriends and RemoveFriend hand these delegates to their requests, so Initialize
        // must run before either.
        HandleFriendsGetSuccessDispatch = new Action<RelationGetAllTypeResponse>(HandleFriendsGetSuccess);
        HandleFriendRemoveSuccessDispatch = new Action<RelationRemoveResponse>(HandleFriendRemoveSuccess);

        RefreshFriends();

        m_CompanionFriendsSelection = new PersistentCompanionFriendsSelection();

        // When the load reports success, a selection saved more than 24 hours ago is replaced with
        // an empty one; for example, one saved 25 hours ago is discarded and one saved 23 hours
        // ago is kept.
        if (PersistenceManager.Instance.LoadObject(PersistenceManager.Instance.GetPath() + m_LastTimeSaveFileName, m_CompanionFriendsSelection))
        {
            if ((DateTime.Now - m_CompanionFriendsSelection.SavedDateTime) > m_TimeBetweenFriendRenew)
            {
                m_CompanionFriendsSelection = new PersistentCompanionFriendsSelection();
            }
        }

        // Asks the server again for the leaderboard players in the saved selections so their
        // UserInfo is in the cache before selections are read.
        RefreshGARLETORPlayers();
    }


    public void Update()
    {

    }

    public void RefreshFriends()
    {
        // Throttle example: with the last request at 100 s, a call at 130 s fails the test (160 >
        // 130) and replays the cached response, while a call at 160 s sends a new request.
        if (m_TimeSinceLastFriendsRefresh + FriendsList.m_TimeBetweenFriendsRefresh <= Time.time)
        {
            m_TimeSinceLastFriendsRefresh = Time.time;
            var request = CarnageOnlineManager.Instance.Client.RelationClient.GetAllType((long)online.common.services.relation.RelationBuiltinTypes.Friend);
            request.WithFailureHandler(HandleServerCallGenericFailure);
            request.WithSuccessHandler(HandleFriendsGetSuccessDispatch);
            request.Execute();
        }
        else if (cachedResponse != null)
        {
            // Replays the last server response, which rebuilds the lookups from it.
            HandleFriendsGetSuccessDispatch(cachedResponse);
        }
    }

    public void RefreshGARLETORPlayers()
    {
        // Gathers the ids of saved leaderboard players across all missions; an id saved under two
        // missions is added twice.
        List<ExternalIdentityLookup> friends = new List<ExternalIdentityLookup>();

        foreach (var value in m_CompanionFriendsSelection.LevelCompanionFriendsSelections.Values)
        {
            foreach (long garletorID in value.CompanionGARLETORPlayers.Keys)
            {
                friends.Add(new ExternalIdentityLookup
                        {
                            provider = ExternalIdentityProvider.Roadhouse,
                            id = garletorID.ToString()
                        });
            }
        }

        // With nothing saved, no request is sent.
        if (friends.Count == 0)
        {
            return;
        }

        var request = CarnageOnlineManager.Instance.Client.SocialClient.ReportFriends(friends.ToArray());
        request.WithFailureHandler((info, reason, description) =>
        {
            // If the lookup fails, the saved leaderboard players of every mission are forgotten,
            // so the next selection pulls fresh ones from the leaderboard.
            foreach (var value in m_CompanionFriendsSelection.LevelCompanionFriendsSelections.Values)
            {
                value.CompanionGARLETORPlayers.Clear();
            }

            return true;
        });

        request.WithSuccessHandler((UserInfoByExternalIdentityResponse response) =>
        {
            foreach (ExternalIdentityDTO externalIdentity in response.externalIdentities)
            {
                // A repeated id, for example when the same player is saved under two missions,
                // overwrites the earlier record.
                m_CachedGARLETORPlayers[long.Parse(externalIdentity.userInfo.id)] = externalIdentity.userInfo;
            }
        });

        request.Execute();
    }

    public void RemoveFriend(string friendID)
    {
        // Throws when the id is not numeric or not a current friend. Local state changes only
        // after the server confirms the removal.
        long relationID = m_FriendsToRelations[long.Parse(friendID)].id;
        var request = CarnageOnlineManager.Instance.Client.RelationClient.Remove(relationID);
        request.WithFailureHandler(HandleServerCallGenericFailure);
        request.WithSuccessHandler(HandleFriendRemoveSuccessDispatch);
        request.Execute();
    }

    private void SavePersistentData()
    {
        PersistenceManager.Instance.SaveObject(PersistenceManager.Instance.GetPath() + m_LastTimeSaveFileName, m_CompanionFriendsSelection);
    }

    public System.Action<RelationGetAllTypeResponse> HandleFriendsGetSuccessDispatch;
    public System.Action<RelationRemoveResponse> HandleFriendRemoveSuccessDispatch;

    /// <summary>
    /// Last successful friend list response, replayed by RefreshFriends inside the throttle window.
    /// </summary>
    private RelationGetAllTypeResponse cachedResponse;

    /// <summary>
    /// Drops the removed friend from the lookups and from every mission's companion and recently
    /// used lists, writing to disk only when one of those lists held the friend.
    /// </summary>
    private void HandleFriendRemoveSuccess(RelationRemoveResponse response)
    {
        m_Friends.Remove(response.deletedRelation.dest_user.id);

        m_FriendRelations.Remove(response.deletedRelation.id);

        bool changesMade = false;

        foreach (var item in m_CompanionFriendsSelection.LevelCompanionFriendsSelections.Values)
        {
            if (item.CompanionFriends.ContainsKey(long.Parse(response.deletedRelation.dest_user.id)))
            {
                item.CompanionFriends.Remove(long.Parse(response.deletedRelation.dest_user.id));

                changesMade = true;
            }

            if (item.CompanionsRecentlyUsed.ContainsKey(long.Parse(response.deletedRelation.dest_user.id)))
            {
                item.CompanionsRecentlyUsed.Remove(long.Parse(response.deletedRelation.dest_user.id));

                changesMade = true;
            }
        }

        if (changesMade)
        {
            SavePersistentData();
        }
    }

    /// <summary>
    /// Rebuilds all three lookups from scratch; Dictionary.Add throws when a response repeats a
    /// relation id or a friend id.
    /// </summary>
    private void HandleFriendsGetSuccess(RelationGetAllTypeResponse response)
    {
        cachedResponse = response;
        m_Friends.Clear();
        m_FriendRelations.Clear();
        m_FriendsToRelations.Clear();

        foreach (var friend in response.relations)
        {
            m_Friends.Add(friend.dest_user.id, friend.dest_user);
            m_FriendRelations.Add(friend.id, friend);
            m_FriendsToRelations.Add(long.Parse(friend.dest_user.id), friend);
        }

        // On the first response only, saved companions who are no longer friends are removed from
        // the selection and from recently used, which frees their slots. This pruning is not
        // written to disk here.
        if (!m_FriendsReceived)
        {
            foreach (var companionFriendsSelection in m_CompanionFriendsSelection.LevelCompanionFriendsSelections.Values)
            {
                HashSet<long> companionsToRestore = new HashSet<long>();

                foreach (long companionID in companionFriendsSelection.CompanionFriends.Keys)
                {
                    if (!m_Friends.ContainsKey(companionID.ToString()))
                    {
                        companionsToRestore.Add(companionID);
                    }
                }

                foreach (long friendID in companionsToRestore)
                {
                    //Make these companions available again.
                    companionFriendsSelection.CompanionFriends.Remove(friendID);
                    companionFriendsSelection.CompanionsRecentlyUsed.Remove(friendID);
                }
            }
        }

        m_FriendsReceived = true;
    }

    /// <summary>
    /// Shared failure handler for friend requests; it takes no action and returns true.
    /// </summary>
    private bool HandleServerCallGenericFailure(IRequestInfo info, int reason, string description)
    {
        return true;
    }

    /// <summary>
    /// Builds a mission's companion lists. Entries added 24 hours or more ago, or recently used in
    /// any mission, are expired. Expired and omitted ids are stripped from the friend list before
    /// it is refilled, so an expired friend is not reselected in the same call. For example, a
    /// friend added 25 hours ago is dropped and left out of this refill.
    /// </summary>
    public void GetCompanionSelectionsForLevel(string missionName, List<long> usersToOmit, OnCompanionSelectionForLevelComplete onSelectionComplete)
    {
        DateTime now = DateTime.Now;

        HashSet<long> friendsToDestroy = new HashSet<long>();
        HashSet<long> garletorPlayersToDestroy = new HashSet<long>();

        // Despite its name, this set collects ids to exclude: first the omitted users, then
        // expired ones, and after the friend refill the selected friends.
        HashSet<long> usersToKeep = new HashSet<long>();
        usersToKeep.UnionWith(usersToOmit);

        // Creates an empty entry for a new mission, so the indexers below always find one.
        if (!m_CompanionFriendsSelection.LevelCompanionFriendsSelections.ContainsKey(missionName))
        {
            m_CompanionFriendsSelection.LevelCompanionFriendsSelections.Add(missionName, new CompanionFriendsSelections());
        }

        friendsToDestroy.UnionWith(m_CompanionFriendsSelection.LevelCompanionFriendsSelections[missionName].CompanionFriends
           .Where(i => (now - i.Value.AddedToSelectionListTime >= m_TimeBetweenFriendRenew)
                   || WasCompanionRecentlyUsed(i.Key.ToString()))
           .Select(i => i.Key));

        garletorPlayersToDestroy.UnionWith(m_CompanionFriendsSelection.LevelCompanionFriendsSelections[missionName].CompanionGARLETORPlayers
           .Where(i => (now - i.Value.AddedToSelectionListTime >= m_TimeBetweenFriendRenew)
                   || WasCompanionRecentlyUsed(i.Key.ToString()))
           .Select(i => i.Key));

        usersToKeep.UnionWith(friendsToDestroy);
        usersToKeep.UnionWith(garletorPlayersToDestroy);

        // Removes the whole exclusion set from the friend list, including omitted users and
        // expired leaderboard ids.
        foreach (long friendToDestroy in usersToKeep)
        {
            m_CompanionFriendsSelection.LevelCompanionFriendsSelections[missionName].CompanionFriends.Remove(friendToDestroy);
        }

        UpdateCompanionFriendsSelectionForLevel(missionName, usersToKeep, now);

        // Adding the chosen friends excludes them from the leaderboard list, so nobody appears in
        // both lists.
        usersToKeep.UnionWith(m_CompanionFriendsSelection.LevelCompanionFriendsSelections[missionName].CompanionFriends.Select(i => i.Key));

        foreach (long garletorPlayerToDestroy in usersToKeep)
        {
            m_CompanionFriendsSelection.LevelCompanionFriendsSelections[missionName].CompanionGARLETORPlayers.Remove(garletorPlayerToDestroy);
        }

        UpdateCompanionGARLETORPlayersSelectionForLevel(missionName, usersToKeep, now, onSelectionComplete);
    }

    /// <summary>
    /// Walks m_Friends in dictionary order and stops at five. It skips omitted, recently used and
    /// already selected friends. Existing entries keep their original added time.
    /// </summary>
    public void UpdateCompanionFriendsSelectionForLevel(string missionName, HashSet<long> usersToOmit, DateTime now)
    {
        foreach (string user in m_Friends.Keys)
        {
            if (m_CompanionFriendsSelection.LevelCompanionFriendsSelections[missionName].CompanionFriends.Count == m_CompanionFriendsCount)
            {
                break;
            }

            if (!usersToOmit.Contains(long.Parse(user)) &&
                !WasCompanionRecentlyUsed(user) &&
                !m_CompanionFriendsSelection.LevelCompanionFriendsSelections[missionName].CompanionFriends.ContainsKey(long.Parse(user)))
            {
                m_CompanionFriendsSelection.LevelCompanionFriendsSelections[missionName].CompanionFriends.Add(long.Parse(user), new CompanionFriendUsageTimes() { AddedToSelectionListTime = now });
            }
        }
    }

    /// <summary>
    /// Fast path: five leaderboard players are selected, the cache is non-empty and no cached id is
    /// excluded, so the callback runs at once. Otherwise it queries the leaderboard. The fast path
    /// reads every selected id from the cache, so each one must already be cached.
    /// </summary>
    public void UpdateCompanionGARLETORPlayersSelectionForLevel(string missionName, HashSet<long> usersToOmit, DateTime now, OnCompanionSelectionForLevelComplete onSelectionComplete)
    {
        if (m_CompanionFriendsSelection.LevelCompanionFriendsSelections[missionName].CompanionGARLETORPlayers.Count == m_CompanionGARLETORPlayersCount &&
            m_CachedGARLETORPlayers.Count != 0 &&
            m_CachedGARLETORPlayers.Keys.Intersect(usersToOmit).Count() == 0)
        {
            onSelectionComplete(new Pair<List<UserInfo>>()
            {
                First = m_CompanionFriendsSelection.LevelCompanionFriendsSelections[missionName].CompanionFriends.Where(i => m_Friends.ContainsKey(i.Key.ToString())).Select(i => (m_Friends[i.Key.ToString()])).ToList(),
                Second = m_CompanionFriendsSelection.LevelCompanionFriendsSelections[missionName].CompanionGARLETORPlayers.Select(i => (m_CachedGARLETORPlayers[i.Key])).ToList()
            });
        }
        else //Refresh user selection and pull more.
        {
            GetMatchmakingLeaderboardSuccessHandler successHandler = (LeaderboardsByMapResponse response) =>
            {
                // Only a response with exactly one leaderboard is used; any other count reports
                // the friends and an empty second list.
                if (response.leaderboards.Length == 1)
                {
                    foreach (LeaderboardEntry entry in response.leaderboards[0].entries)
                    {
                        if (m_CompanionFriendsSelection.LevelCompanionFriendsSelections[missionName].CompanionGARLETORPlayers.Count == m_CompanionGARLETORPlayersCount)
                        {
                            break;
                        }

                        // Entries without meta are skipped before they are cached or selected.
                        if (entry.userInfo.meta == null) {
                            continue;
                        }

                        // Every entry with meta is cached, whether or not it is selected.
                        if (!m_CachedGARLETORPlayers.ContainsKey(long.Parse(entry.userInfo.id)))
                        {
                            m_CachedGARLETORPlayers.Add(long.Parse(entry.userInfo.id), entry.userInfo);
                        }

                        if (!usersToOmit.Contains(long.Parse(entry.userInfo.id)) &&
                            !WasCompanionRecentlyUsed(entry.userInfo.id) &&
                            !m_CompanionFriendsSelection.LevelCompanionFriendsSelections[missionName].CompanionGARLETORPlayers.ContainsKey(long.Parse(entry.userInfo.id)))
                        {
                            m_CompanionFriendsSelection.LevelCompanionFriendsSelections[missionName].CompanionGARLETORPlayers.Add(long.Parse(entry.userInfo.id), new CompanionFriendUsageTimes() { AddedToSelectionListTime = now });
                        }
                    }

                    // Saved here and in the other branch; neither the fast path nor the failure
                    // path writes to disk.
                    SavePersistentData();

                    onSelectionComplete(new Pair<List<UserInfo>>()
                    {
                        First = m_CompanionFriendsSelection.LevelCompanionFriendsSelections[missionName].CompanionFriends.Where(i => m_Friends.ContainsKey(i.Key.ToString())).Select(i => (m_Friends[i.Key.ToString()])).ToList(),
                        Second = m_CompanionFriendsSelection.LevelCompanionFriendsSelections[missionName].CompanionGARLETORPlayers.Select(i => (m_CachedGARLETORPlayers[i.Key])).ToList()
                    });
                }
                else
                {
                    SavePersistentData();

                    onSelectionComplete(new Pair<List<UserInfo>>()
                    {
                        First = m_CompanionFriendsSelection.LevelCompanionFriendsSelections[missionName].CompanionFriends.Where(i => m_Friends.ContainsKey(i.Key.ToString())).Select(i => (m_Friends[i.Key.ToString()])).ToList(),
                        Second = new List<UserInfo>()
                    });
                }
            };

            // The last argument grows with the friend count: 12 friends give 17.
            var request = CarnageOnlineManager.Instance.Client.LeaderboardsClient.GetLeaderboardsByMap(m_GARLETORPlayersLeaderboardMatchType, m_GARLETORPlayersLeaderboardMapName, null, null, null, 0, m_Friends.Count + m_CompanionGARLETORPlayersCount);
            request.WithFailureHandler((info, reason, description) =>
            {
                // On failure the callback still fires, with the current friends and no leaderboard
                // players.
                onSelectionComplete(new Pair<List<UserInfo>>()
                {
                    First = m_CompanionFriendsSelection.LevelCompanionFriendsSelections[missionName].CompanionFriends.Where(i => m_Friends.ContainsKey(i.Key.ToString())).Select(i => (m_Friends[i.Key.ToString()])).ToList(),
                    Second = new List<UserInfo>()
                });

                return true;
            });
            request.WithSuccessHandler((LeaderboardsByMapResponse response) =>
            {
                successHandler(response);
            });
            request.Execute();
        }
    }

    /// <summary>
    /// Forgets this mission's recently used entries older than 24 hours, or creates an empty entry
    /// for an unknown mission. Nothing is written to disk.
    /// </summary>
    public void UpdateRecentlyUsedCompanions(string missionName)
    {
        if (m_CompanionFriendsSelection.LevelCompanionFriendsSelections.ContainsKey(missionName))
        {
            HashSet<long> toDestroy = new HashSet<long>();

            toDestroy.UnionWith(m_CompanionFriendsSelection.LevelCompanionFriendsSelections[missionName].CompanionsRecentlyUsed
               .Where(i => (DateTime.Now - i.Value >= m_TimeBetweenFriendRenew))
               .Select(i => i.Key));

            foreach (long i in toDestroy)
            {
                m_CompanionFriendsSelection.LevelCompanionFriendsSelections[missionName].CompanionsRecentlyUsed.Remove(i);
            }
        }
        else
        {
            m_CompanionFriendsSelection.LevelCompanionFriendsSelections.Add(missionName, new CompanionFriendsSelections());
        }
    }

    /// <summary>
    /// The mission entry must already exist, or the indexer throws; UpdateRecentlyUsedCompanions
    /// and GetCompanionSelectionsForLevel create it. Use is stamped with the current time,
    /// replacing any older stamp, and saved.
    /// </summary>
    public void RecordCompanionUse(string missionName, string userId)
    {
        if (!m_CompanionFriendsSelection.LevelCompanionFriendsSelections[missionName].CompanionsRecentlyUsed.ContainsKey(long.Parse(userId)))
        {
            m_CompanionFriendsSelection.LevelCompanionFriendsSelections[missionName].CompanionsRecentlyUsed.Add(long.Parse(userId), DateTime.Now);
        }
        else
        {
            m_CompanionFriendsSelection.LevelCompanionFriendsSelections[missionName].CompanionsRecentlyUsed[long.Parse(userId)] = DateTime.Now;
        }

        SavePersistentData();
    }

    /// <summary>
    /// Searches every mission. Expired entries it meets are removed as a side effect, without
    /// saving. For example, a use 23 hours ago returns true, while a use 25 hours ago is removed
    /// and the search goes on.
    /// </summary>
    public bool WasCompanionRecentlyUsed(string userId)
    {
        foreach (var item in m_CompanionFriendsSelection.LevelCompanionFriendsSelections.Values)
        {
            if (item.CompanionsRecentlyUsed.ContainsKey(long.Parse(userId)))
            {
                if (DateTime.Now - item.CompanionsRecentlyUsed[long.Parse(userId)] < m_TimeBetweenFriendRenew)
                {
                    return true;
                }
                else
                {
                    item.CompanionsRecentlyUsed.Remove(long.Parse(userId));
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Remaining cooldown from the first mission that holds the id; for example, a use 20 hours ago
    /// gives 4 hours. An expired entry gives a negative span, and an unknown id gives
    /// TimeSpan.MinValue.
    /// </summary>
    public TimeSpan GetTimeUntilCompanionCanBeUsed(string userId)
    {
        foreach (var item in m_CompanionFriendsSelection.LevelCompanionFriendsSelections.Values)
        {
            if (item.CompanionsRecentlyUsed.ContainsKey(long.Parse(userId)))
            {
                return m_TimeBetweenFriendRenew - (DateTime.Now - item.CompanionsRecentlyUsed[long.Parse(userId)]);
            }
        }

        return TimeSpan.MinValue;
    }
}
