/*
 * Claims the daily reward for one character type. The response returns the updated character, the
 * reward granted, the item transaction output and a result code.
 */
using online.common;

namespace carnage.common.services.players
{
    [RhRoute("/claimDailyReward", "POST")]
    [RhAuthenticated]
    public class ClaimDailyRewardRequest
    {
        public int characterType { get; set; }
    }

    public class ClaimDailyRewardResponse
    {
        public Character character { get; set; }
        public Reward reward { get; set; }

        public online.common.services.itemtx.ItemTxResponse.TxOutputDTO txOutput { get; set; }
        public ClaimDailyRewardResult result { get; set; }
    }
}
