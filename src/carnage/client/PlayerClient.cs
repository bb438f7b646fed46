/*
 * Builds the player-service requests and keeps a local copy of the player in step with the server:
 * the full Player, a lookup of characters by id and the active character. Each method only creates
 * and returns a request, and local changes happen in its success handler. Those handlers also pass
 * transaction output to ItemTxClient and quest data to QuestsClient. Start's handler is what first
 * fills player, _charactersById and activeCharacter, and several other methods read these when
 * building the request or in their handlers, so Start has to have succeeded first.
 * OnSupplyCachesUpdated is raised after Start, SwitchCharacter and UpdateInventoryState change the
 * cached state.
 */
using System.Collections.Generic;
using System.Linq;
using carnage.common.services.carnitemtx;
using carnage.common.services.players;
using online.client.bootstrap;
using online.client.services.itemtx;
using online.common.services.iap;
using TalviNia;
using common.x;
using online.common.services.invitation;
using online.common.services.itemtx;
using online.common.services.matches;
using online.common.services.relation;
using Rules;
using UnityEngine;

namespace carnage.client
{
    public class PlayerClient : AbstractServiceClient
    {
        /// <summary>
        /// Maps each character id to its character. Start and UnlockCharacter rebuild it from
        /// player.characters, while SwitchCharacter and EnterCampaignScreen patch single entries.
        /// ToDictionary throws if two characters share an id.
        /// </summary>
        public Dictionary<long, Character> _charactersById = new Dictionary<long, Character>();
        
        private ItemTxClient _itemTxClient;
        private QuestsClient _questsClient;

        /// <summary>
        /// Null means no listener, and every handler checks for null before invoking it.
        /// </summary>
        public System.Action OnSupplyCachesUpdated = null;

        public PlayerClient(
            ItemTxClient itemTxClient, 
			QuestsClient questsClient,
            RequestFactory requestFactory
            )
        : base (requestFactory)
        {
            this._itemTxClient = itemTxClient;
			this._questsClient = questsClient;
        }


        // Full player state
        public carnage.common.services.players.Player player { get; private set; }

        /// <summary>
        /// The last successful Start response, kept in full alongside player.
        /// </summary>
        public carnage.common.services.players.StartPlayerResponse startPlayerResponse { get; private set; }

        /// <summary>
        /// After Start, this is the same object as the matching entry in _charactersById and
        /// player.characters, so an in-place edit made through any of them is seen by all three.
        /// </summary>
        public Character activeCharacter { get; private set; }

        /// <summary>
        /// Copies the listed fields into the cached character rather than replacing it, so the
        /// reference shared by activeCharacter, the dictionary and player.characters stays valid.
        /// Other fields, such as store items and level progress, keep their cached values. The
        /// indexer throws if the id is not cached.
        /// </summary>
        private void UpdateCharacter(Character character)
        {
            var target = this._charactersById[character.id];
            target.experience = character.experience;
            target.level = character.level;
            target.stamina = character.stamina;
            target.starRewardsClaimed = character.starRewardsClaimed;
            target.staminaRecoverTimeStamp = character.staminaRecoverTimeStamp;
            target.dailyRewardLastClaimed = character.dailyRewardLastClaimed;
            target.dailyRewardStreak = character.dailyRewardStreak;
            target.dailyRewardItems = character.dailyRewardItems;
        }

