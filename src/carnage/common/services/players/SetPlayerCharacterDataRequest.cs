/*
 * Admin-only route that overwrites stamina and stars for a user's character, with the character
 * given as a type string. The reply is only a success flag.
 */
using online.common;

namespace carnage.common.services.players
{
    [RhRoute("/playersetcharacterdata", "POST")]
    [RhAuthenticated(IsAdminRequired = true)]
    public class SetPlayerCharacterDataRequest
    {
        public string userId { get; set; }
        public string type { get; set; }
        public int newStamina { get; set; }
        public int newStars { get; set; }
    }

    public class SetPlayerCharacterDataResponse
    {

         public bool successful { get; set; }
    }
}
