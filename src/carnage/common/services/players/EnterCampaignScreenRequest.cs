/*
 * Groups the calls made on entering the campaign screen. The request carries an account update and
 * a codex unlock, and the response returns both results plus star rewards collected.
 */
using carnage.common.services.carnquest;
using online.common;
using online.common.services.accounts;

namespace carnage.common.services.players
{
    [RhRoute("/entercampaignscreen", "POST")]
    [RhAuthenticated]
    public class EnterCampaignScreenRequest
    {        
        public UpdateMeRequest updateMe { get; set; }
        public UnlockCodexEntryRequest unlockCodex { get; set; }
    }

    public class EnterCampaignScreenResponse
    {
        public UpdateMeResponse updateMe { get; set; }
        public UnlockCodexEntryResponse unlockCodex { get; set; }
        public CollectStarRewardsResponse starRewards { get; set; }
    }
}
