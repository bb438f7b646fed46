namespace online.common.services.dailyrewards
{
    // The daily rewards service's messages; the game has no client for it (it keeps daily rewards
    // on its own player routes), so they carry nothing.

    public class StartDailyRewardsRequest
    {
    }

    public class StartDailyRewardsResponse
    {
    }

    public class DontRepairStreakResponse
    {
    }

    public class RepairStreakByItemTxResponse
    {
    }

    public class RepairStreakByWatchAdResponse
    {
    }

    public class WatchAdBonusResponse
    {
    }
}
