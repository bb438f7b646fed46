/*
 * Keeps the client's view of fireteam missions. It fetches them through the fireteam client, or
 * reuses that client's cache, and rebuilds a lookup by fireteam id plus two ordered key lists: the
 * player's slots, and missions that can be joined. Each rebuild is announced on the event bus.
 * Slot state is worked out on demand from a mission's dates, the tuned mission and cooldown
 * durations, and the current time. Initialize should run first; star-based slot unlocking is
 * counted by ClearStarRequirementForSlots followed by GenerateStarRequirementForSlots once per
 * reward.
 */
using System;
using System.Collections.Generic;
using carnage.common;
using carnage.common.services.fireteam;
using online.common.services;
using Rules;
using Rules.StarRewards;
using UnityEngine;

public class FireteamManager : Singleton<FireteamManager>
{
	/// <summary>
	/// Every mission from the last rebuild, active and available, keyed by fireteam id; both key
	/// lists index into it.
	/// </summary>
	private Dictionary<long, FireteamMissionDTO> m_fireteamDtoById = new Dictionary<long, FireteamMissionDTO>();

	/// <summary>
	/// Owned missions not yet started, followed by every mission from the client's available list.
	/// </summary>
	private List<long> m_keyForMissionAvailable = new List<long>();

	/// <summary>
	/// Owned missions sit at the front, each inserted at index 0 so the last one processed comes
	/// first; joined missions follow in arrival order.
	/// </summary>
	private List<long> m_keyForMissionSlot = new List<long>();

	/// <summary>
	/// Set by StartFireteamMissionByKey and kept until the next start.
	/// </summary>
	private FireteamMissionDTO m_currentMission;

	/// <summary>
	/// Star costs of reward slots not yet unlocked, in the order the rewards were passed to
	/// GenerateStarRequirementForSlots.
	/// </summary>
	private List<int> m_starRequirement = new List<int>();

	/// <summary>
	/// Seconds, from tuning data in Initialize; used as the mission length when a mission has no
	/// end date.
	/// </summary>
	private int m_missionDuration;

	/// <summary>
	/// Seconds after a mission's end before its slot leaves the Cooldown state.
	/// </summary>
	private int m_cooldownDuration;

	/// <summary>
	/// Slots open without stars; 5 until Initialize replaces it with the tuned value.
	/// </summary>
	private int m_numberOfInitSlots = 5;

	/// <summary>
	/// Initial slots plus one per star reward already received; slot indexes at or above this are
	/// Locked.
	/// </summary>
	private int m_unlockedSlot;

	private int m_numberOfTotalSlots = 10;

	/// <summary>
	/// Mirrors the condition of the latest fireteam Badging or Unlocking button event.
	/// </summary>
	public bool Badging;

	/// <summary>
	/// Set while a fetch or leave request is outstanding; leave requests are skipped while it is
	/// set, and a fetch made while it is set goes to the server instead of the cache.
	/// </summary>
	private bool waitingForResponse;

	public int NumberOfTotalSlots
	{
		get
		{
			return m_numberOfTotalSlots;
		}
	}

	public int MissionDuration
	{
		get
		{
			return m_missionDuration;
		}
	}

	public int CooldownDuration
	{
		get
		{
			return m_cooldownDuration;
		}
	}

	public FireteamMissionDTO CurrentMission
	{
		get
		{
			return m_currentMission;
		}
	}

	/// <summary>
	/// Character level plus the difficulty graph's value at the session's difficulty percent,
	/// floored at 1: level 10 with a graph value of -12.4 gives 10 + (int)-12.4 = -2, returned as
	/// 1. With no graph the plain character level is returned.
	/// </summary>
	public int MissionLevel
	{
		get
		{
			Graph difficultyGraph = GameTuningData.Get().fireteamData.difficultyGraph;
			if (difficultyGraph != null)
			{
				float percentDifficultyToContent = Singleton<GameManager>.Instance.SessionData.GetPercentDifficultyToContent(CarnageOnlineManager.Instance.Client.ActiveCharacterLevel);
				int missionLevel = (int)difficultyGraph.Evaluate(percentDifficultyToContent) + CarnageOnlineManager.Instance.Client.ActiveCharacterLevel;
				return Math.Max(missionLevel, 1);
			}
			return CarnageOnlineManager.Instance.Client.ActiveCharacterLevel;
		}
	}

