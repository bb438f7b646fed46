/*
 * Admin-only route that sets a new quantity for one boost id for a user, with the character given
 * as a type string. The reply is only a success flag.
 */
using online.common;

namespace carnage.common.services.players
{
    [RhRoute("/playersetcharacterboost", "POST")]
    [RhAuthenticated(IsAdminRequired = true)]
    public class SetPlayerCharacterBoostRequest
    {
        public string userId { get; set; }
        public string type { get; set; }
        public long boostId { get; set; }
        public long newquantity { get; set; }
    }

    public class SetPlayerCharacterBoostResponse
    {

         public bool successful { get; set; }
    }
}
