/*
 * Talks to the PvP server and caches the results for the screens. GetAllStats loads rank, victory
 * points and per-character power, skills, wins and losses, and notifies pvpStatsReceived.
 * FindOpponent fetches a list that is shuffled and passed to pvpOpponentReceived. A match runs in
 * order: StartMatch stores the server's match id, and ReportMatch sends the outcome under that id.
 * The reply then refreshes stats, fills the results screen, clears the match data and flags the
 * navigation screen to be pushed later. The in-flight flags stop duplicate requests.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using GARLETOR;
using TalviNia;
using Rules;
using carnage.common.services.pvp;
using carnage.client;
using online.client.bootstrap;
using online.common.services.itemtx;
using online.common.services.matches;

public class PvPManager : Singleton<PvPManager>
{
	/// <summary>
	/// Raised with no data once stats are ready, either after a server reply or straight from the
	/// cache.
	/// </summary>
	public Action					pvpStatsReceived;
	public Action<pvpOpponentDTO[]>	pvpOpponentReceived;
	
	//current Data
	public pvpOpponentDTO			currentOpponent;
	/// <summary>
	/// Filled by the StartMatch reply, read by ReportMatch, and reset to null once a report
	/// succeeds.
	/// </summary>
	public string					currentPvPMatchId;
	public int						currentBattleTypeID;
	/// <summary>
	/// Kept from ReportMatch so the reply callback can choose the victory or defeat text.
	/// </summary>
	private MatchOutcome			currentOutcome;

	//internal
	private bool				init;
	/// <summary>
	/// True while the matching request is in flight, so repeated calls send nothing new.
	/// </summary>
	private bool				gettingAllStats;
	private bool				findingOpponent;
	/// <summary>
	/// Sent with FindOpponent. The first successful find sets it false, so later searches ask
	/// without a refresh until something sets it true again.
	/// </summary>
	public bool					refreshOpponentList = true;
	private long				victoryPoints;
	private int					rank;
	/// <summary>
	/// Per-character stats keyed by character name. They are null until GetAllStatsSuccess runs, so
	/// the lookups below need HasStats to be true first.
	/// </summary>
	private Dictionary<string, long>		allPower;
	private Dictionary<string, Dictionary<string, int>>	allSkillTrees;
	private Dictionary<string, int>			allWin;
	private Dictionary<string, int>			allLoss;
	
	//internal
	private pvpOpponentDTO[]	arrayOfOpponents;
	/// <summary>
	/// Set after a successful report and consumed once by PushNavigationScreenIfRequested.
	/// </summary>
	private bool				pushNavigationScreenRequested;

	//internal - for optimization purpose
	public bool				isFriend;

	//internal - for Analytics
	public int				defaultOpponentToShow;

	/// <summary>
	/// Reads the default count of opponents to show from tuning data, for analytics.
	/// </summary>
	public void Initialize()
	{
		GameTuningData gameTuningData = GameTuningData.Get();
		defaultOpponentToShow = gameTuningData.pvpData.defaultOpponentToShow;
	}

	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	/// <summary>
	/// Opens the server's PvP match on the map; the match is reported under the id it answers.
	/// </summary>
	public void StartMatch(string map)
	{
		// The id arrives asynchronously, so currentPvPMatchId keeps its old value (null after a
		// report) until the reply lands.
		CarnageOnlineManager.Instance.Client.PvpClient.StartMatch(map)
			.WithSuccessHandler(resp => currentPvPMatchId = resp.matchId).Execute();
	}

	public void ReportMatch(MatchOutcome outcome)
	{
		CarnageClient carnageClient = CarnageOnlineManager.Instance.Client;

		// Stored before the request is sent, because the reply callback reads it.
		currentOutcome = outcome;
        
        LucyRequestDispatcher.Instance.Call<PvPMatchReportResponse>(
			carnageClient.PvpClient.ReportMatch(currentPvPMatchId,
			                                    carnageClient.ActiveCharacterName,
			                                    outcome,
			                                    isFriend,
			                                    MatchEventRecorder.Instance.GetMatchEvents())
        	.WithSuccessHandler(OnReportPvPMatchSuccess));
	}

    void OnReportPvPMatchSuccess(PvPMatchReportResponse resp)
    {
        if (resp != null)
        {
            // Toggle Button
            EventBus.Instance.Send<OnToggleButtonRequested>(new OnToggleButtonRequested());

            // update pvp stats
            GetCharacterStatsSuccess(resp.characterPvPStats);
            CarnageOnlineManager.Instance.UpdateLocalUserMetaData();

            // The results screen is pushed before its labels are set. An outcome other than Win or
            // Lose leaves the result label unchanged. The blood ore amount is the first changed
            // item of the single tx output.
            PvPPostGameResultsScreen postGameScreen = ScreenManager.Instance.PushScreen<PvPPostGameResultsScreen>();
            // victory / defeat result
            switch (currentOutcome)
            {
                case MatchOutcome.Win:
                    postGameScreen.resultLabel.text = TalviNia.LocManager.Instance.GetLocString("pvpResultVictory_id").ToUpper();
                    break;
                case MatchOutcome.Lose:
                    postGameScreen.resultLabel.text = TalviNia.LocManager.Instance.GetLocString("pvpResultLoss_id").ToUpper();
                    break;
            }
            // victory point earned
			postGameScreen.victoryPointsLabel.text = resp.victoryPointsEarned.ToString();

			// item tx
			CarnageOnlineManager.Instance.Client.ItemTxClient.UpdateUserCache(resp.txOutput);

			// Blood Ore reward
			postGameScreen.bloodOreRewardLabel.text = resp.txOutput.txInstanceOutputs.Single().itemsChanged[0].quantity.ToString();

            // reset pvp meta match id
            ClearCurrentPvPData();

			// request to push navigation screen
			pushNavigationScreenRequested = true;
		}
		else
		{
			GARLETORDebug.LogError("response of OnReportPvPMatchSuccess is NULL!! something is wrong!");
		}
    }

	//pvp list screen
	public void GetAllStats()
	{
		// There are three cases. If nothing is loaded and no request is pending, a request is
		// sent. If stats are cached, listeners are told at once. If a request is in flight,
		// nothing happens, because its callback will notify them.
		if (!init && !gettingAllStats)
		{
			gettingAllStats = true;
	        CarnageOnlineManager.Instance.Client.PvpClient.GetPlayerPvPStats().
	            WithSuccessHandler(GetAllStatsSuccess).
	            WithFailureHandler(GetAllStatsFailed).Execute();
		}
		else if (!gettingAllStats)
		{
			ExecutePvPStatsReceivedAction();
		}
	}


	// pvp stat query callback

	public void GetAllStatsSuccess(PlayerPvPStatsResponse response)
	{
		gettingAllStats = false;

		if (response != null)
		{
			// A null reply clears the in-flight flag but leaves init false and notifies no one, so
			// the next GetAllStats asks again.
			init = true;

			victoryPoints = response.victoryPoint;
			rank = (int)response.rank;
			allPower = response.allPower;
			allSkillTrees = response.allSkills;
			allWin = response.allWin;
			allLoss = response.allLoss;

			ExecutePvPStatsReceivedAction();
		}
	}
	
	private bool GetAllStatsFailed(IRequestInfo failedRequest, int reason, string description)
	{
		// Clearing the flag lets a later GetAllStats retry.
		gettingAllStats = false;
		return true;
	}

	public void GetCharacterStatsSuccess(CharacterPvPStatsResponse response)
	{
		if (response != null)
		{
			// A rank of 0 in the reply keeps the previous rank and victory points. The
			// per-character entries below are still added or replaced.
			if (response.rank > 0)
			{
				rank = (int)response.rank;
				victoryPoints = response.victoryPoint;
			}
			
			// The indexer adds or overwrites, so the stats dictionaries must already be loaded.
			allPower[response.characterName] = response.power;
			allSkillTrees[response.characterName] = response.skills;
			allWin[response.characterName] = response.win;
			allLoss[response.characterName] = response.loss;
		}
	}
	
	private bool GetCharacterStatsFailed(IRequestInfo failedRequest, int reason, string description)
	{
		return true;
	}


	public void FindOpponent()
	{
		CarnageClient carnageClient = CarnageOnlineManager.Instance.Client;

		if (!findingOpponent)
		{
			findingOpponent = true;
			carnageClient.PvpClient.FindOpponent(carnageClient.ActiveCharacterName, currentBattleTypeID, refreshOpponentList).
				WithSuccessHandler(FindOpponentSuccess).
				WithFailureHandler(FindOpponentFailed).Execute();
		}
	}

	private void FindOpponentSuccess(FindPvPOpponentResponse response)
	{
		findingOpponent = false;
		// Cleared on any reply, so a server-side failure still lets a new search start.
		refreshOpponentList = false;

		if (response.serverFailure == PvPServerFailure.None)
		{
			CarnageOnlineManager.Instance.Client.ItemTxClient.UpdateUserCache(response.txOutput);
			EventBus.Instance.Send(new RefreshPlayerBarEventArgs());

			// A null opponent list makes the previous array go out again.
			if (response.opponents != null)
			{
				// The old array is zeroed before it is dropped, and then replaced by the new one.
				ClearOpponentArray();
				arrayOfOpponents = response.opponents;
			}
			ExecutePvPOpponentReceivedAction(arrayOfOpponents);
		}
		else
		{
			switch (response.serverFailure)
			{
				// This case only logs.
				case PvPServerFailure.BattleTypeIDFailure:
					GARLETORDebug.LogError("BattleTypeIDFailure");
					break;
				case PvPServerFailure.ItemTxFailure:
                    // Single() needs exactly one tx output. A failed requirements check closes the
                    // finder screen and shows a not-enough-currency dialog whose OK button pops
                    // it.
                    if (response.txOutput.txInstanceOutputs.Single().result == online.common.services.itemtx.ItemTxResponse.Result.Failure_RequirementsNotMet)
                    {
                        ScreenManager.Instance.PopScreen<PvPFindOpponentScreen>();
                        ScreenManager.Instance.PushScreen<UIDialogScreen>().Setup(
                            TalviNia.LocManager.Instance.GetLocString("need_creds_id"),
                            TalviNia.LocManager.Instance.GetLocString("not_enough_currency_desc_id"),
                            new UIDialogScreen.ButtonParams(
                                TalviNia.LocManager.Instance.GetLocString("BS_Ok"),
                                UIDialogScreen.OK_COLOR,
                                () => { ScreenManager.Instance.PopScreen(); })
                            );
                    }
                    else
                    {
	                    GARLETORDebug.LogError("PvPServerFailure.ItemTxFailure: " + response.txOutput.txInstanceOutputs.Single().result);
    				}
					break;
			}
		}
	}
	
	private bool FindOpponentFailed(IRequestInfo failedRequest, int reason, string description)
	{
		findingOpponent = false;
		return true;
	}


	// pvp query callback - end

	/// <summary>
	/// Whether the player's PvP stats have come from the server.
	/// </summary>
	public bool HasStats
	{
		get { return init; }
	}

	public long GetVictoryPoint()
	{
		return victoryPoints;
	}

	public int GetRank()
	{
		return rank;
	}

	public long GetPower(string characterName)
	{
		// An unknown name gives 0. The same holds for GetWin and GetLoss.
		if (allPower.ContainsKey(characterName))
			return allPower[characterName];
		return 0;
	}

	public Dictionary<string, int> GetSkillTree()
	{
		// Indexes directly, unlike the getters around it, so the active character must already
		// have an entry.
		return allSkillTrees[CarnageOnlineManager.Instance.Client.ActiveCharacterName];
	}

	public int GetWin(string characterName)
	{
		if (allWin.ContainsKey(characterName))
			return allWin[characterName];
		return 0;
	}

	public int GetLoss(string characterName)
	{
		if (allLoss.ContainsKey(characterName))
			return allLoss[characterName];
		return 0;
	}

	void ExecutePvPStatsReceivedAction()
	{
		if (pvpStatsReceived != null)
			pvpStatsReceived();
	}

	void ExecutePvPOpponentReceivedAction(pvpOpponentDTO[] opponentList)
	{
		// Shuffled before listeners see it, whether the list is fresh or resent.
		opponentList.Shuffle();

		if (pvpOpponentReceived != null)
			pvpOpponentReceived(opponentList);
	}

	void ClearOpponentArray()
	{
		if (arrayOfOpponents != null)
		{
			Array.Clear(arrayOfOpponents, 0, arrayOfOpponents.Length);
			arrayOfOpponents = null;
		}
	}

	void ClearCurrentPvPData()
	{
		// reset meta data
		currentOpponent = null;
		currentPvPMatchId = null;
		currentOutcome = MatchOutcome.None;
		currentBattleTypeID = 0;
	}

	public void PushNavigationScreenIfRequested()
	{
		if (pushNavigationScreenRequested)
		{
			// Cleared before the push, so one request yields one navigation screen.
			pushNavigationScreenRequested = false;
			ScreenManager.Instance.PushScreen<PvPNavigationScreen>();
		}
	}
}
