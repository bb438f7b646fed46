/*
 * Builds gifting requests whose success handlers keep a shared GiftCache in step with the server.
 * Start and refresh answers reload the cache and the time when the next send is allowed. Ignore,
 * send and collect answers remove the affected gifts or gift cards, matching results to the ids
 * sent by position. The batch call applies each part of its answer with the same helpers, and
 * collections also pass their item output to the item transaction client when one was given.
 */
using System;
using online.client.bootstrap;
using online.client.services.itemtx;
using online.common.services.gifting;

namespace online.client.services.gifting
{
    /// <summary>
    /// Gifting calls. Start and refresh answers update the cache; gifts collected leave it, and the
    /// items they give go to the item client's cache.
    /// </summary>
    public class GiftingClient : AbstractServiceClient, IGiftingClient
    {
        readonly ItemTxClient itemTxClient;

        public GiftingClient(RequestFactory requestFactory, ItemTxClient itemTxClient) : base(requestFactory)
        {
            this.itemTxClient = itemTxClient;
            // Created once and refilled in place by every update, so references to it stay valid.
            Cache = new GiftCache();
        }

        public GiftCache Cache { get; private set; }

        public DateTime NextSendAllowed { get; private set; }

        public void UpdateCache(StartGiftingSystemResponse resp)
        {
            Cache.Update(resp);
            NextSendAllowed = resp.nextSendAllowed;
        }

        public void UpdateCache(RefreshGiftingSystemResponse resp)
        {
            // The cast treats a refresh answer as a start answer, so both update the cache and
            // NextSendAllowed the same way.
            UpdateCache((StartGiftingSystemResponse)resp);
        }

        public IServiceRequest<StartGiftingSystemResponse> StartSystem()
        {
            return CreatePostServiceRequest<StartGiftingSystemRequest, StartGiftingSystemResponse>()
                .WithSuccessHandler(UpdateCache);
        }

        public IServiceRequest<RefreshGiftingSystemResponse> RefreshGiftingSystem()
        {
            return CreatePostServiceRequest<RefreshGiftingSystemRequest, RefreshGiftingSystemResponse>()
                .WithSuccessHandler(UpdateCache);
        }

        public IServiceRequest<IgnoreGiftResponse> IgnoreGifts(long[] giftInstanceIds)
        {
            // The ids are captured for the handler, which pairs them by position with the results.
            return CreatePostServiceRequest<IgnoreGiftRequest, IgnoreGiftResponse>()
                .WithPostBody(new IgnoreGiftRequest { giftInstanceIds = giftInstanceIds })
                .WithSuccessHandler(resp => Ignored(giftInstanceIds, resp));
        }

        public IServiceRequest<SendGiftResponse> SendGift(SendGiftDTO[] gifts, SendGiftCardDTO[] giftCards)
        {
            // Only gift cards are tracked locally, so the handler removes sent cards and leaves
            // the gifts array out.
            return CreatePostServiceRequest<SendGiftRequest, SendGiftResponse>()
                .WithPostBody(new SendGiftRequest { gifts = gifts, giftCards = giftCards })
                .WithSuccessHandler(resp => Sent(giftCards, resp));
        }

        public IServiceRequest<CollectGiftResponse> CollectGift(long[] giftInstanceIds)
        {
            return CreatePostServiceRequest<CollectGiftRequest, CollectGiftResponse>()
                .WithPostBody(new CollectGiftRequest { giftInstanceIds = giftInstanceIds })
                .WithSuccessHandler(Collected);
        }

        public IServiceRequest<CollectAndGiftBackResponse> CollectAndGiftBack(long[] giftInstanceIds, SendGiftDTO[] giftsToSend)
        {
            // Only the collection part of the answer touches the cache; the gifts sent back change
            // nothing here.
            return CreatePostServiceRequest<CollectAndGiftBackRequest, CollectAndGiftBackResponse>()
                .WithPostBody(new CollectAndGiftBackRequest { giftInstanceIds = giftInstanceIds, giftsToSend = giftsToSend })
                .WithSuccessHandler(resp => Collected(resp.collectionResponse));
        }