        /**
		 * Start player
		 * This call starts Itemsx, IAP & Relations
		 **/
        public IServiceRequest<StartPlayerResponse> Start(
            StartIapSystemRequest iapRequest,
            bool refreshCache = true, 
            string[] lobbyNames = null, 
            int friendCount = 0
        )
        {
            // The body bundles the start requests for item transactions, IAP, relations and
            // invitations into one call.
            var request = CreatePostServiceRequest<StartPlayerRequest, StartPlayerResponse>()
                    .WithPostBody(new StartPlayerRequest()
                    {
                        startItemTxRequest = new StartItemTxSystemRequest(),
                        startIapSystemRequest = iapRequest,
                        relationGetRequest = new RelationGetAllRequest(),
                        invitationGetRequest = new InvitationGetRequest()
                    })
                    .WithSuccessHandler(_ =>
                    {
                        this.player = _.player;
                        // Order matters: the dictionary must exist before activeCharacter is
                        // looked up in it. Taking activeCharacter from the dictionary makes it
                        // share the instance held in player.characters.
                        this._charactersById = this.player.characters.ToDictionary(x => x.id);
                        this.activeCharacter = this._charactersById[this.player.ActiveCharacter];
                        
                        this.startPlayerResponse = _;
                        
                        this._questsClient.UpdateQuestCache(_.activeQuests);

						// Passing refreshCache as false skips reloading item transaction data and
						// leaves the existing item cache as it is.
						if (refreshCache)
                        {
                            using (Benchmark.Start("PlayerClient:Start:CacheItemTxData"))
                            {
                                this._itemTxClient.CacheItemTxData(_.player.itemTx);
                            }
                        }
				        
				        // Raised last, after player, characters, quests and item data are in
				        // place, so a listener sees the new state.
				        if(this.OnSupplyCachesUpdated != null)
				        {
				        	this.OnSupplyCachesUpdated();
				        }
                    });

            return request;
        }

        public IServiceRequest<BuyRewardResponse> BuyReward(int storeItemId)
        {
            // The store item id is sent as itemDescriptionId, and the only local change is the
            // item cache update from the transaction output.
            var request = CreatePostServiceRequest<BuyRewardRequest, BuyRewardResponse>()
                .WithPostBody(new BuyRewardRequest() {itemDescriptionId = storeItemId})
                .WithSuccessHandler(r =>
                {
                    _itemTxClient.UpdateUserCache(r.txOutput);
                });
            return request;
        }

        public IServiceRequest<UnlockCharacterResponse> UnlockCharacter(int characterType)
        {
            var request = CreatePostServiceRequest<UnlockCharacterRequest, UnlockCharacterResponse>()
                .WithPostBody(
                    new UnlockCharacterRequest() {
                        characterType = characterType
                    }
                )
                .WithSuccessHandler(r =>
                {
                    // When the unlock is not successful, nothing local changes. On success the
                    // character array is copied and extended with the new character, and the
                    // dictionary is rebuilt; the active character stays the same.
                    if (r.successful)
                    {
                        this._itemTxClient.UpdateUserCache(r.itemTx);
                        var chars = new List<Character>();
                        chars.AddRange(this.player.characters);
                        chars.Add(r.newCharacter);
                        this.player.characters = chars.ToArray();
                        this._charactersById = this.player.characters.ToDictionary(x => x.id);
                    }
                });
            return request;
        }

        public IServiceRequest<SwitchCharacterResponse> SwitchCharacter(int type)
        {
            var request = CreatePostServiceRequest<SwitchCharacterRequest, SwitchCharacterResponse>()
                .WithPostBody(new SwitchCharacterRequest() {characterType = type})
                .WithSuccessHandler(r =>
                {
                    // The new active character replaces the cached one in three places:
                    // activeCharacter, its dictionary entry and its slot in player.characters.
                    // This keeps a single instance for later in-place updates, and if no slot
                    // matches, the array keeps its old entries.
                    this.activeCharacter = r.activeCharacter;
                    this._charactersById[r.activeCharacter.id] = r.activeCharacter;
                    this.player.ActiveCharacter = r.activeCharacter.id;
                    for (int i = 0, len = this.player.characters.Length; i < len; ++i)
                    {
                        var character = this.player.characters[i];
                        if (character.id == r.activeCharacter.id)
                        {
                            this.player.characters[i] = r.activeCharacter;
                            break;
                        }
                    }
                    
                    // The quest cache is refreshed from the quest data returned for the newly
                    // active character.
                    this._questsClient.UpdateQuestCache(r.characterQuest);
                    
                    if(this.OnSupplyCachesUpdated != null)
                    {
                        this.OnSupplyCachesUpdated();
                    }
                });
            return request;
        }
        
        
        
