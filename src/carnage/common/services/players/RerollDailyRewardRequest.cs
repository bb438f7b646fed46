/*
 * Rerolls the daily reward for one character type. It returns the updated character, the item
 * transaction output and a result code, but unlike claiming, no reward.
 */
using online.common;

namespace carnage.common.services.players
{
    [RhRoute("/rerollDailyReward", "POST")]
    [RhAuthenticated]
    public class RerollDailyRewardRequest
    {
        public int characterType { get; set; }
    }

    public class RerollDailyRewardResponse
    {
        public Character character { get; set; }

        public online.common.services.itemtx.ItemTxResponse.TxOutputDTO txOutput { get; set; }
        public RerollDailyRewardResult result { get; set; }
    }
}
