/*
 * Declares client requests to create a match, report one user's outcome with float stats and
 * optional string metadata, and fetch a report by id.
 */
using System.Collections.Generic;

namespace online.client.services.matches
{
    using online.client.bootstrap;
    using online.common.services.matches;
    
    public interface IMatchesClient
    {
        IServiceRequest<CreateMatchResponse> CreateMatch(string map, string matchType, int maxPlayers);
        /// <summary>
        /// Returns the untyped IServiceRequest, so the caller receives no response payload.
        /// </summary>
        IServiceRequest ReportMatchOutcome(string userId, string matchId, MatchOutcome outcome, Dictionary<string, float> myStats, Dictionary<string,string> meta = null);
        IServiceRequest<MatchReportResponse> GetReport(string reportId); 
	}

}
