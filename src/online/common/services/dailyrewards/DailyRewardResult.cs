/*
 * Lists outcomes of daily reward operations: two successes first, then failure reasons for
 * claiming, repairing a streak by item transaction or by ad, and the watch-ad bonus.
 */
namespace online.common.services.dailyrewards
{
    /// <summary>
    /// Values are implicit, so Success is 0 and inserting a member renumbers every later one, which
    /// matters wherever these numbers are stored or sent.
    /// </summary>
    public enum DailyRewardResult
    {
        Success,
        Success_StreakNotBroken,
        Failed_StartSystem,
        Failed_AlreadyClaimed,
        Failed_BrokenStreak,
        Failed_NoRewardForDay,
        Failed_RepairWithItemTx,
        Failed_RepairByItemTxNotDefined,
        Failed_Unhandled_Purchase_Failure,
        
        Failed_RepairStreakWithAd_NoSequenceDef,
        Failed_RepairStreakWithAd_ReachedLimit,
        Failed_RepairStreakWithAd_InvalidToken,
        Failed_RepairStreakWithAd_NotAllowed,
        
        Failed_WatchAdBonus_AlreadyCollected,
        Failed_WatchAdBonus_NoSequenceDef,
        Failed_WatchAdBonus_NoSeqDefId,
        Failed_WatchAdBonus_InvalidToken,
        Failed_WatchAdBonus_BrokenStreak,
        Failed_WatchAdBonus_NoRewardDefined,
    }

}
