/*
 * Keeps the client-side gifting state and batches the user's gift actions into one server call.
 * GiftingInfo builds gift and gift-card items from the client cache. EndpointEventCache gives each
 * queued command a sequential id and stores it in a dictionary. ExecutePendingCommands, called
 * directly or from Tick once the auto-execute limit elapses, splits the queue by command type into
 * arrays, empties the queue and sends one batch. On success, FilterOutSentItems removes the gifts
 * the response reports as handled from GiftItems, which LoadInfo would otherwise leave in place.
 */
using System.Collections.Generic;
using System.Linq;
using online.client.bootstrap;
using online.client.services.gifting;
using online.client.services.itemtx;
using online.common.services;
using online.common.services.gifting;

namespace TalviNia.Gifting
{
	public class GiftingController : IGiftingController
	{
		/// <summary>
		/// Built in the constructor. It supplies the cache that GiftingInfo reads and the requests
		/// this controller sends.
		/// </summary>
		private readonly IGiftingClient _client;
		private readonly EndpointEventCache _endpointEvents = new EndpointEventCache();

		/// <summary>
		/// Zero or less disables automatic execution in Tick.
		/// </summary>
		private readonly float _autoExecuteTimeLimit = 0.0f;
		/// <summary>
		/// Accumulates Tick deltas and is reset to zero after each automatic execution.
		/// </summary>
		private float _autoExecuteTimer;

		public GiftingController(RequestFactory requestFactory, ItemTxClient itemTxClient = null, float eventAutoExecuteTimer = 0.0f)
		{
			_client = new GiftingClient(requestFactory, itemTxClient);

			// For example, a value of 2.0 makes Tick flush the queue about every two seconds of
			// accumulated delta.
			_autoExecuteTimeLimit = eventAutoExecuteTimer;

			AllGiftInfo = new GiftingInfo(_client);
		}

		public IGiftingInfo AllGiftInfo { get; private set; }
		/// <summary>
		/// Exposes the live queue itself, so removing entries here changes what the next execute
		/// sends.
		/// </summary>
		public IDictionary<int, IGiftingCommand> PendingCommands { get { return _endpointEvents.CommandQueue; } }

		/// <summary>
		/// onFailure's return value is ignored, and the handler given to the request always returns
		/// false. LoadInfo runs before onUpdate, so the callback sees items already rebuilt from
		/// the fresh cache.
		/// </summary>
		public void Start(System.Action<IGiftingInfo> onUpdate, System.Func<IRequestInfo, int, string, bool> onFailure)
		{
			_client.StartSystem()
				.WithFailureHandler((failedRequest, reason, description) =>
				{
					if (onFailure != null)
					{
						onFailure(failedRequest, reason, description);
					}
					return false;
				})
				.WithSuccessHandler(resp =>
				{
					AllGiftInfo.LoadInfo();

					if (onUpdate != null)
					{
						onUpdate(AllGiftInfo);
					}
				})
				.Execute();
		}

		/// <summary>
		/// Unlike Refresh, this replaces AllGiftInfo with a new instance. All existing items and
		/// their Command marks are dropped before the reload.
		/// </summary>
		public void Start(StartGiftingSystemResponse resp)
		{
			_client.UpdateCache(resp);
			AllGiftInfo = new GiftingInfo(_client);
			AllGiftInfo.LoadInfo();
		}

		/// <summary>
		/// Keeps the existing items. LoadInfo only adds gifts that are new in the cache and clears
		/// Command on gifts that are already known.
		/// </summary>
		public void Refresh(RefreshGiftingSystemResponse resp)
		{
			_client.UpdateCache(resp);
			AllGiftInfo.LoadInfo();
		}

		/// <summary>
		/// Nothing is handled on failure. AllGiftInfo stays unchanged unless the request succeeds.
		/// </summary>
		public void Refresh()
		{
			_client.RefreshGiftingSystem()
				.WithSuccessHandler(resp => AllGiftInfo.LoadInfo())
				.Execute();
		}

