// Part of the stand-in for the game's server: friends, gifts, leaderboards, the store and keys.
using System;
using System.Collections.Generic;
using System.Linq;
using carnage.common.services.players;
using GameConst;
using online.common.services;
using online.common.services.cms.imagelib;
using online.common.services.gifting;
using online.common.services.iap;
using online.common.services.invitation;
using online.common.services.leaderboards;
using online.common.services.productkey;
using online.common.services.relation;
using online.common.services.social;
using Rules;
using TalviNia.Store;

namespace Server
{
    /// <summary>
    /// The social and store routes. Relations go from one user to another; an accepted friend
    /// invitation makes both users friends. The one kind of gift is a unit of the social currency
    /// (blood ore), sent to another user and given when collected. Leaderboards keep each user's
    /// best score per map. A store catalog holds the priced wargear tagged with the catalog's name,
    /// bought with the game's currencies, or with real money in the in-app purchase catalog. A
    /// reported platform friend is known by the identity linked to a user, no product key is valid,
    /// no store receipt verifies, and the image library holds no images (they are art).
    /// </summary>
    public partial class GameServer
    {
        readonly List<RelationDTO> relations = new List<RelationDTO>();
        readonly List<InvitationDTO> invitations = new List<InvitationDTO>();
        readonly Dictionary<string, Dictionary<long, LeaderboardEntry>> boards = new Dictionary<string, Dictionary<long, LeaderboardEntry>>();

        void AddSocialRoutes()
        {
            On<ReportFriendsRequest>((call, req) => new UserInfoByExternalIdentityResponse
            {
                externalIdentities = accounts.Values.SelectMany(x => x.Identities())
                    .Where(x => (req.friends ?? new ExternalIdentityLookup[0]).Any(f => f.provider == x.provider && f.id == x.id)).ToArray()
            });
            On<RelationAddRequest>(AddRelation);
            On<RelationRemoveRequest>(RemoveRelation);
            On<RelationGetAllTypeRequest>((call, req) => new RelationGetAllTypeResponse { relations = Relations(call.user, req.relationType_id) });
            On<InvitationGetRequest>((call, req) => new InvitationGetResponse { invites = Invitations(call.user) });
            On<InvitationSendRequest>(SendInvitation);
            On<InvitationCancelRequest>((call, req) =>
            {
                InvitationSetStatusResponse resp = SetInvitation(call.user, req.id, InvitationStatus.Cancelled);
                return new InvitationCancelResponse { status = resp.status, invitation = resp.invitation };
            });
            On<InvitationSetStatusRequest>((call, req) => SetInvitation(call.user, req.id, req.status));
            On<StartGiftingSystemRequest>((call, req) => Gifting(call.user));
            On<RefreshGiftingSystemRequest>((call, req) => Gifting(call.user));
            On<SendCollectIgnoreRequest>((call, req) => new SendCollectIgnoreResponse
            {
                ignoreGiftResponse = new IgnoreGiftResponse { results = IgnoreGifts(call.user, req.giftInstancesToIgnore) },
                sendGiftResponse = SendGifts(call.user, req.sendGifts, req.sendGiftCards),
                collectGiftResponse = CollectGifts(call.user, req.giftInstancesToCollect),
                collectAndGiftBackResponse = new CollectAndGiftBackResponse
                {
                    collectionResponse = CollectGifts(call.user, req.giftInstancesToCollectAndSendBack),
                    sendResponse = SendGifts(call.user, req.giftsToSendBack, null)
                },
                consumedGiftRequests = ConsumeGiftRequests(call.user, req.giftRequestIdsToConsume, req.giftRequestReplies)
            });
            On<LeaderboardsByMapRequest>((call, req) => Leaderboard(call.user, req));
            On<GetImageRequest>((call, req) => new GetImageResponse());
            On<VerifyPurchaseRequest>((call, req) => VerifyPurchases(call.user, req.requests));
            On<VerifyVCPurchaseRequest>(VerifyVCPurchases);
        }

        UserInfo Info(long userId)
        {
            return accounts[userId].Info();
        }

        #region Relations and invitations

        /// <summary>
        /// The user's relations (of one type, when given), with the users as they are now.
        /// </summary>
        RelationDTO[] Relations(Account user, long? relationType)
        {
            return relations.Where(x => x.src_user.id == user.id.ToString() && (relationType == null || x.relationType_id == relationType))
                .Select(x => new RelationDTO { id = x.id, relationType_id = x.relationType_id, src_user = user.Info(), dest_user = Info(long.Parse(x.dest_user.id)) }).ToArray();
        }

        RelationDTO Relate(long srcUserId, long destUserId, long relationType)
        {
            RelationDTO relation = new RelationDTO { id = NextId(), relationType_id = relationType, src_user = Info(srcUserId), dest_user = Info(destUserId) };
            relations.Add(relation);
            return relation;
        }

