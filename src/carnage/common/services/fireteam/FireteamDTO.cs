/*
 * Fireteam wire types: a base status that every fireteam response shares, member and mission
 * records, and the get-all and leave request/response pairs. FireteamMissionDTO also does
 * client-side work. It finds the caller's own member through memberIndex, sums contributions, and
 * computes when the mission ends or its cooldown expires. It also builds the quest and the list of
 * game-mode modifiers from rules data, looked up by name. Those last two methods need RulesManager
 * to hold the named definitions.
 */
using common.x;
using System;
using Rules;
using System.Collections.Generic;

namespace carnage.common.services.fireteam
{
	[Serializable]
	public class FTResponseBase
	{
		/// <summary>
		/// DefaultValue does not set the property, so a freshly constructed response holds the
		/// enum's zero value unless something assigns it.
		/// </summary>
		[System.ComponentModel.DefaultValue(FTResponseStatus.Success)]
		public FTResponseStatus responseStatus { get; set; }
	}
	
	[Serializable]
	public class FireteamMemberDTO
	{
		public Int64 fireteamId { get; set; }
		public Int64 userId { get; set; }
		public Int64 characterId { get; set; }
		
		public bool isMinimumRewardClaimed { get; set; }
		public bool isCompletionRewardClaimed { get; set; }
		
		public bool isActive { get; set; }
		public bool isOwner { get; set; }
		
		public Int64 contribution { get; set; }
	}
	
	[Serializable]
	public class FireteamMissionDTO
	{
		public Int64 fireteamId { get; set; }
		public Int64 creatorId { get; set; }
		public int mapId { get; set; }

        public string[] modifiers { get; set; } //CHALLENGE
        public string mission { get; set; } // MISSION_INTERNAL_NAME

		public int goal { get; set; }
		public int minimumContribution {get; set; }

		public bool isOpen { get; set; }

		public DateTime? startDate { get; set; }
		public DateTime? endDate { get; set; }
		public FireteamMemberDTO[] members { get; set; } // DTOs of members
		/// <summary>
		/// A negative value marks the caller as outside members, and IsOwner and GetProgress return
		/// false or 0 for it.
		/// </summary>
		public int memberIndex { get; set; }

		public bool IsOwner()
		{
			return memberIndex >= 0 ? members[memberIndex].isOwner : false;
		}

		/// <summary>
		/// The parameter hides the memberIndex field, so this reads whichever member the caller
		/// names.
		/// </summary>
		public Int64 GetProgress(int memberIndex)
		{
			if ( memberIndex >= 0 )
			{
				return members[memberIndex].contribution;
			}
			return 0;
		}
		
		public Int64 GetTotalProgress()
		{
			long progress = 0;
			for (int i = 0; i < members.Length; ++i)
			{
				progress += members[i].contribution;
			}
			return progress;
		}

		/// <summary>
		/// Durations are seconds, and an explicit endDate overrides start plus missionDuration. For
		/// start 10:00, missionDuration 3600 and cooldownDuration 1800: at 10:30 it returns 11:00
		/// and inCooldown stays false; at 11:15 it returns 11:30 with inCooldown true; at 11:45 it
		/// returns null. Comparisons are strict, so exactly at 11:00 the mission counts as ended.
		/// </summary>
		public DateTime? GetDate(int missionDuration, int cooldownDuration, DateTime utcTime, out bool inCooldown)
		{
			inCooldown = false;
			if(!startDate.HasValue)
			{
				// Without a start date there is no end or cooldown to report, so the out flag
				// stays false.
				return null;
			}
			
			DateTime maxDate = endDate ?? (startDate.Value + new TimeSpan(0, 0, missionDuration));
			
			if (maxDate > utcTime)
			{
				return maxDate;
			}

			//we're past end states, check for cooldown state
			maxDate += new TimeSpan(0, 0, cooldownDuration);
			if (maxDate > utcTime)
			{
				inCooldown = true;
				return maxDate;
			}

			return null;
		}
		
		public Quest GetFireteamQuest(out string objective, out string minimumObjective, out string objBase)
		{
			// The mission name is looked up by name, and the quest is generated with fixed zero
			// and null arguments. The same goal and minimum values then feed the two localized
			// descriptions.
			QuestDescription qd = RulesManager.Instance().GetByName<QuestDescription>(mission, true);
			Quest Quest = qd.Generate(0, null, null, 0);
			objective = Quest.GetLocDescription(goal);
			minimumObjective = Quest.GetLocDescription(minimumContribution);
			objBase = Quest.GetObjective();
			
			return Quest;
		}
		
		public List<ChallengeGameplay> GetGameModes()
		{
			List<ChallengeGameplay> gamemodes = new List<ChallengeGameplay>();
			
			// A null modifier array yields an empty list; each name is resolved in array order,
			// and duplicates appear once for each time they occur.
			if ( null != modifiers )
			{
				foreach( string modName in modifiers )
				{
					gamemodes.Add(RulesManager.Instance().GetByName<ChallengeGameplay>(modName, true));
				}
			}
			
			return gamemodes;
		}
	}

	[online.common.RhRoute("/fireteamGetAll", "POST")]
	[online.common.RhAuthenticated]
	[Serializable]
	public class FireteamGetAllRequest
	{
		public Int64[] friends { get; set; }
	}

	[Serializable]
	public class FireteamGetAllResponse : FTResponseBase
	{
		public FireteamMissionDTO[] activeFireteams { get; set; }
		public FireteamMissionDTO[] availableFireteams { get; set; }
		
		public TimeSpan? activeCacheLifespan { get; set; }
		public TimeSpan? passiveCacheLifespan { get; set; }

		public Reward[] rewards { get; set; }
		public online.common.services.itemtx.ItemTxResponse.TxOutputDTO txOuput { get; set; }
	}


	[online.common.RhRoute("/fireteamLeave", "POST")]
	[online.common.RhAuthenticated]
	[Serializable]
	public class FireteamLeaveRequest
	{
		public Int64 fireteamId { get; set; }
	}

	[Serializable]
	public class FireteamLeaveResponse : FTResponseBase
	{
		public FireteamMissionDTO[] activeFireteams { get; set; }

		public Reward[] rewards { get; set; }
		public online.common.services.itemtx.ItemTxResponse.TxOutputDTO txOuput { get; set; }
	}
}
