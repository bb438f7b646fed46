/*
 * Currency kinds with explicit values; Undefined is -1, so the zero default is Soft.
 */
namespace GameConst
{
	public enum Currency
	{
		Undefined   = -1,
		Soft        = 0,
		Social      = 1,
		Hard        = 2,
		FreeSoft    = 3,
		FreeSocial  = 4,
		Stamina     = 5,
		DailyReroll = 6
	}
}