        public IServiceRequest<CarnUpdateInventoryStateResponse> UpdateInventoryState(CarnUpdateInventoryStateRequest dto)
        {
            var request = CreatePostServiceRequest<CarnUpdateInventoryStateRequest, CarnUpdateInventoryStateResponse>()
                .WithPostBody(dto)
                .WithSuccessHandler(resp =>
                {
                    // The item cache is updated before the store items are filtered, and both
                    // happen before the listener runs.
                    this._itemTxClient.UpdateUserCache(resp.txOutput);

                    // Collects the item definition ids of every changed item across all
                    // transaction instance outputs.
                    var changedItemDefIds = new XHashSet<long>();
                    for (int t = 0, tlen = resp.txOutput.txInstanceOutputs.Length; t < tlen; ++t)
                    {
                        var bah = resp.txOutput.txInstanceOutputs[t];
                        for (int b = 0, blen = bah.itemsChanged.Length; b < blen; ++b)
                        {
                            var item = bah.itemsChanged[b];
                            changedItemDefIds.Add(item.itemDef_id);
                        }
                    }

                    // Removes from the active character's store any item whose definition changed.
                    // Example: if the outputs changed items with definition ids 5 and 9, every
                    // store item with itemDefId 5 or 9 is removed and the rest are kept.
                    var storeItems = new XHashSet<ItemCache.Item>(this.activeCharacter.storeItems);
                    storeItems.RemoveWhere(x => changedItemDefIds.Contains(x.itemDefId));
                    this.activeCharacter.storeItems = storeItems.ToArray();

                    // The supply cache contents are replaced only when the request asked to open a
                    // cache; otherwise the cached list stays as it was.
                    if (dto.OpenCache)
                    {
                        this.activeCharacter.supplyCacheItems = resp.openedSupplyCacheItems;
                    }
                    
				    if(this.OnSupplyCachesUpdated != null)
				    {
				    	this.OnSupplyCachesUpdated();
				    }
                });
            return request;
        }



        /// <summary>
        /// No success handler is attached, so no local state changes. The achievements string is
        /// sent exactly as given.
        /// </summary>
        public IServiceRequest SetAchievements(string achieve)
        {
            var request = CreatePostServiceRequest<PlayerSetAchievementsRequest>()
                            .WithPostBody(new PlayerSetAchievementsRequest() { Achievements = achieve });

            return request;
        }


        /// <summary>
        /// On success, the only local change is setting the cached PremiumPlayer value to 0.
        /// </summary>
        public IServiceRequest<SetFTPResponse> SetPlayerToFTP()
        {
            var request = CreatePostServiceRequest<SetFTPRequest, SetFTPResponse>()
                            .WithPostBody(new SetFTPRequest() )
                            .WithSuccessHandler(r =>
                            {
                                this.player.PremiumPlayer = 0;
                            });

            return request;
        }
        
        /// <summary>
        /// Only the item cache is refreshed; the character's stamina fields are not touched here,
        /// and the request body carries no values.
        /// </summary>
        public IServiceRequest<ReplenishStaminaResponse> ReplenishStamina()
        {
            var request = CreatePostServiceRequest<ReplenishStaminaRequest, ReplenishStaminaResponse>()
                .WithPostBody(new ReplenishStaminaRequest() { })
                .WithSuccessHandler(r =>
                {
                    this._itemTxClient.UpdateUserCache(r.txOutput);
                });

            return request;
        }

