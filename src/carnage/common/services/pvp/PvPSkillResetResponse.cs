/*
 * Two long counters, skillPoints and bloodOre, returned for a PvP skill reset.
 */
namespace carnage.common.services.pvp
{
	public class PvPSkillResetResponse
	{
		public PvPSkillResetResponse()
		{
		}

		public long skillPoints { get; set; }
		public long bloodOre { get; set; }
	}
}
