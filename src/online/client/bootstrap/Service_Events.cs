using online.common;
using common.x.tinyjson;

using NM1 = common.x.tinyjson.NameMap;

namespace online.client.bootstrap
{
    /// <summary>
    /// The delegate for the HttpProvider.HttpFailure event
    /// </summary>
    public delegate void OnHttpCallFailure(System.Collections.Generic.Dictionary<string, string> responseHeaders, int reasonCode,
		string serverResponseBody = null);

    /// <summary>
    /// The delegate for the HttpProvider.HttpSuccess event
    /// </summary>
    public delegate void OnHttpCallSuccess(System.Collections.Generic.Dictionary<string, string> responseHeaders, int httpStatusCode,
	 byte[] serverResponseBody);

}
