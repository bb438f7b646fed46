/*
 * Authenticated route that recovers an account from face_id, goog_id or game_id plus a country
 * code. It replies only with a success flag whose declared default is true.
 */
using System.ComponentModel;
using common;
using online.common;

namespace carnage.common.services.players
{
    [RhRoute("/recover", "POST")]
    [RhAuthenticated]
    public class RecoverAccountRequest
    {
        public string face_id { get; set; }
        public string goog_id { get; set; }        
        public string game_id { get; set; }
        public string countryCode { get; set; }
    }

    public class RecoverAccountResponse
    {
        [DefaultValue(true)]
        public bool successful { get; set; }
    }
}