        bool Related(long srcUserId, long destUserId, long relationType)
        {
            return relations.Any(x => x.src_user.id == srcUserId.ToString() && x.dest_user.id == destUserId.ToString() && x.relationType_id == relationType);
        }

        object AddRelation(Call call, RelationAddRequest req)
        {
            if (FindUser(req.dest_user_id) == null || req.dest_user_id == call.user.id)
            {
                return new RelationAddResponse { status = RelationResponseStatus.Failure };
            }
            if (Related(call.user.id, req.dest_user_id, req.relationType_id))
            {
                return new RelationAddResponse { status = RelationResponseStatus.Failure_AlreadyExists };
            }
            return new RelationAddResponse { status = RelationResponseStatus.Success, relation = Relate(call.user.id, req.dest_user_id, req.relationType_id) };
        }

        /// <summary>
        /// Removes one of the user's relations; ending a friendship ends it for both users.
        /// </summary>
        object RemoveRelation(Call call, RelationRemoveRequest req)
        {
            RelationDTO relation = relations.FirstOrDefault(x => x.id == req.id && x.src_user.id == call.user.id.ToString());
            if (relation == null)
            {
                return new RelationRemoveResponse { status = RelationResponseStatus.Failure_AccessDenied };
            }
            relations.Remove(relation);
            if (relation.relationType_id == (long)RelationBuiltinTypes.Friend)
            {
                relations.RemoveAll(x => x.src_user.id == relation.dest_user.id && x.dest_user.id == relation.src_user.id && x.relationType_id == relation.relationType_id);
            }
            return new RelationRemoveResponse { status = RelationResponseStatus.Success, deletedRelation = relation };
        }

        /// <summary>
        /// The invitations the user sent or got, with the users as they are now.
        /// </summary>
        InvitationDTO[] Invitations(Account user)
        {
            string id = user.id.ToString();
            return invitations.Where(x => x.src_user.id == id || x.dest_user.id == id).Select(Fresh).ToArray();
        }

        InvitationDTO Fresh(InvitationDTO invitation)
        {
            invitation.src_user = Info(long.Parse(invitation.src_user.id));
            invitation.dest_user = Info(long.Parse(invitation.dest_user.id));
            return invitation;
        }

        object SendInvitation(Call call, InvitationSendRequest req)
        {
            Account user = call.user;
            if (FindUser(req.dest_user_id) == null || req.dest_user_id == user.id)
            {
                return new InvitationSendResponse { status = InvitationResponseStatus.Failure };
            }
            if (Related(user.id, req.dest_user_id, req.invitationType_id) || invitations.Any(x => x.status == InvitationStatus.Pending && x.invitationType_id == req.invitationType_id
                && ((x.src_user.id == user.id.ToString() && x.dest_user.id == req.dest_user_id.ToString()) || (x.dest_user.id == user.id.ToString() && x.src_user.id == req.dest_user_id.ToString()))))
            {
                return new InvitationSendResponse { status = InvitationResponseStatus.Failure_AlreadyExists };
            }
            InvitationDTO invitation = new InvitationDTO { id = NextId(), invitationType_id = req.invitationType_id, src_user = user.Info(), dest_user = Info(req.dest_user_id), status = InvitationStatus.Pending };
            invitations.Add(invitation);
            return new InvitationSendResponse { status = InvitationResponseStatus.Success, invitation = invitation };
        }

        /// <summary>
        /// The sender cancels a pending invitation, the invited user accepts or rejects it; an
        /// accepted invitation makes the relation of its type both ways.
        /// </summary>
        InvitationSetStatusResponse SetInvitation(Account user, long id, InvitationStatus status)
        {
            InvitationDTO invitation = invitations.FirstOrDefault(x => x.id == id);
            bool allowed = invitation != null && (status == InvitationStatus.Cancelled ? invitation.src_user.id : invitation.dest_user.id) == user.id.ToString()
                && (status == InvitationStatus.Cancelled || status == InvitationStatus.Accepted || status == InvitationStatus.Rejected);
            if (!allowed || invitation.status != InvitationStatus.Pending)
            {
                return new InvitationSetStatusResponse { status = allowed ? InvitationResponseStatus.Failure_NotPending : InvitationResponseStatus.Failure, invitation = invitation == null ? null : Fresh(invitation) };
            }
            invitation.status = status;
            if (status == InvitationStatus.Accepted)
            {
                long src = long.Parse(invitation.src_user.id);
                Relate(src, user.id, invitation.invitationType_id);
                Relate(user.id, src, invitation.invitationType_id);
            }
            return new InvitationSetStatusResponse { status = InvitationResponseStatus.Success, invitation = Fresh(invitation) };
        }

