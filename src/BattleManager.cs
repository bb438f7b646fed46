/*
 * Spawns each registered player's loadout characters one at a time, on a per-player timer, at
 * random spawn markers of that player's team. Awake turns the static participants into
 * PlayerBattleInstance entries. Markers register into teamSpawnerLookup by team mask. Update then
 * walks every instance each frame and advances its spawn index.
 */
using System.Collections.Generic;
using Rules;
using UnityEngine;
using Utilities;

public class BattleManager : MonoBehaviour{
	public static BattleManager Instance = null;
	public static List<PlayerBattleData> participants = new List<PlayerBattleData>();

	public string cameraPolicyName;
   
	/// <summary>
	/// Holds one list per team key. Update indexes it by a player's allegiance, so that allegiance
	/// must be one of these eight keys.
	/// </summary>
	Dictionary<uint, List<BattleSpawnMarker>> teamSpawnerLookup = new Dictionary<uint, List<BattleSpawnMarker>>{
		{(uint)AllegianceTeam.Team1, new List<BattleSpawnMarker>()},
		{(uint)AllegianceTeam.Team2, new List<BattleSpawnMarker>()},
		{(uint)AllegianceTeam.Team3, new List<BattleSpawnMarker>()},
		{(uint)AllegianceTeam.Team4, new List<BattleSpawnMarker>()},
		{(uint)AllegianceTeam.Team5, new List<BattleSpawnMarker>()},
		{(uint)AllegianceTeam.Team6, new List<BattleSpawnMarker>()},
		{(uint)AllegianceTeam.Team7, new List<BattleSpawnMarker>()},
		{(uint)AllegianceTeam.Team8, new List<BattleSpawnMarker>()},
	};
	List<PlayerBattleInstance> battleInstances = new List<PlayerBattleInstance>();

	void Awake(){
		// Must be set before the spawn markers call RegisterTeamSpawner from their Start.
		Instance = this;
		int listSize = participants.Count;
		for(int i = 0; i < listSize; ++i){
			RegisterPlayer(participants[i]);
		}
	}

	public void RegisterTeamSpawner(uint allegiance, BattleSpawnMarker spawner){
		foreach(KeyValuePair<uint, List<BattleSpawnMarker>> kvp in teamSpawnerLookup){
			// A marker whose mask shares a bit with several keys is added to each of those lists.
			if ((kvp.Key & allegiance) != 0){
				kvp.Value.Add(spawner);
			}
		}
	}

	public void RegisterPlayer(PlayerBattleData battleData){
		battleInstances.Add(new PlayerBattleInstance(battleData));
	}

	public void Update(){
		float currentTime = Time.time;
		for(int i = 0, iSize = battleInstances.Count; i < iSize; ++i){
			PlayerBattleInstance result = battleInstances[i];
			// The first spawn happens on the first frame, since spawnNextTime starts at 0. With
			// spawnTimer 1 and three entries, spawns land at about t, t+1 and t+2, then stop once
			// the index reaches Count.
			if(currentTime >= result.spawnNextTime && result.currentSpawnIndex < result.loadout.Count){
				List<BattleSpawnMarker> possibleSpawnPoint = teamSpawnerLookup[result.allegiance];
				if(possibleSpawnPoint.Count > 0){
					BattleSpawnMarker spawnPoint = possibleSpawnPoint[RulesManager.random.Next(0, possibleSpawnPoint.Count)];
					SpawnBattleData data = result.loadout[result.currentSpawnIndex];
					Rules.Object description = RulesManager.Instance().GetByName<Rules.Object>(data.character);
					GameObject characterGO = spawnPoint.Spawn(description, result.allegiance, data.level);
					result.spawnNextTime = Time.time + result.spawnTimer;
					++result.currentSpawnIndex;
				}
				else{
  					// With no marker for the team nothing advances, so this error repeats every
  					// frame until one registers.
  					GARLETORDebug.LogError("BattleManager couldn't find spawners for team: " + result.allegiance);
				}
			}
		}
	}

	void OnDestroy(){
		Instance = null;
	}
}

public class SpawnBattleData{
	public int level;
	public string character = string.Empty;
	
	public SpawnBattleData(string characterRef, int levelRef){
		character = characterRef;
		level = levelRef;
	}
}

public class PlayerBattleData{
	public List<SpawnBattleData> loadout = new List<SpawnBattleData>();

	public float spawnTimer = 1f;
	public uint allegiance = (uint)AllegianceTeam.Team1;
}

public class PlayerBattleInstance : PlayerBattleData{
	public float spawnNextTime;
	public int currentSpawnIndex;

	public PlayerBattleInstance(PlayerBattleData source){
		// Shares the source's loadout list rather than copying it.
		loadout = source.loadout;
		spawnTimer = source.spawnTimer;
		allegiance = source.allegiance;
	}
}
