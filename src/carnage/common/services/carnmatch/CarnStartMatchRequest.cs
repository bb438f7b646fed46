/*
 * Wire types for POST /carnmatchstart and the string keys used in match meta dictionaries.
 * CarnMatchClient sends this request with maxPlayers fixed at 1. It keeps the response's matchId
 * for later reports and respawns and passes txOuput, spelled that way on the wire, to the item
 * cache.
 */
using System.Collections.Generic;
using online.common;
using carnage.common.services.players;
using online.common.services.itemtx;

namespace carnage.common.services.carnmatch
{
	public static class MatchMetaKeys
	{
		/// <summary>
		/// Key names for the string-to-string meta dictionaries; a mismatch with the reading side
		/// means a lookup miss rather than an error.
		/// </summary>
		public static readonly string NodeId = "nodeId";
		public static readonly string ChallengeIndex = "challengeIndex";
		public static readonly string FireteamId = "fireteamId";
	    public static readonly string MissionLevel = "missionLevel";
	}
	
	
	[online.common.RhRoute("/carnmatchstart", "POST")]
	[online.common.RhAuthenticated]
	[System.Serializable]
	public class CarnStartMatchRequest
	{
		public int nodeid { get; set; }
		
		public string map { get; set; }

		public string matchType { get; set; }

		public int maxPlayers { get; set; }
		
		public int challengeIndex { get; set; }

		public System.Collections.Generic.Dictionary<string, string> meta { get; set; }
	}
	
	[System.Serializable]
	public class CarnStartMatchResponse
	{
		public string matchId { get; set; }

		public CarnMatchResponseStatus status { get; set; }
		
		public online.common.services.itemtx.ItemTxResponse.TxOutputDTO txOuput { get; set; }
	}
}