		/// <summary>
		/// Returns -1 when gift is null. Otherwise it returns the id of the queued command.
		/// </summary>
		public int QueueCollectGift(IGiftItem gift)
		{
			return _endpointEvents.QueueCollectGift(gift);
		}

		/// <summary>
		/// Requires GiftBacks to be non-empty, because SelectedGiftBackIndex is -1 when it is
		/// empty. The gift-back is addressed to the original sender, taken from sender_user_id.
		/// </summary>
		public int QueueCollectAndGiftBack(IGiftItem gift, string message, string meta)
		{
			long sendGiftDefId = gift.GiftBacks[gift.SelectedGiftBackIndex];
			return _endpointEvents.QueueCollectAndGiftBack(gift.Gift.id, sendGiftDefId, gift.Gift.sender_user_id, false, message: message, meta: meta);
		}

		/// <summary>
		/// Returns -1 when the item is null or already has a pending command, so repeated calls for
		/// the same request queue it only once.
		/// </summary>
		public int QueueRespondToGiftRequest(IGiftItem giftRequest, string message, string meta)
		{
			return _endpointEvents.QueueRespondToGiftRequest(giftRequest, message, meta);
		}

		public int QueueSendGift(long giftDefId, long toUserId, bool isRequest, string message, string meta)
		{
			return _endpointEvents.QueueSendGift(giftDefId, toUserId, isRequest, message, meta);
		}

		public int QueueUseGiftCard(long toUserId, long giftCardId, string message, string meta)
		{
			return _endpointEvents.QueueUseGiftCard(toUserId, giftCardId, message, meta);
		}

		/// <summary>
		/// Like collect, this overwrites any Command already set on the gift rather than rejecting
		/// the new one.
		/// </summary>
		public int QueueIgnoreGift(IGiftItem gift)
		{
			return _endpointEvents.QueueIgnoreGift(gift);
		}

		/// <summary>
		/// Example: with a limit of 1.0 and deltas of 0.4, the timer reads 0.4, 0.8 and then 1.2,
		/// and the third call executes and resets it to 0.
		/// </summary>
		public void Tick(float delta)
		{
			_autoExecuteTimer += delta;
			// Requiring the limit to be positive keeps the default of 0 from flushing the queue on
			// every tick.
			if (_autoExecuteTimer >= _autoExecuteTimeLimit && _autoExecuteTimeLimit > 0)
			{
				ExecutePendingCommands();
				_autoExecuteTimer = 0;
			}
		}

		/// <summary>
		/// Removes the queue entry only. Any Command mark left on a gift item stays until the next
		/// LoadInfo.
		/// </summary>
		public void CancelCommand(int commandId)
		{
			_endpointEvents.CommandQueue.Remove(commandId);
        }

