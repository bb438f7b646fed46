/*
 * Marks codex entries, named by string, as viewed. The response carries no data.
 */
using online.common;

namespace carnage.common.services.players
{
    [RhRoute("/viewedcodex", "POST")]
    [RhAuthenticated]
    public class ViewedCodexEntryRequest
    {
        public string[] entries { get; set; }
    }

    public class ViewedCodexEntryResponse
    {
    }
}
