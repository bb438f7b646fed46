/*
 * Startup call that batches several subsystem requests into one round trip: item transactions,
 * in-app purchases, lobbies by name, relations and invitations. The response returns their
 * replies, plus fields that no request sets: player record, scores, pvp stats, active timed
 * quests, inventory, gifting system start and event schedules.
 */
using carnage.common.services.pvp;
using common;
using online.common;
using online.common.services.cms.lobby;
using online.common.services.iap;
using online.common.services.invitation;
using online.common.services.itemtx;
using online.common.services.itemtx.inventory;
using online.common.services.relation;
using carnage.common.services.carnquest;
using online.common.services.eventschedule;

namespace carnage.common.services.players
{
    [RhRoute("/playersstart", "POST")]
    [RhAuthenticated]
    public class StartPlayerRequest
    {
        /// <summary>
        /// Each property is a nested request for one subsystem. The response property with the
        /// matching response type carries its reply.
        /// </summary>
        public StartItemTxSystemRequest startItemTxRequest { get; set; }
        public StartIapSystemRequest startIapSystemRequest { get; set; }
        public GetLobbiesByNameRequest getLobbiesByNameRequest { get; set; }
        public RelationGetAllRequest relationGetRequest { get; set; }
        public InvitationGetRequest invitationGetRequest { get; set; }
    }

    public class StartPlayerResponse
    {
        public Player player { get; set; }
        public ScoreRecord[] scores { get; set; }
        public PlayerPvPStatsResponse pvpStatsResponse { get; set; }
        public CarnTimedQuestDTO[] activeQuests { get; set; }
        public StartIapSystemResponse iapSystemResponse { get; set; }
        public StartItemTxSystemResponse startItemTxSystemResponse { get; set; }
        public GetInventoryResponse getInventoryResponse { get; set; }
        public online.common.services.gifting.StartGiftingSystemResponse startGiftingSystem { get; set; }
        public GetLobbiesByNameResponse getLobbiesResponse { get; set; }
        public RelationGetAllResponse relationGetResponse { get; set; }
        public InvitationGetResponse invitationGetResponse { get; set; }
        public GetEventSchedulesResponse eventScheduleResponse { get; set; }
    }
}