		/// <summary>
		/// The queue is read into arrays first because ClearPendingCommands empties it before the
		/// request is sent.
		/// </summary>
		public void ExecutePendingCommands()
		{
			// Skips the network call entirely when nothing is queued.
			if (_endpointEvents.IsEmpty()) return;

			// Distinct collapses duplicate instance ids, so queuing the same gift twice sends it
			// once.
			long[] giftInstanceIdsToCollect = _endpointEvents.CommandQueue.Values.OfType<CollectGiftCommand>().Select(g => g.GiftInstanceID).Distinct().ToArray();
			long[] giftInstanceIdsToIgnore = _endpointEvents.CommandQueue.Values.OfType<IgnoreGiftCommand>().Select(g => g.GiftInstanceID).Distinct().ToArray();
			long[] collectItemsForCollectAndGiftBack = _endpointEvents.CommandQueue.Values.OfType<CollectAndGiftBackCommand>().Select(g => g.CollectGiftInstanceID).Distinct().ToArray();
			// A collect-and-gift-back entry contributes in two places: its instance id to the
			// array above and a send entry here. Gift-backs are always sent with isRequest false.
			SendGiftDTO[] giftBacks = _endpointEvents.CommandQueue.Values.OfType<CollectAndGiftBackCommand>().Select(g => new SendGiftDTO
				{
					giftDef_id = g.SendGiftDefID,
					to_user_id = g.ToUserId,
					isRequest = false,
					message = g.Message,
					meta = g.Meta
                }).Distinct().ToArray();
			// Responding to a request sends its instance id here and a gift back to the requester
			// in sendGifts.
			long[] giftInstanceIdsToBeConvertedToRequest = _endpointEvents.CommandQueue.Values.OfType<RespondToGiftRequestCommand>().Select(g => g.GiftInstanceID).Distinct().ToArray();
			SendGiftDTO[] sendGifts = _endpointEvents.CommandQueue.Values.OfType<RespondToGiftRequestCommand>().Select(g => new SendGiftDTO
                {
					giftDef_id = g.GiftDefId,
					to_user_id = g.ToUserId,
					isRequest = false,
					message = g.Message,
					meta = g.Meta
                }).Distinct().ToArray();
            // Only SendGiftCommand entries keep their own IsRequest flag, so this array can hold
            // both plain gifts and new gift requests.
            SendGiftDTO[] newGiftRequests = _endpointEvents.CommandQueue.Values.OfType<SendGiftCommand>().Select(g => new SendGiftDTO
				{
					giftDef_id = g.GiftDefId,
					to_user_id = g.ToUserId,
					isRequest = g.IsRequest,
					message = g.Message,
					meta = g.Meta
				}).Distinct()
					.ToArray();

			// Each queued gift-card use becomes one DTO carrying the recipient, the card and the
			// text fields.
			SendGiftCardDTO[] newGiftCardsToSend = _endpointEvents.CommandQueue.Values.OfType<SendGiftCardCommand>().Select(g => new SendGiftCardDTO
			{
				user_id = g.ToUserId,
				giftCard_id = g.GiftCardId,
				message = g.Message,
				meta = g.Meta
			}).Distinct()
					.ToArray();

			// Clearing also restarts command ids at 0. An id returned before this call should not
			// be passed to CancelCommand afterwards, because the number may belong to a newer
			// command.
			ClearPendingCommands();
			// The argument order must match SendCollectIgnoreBatch's parameters. The ignore ids
			// are passed to the success handler as well, because that response carries only
			// per-position results.
			_client.SendCollectIgnoreBatch(giftInstanceIdsToIgnore, newGiftRequests, newGiftCardsToSend, giftInstanceIdsToCollect, 
				collectItemsForCollectAndGiftBack, giftBacks, giftInstanceIdsToBeConvertedToRequest, sendGifts)
				.WithSuccessHandler(resp => FilterOutSentItems(resp, giftInstanceIdsToIgnore))
				.WithFailureHandler((failedRequest, reason, description) => false)
				.Execute();
		}

		public void ClearPendingCommands()
		{
			_endpointEvents.Clear();
		}

		/// <summary>
		/// Removal uses only what the response reports. Gifts that fail stay in GiftItems with
		/// their Command set until the next LoadInfo clears it.
		/// </summary>
		private void FilterOutSentItems(SendCollectIgnoreResponse resp, long[] giftInstanceIdsToIgnore)
		{
			// remove in a very optimistic way
			if (resp.ignoreGiftResponse != null && giftInstanceIdsToIgnore.Length > 0)
			{
				// This assumes results[i] belongs to giftInstanceIdsToIgnore[i], so both arrays
				// must keep the same order. For example, if the results are Success then a failure
				// for ids 7 and 9, only 7 is removed.
				GiftResult[] results = resp.ignoreGiftResponse.results;
				for (int i = 0; i < results.Length; i++)
				{
					if (results[i] == GiftResult.Success)
					{
						AllGiftInfo.GiftItems.Remove(giftInstanceIdsToIgnore[i]);
					}
				}
			}

			// For the collect and consumed-request sections, the response carries the instance ids
			// directly, so each id listed is removed.
			if (resp.collectGiftResponse != null && resp.collectGiftResponse.collectedGiftInstances != null)
			{
                long[] results = resp.collectGiftResponse.collectedGiftInstances;
				for (int i = 0; i < results.Length; i++)
				{
					AllGiftInfo.GiftItems.Remove(results[i]);
				}
            }

			// Each nested object is checked for null in turn because any level may be missing from
			// the response.
			if (resp.collectAndGiftBackResponse != null && resp.collectAndGiftBackResponse.collectionResponse != null && resp.collectAndGiftBackResponse.collectionResponse.collectedGiftInstances != null)
			{
                long[] results = resp.collectAndGiftBackResponse.collectionResponse.collectedGiftInstances;
                for (int i = 0; i < results.Length; i++)
                {
                    AllGiftInfo.GiftItems.Remove(results[i]);
                }
            }
            // Gift requests answered through RespondToGiftRequestCommand are reported here.
            if (resp.consumedGiftRequests != null && resp.consumedGiftRequests.collectedGiftInstances != null)
            {
                long[] results = resp.consumedGiftRequests.collectedGiftInstances;
                for (int i = 0; i < results.Length; i++)
                {
                    AllGiftInfo.GiftItems.Remove(results[i]);
                }
            }
		}

