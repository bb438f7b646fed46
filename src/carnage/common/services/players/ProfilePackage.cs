/*
 * Defines the result codes that player profile operations return: selling items, buying store
 * items, claiming reward items, and claiming or rerolling the daily reward. Every enum here pins
 * Success to 0, so any nonzero value means a failure.
 */
namespace carnage.common.services.players {

    public enum SellItemsResult {
        Success = 0,
        /// <summary>
        /// Implicit numbering continues from Success, so Failure_InvalidId is 1 and Failure_TxError
        /// is 2; reordering the members changes the numeric codes.
        /// </summary>
        Failure_InvalidId,
        Failure_TxError
    }

    public enum BuyStoreItemsResult
    {
        Success = 0,
        Failure_InvalidId,
        Failure_ItemCacheInvalid,
        Failure_NotEnoughSpace,
        Failure_TxError
    }

    public enum ClaimRewardItemsResult {
        Success = 0,
        Failure_InvalidId,
        Failure_InvalidUser,
        Failure_InvalidSlot,
        Failure_NotEnoughSpace,
        Failure_TxError
    }

    public enum ClaimDailyRewardResult {
        Success = 0,
        Failure,
        Failure_CannotClaimDailyRewardYet,
        Failure_TxError
    }

    public enum RerollDailyRewardResult {
        Success = 0,
        Failure,
        Failure_TxError
    }

}
