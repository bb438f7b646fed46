/*
 * Gift definitions, their tag lists, gift items and gift card items, each in a dictionary keyed by
 * a long id, alongside a LoadInfo method.
 */
using System.Collections.Generic;
using online.common.services.gifting;

public interface IGiftingInfo {
	void LoadInfo();
	IDictionary<long, List<GiftDefTagDTO>> GiftDefTagsByGiftDefId { get; }
	IDictionary<long, GiftDefDTO> GiftDefs { get; }
	IDictionary<long, IGiftItem> GiftItems { get; }
	IDictionary<long, IGiftCardItem> GiftCardItems { get; }
}