	public int GetNumberOfFireteamMissionAvailable()
	{
		return m_keyForMissionAvailable.Count;
	}

	/// <summary>
	/// Returns -1 as "no key" when index is at or past the end of the list.
	/// </summary>
	public long GetKeyOfMissionAvailable(int index)
	{
		if (index < m_keyForMissionAvailable.Count)
		{
			return m_keyForMissionAvailable[index];
		}
		return -1L;
	}

	public long GetKeyOfMissionSlot(int index)
	{
		if (index < m_keyForMissionSlot.Count)
		{
			return m_keyForMissionSlot[index];
		}
		return -1L;
	}

	/// <summary>
	/// Returns null for a key not in the current lookup, such as one dropped by the last rebuild.
	/// </summary>
	public FireteamMissionDTO GetMissionDtoByKey(long key)
	{
		if (m_fireteamDtoById.ContainsKey(key))
		{
			return m_fireteamDtoById[key];
		}
		return null;
	}

	/// <summary>
	/// Sends a Badging event only when the current game mode carries the "fireteam" tag; it is the
	/// event type HandleButtonStateChange listens for.
	/// </summary>
	public void BadgeFireteamButtonIfRequested()
	{
		if (Singleton<GameModeManager>.Instance.ContainGameModeTag("fireteam"))
		{
			Singleton<EventBus>.Instance.Send(new OnButtonStateChange
			{
				featureType = FeatureButton.FeatureType.Fireteam,
				eventType = FeatureButton.ButtonEventType.Badging,
				condition = true
			});
		}
	}

	public bool IsValidKey(long key)
	{
		return m_fireteamDtoById.ContainsKey(key);
	}

	/// <summary>
	/// The key must be in the lookup, because the dictionary indexer throws otherwise; IsValidKey
	/// checks this. The challenge index is reset before the session starts on the mission's map
	/// node.
	/// </summary>
	public void StartFireteamMissionByKey(long key)
	{
		FireteamMissionDTO fireteamMissionDTO = m_fireteamDtoById[key];
		m_currentMission = fireteamMissionDTO;
		Singleton<GameManager>.Instance.SessionData.currentChallengeIndex = 0;
		Node mapNode = RulesManager.Instance().GetByID<Node>(fireteamMissionDTO.mapId);
		Singleton<GameModeManager>.Instance.StartGameSession(mapNode);
	}

	/// <summary>
	/// Returns the time the reported state ends, or null when the state has no end. With a 3600 s
	/// mission and a 600 s cooldown, started at 10:00 with no end date: at 10:30 the state is
	/// InProgress until 11:00, at 11:05 it is Cooldown until 11:10, and at 11:15 it is Create for
	/// the owner or Join otherwise.
	/// </summary>
	public DateTime? GetSlotInfo(int index, out SlotAction state)
	{
		if (index < m_keyForMissionSlot.Count)
		{
			long keyOfMissionSlot = GetKeyOfMissionSlot(index);
			FireteamMissionDTO fireteamMissionDTO = m_fireteamDtoById[keyOfMissionSlot];
			if (!fireteamMissionDTO.startDate.HasValue)
			{
				state = SlotAction.Create;
				return null;
			}
			// An explicit end date wins; otherwise the end is the start plus the tuned mission
			// duration.
			DateTime? endTime = (!fireteamMissionDTO.endDate.HasValue) ? new DateTime?(fireteamMissionDTO.startDate.Value + new TimeSpan(0, 0, m_missionDuration)) : fireteamMissionDTO.endDate;
			if (endTime.Value > GARLETOR.Time.GetTime())
			{
				state = SlotAction.InProgress;
				return endTime;
			}
			DateTime cooldownEndTime = endTime.Value + new TimeSpan(0, 0, m_cooldownDuration);
			if (cooldownEndTime > GARLETOR.Time.GetTime())
			{
				state = SlotAction.Cooldown;
				return cooldownEndTime;
			}
			if (fireteamMissionDTO.IsOwner())
			{
				state = SlotAction.Create;
			}
			else
			{
				state = SlotAction.Join;
			}
		}
		else
		{
			// Past the filled slots, indexes below the unlocked count offer Join and the rest are
			// Locked.
			state = ((index >= m_unlockedSlot) ? SlotAction.Locked : SlotAction.Join);
		}
		return null;
	}

