/*
 * Request and response for POST /carnRespawnPlayer. matchId is a long here, so the client parses
 * its stored string id.
 */
using online.common;
using online.common.services.itemtx;

namespace carnage.common.services.carnmatch
{
	[online.common.RhRoute("/carnRespawnPlayer", "POST")]
	[online.common.RhAuthenticated]
	[System.Serializable]
	public class RespawnPlayerRequest
	{
		public long matchId { get; set; }
	}
	
	public class RespawnPlayerResponse
	{
		public bool success { get; set; }
		
		public ItemTxResponse.TxOutputDTO txOutput { get; set; }
	}
}
