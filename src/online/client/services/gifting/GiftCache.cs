/*
 * Merges each start or refresh answer of the gifting service into in-memory tables. Gift kinds,
 * their tag lists and gift-backs are updated key by key and never removed. Gifts, gift cards and
 * senders are instead cleared and rebuilt from the answer, so a missing array there empties that
 * table. A missing array for one of the merged tables leaves it as it was.
 */
using System.Collections.Generic;
using online.common.services;
using online.common.services.gifting;

namespace online.client.services.gifting
{
    /// <summary>
    /// The gifting state the client holds: gift kinds with their tags and gift-backs (kept across
    /// updates, so views of these tables stay current), and the gifts, gift cards and senders of
    /// the last update.
    /// </summary>
    public class GiftCache
    {
        public readonly IDictionary<long, GiftDefDTO> giftDefs = new Dictionary<long, GiftDefDTO>();
        public readonly IDictionary<long, List<GiftDefTagDTO>> giftDefTagsByGiftDefId = new Dictionary<long, List<GiftDefTagDTO>>();
        public readonly IDictionary<long, List<long>> giftBacks = new Dictionary<long, List<long>>();
        public readonly Dictionary<long, GiftInstanceDTO> giftInstances = new Dictionary<long, GiftInstanceDTO>();
        public readonly Dictionary<long, GiftCardDTO> giftCards = new Dictionary<long, GiftCardDTO>();
        public readonly IDictionary<string, UserInfo> giftSenders = new Dictionary<string, UserInfo>();

        public void Update(StartGiftingSystemResponse resp)
        {
            foreach (GiftDefDTO def in resp.giftDefs ?? new GiftDefDTO[0])
            {
                // Insert or overwrite by id; kinds absent from this answer stay in the table.
                giftDefs[def.id] = def;
                // A kind in the answer starts with an empty tag list, so its tags become exactly
                // those sent with it below.
                giftDefTagsByGiftDefId[def.id] = new List<GiftDefTagDTO>();
            }
            foreach (GiftDefTagDTO tag in resp.giftDefTags ?? new GiftDefTagDTO[0])
            {
                List<GiftDefTagDTO> tags;
                if (!giftDefTagsByGiftDefId.TryGetValue(tag.giftDef_id, out tags))
                {
                    // A tag whose kind is not in this answer is appended to that kind's existing
                    // list, or to a new list if none exists.
                    giftDefTagsByGiftDefId[tag.giftDef_id] = tags = new List<GiftDefTagDTO>();
                }
                tags.Add(tag);
            }
            if (resp.giftBacks != null)
            {
                foreach (KeyValuePair<long, List<long>> giftBack in resp.giftBacks)
                {
                    // Each list sent replaces the one held for that key; other keys keep their
                    // lists.
                    giftBacks[giftBack.Key] = giftBack.Value;
                }
            }
            giftInstances.Clear();
            foreach (GiftInstanceDTO gift in resp.giftInstances ?? new GiftInstanceDTO[0])
            {
                // Ids are keys, so if an id repeats, the last gift in the array wins; gift cards
                // and senders behave the same way.
                giftInstances[gift.id] = gift;
            }
            giftCards.Clear();
            foreach (GiftCardDTO card in resp.giftCards ?? new GiftCardDTO[0])
            {
                giftCards[card.id] = card;
            }
            giftSenders.Clear();
            foreach (UserInfo sender in resp.giftSenders ?? new UserInfo[0])
            {
                giftSenders[sender.id] = sender;
            }
        }
    }
}
