/*
 * Gifting client that holds a GiftCache and the next time sending is allowed, both updated from
 * start or refresh responses through UpdateCache. Its request methods ignore, send, collect, or
 * collect and gift back gift instances identified by long ids.
 */
using System;

using common.x.tinyjson;

using carnage.common;
using online.client.bootstrap;
using online.common.services.gifting;

using NM1 = common.x.tinyjson.NameMap;

namespace online.client.services.gifting
{
	public interface IGiftingClient
	{
		GiftCache Cache { get; }
		DateTime NextSendAllowed { get; }

		void UpdateCache(StartGiftingSystemResponse resp);
	    void UpdateCache(RefreshGiftingSystemResponse resp);

        IServiceRequest<StartGiftingSystemResponse> StartSystem();
        IServiceRequest<RefreshGiftingSystemResponse> RefreshGiftingSystem();

        IServiceRequest<IgnoreGiftResponse> IgnoreGifts(long[] giftInstanceIds);
        IServiceRequest<SendGiftResponse> SendGift(SendGiftDTO[] gifts, SendGiftCardDTO[] giftCards);
        IServiceRequest<CollectGiftResponse> CollectGift(long[] giftInstanceIds);
        IServiceRequest<CollectAndGiftBackResponse> CollectAndGiftBack( long[] giftInstanceIds, SendGiftDTO[] giftsToSend );
        /// <summary>
        /// Combines ignoring, sending gifts and cards, collecting, collecting and sending back, and
        /// consuming gift requests with replies into a single request, with each action taking its
        /// own array.
        /// </summary>
        IServiceRequest<SendCollectIgnoreResponse> SendCollectIgnoreBatch( long[] giftInstancesToIgnore, SendGiftDTO[] sendGifts, SendGiftCardDTO[] sendGiftCards,
        long[] giftInstancesToCollect, long[] giftInstancesToCollectAndSendBack, SendGiftDTO[] giftsToSendBack, long[] giftRequestIdsToConsume, SendGiftDTO[] giftRequestReplies );

        /// <summary>
        /// Checks gift definitions and locked items for outgoing gifts and cards against the given
        /// result arrays, returning one bool.
        /// </summary>
        bool ValidGiftDefsAndCheckLockedItems(SendGiftDTO[] sendGifts, SendGiftCardDTO[] sendGiftCards, GiftResultDTO[] giftResults, GiftResultDTO[] giftCardResults);
	}
}
