/*
 * Builds authenticated POST requests for a single-player match lifecycle: start, report outcome,
 * collect a level reward and respawn. The currentMatchId field is the shared state: StartMatch
 * clears it and its success handler stores the server's id, while ReportMatchOutcome and
 * RespawnPlayer read it when their requests are built. They must therefore come after a successful
 * start. The success handlers push item transaction output into the ItemTxClient cache. After a
 * report the handler also replaces the active character's store items, merges level progress into
 * that character and passes quest results to the QuestsClient.
 */
using System.Collections.Generic;
using online.client.bootstrap;
using online.common.services.matches;
using carnage.common.services.carnmatch;
using carnage.common.services.players;
using online.client.services.itemtx;
using online.common.services.itemtx;
using online.common.services;
using common.x;
using Rules;

namespace carnage.client
{
	public class CarnMatchClient : AbstractServiceClient
	{
		/// <summary>
		/// Stays empty from a StartMatch call until that request succeeds. RespawnPlayer passes it
		/// to long.Parse, which throws on an empty or non-numeric string.
		/// </summary>
		public string currentMatchId = string.Empty;
		private ItemTxClient itemTxClient;
		private PlayerClient playerClient;
		private QuestsClient questsClient;

		public CarnMatchClient(ItemTxClient itemTxClient, 
		                       PlayerClient playerClient, 
		                       QuestsClient questsClient, 
		                       RequestFactory requestFactory) : base (requestFactory)
		{
			this.itemTxClient = itemTxClient;
			this.playerClient = playerClient;
			this.questsClient = questsClient;
		}
		
		public IServiceRequest<CarnStartMatchResponse> StartMatch(int nodeId,
		                                                          string map,
		                                                          string matchType,
		                                                          int challengeIndex,
		                                                          Dictionary<string, string> meta)
		{
			// Cleared before the request goes out, so a start that fails cannot leave the previous
			// match's id for later reports or respawns.
			currentMatchId = string.Empty;
			
			return CreatePostServiceRequest<CarnStartMatchRequest, CarnStartMatchResponse>()
				.WithPostBody(new CarnStartMatchRequest 
				              { 
									nodeid = nodeId,
									map = map,
									matchType = matchType,
									maxPlayers = 1,
									challengeIndex = challengeIndex,
									meta = meta
								}
				              )
				.WithSuccessHandler((r) =>
				               	{
									// The id is stored before the cache update, so it is set even
									// if UpdateUserCache throws.
									currentMatchId = r.matchId;
			                        itemTxClient.UpdateUserCache(r.txOuput);
				                  });
		}

	    public IServiceRequest<CarnReportMatchResponse> ReportMatchOutcome(string cliendID,
			LevelProgress lvlProgress,
	        MatchOutcome matchOutcome,
			long score,
			CarnEndOfMatchReport endMatchReport,
			Dictionary<long, ItemTxParamInput> paramInputs = null,
			Dictionary<string, string> matchMeta = null,
			bool doNotCreateLeaderboardEntry = false,
	        string missionName = null)
	    {
		    string userid = cliendID;
		    // The long score becomes a float stat under the single key "score"; floats hold
		    // integers exactly only up to 16,777,216.
		    var statsDict = new Dictionary<string, float> { { "score", score } };

			// The report always carries one PlayerStat for the given client id, and it uses
			// whatever currentMatchId holds when this method is called.
			return CreatePostServiceRequest<CarnReportMatchRequest, CarnReportMatchResponse>()
				.WithPostBody(new CarnReportMatchRequest
				              { 
					              	playerStats = new[]{ new SubmitMatchReportRequest.PlayerStat 
														{
															userId = userid,
															outcome = matchOutcome,
															stats = Stat.FromDictionary(statsDict)
														}
													   },
					              	matchId = currentMatchId,
							 		meta = matchMeta,
							 		doNotCreateLeaderboardEntry = doNotCreateLeaderboardEntry,
					              	lvlProgress = lvlProgress,
					              	report = endMatchReport,
					              	itemTxParamInputByItemDefId = paramInputs,
			                        mapName = missionName
								}
						 ).WithSuccessHandler(HandlerReportMatchSuccess);
	    }

	    private void HandlerReportMatchSuccess(CarnReportMatchResponse resp)
	    {
	        itemTxClient.UpdateUserCache(resp.itemTxOutput);

	        // The change is applied to the object returned by activeCharacter, so that object must
	        // be non-null when the report succeeds.
	        var character = playerClient.activeCharacter;
	        character.storeItems = resp.storeItems;

	        bool updated = false;
	        // A level already present is replaced in place. A new level is appended to a copy, and
	        // that copy then becomes the character's list. With levels [1, 2] a response for level
	        // 3 gives [1, 2, 3], while a response for level 2 replaces index 1 and keeps the same
	        // list object. A null list becomes a list holding only the response's level.
	        var arr = new List<LevelProgress>();
	        // A response without level progress leaves the character's progress as it was.
	        if (resp.levelProgress != null)
	        {
	            if (null != character.levelProgress)
	            {
	                arr.AddRange(character.levelProgress);
	                for (int i = 0; i < character.levelProgress.Count; i++)
	                {
	                    if (character.levelProgress[i].levelID == resp.levelProgress.levelID)
	                    {
	                        character.levelProgress[i] = resp.levelProgress;
	                        updated = true;
	                    }
	                }
	            }

	            if (!updated)
	            {
	                arr.Add(resp.levelProgress);
	                character.levelProgress = arr;
	            }
	        }
	        // Quest results go to the quest cache whether or not level progress changed.
	        questsClient.UpdateQuestCache(resp.questResults);
	    }
	    
	    public IServiceRequest<CollectLevelRewardResponse> CollectLevelReward(int levelID,
		                                                                      int characterID)
		{
			// No success handler is attached, so nothing in this client is updated when a reward
			// is collected.
			return CreatePostServiceRequest<CollectLevelRewardRequest, CollectLevelRewardResponse>()
				.WithPostBody(new CollectLevelRewardRequest{ levelID = levelID, characterID = characterID});
		}
		
		public IServiceRequest<RespawnPlayerResponse> RespawnPlayer()
		{
			return CreatePostServiceRequest<RespawnPlayerRequest, RespawnPlayerResponse>()
				.WithPostBody(new RespawnPlayerRequest {matchId = long.Parse(currentMatchId)})
				.WithSuccessHandler((r) => 
					                {
										itemTxClient.UpdateUserCache(r.txOutput);
						  			});
		}
	}
}
