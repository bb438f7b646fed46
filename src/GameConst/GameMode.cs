/*
 * Game modes with explicit values; Undefine is -1, so the zero default is Linear.
 */
namespace GameConst
{
	public enum GameMode
	{
		Undefine = -1,
		Linear = 0,
		Chase = 1,
		Tutorial = 2,
		Fireteam = 3,
		PvP = 4
	}
}