	/// <summary>
	/// Resets to the initial slots with no star costs; call it before feeding rewards to
	/// GenerateStarRequirementForSlots, which only adds.
	/// </summary>
	public void ClearStarRequirementForSlots()
	{
		m_starRequirement.Clear();
		m_unlockedSlot = m_numberOfInitSlots;
		m_numberOfTotalSlots = m_numberOfInitSlots;
	}

	/// <summary>
	/// A received reward opens a slot now, and an unreceived one queues its star cost. With 5
	/// initial slots, a received 10-star reward and an unreceived 25-star one give 6 unlocked
	/// slots, 7 total and requirements [25].
	/// </summary>
	public void GenerateStarRequirementForSlots(StarReward starReward)
	{
		if (RulesSystemCallbacks.HasReceivedStarReward(starReward.id))
		{
			m_unlockedSlot++;
		}
		else
		{
			m_starRequirement.Add(starReward.stars);
		}
		m_numberOfTotalSlots++;
	}

	/// <summary>
	/// Slots after the unlocked ones map in order onto the queued costs: with 6 unlocked and [25],
	/// slot 6 gives 25 and slot 7 gives -1. Call it only for slots at or above m_unlockedSlot.
	/// </summary>
	public int GetStarRequirementForSlot(int slotIndex)
	{
		int requirementIndex = slotIndex - m_unlockedSlot;
		if (requirementIndex < m_starRequirement.Count)
		{
			return m_starRequirement[requirementIndex];
		}
		return -1;
	}

	/// <summary>
	/// Uses the cache when it is valid and no request is pending. Otherwise it requests missions
	/// for all friends plus this user, and OnFireteamGetAllSuccess rebuilds the data.
	/// </summary>
	public void GetFTMission()
	{
		if (CarnageOnlineManager.Instance.Client.FireteamClient.IsCacheValid() && !waitingForResponse)
		{
			UpdateFireteamDataFromCache(null);
		}
		else
		{
			waitingForResponse = true;
			var request = CarnageOnlineManager.Instance.Client.FireteamClient.GetFireteamMissions(GetFriendIds().ToArray());
			Singleton<LucyRequestDispatcher>.Instance.Call(request.WithSuccessHandler(OnFireteamGetAllSuccess));
		}
	}

	/// <summary>
	/// The pending flag is cleared only inside the success handler. That handler logs a currency
	/// event using the tuned skip currency and cost, refreshes the player bar, and rebuilds from
	/// the client's arrays.
	/// </summary>
	public void LeaveFireteamMission(long key)
	{
		if (!waitingForResponse)
		{
			waitingForResponse = true;
			var fireteamLeaveRequest = CarnageOnlineManager.Instance.Client.FireteamClient.LeaveFireteamMission(key);
			Singleton<LucyRequestDispatcher>.Instance.Call(fireteamLeaveRequest.WithSuccessHandler(delegate(carnage.common.services.fireteam.FireteamLeaveResponse resp)
			{
				FireteamData fireteamData = GameTuningData.Get().fireteamData;
				GameConst.Currency currency = ReflectionCache.Instance.StringToEnum<GameConst.Currency>(fireteamData.skipCurrency);
				CarnageLeanplum.VirtualCurrencyEvent(currency, fireteamData.skipCost, "Leave Fireteam Mission");
				Singleton<EventBus>.Instance.Send(new RefreshPlayerBarEventArgs
				{
					AnimateChange = true
				});
				UpdateFireteamDataFromCache(null);
				waitingForResponse = false;
			}));
		}
	}

	/// <summary>
	/// The pending flag is cleared first. Rewards from the response are applied and the player bar
	/// refreshed, then the rewards travel on in the screen-reset event.
	/// </summary>
	private void OnFireteamGetAllSuccess(FireteamGetAllResponse resp)
	{
		waitingForResponse = false;
		if (resp.rewards != null)
		{
			Singleton<GameManager>.Instance.UpdateClientRewards(resp.rewards, "Reward source not declared");
			Singleton<EventBus>.Instance.Send(new RefreshPlayerBarEventArgs
			{
				AnimateChange = true
			});
		}
		UpdateFireteamDataFromCache(resp.rewards);
	}

