/*
 * Start call for a new player. It forwards an account update and returns that result together with
 * an account recovery response.
 */
using online.common.services.accounts;
using online.common;

namespace carnage.common.services.players
{
	[RhRoute("/startgamenewplayer", "POST")]
	[RhAuthenticated]
	public class StartGameNewPlayerRequest
	{
		public UpdateMeRequest updateMe { get; set; }
	}

	public class StartGameNewPlayerResponse
	{
        public RecoverAccountResponse recoverAccount { get; set; }
        public UpdateMeResponse updateMe { get; set; }
	}
}
