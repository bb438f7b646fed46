/*
 * A timed quest record with index helpers over its rewards and sub-quests, plus empty-bodied
 * requests and their responses for rerolling and refreshing the quest. The helpers read
 * quest.rewards and quest.subQuests, so quest must be set before they are called.
 */
using System;
using Rules;
using online.common;
using carnage.common.services.players;

namespace carnage.common.services.carnquest
{
	public class CarnTimedQuestDTO
	{
		public Int64 id { get; set; } // DB id
		public Int64 characterId { get; set; }
		
		public Quest quest { get; set;}
		
		public DateTime startDate { get; set;}
		public DateTime endDate { get; set;}
		
		public int numRewardsClaimed { get; set; }
		public int isNewlyGenerated { get; set;}
		
		// For notifying the client if it needs showing popups, quickly, etc. of just collected
		public Reward[] newRewards {get; set;}

		/// <summary>
		/// Counts the rewards defined on the quest, not the rewards already claimed.
		/// </summary>
		public int GetNumOfReward()
		{
			return quest.rewards.Count;
		}

		public Quest GetQuest(int index)
		{
			// Only the upper bound is checked; a negative index reaches the list indexer, which
			// throws.
			if ( index < quest.subQuests.Count ) 
			{
				return quest.subQuests[index];
			}
			return null;
		}

		public Reward GetReward(int index)
		{
			if (index < quest.rewards.Count)
			{
				return quest.rewards[index];
			}
			
			return null;
		}

		/// <summary>
		/// Treats claims as sequential: with numRewardsClaimed 2, indices 0 and 1 report collected
		/// and index 2 does not.
		/// </summary>
		public bool isCollected(int index)
		{
			return index < numRewardsClaimed;
		}
	}
	
	[online.common.RhRoute("/carnRerollTimedQuest", "POST")]
	[online.common.RhAuthenticated]
	[Serializable]
	public class PurchaseTimedQuestResetRequest
	{
		public PurchaseTimedQuestResetRequest() 
		{ 
		}
	}
	
	[Serializable]
	public class PurchaseTimedQuestResetResponse
	{
		public CarnTimedQuestDTO quest { get; set; }
		public CarnQuestResponseStatus status { get; set; }
		public online.common.services.itemtx.ItemTxResponse.TxOutputDTO txOutput { get; set; }
		
		public string reason { get; set; }
	}


	[online.common.RhRoute("/carnRefreshTimedQuest", "POST")]
	[online.common.RhAuthenticated]
	[Serializable]
	public class RefreshTimedQuestsRequest
	{
	}

	[Serializable]
	public class RefreshTimedQuestsResponse
	{
		public CarnTimedQuestDTO quest { get; set; }
		public CarnQuestResponseStatus status { get; set; }
		public string reason { get; set; }
	}
}
