/*
 * A gift card paired with its gift definition and a settable gifting command.
 */
using online.common.services.gifting;

public interface IGiftCardItem
{
	GiftCardDTO GiftCard { get; }
	GiftDefDTO GiftDef { get; }
	IGiftingCommand Command { get; set; }
}
