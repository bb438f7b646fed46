// Part of the stand-in for the game's server: the state it keeps for each user.
using System;
using System.Collections.Generic;
using System.Linq;
using carnage.common.services.carnquest;
using carnage.common.services.players;
using carnage.common.services.pvp;
using online.common.services;
using online.common.services.accounts;
using online.common.services.gifting;
using online.common.services.itemtx;
using online.common.services.social;
using Rules;

namespace Server
{
    /// <summary>
    /// A user of the stand-in server: the account, the player with its characters (made at the
    /// first player start), the item instances by id, and the rest of the user's game state.
    /// </summary>
    class Account
    {
        public long id;
        public string secret;
        public string salt = string.Empty;
        public string displayName;
        public Dictionary<string, string> meta;
        public readonly List<ExternalIdentityLookup> identities = new List<ExternalIdentityLookup>();
        public Player player;
        public readonly Dictionary<long, ItemInstanceDTO> items = new Dictionary<long, ItemInstanceDTO>();
        public readonly Dictionary<long, CarnTimedQuestDTO> quests = new Dictionary<long, CarnTimedQuestDTO>();
        public readonly Dictionary<long, pvpCharacterDTO> pvp = new Dictionary<long, pvpCharacterDTO>();
        public long victoryPoints;
        public pvpOpponentDTO[] opponents = new pvpOpponentDTO[0];
        public readonly Dictionary<int, int> bestScores = new Dictionary<int, int>();
        public readonly List<GiftInstanceDTO> gifts = new List<GiftInstanceDTO>();
        public MatchState match;
        public MatchState pvpMatch;

        public UserDTO User()
        {
            return new UserDTO { id = id.ToString(), displayName = displayName, meta = meta };
        }

        public UserInfo Info()
        {
            return new UserInfo { id = id.ToString(), displayName = displayName, meta = meta };
        }

        /// <summary>
        /// The platform identities linked to the user, each with the user as it is now.
        /// </summary>
        public ExternalIdentityDTO[] Identities()
        {
            return identities.Select(x => new ExternalIdentityDTO { provider = x.provider, id = x.id, userInfo = Info() }).ToArray();
        }

        public Character Active
        {
            get { return player.characters.First(x => x.id == player.ActiveCharacter); }
        }

        public Character Owned(int characterType)
        {
            return player.characters.FirstOrDefault(x => x.characterType == characterType);
        }

        public int Quantity(long itemDefId)
        {
            return items.Values.Where(x => x.itemDef_id == itemDefId).Sum(x => x.quantity);
        }

        public ItemInstanceDTO First(long itemDefId)
        {
            return items.Values.FirstOrDefault(x => x.itemDef_id == itemDefId);
        }

        public IEnumerable<ItemInstanceDTO> InSlot(long slotId)
        {
            return items.Values.Where(x => x.itemSlot_id == slotId);
        }

        /// <summary>
        /// The lowest place in the slot that holds nothing.
        /// </summary>
        public long FreeSequence(long slotId)
        {
            HashSet<long> used = new HashSet<long>(InSlot(slotId).Select(x => x.itemSlotSequence));
            long sequence = 0;
            while (used.Contains(sequence))
            {
                sequence++;
            }
            return sequence;
        }
    }

    /// <summary>
    /// The match a user is playing: where, on which challenge, and what it has cost so far.
    /// </summary>
    class MatchState
    {
        public long id;
        public Node node;
        public int challengeIndex;
        public string map;
        public Dictionary<string, string> meta;
        public int respawns;
    }

    /// <summary>
    /// One item transaction on a user's items: the instances it changed (each change raising the
    /// instance's changeNumber), and whether it was refused. A caller checks what a transaction
    /// needs before it changes anything, so a refused one has changed nothing.
    /// </summary>
    class Tx
    {
        readonly Account user;
        readonly Func<long> nextId;
        readonly List<ItemInstanceDTO> changed = new List<ItemInstanceDTO>();
        public bool refused;

        public Tx(Account user, Func<long> nextId)
        {
            this.user = user;
            this.nextId = nextId;
        }

        public ItemInstanceDTO Create(long itemDefId, int quantity, long slotId, int level = 0, ItemInstanceMetadata meta = null)
        {
            ItemInstanceDTO item = new ItemInstanceDTO
            {
                id = nextId(),
                itemDef_id = itemDefId,
                quantity = quantity,
                level = level,
                itemSlot_id = slotId,
                itemSlotSequence = user.FreeSequence(slotId),
                lastSaved = DateTime.UtcNow
            };
            if (meta != null)
            {
                item.SetMetaData(meta);
            }
            user.items[item.id] = item;
            Changed(item);
            return item;
        }

        public void Changed(ItemInstanceDTO item)
        {
            item.changeNumber++;
            if (!changed.Contains(item))
            {
                changed.Add(item);
            }
        }

        public void Destroy(ItemInstanceDTO item)
        {
            item.isDestroyed = true;
            user.items.Remove(item.id);
            Changed(item);
        }

        /// <summary>
        /// Changes the quantity of a stackable item (currency, stamina, boost, inventory size),
        /// making it in the slot when the user has none. A change below zero is refused.
        /// </summary>
        public bool Add(long itemDefId, int delta, long slotId)
        {
            ItemInstanceDTO item = user.First(itemDefId);
            if ((item == null ? 0 : item.quantity) + delta < 0)
            {
                refused = true;
                return false;
            }
            if (item == null)
            {
                Create(itemDefId, delta, slotId);
            }
            else if (delta != 0)
            {
                item.quantity += delta;
                Changed(item);
            }
            return true;
        }

        public ItemTxResponse.TxInstanceOutputDTO Output()
        {
            return new ItemTxResponse.TxInstanceOutputDTO
            {
                result = refused ? ItemTxResponse.Result.Failure_RequirementsNotMet : ItemTxResponse.Result.Success,
                itemsChanged = changed.ToArray()
            };
        }

        public static ItemTxResponse.TxOutputDTO Output(IEnumerable<Tx> txs)
        {
            return new ItemTxResponse.TxOutputDTO { txInstanceOutputs = txs.Select(x => x.Output()).ToArray() };
        }

        public ItemTxResponse.TxOutputDTO Outputs()
        {
            return Output(new[] { this });
        }
    }
}