		/// <summary>
		/// Each command class below is an immutable record of one queued action. Its Id is the key
		/// the command has in CommandQueue.
		/// </summary>
		public class CollectGiftCommand : IGiftingCommand
		{
			public CollectGiftCommand(int id, long giftInstanceId)
			{
				Id = id;
				GiftInstanceID = giftInstanceId;
			}

			public int Id { get; private set; }
			public long GiftInstanceID { get; private set; }
		}

		public class CollectAndGiftBackCommand : IGiftingCommand
		{
			public CollectAndGiftBackCommand(int id, long collectGiftInstanceId, long toUserId, long sendGiftDefId, string message, string meta)
			{
				Id = id;
				CollectGiftInstanceID = collectGiftInstanceId;
				ToUserId = toUserId;
				SendGiftDefID = sendGiftDefId;
				Message = message;
				Meta = meta;
			}

			public int Id { get; private set; }
			public long CollectGiftInstanceID { get; private set; }
			public long ToUserId { get; private set; }
			public long SendGiftDefID { get; private set; }
			public string Message { get; private set; }
			public string Meta { get; private set; }

		}

		public class RespondToGiftRequestCommand : IGiftingCommand
		{
			public RespondToGiftRequestCommand(int id, long giftInstanceId, long giftDefId, long toUserId, string message, string meta)
			{
				Id = id;
				GiftInstanceID = giftInstanceId;
				GiftDefId = giftDefId;
				ToUserId = toUserId;
                Message = message;
                Meta = meta;
            }

			public int Id { get; private set; }
			public long GiftInstanceID { get; private set; }
			public long GiftDefId { get; private set; }
			public long ToUserId { get; private set; }
            public string Message { get; private set; }
            public string Meta { get; private set; }

        }

		public class IgnoreGiftCommand : IGiftingCommand
		{
			public IgnoreGiftCommand(int id, long giftInstanceId)
			{
				Id = id;
				GiftInstanceID = giftInstanceId;
			}

			public int Id { get; private set; }
			public long GiftInstanceID { get; private set; }
		}

		public class SendGiftCommand : IGiftingCommand
		{
			public SendGiftCommand(int id, long giftDefId, long toUserId, bool isRequest, string message, string meta)
			{
				Id = id;
				GiftDefId = giftDefId;
				ToUserId = toUserId;
				IsRequest = isRequest;
				Message = message;
				Meta = meta;
			}

			public int Id { get; private set; }
			public long GiftDefId { get; private set; }
			public long ToUserId { get; private set; }
			public bool IsRequest { get; private set; }
			public string Message { get; private set; }
			public string Meta { get; private set; }
		}

		public class SendGiftCardCommand : IGiftingCommand
		{
			public SendGiftCardCommand(int id, long toUserId, long giftCardId, string message, string meta)
			{
				Id = id;
				GiftCardId = giftCardId;
				ToUserId = toUserId;
				Message = message;
				Meta = meta;
			}

			public int Id { get; private set; }
			public long ToUserId { get; private set; }
			public long GiftCardId { get; private set; }
			public string Message { get; private set; }
			public string Meta { get; private set; }
		}

