/*
 * Claims a batch of reward item instances by id. The response holds an array of per-claim results
 * and one shared item transaction output.
 */
using online.common;
using online.common.services.itemtx;

namespace carnage.common.services.players
{
    [RhRoute("/claimRewardItems", "POST")]
    [RhAuthenticated]
    public class ClaimRewardItemsRequest
    {
        public long[] itemInstanceIds { get; set; }
    }

    public class ClaimRewardItemsResponse
    {
        public ClaimRewardItemsResult[] results { get; set; }

        public ItemTxResponse.TxOutputDTO txOutput { get; set; }
    }
}
