/*
 * Route with no parameters whose response reports whether the user was already FTP, and the gold
 * balance.
 */
using online.common;

namespace carnage.common.services.players
{
    [RhRoute("/setFTPRequest", "POST")]
    [RhAuthenticated]
    public class SetFTPRequest
    {
    }

    public class SetFTPResponse
    {
        public bool UserAlreadyFTP { get; set; }
        public long GoldBalance { get; set; }
    }
}
