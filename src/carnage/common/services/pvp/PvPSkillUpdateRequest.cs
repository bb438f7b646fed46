/*
 * Authenticated POST body for the pvpskillupdate route, naming a skill by string ID and carrying
 * skill point, blood ore and gold amounts as longs.
 */
using online.common;

namespace carnage.common.services.pvp
{
	[RhRoute("/pvpskillupdate", "POST")]
	[RhAuthenticated]
	public class PvPSkillUpdateRequest
	{
		public PvPSkillUpdateRequest()
		{
		}

		public string skillID { get; set; }

		public long skillPoints { get; set; }

		public long bloodOre { get; set; }

		public long gold { get; set; }

	}
}
