/*
 * Size caps for stored data: 5000 for ghosts and 50000 for player data.
 */
namespace GameConst
{
	public static class PersistentData
	{
		public const int MAX_GHOST_SIZE = 5000;
		public const int MAX_PLAYERDATA_SIZE = 50000;
	}
}