		/// <summary>
		/// Turns the client cache into display items keyed by gift instance id and gift card id.
		/// </summary>
		public class GiftingInfo : IGiftingInfo
		{
			private readonly IGiftingClient _client;

			public GiftingInfo(IGiftingClient client)
			{
				_client = client;

				// The definition and tag dictionaries are taken from the cache once, when this
				// object is constructed.
				GiftDefTagsByGiftDefId = _client.Cache.giftDefTagsByGiftDefId;
				GiftDefs = _client.Cache.giftDefs;
				GiftItems = new Dictionary<long, IGiftItem>();
				GiftCardItems = new Dictionary<long, IGiftCardItem>();
			}

			public IDictionary<long, List<GiftDefTagDTO>> GiftDefTagsByGiftDefId { get; private set; }
			public IDictionary<long, GiftDefDTO> GiftDefs { get; private set; }
			public IDictionary<long, IGiftItem> GiftItems { get; private set; }
			public IDictionary<long, IGiftCardItem> GiftCardItems { get; private set; }

			/// <summary>
			/// New entries are added but none are removed here. A known entry has its Command reset
			/// to null, so after a reload every existing item counts as having no pending action.
			/// </summary>
			public void LoadInfo()
			{
				var allGifts = _client.Cache.giftInstances.Values;
				var allGiftCards = _client.Cache.giftCards.Values;
				var senders = _client.Cache.giftSenders;
				var defs = _client.Cache.giftDefs;
				var giftBackDefIds = _client.Cache.giftBacks;
				foreach (var gift in allGifts)
				{
					if (!GiftItems.ContainsKey(gift.id))
					{
						var giftItem = BuildGiftItem(gift, senders, defs, giftBackDefIds);
						// When the gift's definition is missing, the item is skipped. The gift is
						// checked again on the next LoadInfo.
						if(giftItem != null) GiftItems[gift.id] = giftItem;
                    }
					else
					{
						GiftItems[gift.id].Command = null;
                    }
				}

				foreach (var giftCardDTO in allGiftCards)
				{
					if (!GiftCardItems.ContainsKey(giftCardDTO.id))
					{
						var giftItem = BuildGiftCardItem(giftCardDTO, defs);
						if (giftItem != null) GiftCardItems[giftCardDTO.id] = giftItem;
					}
					else
					{
						GiftCardItems[giftCardDTO.id].Command = null;
					}
				}
			}

			/// <summary>
			/// Returns null only when the gift definition is missing. A missing sender is allowed
			/// and gives a null Sender.
			/// </summary>
			private IGiftItem BuildGiftItem(GiftInstanceDTO gift, IDictionary<string, UserInfo> senders, IDictionary<long, GiftDefDTO> giftDefs, IDictionary<long, List<long>> giftBacks)
			{
				// The sender lookup uses the user id converted to a string, because giftSenders
				// has string keys.
				string senderId = gift.sender_user_id.ToString();
				UserInfo userInfo;
				senders.TryGetValue(senderId, out userInfo); // userInfo can be null

				GiftDefDTO giftDef;
				if (!giftDefs.TryGetValue(gift.giftDef_id, out giftDef))
				{
					return null; // if the giftDef is null, skip adding the gift item. This gift will not be able to show as it doesn't have a proper image, name, description.
				}
				List<long> giftbackDefIds;
				// A definition with no gift-back entry gets an empty list, so GiftItem sets its
				// selected index to -1.
				if (!giftBacks.TryGetValue(gift.giftDef_id, out giftbackDefIds))
				{
					giftbackDefIds = new List<long>();
				}
				return new GiftItem(gift, giftDef, userInfo, giftbackDefIds);
			}

			/// <summary>
			/// Returns null when the card's gift definition is not in the cache, and LoadInfo then
			/// skips the card.
			/// </summary>
			private IGiftCardItem BuildGiftCardItem(GiftCardDTO giftCardDTO, IDictionary<long, GiftDefDTO> giftDefs)
			{
				long giftDefId = giftCardDTO.giftDef_id;

				GiftDefDTO giftDef;
				if (!giftDefs.TryGetValue(giftDefId, out giftDef))
				{
					return null; // if the giftDef is null, skip adding the gift item. This gift will not be able to show as it doesn't have a proper image, name, description.
				}
				return new GiftCardItem(giftCardDTO, giftDef);
			}
		}