        public IServiceRequest<ClaimDailyRewardResponse> ClaimDailyReward()
        {
            // characterType is read from activeCharacter when the request is built, not when it
            // completes, so switching characters afterwards does not change which character the
            // claim is for.
            var request = CreatePostServiceRequest<ClaimDailyRewardRequest, ClaimDailyRewardResponse>()
                .WithPostBody(new ClaimDailyRewardRequest() { characterType = this.activeCharacter.characterType })
                .WithSuccessHandler(resp =>
                {
                    // The character fields and the item cache are updated only on a Success
                    // result; any other result leaves local state as it was.
                    if (resp.result == ClaimDailyRewardResult.Success)
                    {
                        this.UpdateCharacter(resp.character);
                        this._itemTxClient.UpdateUserCache(resp.txOutput);
                    }
                });

            return request;
        }

        public IServiceRequest<RerollDailyRewardResponse> RerollDailyReward()
        {
            var request = CreatePostServiceRequest<RerollDailyRewardRequest, RerollDailyRewardResponse>()
                .WithPostBody(new RerollDailyRewardRequest() { characterType = this.activeCharacter.characterType })
                .WithSuccessHandler(resp =>
                {
                    // Follows the same rule as ClaimDailyReward, except that the item cache is
                    // updated before the character.
                    if (resp.result == RerollDailyRewardResult.Success)
                    {                        
                        this._itemTxClient.UpdateUserCache(resp.txOutput);
                        this.UpdateCharacter(resp.character);
                    }
                });

            return request;
        }

        /// <summary>
        /// The instance ids are sent as given, and local state changes only through the item cache
        /// update.
        /// </summary>
        public IServiceRequest<ClaimRewardItemsResponse> ClaimRewardItems(long[] itemInstanceIds)
        {
            var dto = new ClaimRewardItemsRequest()
            {
                itemInstanceIds = itemInstanceIds,
            };
            
            var request = CreatePostServiceRequest<ClaimRewardItemsRequest, ClaimRewardItemsResponse>()
                .WithPostBody(dto)
                .WithSuccessHandler(resp =>
                {
                    this._itemTxClient.UpdateUserCache(resp.txOutput);
                });

            return request;
        }

        public IServiceRequest<CarnRedeemProductKeyResponse> CarnRedeemProductKey(
            string prodKey
        )
        {
            // A GET request: the key replaces the {prodKey} token in the URI and is not sent in a
            // body.
            var request = CreateGetServiceRequest<CarnRedeemProductKeyRequest, CarnRedeemProductKeyResponse>()
                .WithUriToken("{prodKey}", prodKey)
                .WithSuccessHandler(resp =>
                {
                    this._itemTxClient.UpdateUserCache(resp.txOuput);
                });
            return request;
        }

        public IServiceRequest<ViewedCodexEntryResponse> ViewedCodexEntries(string[] entryNames)
        {
            var dto = new ViewedCodexEntryRequest()
            {
                entries = entryNames,
            };
            
            var request = CreatePostServiceRequest<ViewedCodexEntryRequest, ViewedCodexEntryResponse>()
                .WithPostBody(dto)
                .WithSuccessHandler((r) =>
                {
                    //Update the player codex, mark dialogs as READ
                    foreach (var entryName in entryNames)
                    {
                        // The names come from the argument, not from the response. Each name marks
                        // only the first codex entry with that name as Read, and a name with no
                        // entry (FindIndex returns -1) is skipped.
                        var entryIndex = System.Array.FindIndex(this.player.Codex, (c) => c.name == entryName);
                        if (entryIndex != -1)
                        {
                            this.player.Codex[entryIndex].state = CodexEntry.State.Read;
                        }
                    }
                });
            return request;
        }

