/*
 * Deep-link client with one call, Click, which builds a request for a user id and returns a
 * ClickResponse.
 */
using carnage.common;
using online.client.bootstrap;

using common.x.tinyjson;

using online.common.services.deeplink;

using NM1 = common.x.tinyjson.NameMap;

namespace online.client.services.deeplink {
	public interface IDeepLinkClient {
		IServiceRequest<ClickResponse> Click(string userId);
	}
}
