/*
 * Extends Result with a PlayerStats accessor, so a caller gets both status and data.
 */
namespace Com.Google.Android.Gms.Games {
	namespace Stats {
		public interface Stats_LoadPlayerStatsResult : Com.Google.Android.Gms.Common.Api.Result {
			Com.Google.Android.Gms.Games.Stats.PlayerStats getPlayerStats ();
		}
	}
}
