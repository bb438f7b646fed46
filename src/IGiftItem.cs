/*
 * A gift instance with its definition, its sender, a list of gift-back ids, the selected gift-back
 * index and a settable command.
 */
using System.Collections.Generic;
using online.common.services;
using online.common.services.gifting;

public interface IGiftItem {
	GiftInstanceDTO Gift { get; }
	GiftDefDTO GiftDef { get; }
	UserInfo Sender { get; }
	IList<long> GiftBacks { get; }
	int SelectedGiftBackIndex { get; }
	IGiftingCommand Command { get; set; }
}
