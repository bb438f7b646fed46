/*
 * Describes one participant's match result with outcome, user id, stats and string metadata.
 * MatchOutcome is numbered implicitly, so an unset outcome reads as None.
 */
using System.Collections.Generic;

namespace online.common.services.matches
{
    public interface IMatchParticipantResult
    {
        MatchOutcome outcome { get; }

        long user_id { get; }

        Stat[] stats { get; }

        Dictionary<string, string> meta { get; }
    }

    public enum MatchOutcome
    {
        None,
        Drop,
        Win,
        Lose,
        Draw,
        Error
    }
}
