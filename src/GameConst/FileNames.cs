/*
 * File names for locally stored game data, each ending in .dat. LEVEL_RESULTS_STATS is the only
 * name that begins with an underscore.
 */
using UnityEngine;

namespace GameConst
{
	public static class FileNames
	{
		public const string CAMPAIGN_DATA = "CampaignProgress.dat";
		public const string LEVEL_RESULTS_STATS = "_levelResultsStats.dat";
		public const string MASTER_LOCAL_DATA = "MasterLocalData.dat";
		public const string ACHIEVEMENT_DATA_FILENAME = "AchievementData.dat";
		public const string SETTINGS_DATA = "SettingsData.dat";
		public const string FIRETEAM_LOCAL_DATA = "FireteamLocalData.dat";
		public const string TRANSACTION_DATA_FILENAME = "Transactions.dat";
	}
}
