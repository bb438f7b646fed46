/*
 * Unlocks codex entries named by string. The response carries no data.
 */
using online.common;

namespace carnage.common.services.players
{
    [RhRoute("/unlockcodex", "POST")]
    [RhAuthenticated]
    public class UnlockCodexEntryRequest
    {
        public string[] entries { get; set; }
    }

    public class UnlockCodexEntryResponse
    {
    }
}
