using online.common.services.gifting;

namespace TalviNia.Gifting
{
	/// <summary>
	/// One gift card the user holds, with its gift def.
	/// </summary>
	public class GiftCardItem : IGiftCardItem
	{
		public GiftCardItem(GiftCardDTO giftCard, GiftDefDTO giftDef)
		{
			GiftCard = giftCard;
			GiftDef = giftDef;
		}

		public GiftCardDTO GiftCard { get; private set; }

		public GiftDefDTO GiftDef { get; private set; }

		public IGiftingCommand Command { get; set; }
	}
}
