using System;
using System.Collections.Generic;
using online.common.services.itemtx;

namespace online.common.services.gifting
{
    /// <summary>
    /// A kind of gift.
    /// </summary>
    public class GiftDefDTO
    {
        public long id { get; set; }
    }

    /// <summary>
    /// A tag of a gift kind.
    /// </summary>
    public class GiftDefTagDTO
    {
        public long giftDef_id { get; set; }
    }

    /// <summary>
    /// A gift (or a request for one) waiting for the user.
    /// </summary>
    public class GiftInstanceDTO
    {
        public long id { get; set; }
        public long giftDef_id { get; set; }
        public long sender_user_id { get; set; }
        public bool isRequest { get; set; }
        public string message { get; set; }
        public string meta { get; set; }
    }

    /// <summary>
    /// A gift card the user holds, good for sending one gift of its kind.
    /// </summary>
    public class GiftCardDTO
    {
        public long id { get; set; }
        public long giftDef_id { get; set; }
    }

    public class SendGiftDTO
    {
        public long giftDef_id { get; set; }
        public long to_user_id { get; set; }
        public bool isRequest { get; set; }
        public string message { get; set; }
        public string meta { get; set; }
    }

    public class SendGiftCardDTO
    {
        public long user_id { get; set; }
        public long giftCard_id { get; set; }
        public string message { get; set; }
        public string meta { get; set; }
    }

    public class GiftResultDTO
    {
        public GiftResult result { get; set; }
    }

    /// <summary>
    /// The gifting state: gift kinds with their tags and gift-backs, the gifts and gift cards
    /// waiting, their senders, and when the user may send again.
    /// </summary>
    [RhRoute("/gifting/start", "POST")]
    [RhAuthenticated]
    public class StartGiftingSystemRequest
    {
    }

    public class StartGiftingSystemResponse
    {
        public GiftDefDTO[] giftDefs { get; set; }
        public GiftDefTagDTO[] giftDefTags { get; set; }
        public Dictionary<long, List<long>> giftBacks { get; set; }
        public GiftInstanceDTO[] giftInstances { get; set; }
        public GiftCardDTO[] giftCards { get; set; }
        public UserInfo[] giftSenders { get; set; }
        public DateTime nextSendAllowed { get; set; }
    }

    [RhRoute("/gifting/refresh", "POST")]
    [RhAuthenticated]
    public class RefreshGiftingSystemRequest
    {
    }

    public class RefreshGiftingSystemResponse : StartGiftingSystemResponse
    {
    }

    [RhRoute("/gifting/ignore", "POST")]
    [RhAuthenticated]
    public class IgnoreGiftRequest
    {
        public long[] giftInstanceIds { get; set; }
    }

    /// <summary>
    /// One result per gift, in the order asked.
    /// </summary>
    public class IgnoreGiftResponse
    {
        public GiftResult[] results { get; set; }
    }

    [RhRoute("/gifting/send", "POST")]
    [RhAuthenticated]
    public class SendGiftRequest
    {
        public SendGiftDTO[] gifts { get; set; }
        public SendGiftCardDTO[] giftCards { get; set; }
    }

    public class SendGiftResponse
    {
        public GiftResultDTO[] giftResults { get; set; }
        public GiftResultDTO[] giftCardResults { get; set; }
    }

    [RhRoute("/gifting/collect", "POST")]
    [RhAuthenticated]
    public class CollectGiftRequest
    {
        public long[] giftInstanceIds { get; set; }
    }

    /// <summary>
    /// The gifts collected and the items they gave.
    /// </summary>
    public class CollectGiftResponse
    {
        public long[] collectedGiftInstances { get; set; }
        public ItemTxResponse.TxOutputDTO txOutput { get; set; }
    }

    [RhRoute("/gifting/collectandgiftback", "POST")]
    [RhAuthenticated]
    public class CollectAndGiftBackRequest
    {
        public long[] giftInstanceIds { get; set; }
        public SendGiftDTO[] giftsToSend { get; set; }
    }

    public class CollectAndGiftBackResponse
    {
        public CollectGiftResponse collectionResponse { get; set; }
        public SendGiftResponse sendResponse { get; set; }
    }

    /// <summary>
    /// Ignores, sends, collects, collects-and-sends-back and answers gift requests in one call.
    /// </summary>
    [RhRoute("/gifting/batch", "POST")]
    [RhAuthenticated]
    public class SendCollectIgnoreRequest
    {
        public long[] giftInstancesToIgnore { get; set; }
        public SendGiftDTO[] sendGifts { get; set; }
        public SendGiftCardDTO[] sendGiftCards { get; set; }
        public long[] giftInstancesToCollect { get; set; }
        public long[] giftInstancesToCollectAndSendBack { get; set; }
        public SendGiftDTO[] giftsToSendBack { get; set; }
        public long[] giftRequestIdsToConsume { get; set; }
        public SendGiftDTO[] giftRequestReplies { get; set; }
    }

    public class SendCollectIgnoreResponse
    {
        public IgnoreGiftResponse ignoreGiftResponse { get; set; }
        public SendGiftResponse sendGiftResponse { get; set; }
        public CollectGiftResponse collectGiftResponse { get; set; }
        public CollectAndGiftBackResponse collectAndGiftBackResponse { get; set; }
        public CollectGiftResponse consumedGiftRequests { get; set; }
    }
}