        #endregion

        #region Gifting

        static long GiftDefId
        {
            get { return CarnTxUtil.GetCurrencyDBID(Currency.Social); }
        }

        StartGiftingSystemResponse Gifting(Account user)
        {
            return new StartGiftingSystemResponse
            {
                giftDefs = new[] { new GiftDefDTO { id = GiftDefId } },
                giftDefTags = new GiftDefTagDTO[0],
                giftBacks = new Dictionary<long, List<long>> { { GiftDefId, new List<long> { GiftDefId } } },
                giftInstances = user.gifts.ToArray(),
                giftCards = new GiftCardDTO[0],
                giftSenders = user.gifts.Select(x => x.sender_user_id).Distinct().Select(Info).ToArray(),
                nextSendAllowed = DateTime.UtcNow
            };
        }

        GiftResult[] IgnoreGifts(Account user, long[] ids)
        {
            return (ids ?? new long[0]).Select(id => user.gifts.RemoveAll(x => x.id == id) > 0 ? GiftResult.Success : GiftResult.Failed_GiftIgnore).ToArray();
        }

        /// <summary>
        /// Each gift goes to another user; there are no gift cards to send.
        /// </summary>
        SendGiftResponse SendGifts(Account user, SendGiftDTO[] gifts, SendGiftCardDTO[] giftCards)
        {
            List<GiftResultDTO> results = new List<GiftResultDTO>();
            foreach (SendGiftDTO gift in gifts ?? new SendGiftDTO[0])
            {
                Account to = FindUser(gift.to_user_id);
                GiftResult result = gift.giftDef_id != GiftDefId ? GiftResult.Failed_InvalidGiftDef
                    : to == null ? GiftResult.Failed_SendToInvalidUser
                    : to == user ? GiftResult.Failed_SendToSelf
                    : GiftResult.Success;
                if (result == GiftResult.Success)
                {
                    to.gifts.Add(new GiftInstanceDTO { id = NextId(), giftDef_id = gift.giftDef_id, sender_user_id = user.id, isRequest = gift.isRequest, message = gift.message, meta = gift.meta });
                }
                results.Add(new GiftResultDTO { result = result });
            }
            return new SendGiftResponse
            {
                giftResults = results.ToArray(),
                giftCardResults = (giftCards ?? new SendGiftCardDTO[0]).Select(x => new GiftResultDTO { result = GiftResult.Failed_SendGiftCardNoneLeft }).ToArray()
            };
        }

        /// <summary>
        /// Takes the gifts (not requests) and gives a unit of the gift's currency for each.
        /// </summary>
        CollectGiftResponse CollectGifts(Account user, long[] ids)
        {
            Tx tx = NewTx(user);
            List<long> collected = new List<long>();
            foreach (GiftInstanceDTO gift in user.gifts.Where(x => !x.isRequest && (ids ?? new long[0]).Contains(x.id)).ToList())
            {
                user.gifts.Remove(gift);
                tx.Add(gift.giftDef_id, 1, CarnTxUtil.GetPlayerResourceSlotId());
                collected.Add(gift.id);
            }
            return new CollectGiftResponse { collectedGiftInstances = collected.ToArray(), txOutput = tx.Outputs() };
        }

        /// <summary>
        /// Answers gift requests: each request goes, and each reply is sent as a gift.
        /// </summary>
        CollectGiftResponse ConsumeGiftRequests(Account user, long[] ids, SendGiftDTO[] replies)
        {
            long[] consumed = user.gifts.Where(x => x.isRequest && (ids ?? new long[0]).Contains(x.id)).Select(x => x.id).ToArray();
            user.gifts.RemoveAll(x => consumed.Contains(x.id));
            SendGifts(user, replies, null);
            return new CollectGiftResponse { collectedGiftInstances = consumed, txOutput = NewTx(user).Outputs() };
        }

        #endregion

        #region Leaderboards