		/// <summary>
		/// Assigns ids and stores pending commands. The gift-based queue methods also set the
		/// item's Command so the UI can show that an action is pending.
		/// </summary>
		public class EndpointEventCache
		{
			/// <summary>
			/// Next command id. It starts at 0, increases by one per queued command and resets on
			/// Clear.
			/// </summary>
			private int _idSquence;

            public EndpointEventCache()
			{
				CommandQueue = new Dictionary<int, IGiftingCommand>();
			}

			public IDictionary<int, IGiftingCommand> CommandQueue { get; private set; }

			public void Clear()
			{
				CommandQueue.Clear();
				_idSquence = 0;
			}

			public bool IsEmpty()
			{
				return CommandQueue.Count <= 0;
			}

			/// <summary>
			/// Returns -1 when the item is null and does not use up an id in that case.
			/// </summary>
			public int QueueIgnoreGift(IGiftItem giftToIgnore)
			{
				if (giftToIgnore != null)
				{
					int commandId = _idSquence;
					var cmd = new IgnoreGiftCommand(commandId, giftToIgnore.Gift.id);
					// The command is attached to the item before it is stored, so the item and the
					// queue refer to the same command object.
					giftToIgnore.Command = cmd;
					CommandQueue[commandId] = cmd;
					_idSquence++;
					return commandId;
				}
				return -1;
			}

			public int QueueSendGift(long giftDefId, long toUserId, bool isRequest, string message, string meta)
			{
				int commandId = _idSquence;
				var cmd = new SendGiftCommand(commandId, giftDefId, toUserId, isRequest, message, meta);
				_idSquence++;
				CommandQueue[commandId] = cmd;

				return commandId;
			}

			/// <summary>
			/// The parameter order is the recipient first and then the card, which matches
			/// SendGiftCardCommand's constructor.
			/// </summary>
			public int QueueUseGiftCard(long toUserId, long giftCardId, string message, string meta)
			{
				int commandId = _idSquence;
				var cmd = new SendGiftCardCommand(commandId, toUserId, giftCardId, message, meta);
				_idSquence++;
				CommandQueue[commandId] = cmd;

				return commandId;
			}

			public int QueueCollectGift(IGiftItem gift)
			{
				if (gift != null)
				{
					int commandId = _idSquence;
					// Passing _idSquence gives the same value as commandId, because the counter is
					// only increased after the command is stored.
					var cmd = new CollectGiftCommand(_idSquence, gift.Gift.id);
					gift.Command = cmd;
					CommandQueue[commandId] = cmd;
					_idSquence++;
					return commandId;
				}
				return -1;
			}

			/// <summary>
			/// isRequest is not passed on to the command. This method does not attach the command
			/// to a gift item, so that item's Command stays unchanged.
			/// </summary>
			public int QueueCollectAndGiftBack(long giftInstanceId, long sendGiftDefId, long toUserId, bool isRequest, string message, string meta)
			{
				int commandId = _idSquence;
				var cmd = new CollectAndGiftBackCommand(commandId , giftInstanceId, toUserId, sendGiftDefId, message, meta);
				_idSquence++;
				CommandQueue[commandId] = cmd;
				return commandId;
			}

            public int QueueRespondToGiftRequest(IGiftItem giftReq, string message, string meta)
			{
				// A non-null Command blocks a second response. LoadInfo, or a new GiftingInfo
				// after Start with a response, resets the mark.
				if (giftReq != null && giftReq.Command == null)
				{
					int commandId = _idSquence;
					// The reply goes to the request's sender and uses the requested gift
					// definition.
					var cmd = new RespondToGiftRequestCommand(commandId, giftReq.Gift.id, giftReq.Gift.giftDef_id, giftReq.Gift.sender_user_id, message, meta);
					_idSquence++;
					giftReq.Command = cmd;
					CommandQueue[commandId] = cmd;
					return commandId;
				}
                return -1;
            }
        }
    }
}
