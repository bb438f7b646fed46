/// <summary>
/// Holds one static readonly float version number for each data kind named by the fields;
/// MasterLocalClientVersion alone is negative, and the rest run from 1 to 9.
/// </summary>
public class DataObjectVersions
{
	public static readonly float MasterLocalDataVersion = 3f;

	public static readonly float MasterLocalClientVersion = -1f;

	public static readonly float LevelEventDataVersion = 5f;

	public static readonly float LevelResultStatsVersion = 5f;

	public static readonly float PlayerDataVersion = 9f;

	public static readonly float GhostDataVersion = 6f;

	public static readonly float CampaignDataVersion = 1f;

	public static readonly float EventDataVersion = 1f;

	public static readonly float AchievementDataVersion = 1f;

	public static readonly float FireteamDataVersion = 1f;
}