        /// <summary>
        /// The map's board: the asked users' entries with the user's own (a friends' board), or
        /// the entries around the user's own (nearMe), from startRank, at most limit of them (0:
        /// all), worst first, as the game's boards read them from the end.
        /// </summary>
        LeaderboardsByMapResponse Leaderboard(Account user, LeaderboardsByMapRequest req)
        {
            Dictionary<long, LeaderboardEntry> board;
            boards.TryGetValue(req.map ?? string.Empty, out board);
            List<KeyValuePair<long, LeaderboardEntry>> ranked = (board ?? new Dictionary<long, LeaderboardEntry>()).OrderByDescending(x => x.Value.statValue).ToList();
            int limit = req.limit > 0 ? req.limit : ranked.Count;
            int start = req.nearMe ? Math.Max(0, ranked.FindIndex(x => x.Key == user.id) - limit / 2) : Math.Max(0, req.startRank);
            IEnumerable<int> places = Enumerable.Range(0, ranked.Count);
            if (req.userIds != null)
            {
                places = places.Where(i => ranked[i].Key == user.id || req.userIds.Contains(ranked[i].Key.ToString()));
            }
            return new LeaderboardsByMapResponse
            {
                map = req.map,
                leaderboards = new[]
                {
                    new LeaderboardDTO
                    {
                        matchType = req.matchType,
                        entries = places.Skip(start).Take(limit).Select(i => new LeaderboardEntry
                        {
                            userInfo = Info(ranked[i].Key),
                            rank = i + 1,
                            statValue = ranked[i].Value.statValue,
                            reportInfo = new LeaderboardEntry.ReportInfo
                            {
                                meta = (ranked[i].Value.reportInfo.meta ?? new Dictionary<string, string>())
                                    .Where(x => req.reportMetaKeys == null || req.reportMetaKeys.Contains(x.Key)).ToDictionary(x => x.Key, x => x.Value)
                            }
                        }).Reverse().ToArray()
                    }
                }
            };
        }

        #endregion

        #region Store and product keys

        static RedeemProductKeyResponse RedeemProductKey()
        {
            return new RedeemProductKeyResponse { result = RedeemProductKeyResponse.Result.Failure_KeyUnknown, productKeyRedemptions = new ProductKeyRedemption[0] };
        }

        /// <summary>
        /// The catalog of in-app purchases, whose items are sold for real money.
        /// </summary>
        const string RealMoneyCatalog = "iap";

        /// <summary>
        /// The asked catalogs: the wargear with a price tagged with each catalog's name, each given
        /// by the item transaction of its id, at its price for the player's level. An item of the
        /// in-app purchase catalog is sold for real money through the platform's store, by its sku
        /// (its name; the data holds no real-money price, so it carries its game price too); the
        /// others have no sku and are bought for the game's currency.
        /// </summary>
        static StartIapSystemResponse StartIap(StartIapSystemRequest req, int level)
        {
            List<Wargear> wargear = RulesManager.instance.GetAllOfType<Wargear>();
            PurchaseCatalog[] catalogs = (req == null || req.catalogNames == null ? new string[0] : req.catalogNames).Select(name => new PurchaseCatalog
            {
                name = name,
                purchaseItems = wargear.Where(x => x.tags.Contains(name) && StorePrice(x, 1).HasValue)
                    .Select(x => new PurchaseItem { name = x.name, sku = name == RealMoneyCatalog ? x.name : null, catalogName = name, itemTx_id = x.id, quantity = 1, cmsImageName = x.icon.path, PurchasePrice = ListPrice(x, level) }).ToList()
            }).ToArray();
            return new StartIapSystemResponse { catalogs = catalogs, purchaseItems = catalogs.SelectMany(x => x.purchaseItems).ToArray() };
        }

        static PurchasePriceDTO ListPrice(Wargear wargear, int level)
        {
            Price price = StorePrice(wargear, level).Value;
            return new PurchasePriceDTO { Sku = wargear.name, Price = price.Amount, Currency = price.Currency.ToString() };
        }

        /// <summary>
        /// No store receipt verifies: every purchase is refused.
        /// </summary>
        VerifyPurchaseResponse VerifyPurchases(Account user, PurchaseRequest[] requests)
        {
            return new VerifyPurchaseResponse
            {
                results = (requests ?? new PurchaseRequest[0]).Select(x => new PurchaseResult { result = "INVALID_RECEIPT", productId = x.productId, itemTxOutput = NewTx(user).Outputs() }).ToArray()
            };
        }

        /// <summary>
        /// Buys catalog items (named by their name) with the game's currency.
        /// </summary>
        object VerifyVCPurchases(Call call, VerifyVCPurchaseRequest req)
        {
            List<VCVerifyPurchaseResult> results = new List<VCVerifyPurchaseResult>();
            foreach (VCPurchaseRequest request in req.requests ?? new VCPurchaseRequest[0])
            {
                Wargear wargear = RulesManager.instance.GetByName<Wargear>(request.productId, false);
                PurchaseItem item = wargear == null ? null : StartIap(new StartIapSystemRequest { catalogNames = wargear.tags.ToArray() }, call.user.Active.level).purchaseItems.FirstOrDefault(x => x.name == wargear.name);
                Tx tx = item == null ? NewTx(call.user) : RunTx(call.user, item.itemTx_id);
                tx.refused |= item == null;
                results.Add(new VCVerifyPurchaseResult { result = tx.refused ? "ITEMTX_FAILED" : "SUCCESS", itemTxOutput = tx.Outputs(), PurchaseItemTxDTO = item });
            }
            return new VerifyVCPurchaseResponse { results = results.ToArray() };
        }

        #endregion
    }
}
