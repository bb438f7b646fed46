/*
 * Takes the same identity fields as RecoverAccountRequest and returns whether they are valid and
 * the last login time.
 */
using System;
using online.common;

namespace carnage.common.services.players
{
    [RhRoute("/recoverquery", "POST")]
    [RhAuthenticated]
    public class RecoverQueryRequest
    {
        public string face_id { get; set; }
        public string goog_id { get; set; }
        public string game_id { get; set; }
        public string countryCode { get; set; }
    }

    public class RecoverQueryResponse
    {
        public bool isValid { get; set; }
        public DateTime lastLogin { get; set; }
    }
}
