/*
 * Result of collecting star rewards: whether new rewards were granted, the rewards themselves, the
 * item transaction, the character, the claimed entries as ints, the active timed quest and any
 * newly unlocked characters.
 */
using carnage.common.services.carnquest;
using System.Collections.Generic;
using online.common.services.itemtx;

namespace carnage.common.services.players
{
	public class CollectStarRewardsResponse
	{
		public bool newRewards { get; set; }
		public List<Reward> rewards { get; set; }
	    public ItemTxResponse.TxOutputDTO txOuput { get; set; }
		public int characterType { get; set; }
		public List<int> claimedRewards { get; set; }
		public CarnTimedQuestDTO activeQuest { get; set; }
		public Character[] newCharacters { get; set; }
	}
}