        public IServiceRequest<SendCollectIgnoreResponse> SendCollectIgnoreBatch(long[] giftInstancesToIgnore, SendGiftDTO[] sendGifts, SendGiftCardDTO[] sendGiftCards,
            long[] giftInstancesToCollect, long[] giftInstancesToCollectAndSendBack, SendGiftDTO[] giftsToSendBack, long[] giftRequestIdsToConsume, SendGiftDTO[] giftRequestReplies)
        {
            return CreatePostServiceRequest<SendCollectIgnoreRequest, SendCollectIgnoreResponse>()
                .WithPostBody(new SendCollectIgnoreRequest
                {
                    giftInstancesToIgnore = giftInstancesToIgnore,
                    sendGifts = sendGifts,
                    sendGiftCards = sendGiftCards,
                    giftInstancesToCollect = giftInstancesToCollect,
                    giftInstancesToCollectAndSendBack = giftInstancesToCollectAndSendBack,
                    giftsToSendBack = giftsToSendBack,
                    giftRequestIdsToConsume = giftRequestIdsToConsume,
                    giftRequestReplies = giftRequestReplies
                })
                .WithSuccessHandler(resp =>
                {
                    Ignored(giftInstancesToIgnore, resp.ignoreGiftResponse);
                    Sent(sendGiftCards, resp.sendGiftResponse);
                    Collected(resp.collectGiftResponse);
                    // A missing collect-and-gift-back part becomes null, which Collected ignores;
                    // Ignored and Sent also skip a null part.
                    Collected(resp.collectAndGiftBackResponse == null ? null : resp.collectAndGiftBackResponse.collectionResponse);
                    // Consumed gift requests come back in the same shape as a collection and are
                    // applied the same way.
                    Collected(resp.consumedGiftRequests);
                });
        }

        /// <summary>
        /// Fills one result per gift and per gift card and tells whether all can go: the gift's
        /// kind must be known and the gift card held.
        /// </summary>
        public bool ValidGiftDefsAndCheckLockedItems(SendGiftDTO[] sendGifts, SendGiftCardDTO[] sendGiftCards, GiftResultDTO[] giftResults, GiftResultDTO[] giftCardResults)
        {
            bool valid = true;
            // Every entry is checked rather than stopping at the first failure, so each gets its
            // own result; the result arrays must be at least as long as the inputs.
            for (int i = 0; sendGifts != null && i < sendGifts.Length; i++)
            {
                bool known = Cache.giftDefs.ContainsKey(sendGifts[i].giftDef_id);
                giftResults[i] = new GiftResultDTO { result = known ? GiftResult.Success : GiftResult.Failed_InvalidGiftDef };
                valid &= known;
            }
            for (int i = 0; sendGiftCards != null && i < sendGiftCards.Length; i++)
            {
                bool held = Cache.giftCards.ContainsKey(sendGiftCards[i].giftCard_id);
                giftCardResults[i] = new GiftResultDTO { result = held ? GiftResult.Success : GiftResult.Failed_SendGiftCardNoneLeft };
                // For example, two gifts of known kinds and one card not held give two Success
                // results and one Failed_SendGiftCardNoneLeft, and the method returns false.
                valid &= held;
            }
            return valid;
        }

        void Ignored(long[] giftInstanceIds, IgnoreGiftResponse resp)
        {
            // Results are matched to ids by index, up to the shorter of the two: ids 5 and 7 with
            // results Success and Failed remove only gift 5.
            for (int i = 0; resp != null && resp.results != null && i < resp.results.Length && i < giftInstanceIds.Length; i++)
            {
                if (resp.results[i] == GiftResult.Success)
                {
                    Cache.giftInstances.Remove(giftInstanceIds[i]);
                }
            }
        }

        void Sent(SendGiftCardDTO[] giftCards, SendGiftResponse resp)
        {
            // The same positional pairing applies to gift cards: each card whose result is Success
            // is removed, and a card that failed stays held.
            for (int i = 0; resp != null && resp.giftCardResults != null && i < resp.giftCardResults.Length && i < giftCards.Length; i++)
            {
                if (resp.giftCardResults[i].result == GiftResult.Success)
                {
                    Cache.giftCards.Remove(giftCards[i].giftCard_id);
                }
            }
        }

        void Collected(CollectGiftResponse resp)
        {
            if (resp == null)
            {
                return;
            }
            // Removes the ids the server reports as collected, not the ids that were asked for.
            foreach (long id in resp.collectedGiftInstances ?? new long[0])
            {
                Cache.giftInstances.Remove(id);
            }
            if (itemTxClient != null)
            {
                // The items the collection granted go to the item client's cache; without an item
                // client, only the gift removal happens.
                itemTxClient.UpdateUserCache(resp.txOutput);
            }
        }
    }
}
