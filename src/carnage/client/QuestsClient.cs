/*
 * Keeps the latest timed quest for each character and sends the quest service requests. The cache
 * holds one quest per character id, and a newer quest overwrites the older one. The reroll and
 * refresh requests update this cache from their success handlers when they complete. A reroll also
 * passes its transaction output to the shared item-transaction client, so item and quest state
 * change together.
 */
using System;
using System.Collections.Generic;
using online.client;
using online.client.bootstrap;
using online.common;

using carnage.common.services.carnquest;
using online.client.services.itemtx;

namespace carnage.client {
    public class QuestsClient : AbstractServiceClient {
        
        /// <summary>
        /// Receives the transaction output of a reroll purchase.
        /// </summary>
        private ItemTxClient itemTxClient;
        //Quests Cached Per Character (LongId)
        private Dictionary<long, CarnTimedQuestDTO> timedQuestsByCharacterId = new Dictionary<long, CarnTimedQuestDTO>();
        
        public QuestsClient(ItemTxClient itemClient, RequestFactory requestFactory) : base(requestFactory) {
            this.itemTxClient = itemClient;
        }

        /// <summary>
        /// A null quest is ignored, which leaves the cached entry in place.
        /// </summary>
        public void UpdateQuestCache(CarnTimedQuestDTO quest) {
            if (quest != null) {
                this.timedQuestsByCharacterId[quest.characterId] = quest;
            }
        }

        /// <summary>
        /// Entries are applied in array order, so when two quests share a character id the later
        /// one stays.
        /// </summary>
        public void UpdateQuestCache(CarnTimedQuestDTO[] quests) {
            if (quests != null) {
                foreach (CarnTimedQuestDTO quest in quests) {
                    this.timedQuestsByCharacterId[quest.characterId] = quest;
                }
            }
        }

        /// <summary>
        /// Returns null for a character with no cached quest.
        /// </summary>
        public CarnTimedQuestDTO GetQuest(long characterId) {

            if (this.timedQuestsByCharacterId.ContainsKey(characterId)) {
                return this.timedQuestsByCharacterId[characterId];
            }

            return null;
        }

        /// <summary>
        /// The true flag makes any call to this method a compile error.
        /// </summary>
        [Obsolete("HasQuest can be unreliable when time differences between Client and Server are extreme", true)]
        public bool HasQuest(long characterId) {

            if (this.timedQuestsByCharacterId.ContainsKey(characterId)) {
                return this.timedQuestsByCharacterId[characterId].endDate > DateTime.UtcNow;
            }

            return false;
        }  

        #region Http Requests
        public IServiceRequest<PurchaseTimedQuestResetResponse> PurchaseTimedQuestReroll() {

            PurchaseTimedQuestResetRequest qResetReq = new PurchaseTimedQuestResetRequest();

            // On success the returned quest replaces the cached one, and the user's item cache
            // takes the transaction output.
            return CreatePostServiceRequest<PurchaseTimedQuestResetRequest, PurchaseTimedQuestResetResponse>().WithPostBody(qResetReq).WithSuccessHandler((resp) => {
                this.UpdateQuestCache(resp.quest);
                this.itemTxClient.UpdateUserCache(resp.txOutput);
            });
        }



        public IServiceRequest<RefreshTimedQuestsResponse> RefreshTimedQuest() {

            RefreshTimedQuestsRequest qResetReq = new RefreshTimedQuestsRequest();

            // On success only the quest cache changes; a null quest in the response leaves it
            // untouched.
            return CreatePostServiceRequest<RefreshTimedQuestsRequest, RefreshTimedQuestsResponse>().WithPostBody(qResetReq).WithSuccessHandler((resp) => {
                UpdateQuestCache(resp.quest);
            });
        }
        #endregion
    }
}
