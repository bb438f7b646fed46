/*
 * Request and response for POST /checkversion: the client sends its build number, and the server
 * returns separate client version numbers for iOS and four Android variants plus an asset bundle
 * number.
 */
using online.common;

namespace carnage.common.services.admin
{
	[RhRoute("/checkversion", "POST")]
	[System.Serializable]
	public class CheckVersionRequest
	{
		public int BuildNumber { get; set; }
	}

	[System.Serializable]
	public class CheckVersionResponse
	{
		public int IOSClientVersion { get; set; }
		public int AndroidPlayphoneClientVersion { get; set; }
		public int AndroidGoogleClientVersion { get; set; }
		public int AndroidAmazonClientVersion { get; set; }
		public int AndroidEvalClientVersion { get; set; }
	    public int AssetBundleNumber { get; set; }
	}
}
