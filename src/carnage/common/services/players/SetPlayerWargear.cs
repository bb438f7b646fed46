/*
 * Admin-only route that places wargear, named by string, into a slot and slot sequence at a given
 * level, for an item instance id.
 */
using online.common;


namespace carnage.common.services.players {
    [RhRoute("/playersetwargear", "POST")]
    [RhAuthenticated(IsAdminRequired = true)]
    public class SetPlayerWargearRequest {
        public string itemInstanceId { get; set; }
        public string wargearName { get; set; }
        public string slot { get; set; }
        public long slotSequence { get; set; }
        public int wargearLevel { get; set; }
    }

    public class SetPlayerWargearResponse {
        /// <summary>
        /// Besides SUCCESS, the result tells an unknown wargear name apart from a wargear of the
        /// wrong type. The reason text is in the separate reason property.
        /// </summary>
        public enum Result {
            SUCCESS,
            FAILURE_UNKNOWN_WARGEAR,
            FAILURE_WRONG_WARGEAR_TYPE,
        }

        public Result result { get; set; }
        public string reason { get; set; }
    }
}
