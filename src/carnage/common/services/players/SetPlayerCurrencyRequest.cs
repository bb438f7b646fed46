/*
 * Admin-only route that sets a user's hard, soft and social currency balances in one call and
 * replies with a success flag.
 */
using online.common;

namespace carnage.common.services.players
{
    [RhRoute("/playersetcurrency", "POST")]
    [RhAuthenticated(IsAdminRequired = true)]
    public class SetPlayerCurrencyRequest
    {
        public string userId { get; set; }        
        public long HardCurrency { get; set; }
        public long SoftCurrency { get; set; }
        public long SocialCurrency { get; set; }
    }

    public class SetPlayerCurrencyResponse
    {

         public bool successful { get; set; }
    }
}