        public IServiceRequest<EnterCampaignScreenResponse> EnterCampaignScreen(EnterCampaignScreenRequest req)
        {
            var request = CreatePostServiceRequest<EnterCampaignScreenRequest, EnterCampaignScreenResponse>()
                .WithPostBody(req)
                .WithSuccessHandler((resp) =>
                {
                    // Star reward changes apply only when newRewards is set. The transaction
                    // output can still be null in that case, so it is checked on its own.
                    if (resp.starRewards.newRewards)
                    {
                        if (resp.starRewards.txOuput != null)
                        {
                            this._itemTxClient.UpdateUserCache(resp.starRewards.txOuput);
                        }

                        // Every cached character of the reward's character type receives the
                        // claimed rewards, not only the active one.
                        foreach (var charForReward in this.player.characters.Where(x => x.characterType == resp.starRewards.characterType))
                        {
                            charForReward.starRewardsClaimed = resp.starRewards.claimedRewards;
                        }
                        
                        // New characters are appended to player.characters and written into the
                        // dictionary; an id already present there is overwritten rather than
                        // causing an error.
                        if (resp.starRewards.newCharacters.Length > 0)
                        {
                            var chars = this.player.characters.ToList();
                            foreach (var character in resp.starRewards.newCharacters)
                            {
                                chars.Add(character);
                                this._charactersById[character.id] = character;
                            }
                            this.player.characters = chars.ToArray();
                        }
                    }
                    
                    //Update the player codex, mark dialogs as UNLOCKED
                    if (resp.unlockCodex != null)
                    {
                        // The response's unlockCodex only decides whether this step runs, while
                        // the entries to unlock come from the request. Each name sets the first
                        // matching codex entry to Unlocked.
                        foreach (var entryName in req.unlockCodex.entries)
                        {
                            var entryIndex = System.Array.FindIndex(this.player.Codex, (c) => c.name == entryName);
                            if (entryIndex != -1)
                            {
                                this.player.Codex[entryIndex].state = CodexEntry.State.Unlocked;
                            }
                        }
                    }

                    // This quest update runs whether or not newRewards was set.
                    if (resp.starRewards.activeQuest != null)
                    {
                        this._questsClient.UpdateQuestCache(resp.starRewards.activeQuest);
                    }
                });
            return request;
        }

        public IServiceRequest<StartGameNewPlayerResponse> StartGameNewPlayer(StartGameNewPlayerRequest req)
        {
            // This and the migration and recovery requests below attach no handler and change no
            // local state. They only add the request factory's device identifier as the
            // X-Device-Unique-Identifier header.
            var request = CreatePostServiceRequest<StartGameNewPlayerRequest, StartGameNewPlayerResponse>()
                            .WithPostBody(req)
                            .WithHeader("X-Device-Unique-Identifier" , this.requestFactory.DeviceUniqueIdentifier);
            return request;
        }

	public IServiceRequest<PlayerMigrationResponse> MigratePlayer(PlayerMigrationRequest req)
        {
            var request = CreatePostServiceRequest<PlayerMigrationRequest, PlayerMigrationResponse>()
							.WithPostBody(req)
							.WithHeader("X-Device-Unique-Identifier" , this.requestFactory.DeviceUniqueIdentifier);
            return request;
        }

	public IServiceRequest<ScoresMigrationResponse> MigrateScores(ScoresMigrationRequest req)
        {
            var request = CreatePostServiceRequest<ScoresMigrationRequest, ScoresMigrationResponse>()
							.WithPostBody(req)
							.WithHeader("X-Device-Unique-Identifier" , this.requestFactory.DeviceUniqueIdentifier);
            return request;
        }

	public IServiceRequest<RecoverAccountResponse> RecoverPlayer(RecoverAccountRequest req)
        {
            var request = CreatePostServiceRequest<RecoverAccountRequest, RecoverAccountResponse>()
				            .WithPostBody(req)
				            .WithHeader("X-Device-Unique-Identifier" , this.requestFactory.DeviceUniqueIdentifier);
			return request;
        }

	public IServiceRequest<RecoverQueryResponse> RecoverPlayerQuery(RecoverQueryRequest req)
        {
            var request = CreatePostServiceRequest<RecoverQueryRequest, RecoverQueryResponse>()
							.WithPostBody(req)
							.WithHeader("X-Device-Unique-Identifier" , this.requestFactory.DeviceUniqueIdentifier);
            return request;
        }
    }
}
