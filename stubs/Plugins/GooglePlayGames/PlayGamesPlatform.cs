// Stand-in for the Google Play Games plugin and the Google Play services bindings, written for
// this project from its callers: not the library's code.

namespace GooglePlayGames
{
    /// <summary>
    /// The Play Games platform. No account is reachable here, so the player is never signed in.
    /// </summary>
    public class PlayGamesPlatform
    {
        private static PlayGamesPlatform sInstance;

        public static PlayGamesPlatform Instance
        {
            get
            {
                if (sInstance == null)
                {
                    sInstance = new PlayGamesPlatform();
                }
                return sInstance;
            }
        }

        public bool IsAuthenticated()
        {
            return false;
        }
    }

    /// <summary>
    /// Hands out sign-in tokens.
    /// </summary>
    public interface TokenClient
    {
    }

    /// <summary>
    /// The native client's platform settings.
    /// </summary>
    public class PlatformConfiguration
    {
    }
}

namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// The client's settings.
    /// </summary>
    public class PlayGamesClientConfiguration
    {
    }

    /// <summary>
    /// The status codes of a Play services call.
    /// </summary>
    public enum CommonStatusCodes
    {
    }

    /// <summary>
    /// The status of a Play Games request.
    /// </summary>
    public enum ResponseStatus
    {
    }

    /// <summary>
    /// The player's statistics.
    /// </summary>
    public class PlayerStats
    {
    }
}

namespace GooglePlayGames.BasicApi.Events
{
    /// <summary>
    /// A Play Games event.
    /// </summary>
    public interface IEvent
    {
    }
}

namespace GooglePlayGames.BasicApi.Multiplayer
{
    /// <summary>
    /// An invitation to a match.
    /// </summary>
    public class Invitation
    {
    }

    /// <summary>
    /// A turn-based match.
    /// </summary>
    public class TurnBasedMatch
    {
    }
}

namespace GooglePlayGames.BasicApi.Nearby
{
    /// <summary>
    /// A device found nearby.
    /// </summary>
    public struct EndpointDetails
    {
    }
}

namespace Com.Google.Android.Gms.Common.Api
{
    /// <summary>
    /// A connection to Play services.
    /// </summary>
    public class GoogleApiClient
    {
    }

    /// <summary>
    /// A result still to come.
    /// </summary>
    public class PendingResult<R>
    {
    }

    /// <summary>
    /// The status of a Play services call.
    /// </summary>
    public class Status
    {
    }
}

namespace Com.Google.Android.Gms.Games.Stats
{
    /// <summary>
    /// The player's statistics, as Play services gives them.
    /// </summary>
    public interface PlayerStats
    {
    }

    /// <summary>
    /// The result of loading the player's statistics.
    /// </summary>
    public class Stats_LoadPlayerStatsResultObject
    {
    }
}
