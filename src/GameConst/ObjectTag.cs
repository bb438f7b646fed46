/*
 * Object categories, running from PLAYER at zero to MAIN_CAMPAIGN_PATH.
 */
namespace GameConst
{
	public enum ObjectTag
	{
		PLAYER,
		ENEMY,
		CHARACTER,
		BUTTON,
		MAIN_CAMPAIGN_PATH,
	}
}
