namespace TalviNia.Gifting
{
	/// <summary>
	/// Entry points the mailbox UI calls to start processing gifts.
	/// </summary>
	public interface IGiftMailboxScreen
	{
		// Workflow functions that initiate a gift processing sequence from the mailbox
		void QueueCollectGift(IGiftItem gift);
		/// <summary>
		/// Takes a batch of gifts at once, where the Queue methods take one gift each.
		/// </summary>
		void CollectGifts(IGiftItem[] gifts);
		void QueueCollectAndGiftBack(IGiftItem gift);
		void QueueRespondToGiftRequest(IGiftItem gift);
	}

	// Utility tags that provide the interface with a way to easily trigger button state transitions in the UI
	public static class UIGiftingTags
	{
		/// <summary>
		/// These values are tag strings matched against UI elements. Changing a value here leaves
		/// any element still tagged with the old string unmatched.
		/// </summary>
		public const string COLLECT_GIFT_BUTTON = "GiftCollectButton";
		public const string COLLECT_GIFT_CARD_BUTTON = "GiftCardCollectButton";
		public const string IGNORE_GIFT_BUTTON = "GiftIgnoreButton";
		public const string SEND_GIFT_BUTTON = "GiftSendButton";
		public const string SEND_GIFT_REQUEST_REPLY = "SendGiftRequestReply";
		public const string CANCEL_BUTTON = "CancelButton";
		public const string CONFIRM_ALL_BUTTON = "ConfirmAllButton";
		public const string CLOSE_BUTTON = "CloseButton";
	}
}