	/// <summary>
	/// Updates the fireteam data from cache. If fresh data was received, that data will be passed along in the form of an array of rewards.
	/// </summary>
	public void UpdateFireteamDataFromCache(Reward[] rewards)
	{
		// Starting from empty collections drops missions that are no longer in the client's
		// arrays.
		m_fireteamDtoById.Clear();
		m_keyForMissionSlot.Clear();
		m_keyForMissionAvailable.Clear();
		long loginUserId = Convert.ToInt64(CarnageOnlineManager.Instance.LoginUserId);
		long activeCharacterId = CarnageOnlineManager.Instance.Client.PlayerClient.activeCharacter.id;
		carnage.common.services.fireteam.FireteamMissionDTO[] activeFireteams = CarnageOnlineManager.Instance.Client.FireteamClient.activeFireteams;
		carnage.common.services.fireteam.FireteamMissionDTO[] availableFireteams = CarnageOnlineManager.Instance.Client.FireteamClient.availableFireteams;
		foreach (carnage.common.services.fireteam.FireteamMissionDTO fireteamMissionDTO in activeFireteams)
		{
			long fireteamId = fireteamMissionDTO.fireteamId;
			m_fireteamDtoById[fireteamId] = fireteamMissionDTO;
			// An owned mission takes a front slot and is also offered as available until it has a
			// start date.
			if (fireteamMissionDTO.IsOwner())
			{
				m_keyForMissionSlot.Insert(0, fireteamId);
				if (!fireteamMissionDTO.startDate.HasValue)
				{
					m_keyForMissionAvailable.Add(fireteamId);
				}
			}
			else
			{
				m_keyForMissionSlot.Add(fireteamId);
			}
		}
		// An available mission whose id is also active replaces that lookup entry but keeps its
		// slot key.
		foreach (carnage.common.services.fireteam.FireteamMissionDTO fireteamMissionDTO in availableFireteams)
		{
			long fireteamId = fireteamMissionDTO.fireteamId;
			m_fireteamDtoById[fireteamId] = fireteamMissionDTO;
			m_keyForMissionAvailable.Add(fireteamId);
		}
		Singleton<EventBus>.Instance.Send(new OnUpdateFireteam());
		// rewards is null when the rebuild came from the cache rather than a fresh response.
		Singleton<EventBus>.Instance.Send(new OnFireteamScreenReset
		{
			rewards = rewards
		});
	}

	/// <summary>
	/// Friend ids are stored as strings and parsed with long.Parse; the user's own id is appended
	/// last when includeSelf is true.
	/// </summary>
	public List<long> GetFriendIds(bool includeSelf = true)
	{
		List<long> friendIds = new List<long>();
		foreach (UserInfo friend in Singleton<FriendsList>.Instance.Friends.Values)
		{
			friendIds.Add(long.Parse(friend.id));
		}
		if (includeSelf)
		{
			friendIds.Add(long.Parse(CarnageOnlineManager.Instance.LoginUserId));
		}
		return friendIds;
	}

	/// <summary>
	/// Registers the button listener and reads tuning data. The unlocked and total slot counts only
	/// follow the new initial count after ClearStarRequirementForSlots.
	/// </summary>
	public void Initialize()
	{
		Singleton<EventBus>.Instance.AddListener<OnButtonStateChange>(HandleButtonStateChange);
		GameTuningData gameTuningData = GameTuningData.Get();
		m_missionDuration = gameTuningData.fireteamData.missionDuration;
		m_cooldownDuration = gameTuningData.fireteamData.cooldownDuration;
		m_numberOfInitSlots = gameTuningData.fireteamData.numberOfTotalSlots;
	}

	/// <summary>
	/// Both Badging and Unlocking events copy their condition into Badging; other event types and
	/// other features are ignored.
	/// </summary>
	private void HandleButtonStateChange(object sender, OnButtonStateChange args)
	{
		if (args.featureType != FeatureButton.FeatureType.Fireteam)
		{
			return;
		}
		switch (args.eventType)
		{
		case FeatureButton.ButtonEventType.Badging:
		case FeatureButton.ButtonEventType.Unlocking:
			Badging = args.condition;
			break;
		}
	}
}
