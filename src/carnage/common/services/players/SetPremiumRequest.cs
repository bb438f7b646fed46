/*
 * Admin-only route that sets premium for the player with the given string id and reports success.
 */
using online.common;

namespace carnage.common.services.players
{
    [RhRoute("/playersetpremium", "POST")]
    [RhAuthenticated(IsAdminRequired = true)]
    public class SetPremiumRequest
    {
        public string id { get; set; }
    }

    public class SetPremiumResponse
    {

        public bool successful { get; set; }
    }
}
