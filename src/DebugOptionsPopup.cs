/*
 * A debug screen whose clickable object runs one of its own methods by name. Start hooks the click
 * listener, and ButtonPress passes methodName to Unity's Invoke, so each button instance is set up
 * with the name of one method below. Those methods do the following: reset saved player data,
 * unlock codex entries or campaign nodes, build a fixed two-side battle and start it, open the app
 * reset screen, or reset the account and quit on the next login success.
 */
using System;
using System.IO;
using UnityEngine;
using Rules;
using online.common.services.accounts;
using System.Collections.Generic;
using TalviNia;
using carnage.common.services.players;

/// <summary>
/// Debug UTILITY screen.
/// </summary>
public class DebugOptionsPopup : UIScreen
{
	/// <summary>
	/// Name of the parameterless method on this component that a click runs; it must match the
	/// method name exactly.
	/// </summary>
	public string methodName = string.Empty;

	public void Start()
	{
		UIEventListener.Get(gameObject).onClick += new UIEventListener.VoidDelegate(ButtonPress);
	}
	public void ButtonPress(GameObject go)
	{
		// Invoke finds the method by its name string, so renaming a method breaks every button
		// instance configured with the old name.
		Invoke(methodName, 0);
	}

	public void ClearPlayerData()
	{
		// The steps run in this order: clear PlayerPrefs, delete every .dat file in the persistent
		// data folder, flush the persistence manager's cache, then re-initialize the saved player
		// data.
		PlayerPrefs.DeleteAll();
		string[] files = Directory.GetFiles(Application.persistentDataPath, "*.dat");
		foreach(string file in files)
		{
			File.Delete(file);
		}
		TalviNia.PersistenceManager.Instance.FlushCache();

		Singleton<GameManager>.Instance.SavedData.InitializePlayerData();
	}

	private void ClearPlayerDataCallback(object r, int error)
	{
		// Check for a failed call/error in retrieving the data
		if( error != 0 || r == null )
		{
			GARLETORDebug.LogError( "There was an error in the response : ClearPlayerData" );
			return ;
		}
	}

	public void RemovePlayer()
	{
	}
	
	public void UnlockAllCodex()
	{
		CodexManager.Instance.UnlockAllCodexEntries();
	}

	public void UnlockAllCampaignNodes()
	{
		Singleton<GameManager>.Instance.m_debug.debugUnlockCampaign = true;
	}

	public void DailyRewardCheat()
	{
	}

	public void TestBattleMode()
	{
		// The static participant list is cleared first so sides from an earlier battle are not
		// carried into this one.
		BattleManager.participants.Clear();
	
		PlayerBattleData human = new PlayerBattleData();
		human.spawnTimer = 1.25f;
		human.allegiance = 1;
		List<string> units =  new List<string>() { "gretchinChoppa", "choppaBoy", "shootaBoy", "choppaBoy", "shootaBoy", "smashaBoyTier2", "smashaBoyTier2", "berserkerBoyTier2", "bigShootaBoy", "smashaBoyTier2", "smashaBoyTier2", "berserkerBoyTier3", "smashaBoyTier2", "shootaBoy", "smashaBoyTier2", "shootaBoy" };
		// Each unit name becomes one SpawnBattleData entry, with the same second argument of 3, in
		// list order.
		for(int i = 0, iEnd = units.Count; i < iEnd; ++i) { human.loadout.Add(new SpawnBattleData(units[i], 3)); }
		BattleManager.participants.Add(human);
	
		PlayerBattleData cpu = new PlayerBattleData();
		cpu.allegiance = 2;
		cpu.spawnTimer = 0.75f;
		units =  new List<string>() { "gretchinChoppa", "gretchinChoppa", "gretchinChoppa", "gretchinChoppa", "gretchinChoppa", "gretchinChoppa", "gretchinChoppa", "gretchinChoppa", "gretchinChoppa", "gretchinChoppa", "gretchinChoppa", "gretchinChoppa", "gretchinChoppa", "gretchinChoppa", "gretchinChoppa", "gretchinChoppa", "gretchinChoppa", "gretchinChoppa", "gretchinChoppa", "gretchinChoppa", "gretchinChoppa", "gretchinChoppa", "gretchinChoppa", "gretchinChoppa", "gretchinChoppa", "gretchinChoppa", "gretchinChoppa", "gretchinChoppa", "gretchinChoppa", "gretchinChoppa", "gretchinChoppa", "gretchinChoppa", "gretchinChoppa", "gretchinChoppa", "gretchinChoppa", "gretchinChoppa", "gretchinChoppa", "gretchinChoppa" };
		for(int i = 0, iEnd = units.Count; i < iEnd; ++i) { cpu.loadout.Add(new SpawnBattleData(units[i], 3)); }
		BattleManager.participants.Add(cpu);
	
		// Node_Battle_1 is looked up by name in the rules data; the mode is set from that node
		// before the session is started with it.
		Node node = RulesManager.Instance().GetByName<Node>("Node_Battle_1");
	
		Singleton<GameModeManager>.Instance.SetCurrentModeByNode(node);
		Singleton<GameModeManager>.Instance.StartGameSession(node);
	}



	public void TestAppReset()
	{
		Utilities.GameLogicHelpers.LaunchResetAppScreen();
	}


	public void Logout()
	{
		// The quit handler is attached before ResetUser is called, so a login success that follows
		// the reset quits the application.
		GameAccountManager.Instance.onLoginSuccess += (LoginResponse r) =>
			{
				Application.Quit();
			};

		GameAccountManager.Instance.ResetUser();
	}


	#region Dynamic Text Console

	public void OpenConsole()
	{
		// Find matches only active objects by name; when none is called RuntimeLogWatcher the
		// method returns at once.
		GameObject logWatcher = GameObject.Find("RuntimeLogWatcher");
		if( !logWatcher )
		{
			return ;
		}
	}
	#endregion
}
