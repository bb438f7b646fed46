/*
 * Asks for pvp opponents for a battle type and character. The request can refresh the list or name
 * opponents by id. The reply holds a failure value, the opponent list and an item transaction
 * output.
 */
using System;
using online.common;
using online.common.services.itemtx;

namespace carnage.common.services.pvp {
    [RhRoute("/pvpfindopponent", "POST")]
    [RhAuthenticated]
    public class FindPvPOpponentRequest {
        public int battleTypeID { get; set; }
        public bool refreshList { get; set; }
        public string characterName { get; set; }

        /** 
        * Find specific users with these opponent IDs.
        */
        public Int64[] ids { get; set; }
    }

    public class FindPvPOpponentResponse {
        public PvPServerFailure serverFailure { get; set; }
        public pvpOpponentDTO[] opponents { get; set; }
        public ItemTxResponse.TxOutputDTO txOutput { get; set; }
    }
}
