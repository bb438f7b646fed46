/*
 * Holds one received gift with its definition, sender and the gift definitions the user can send
 * back. It also keeps which gift-back is selected and any command queued for the gift.
 */
using System.Collections.Generic;
using online.common.services;
using online.common.services.gifting;

namespace TalviNia.Gifting
{
	public class GiftItem : IGiftItem
	{
		public GiftItem(GiftInstanceDTO gift, GiftDefDTO giftDef, UserInfo sender, IList<long> giftBacks)
		{
			Gift = gift;
			GiftDef = giftDef;
			Sender = sender;
			GiftBacks = giftBacks;

			// GiftBacks must not be null because its Count is read here. The index is 0 when there
			// is at least one option and -1 when there are none, so callers must check for -1
			// before indexing.
			if (giftBacks.Count > 0)
				SelectedGiftBackIndex = 0;
			else
				SelectedGiftBackIndex = -1;
		}

		public GiftInstanceDTO Gift { get; private set; }

		public GiftDefDTO GiftDef { get; private set; }

		public UserInfo Sender { get; private set; }

		public IList<long> GiftBacks { get; private set; }

		public int SelectedGiftBackIndex { get; private set; }

		/// <summary>
		/// Publicly settable so the command queue can mark the gift as having a pending action, and
		/// so a reload can clear that mark by setting it to null.
		/// </summary>
		public IGiftingCommand Command { get; set; }
	}
}
