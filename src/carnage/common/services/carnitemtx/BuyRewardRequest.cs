/*
 * Authenticated POST /buyReward sends one item description id, and the response carries the item
 * transaction output, the granted rewards and an error message string.
 */
using System;
using online.common;
using carnage.common.services.players;

namespace carnage.common.services.carnitemtx
{
	[RhAuthenticated]
	[RhRoute("/buyReward", "POST")]
	[Serializable]
	public class BuyRewardRequest
	{
		public int itemDescriptionId { get; set; }
	}
	
	[Serializable]
	public class BuyRewardResponse
	{
		public online.common.services.itemtx.ItemTxResponse.TxOutputDTO txOutput { get;set; }
		
		public Reward[] rewards { get;set; }

        public string errorMessage { get; set; }
	}
}
