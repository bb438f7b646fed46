/*
 * Admin-only route that deletes one migration history entry by id and reports whether it
 * succeeded.
 */
using online.common;

namespace carnage.common.services.players
{
    [RhRoute("/migrationdelete", "POST")]
    [RhAuthenticated(IsAdminRequired = true)]
    public class DeleteMigrationHistoryRequest
    {
        public int id { get; set; }
    }

    public class DeleteMigrationHistoryResponse
    {
        public bool successful { get; set; }
    }
}
