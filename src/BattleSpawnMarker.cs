/*
 * Registers itself with BattleManager for every team in its mask, and spawns characters through
 * WorldObjectHelpers from its own object, giving each one the "active" status.
 */
using Rules;
using UnityEngine;

public class BattleSpawnMarker : MonoBehaviour{
	[EnumMask]
	public TeamAffected teams;

	/// <summary>
	/// This is a field initializer, so the rules lookup runs when the component is created, before
	/// Start.
	/// </summary>
	Status activeStatus = RulesManager.Instance().GetByName<Status>("active");
	public enum TeamAffected{
		Team1 = 1,
		Team2 = 2,
		Team3 = 4,
		Team4 = 8,
		Team5 = 16,
		Team6 = 32,
		Team7 = 64,
		Team8 = 128,
	};

	void Start(){
		BattleManager.Instance.RegisterTeamSpawner((uint)teams, this);
	}

	public GameObject Spawn(Rules.Object description, uint allegiance, int level){
		GameObject objToSpawn = Utilities.WorldObjectHelpers.SpawnCharacter(gameObject, description, gameObject, allegiance, level, level);
		ComponentAccessor comp = ComponentAccessor.GetAccessor(objToSpawn);
		
		comp.combatData.rulesMixin.AddStatus(activeStatus, objToSpawn, objToSpawn, -1);

		return objToSpawn;
	}
}
