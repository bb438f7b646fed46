/*
 * Wire types for POST /carnmatchreport. CarnMatchClient.ReportMatchOutcome fills the request, and
 * its success handler reads itemTxOutput, storeItems, levelProgress and questResults from the
 * response. reportId, characterType and rewards are not read there. matchId is a string here and
 * is taken from the id returned by a match start.
 */
using System.Collections.Generic;
using online.common;
using online.common.services.matches;
using carnage.common.services.players;
using carnage.common.services.carnquest;
using online.common.services.itemtx;
using System;

namespace carnage.common.services.carnmatch
{
	[RhRoute("/carnmatchreport", "POST")]
	[RhAuthenticated]
	[Serializable]
	public class CarnReportMatchRequest
	{
		public string matchId { get; set; }

	    public SubmitMatchReportRequest.PlayerStat[] playerStats { get; set; }

		public System.Collections.Generic.Dictionary<string, string> meta { get; set; }
		
		public bool doNotCreateLeaderboardEntry { get; set; }
		
		public LevelProgress lvlProgress { get; set; }
		
		public CarnEndOfMatchReport report { get; set; }
		/// <summary>
		/// Keyed by item definition id, with one transaction parameter input per definition.
		/// </summary>
		public Dictionary<Int64, ItemTxParamInput> itemTxParamInputByItemDefId { get; set; }
	    public string mapName { get; set; }
	}

	[Serializable]
	public class CarnReportMatchResponse
	{
		public string reportId { get; set; }
		public online.common.services.itemtx.ItemTxResponse.TxOutputDTO itemTxOutput { get; set; }
		public int characterType { get; set; }
		public LevelProgress levelProgress { get; set; }
		public ItemCache.Item[] storeItems { get; set; }
		public CarnTimedQuestDTO questResults { get; set; }
		public Reward[] rewards { get; set; }
	}
}
