/*
 * Holds per-entry message and meta text dictionaries keyed by a long id. They are stored exactly
 * as given.
 */
using System.Collections.Generic;

namespace TalviNia.Gifting
{
	public class GiftingScreenInputData : IGiftInputData
	{
		public GiftingScreenInputData(IDictionary<long, string> messages, IDictionary<long, string> meta)
		{
			Messages = messages;
			Meta = meta;
		}

		public IDictionary<long, string> Messages { get; private set; }

		public IDictionary<long, string> Meta { get; private set; }
	}
}
