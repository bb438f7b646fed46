/*
 * Authenticated POST body for the pvpskillreset route, carrying a single useGold flag.
 */
using online.common;

namespace carnage.common.services.pvp
{
	[RhRoute("/pvpskillreset", "POST")]
	[RhAuthenticated]
	public class PvPSkillResetRequest
	{
		public PvPSkillResetRequest()
		{
		}

		public bool useGold { get; set; }
	}
}
