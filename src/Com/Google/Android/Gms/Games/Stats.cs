/*
 * A stats service whose one method takes an api client and a flag, and returns a pending result of
 * the player stats load result object.
 */
namespace Com.Google.Android.Gms.Games {
	namespace Stats {
		public interface Stats {
			Com.Google.Android.Gms.Common.Api.PendingResult<Com.Google.Android.Gms.Games.Stats.Stats_LoadPlayerStatsResultObject> loadPlayerStats (Com.Google.Android.Gms.Common.Api.GoogleApiClient arg_GoogleApiClient_1, bool arg_bool_2);
		}
	}
}
