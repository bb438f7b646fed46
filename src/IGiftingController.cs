/*
 * Gifting control surface. Start and Refresh load state, either from a given response or with no
 * argument. Each Queue method returns an int, the same type as the PendingCommands keys and the
 * CancelCommand argument. ExecutePendingCommands runs pending commands, ClearPendingCommands drops
 * them, and Tick takes a float time delta.
 */
using System;
using System.Collections.Generic;
using online.client.bootstrap;
using online.common.services.gifting;

public interface IGiftingController {
	IGiftingInfo AllGiftInfo { get; }

	IDictionary<
		int, 
		IGiftingCommand
	> PendingCommands { get; }
	void Start(Action<IGiftingInfo> onUpdate, Func<IRequestInfo, int, string, bool> onFailure);
	void Start(StartGiftingSystemResponse resp);
	void Refresh(RefreshGiftingSystemResponse resp);
	void Refresh();
	int QueueCollectGift(IGiftItem gift);
	int QueueCollectAndGiftBack(IGiftItem gift, string message, string meta);
	int QueueRespondToGiftRequest(IGiftItem giftRequest, string message, string meta);
	int QueueSendGift(long giftDefId, long toUserId, bool isRequest, string message, string meta);
	int QueueIgnoreGift(IGiftItem gift);
	int QueueUseGiftCard(long toUserId, long giftCardId, string message, string meta);
	void Tick(float delta);
	void ExecutePendingCommands();
	void ClearPendingCommands();
	void CancelCommand(int id);
}
