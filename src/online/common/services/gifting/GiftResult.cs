/*
 * Lists outcomes of gift operations: a success, failure reasons for sending, collecting,
 * refreshing and gift cards, and a warning for batches where only some sends succeed.
 */
namespace online.common.services.gifting
{
    /// <summary>
    /// Members are numbered implicitly from Success at 0, so inserting a member shifts the number
    /// of every member after it.
    /// </summary>
    public enum GiftResult
    {
        Success,
        Failed_ThrottleTimeNotExpired,
        Failed_SameRecipient,
        Failed_SendGift,
        Failed_SendToSelf,
        Failed_SendUnconsumedByrecipient,
        Failed_SendToInvalidUser,
        Failed_SendLockedItem,
        Failed_Collect,
        Failed_CollectInvalid,
        Failed_CollectExpired,
        Failed_CollectInvalidUser,
        Failed_Refresh,
        Failed_RequiresGiftCard,
        Failed_SystemStart,
        Failed_GiftIgnore,
        Failed_SendGiftCard,
        Failed_SendGiftCardNoneLeft,
        Failed_SendGiftCardTooMany,
        Failed_GiftBack,
        Failed_InvalidGiftDef,
        Warning_Partial_Success     // ex: Batch-sending gifts to user, some fail while most succeeds.
    }
}
