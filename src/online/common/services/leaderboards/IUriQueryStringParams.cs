/*
 * Exposes leaderboard query parameters as properties; only userIds has a setter in this contract,
 * so it is the one value a consumer may replace.
 */
namespace online.common.services.leaderboards
{
    public interface IUriQueryStringParams
    {
        string matchType { get; }

        string[] userIds { get; set; }

        string[] reportMetaKeys { get; }

        string viewName { get; }

        string viewValue { get; }

        int startRank { get; }

        int limit { get; }
    }
}
