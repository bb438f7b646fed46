/*
 * Wire shapes for starting a PvP match: an authenticated POST to /pvpcreatematch carrying a map,
 * answered with the new match's id.
 */
using online.common;
using online.common.services.itemtx;
using online.common.services.matches;

namespace carnage.common.services.pvp
{
    [RhRoute("/pvpcreatematch", "POST")]
    [RhAuthenticated]
    public class CreatePvPMatchRequest
    {
        public string map { get; set; }
    }

    public class CreatedPvPMatchResponse
    {
        public string matchId { get; set; }
    }
}
