/*
 * Admin-only route with no parameters that returns migration history records. Each record holds
 * its id, the phpSoicalID and phpResult strings, the client data sent, the run time and the
 * migrated user id.
 */
using System;
using online.common;

namespace carnage.common.services.players
{
    [RhRoute("/getmigrations", "POST")]
    [RhAuthenticated(IsAdminRequired = true)]
    public class GetMigrationHistoryRequest
    {
    }

    public class GetMigrationHistoryResponse
    {
        public MigrationHistory[] history { get; set; }

        public class MigrationHistory
        {
            public int id { get; set; }
            public string phpSoicalID { get; set; }
            public string phpResult { get; set; }
            public string clientData { get; set; }
            public DateTime migrationTime { get; set; }
            public long migratedUser { get; set; }
        }
    }
}
