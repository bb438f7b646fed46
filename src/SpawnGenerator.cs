/*
 * Runs waves of spawned characters from a set of weighted spawners. SpawnCharacters fills each
 * Spawner's candidate pool and sums the weights before the base setup. Once active, Update starts
 * a wave whenever no spawned value is alive, then spawns one character per spawnDelay from a
 * weighted random spawner until the wave's value is reached. Each spawn adds to currentSpawnValue
 * and currentActiveValue, and a death action subtracts the active part, so the next wave waits for
 * the previous one to die. When totalSpawnValue is reached and nothing is left alive,
 * CompleteGenerating runs the onComplete actions.
 */
using Rules;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Utilities;

public class SpawnGenerator : SpawnManager
{
	/// <summary>
	/// One spawn location with its own character pool, team, weight and level adjustments. Populate
	/// must run before Spawn, because it sets spawnManager and fills the pool or the loot
	/// reference.
	/// </summary>
	[System.Serializable]
	public class Spawner
	{
		private List<Rules.Object> spawnDescriptions = new List<Rules.Object>();

		[EnumMask]
		public TeamAffected team;
		public GameObject location;
		[Tooltip("Weighting for random selection. SpawnWaves ignores this.")]
		public int weight = 1;
		[Tooltip("Rules.Loot spawn probability reference, will replace characters list with an XML probability tree. SpawnWaves currently ignores this but it could support it with a little work.")]
		public string spawnProbabilityReference;
		private Rules.Loot spawnLoot;
		public string[] characters;
		public bool spawnInOrder;
		public int levelModifier;
		public float levelPercentModifier;
		private int spawnIndex = 0;
		[HideInInspector]
		public SpawnManager spawnManager;

		// Keep track of the allegiance of spawned characters
		private uint allegiance;

		/// <summary>
		/// Without a probability reference, each named character joins the pool if spawnInOrder is
		/// set or its conditions pass for the main player. With a reference, the pool is every
		/// entry the loot can give. Every pool entry is preloaded.
		/// </summary>
		public void Populate(SpawnManager manager)
		{
			SetAllegiance();

			if(string.IsNullOrEmpty(spawnProbabilityReference))
			{
				for (int i = 0, n = characters.Length; i < n; ++i)
				{
					var def = RulesManager.Instance().GetByName<Rules.Object>(characters[i]);

					if (spawnInOrder == true ||
						def.conditions.Evaluate("SpawnGenerator", LevelManager.Instance.MainPlayer.go, LevelManager.Instance.MainPlayer.go))
					{
						spawnDescriptions.Add(def);
					}
				}
			}
			else
			{
				spawnLoot = RulesManager.Instance().GetByName<Rules.Loot>(spawnProbabilityReference);
				spawnDescriptions = spawnLoot.GetEverything(null).Select(x => RulesManager.Instance().GetByName<Rules.Object>(x)).ToList();
			}

			spawnManager = manager;

			foreach(var monster in spawnDescriptions)
			{
				Utilities.LoadHelper.Preload(monster);
			}
		}

		public void SetAllegiance()
		{
			// team is a bit mask of TeamAffected, so Team1 | Team3 gives 5. An empty mask falls
			// back to 2, the Team2 bit.
			uint value = (uint)team;
			if (value == 0)
			{
				value = 2;
			}
			allegiance = value;
		}
        
		public Rules.Object Spawn()
		{
			// Applies the percent modifier, truncates, then adds the flat modifier. For example,
			// characterLevelValue 10, levelPercentModifier 20 and levelModifier 1 give (int)(10 +
			// 2) + 1 = 13.
			var levelNumber = (int)(spawnManager.characterLevelValue + spawnManager.characterLevelValue * levelPercentModifier * 0.01f) + levelModifier;

			string chosenCharacter;

			if (spawnLoot == null)
			{
				if (spawnInOrder == false)
				{
					// Random mode picks any index. In-order mode walks the pool and wraps, so with
					// three entries index 2 is followed by 0.
					spawnIndex = RulesManager.random.Next(0, spawnDescriptions.Count);
				}
				chosenCharacter = spawnDescriptions[spawnIndex].name;
				spawnIndex = spawnIndex + 1 < spawnDescriptions.Count ? spawnIndex + 1 : 0;
			}
			else
			{
				chosenCharacter = spawnLoot.Execute(levelNumber, LevelManager.Instance.MainPlayer.go, RulesManager.random)[0];
			}

			Rules.Object objectDef = RulesManager.instance.GetByName<Rules.Object>(chosenCharacter);

			var character = WorldObjectHelpers.SpawnCharacter(location, objectDef, location, allegiance, levelNumber, levelNumber);
			var transform = character.transform;

			// rough nudge, should be computing extents properly
			var ray = new Ray(transform.position, transform.forward);
			// If a sphere cast one unit ahead finds nothing, the character shifts sideways by 0.5
			// to 1.5 units in a random direction. Local z is set to 0 either way.
			bool bHit = UnityEngine.Physics.SphereCast(ray, 1.0f, 1.0f, LevelManager.Instance.characterCollisionLayerMask);
			float dodge = 0.0f;
			if (!bHit)
			{
				dodge = UnityEngine.Random.Range(0.5f, 1.5f);
				if (UnityEngine.Random.Range(0, 2) == 0)
				{
					dodge *= -1.0f;
				}
			}

			transform.localPosition = new Vector3(transform.localPosition.x + dodge, transform.localPosition.y, 0);

			spawnManager.currentSpawnValue += objectDef.value;
			// The active value counts ten times the object value, truncated, so a value of 1.5
			// adds 15. The death action removes the same amount through SpawnedObjectKilled.
			spawnManager.currentActiveValue += (int)(objectDef.value * 10.0f);

			var accessor = ComponentAccessor.GetAccessor(character);

			var combatData = accessor.combatData;

			LevelManager.Instance.SetEliteRarityStatus(accessor);

			// Add the active status for the wave tracking
			combatData.rulesMixin.OnEvent("spawnedAndActive", character, character);

			combatData.deathActions.Add(() =>
			{
				spawnManager.SpawnedObjectKilled(objectDef);
			});

			combatData.rulesMixin.AddStatus(spawnManager.activeStatus, character, character);

			return objectDef;
		}
	}

	[System.Serializable]
	public class SpawnGeneratorOnComplete
	{
		public string[] rulesToRun;
		public GameObject[] turnOffGameObjects;
		public GameObject[] turnOnGameObjects;
		public SpawnGenerator[] generatorsToTurnOn;
        public SpawnMarker[] spawnMarkersTriggered;
        public HazardController[] hazardControllersToStart;
        public HazardController[] hazardControllersToEnd;

		private SpawnManager spawnManager;

		public void SetSpawnManager(SpawnManager manager)
		{
			spawnManager = manager;
		}

		/// <summary>
		/// Runs in a fixed order: named rules against the main player, objects turned off then on,
		/// hazard waves started then ended, other generators started, and spawn markers fired last.
		/// </summary>
		public void Run()
		{
			for (int i = 0, n = rulesToRun.Length; i < n; ++i)
			{
				var rule = RulesManager.Instance().GetByName<Rules.Rule>(rulesToRun[i]);
				rule.Execute(LevelManager.Instance.MainPlayer.go, LevelManager.Instance.MainPlayer.go);
			}

			for (int i = 0, n = turnOffGameObjects.Length; i < n; ++i)
			{
				turnOffGameObjects[i].SetActive(false);
			}
			for (int i = 0, n = turnOnGameObjects.Length; i < n; ++i)
			{
				turnOnGameObjects[i].SetActive(true);
			}

            for (int i = 0, n = hazardControllersToStart.Length; i < n; ++i)
            {
                hazardControllersToStart[i].startWave();
            }

            for (int i = 0, n = hazardControllersToEnd.Length; i < n; ++i)
            {
                hazardControllersToEnd[i].endWave();
            }

            for (int i = 0, n = generatorsToTurnOn.Length; i < n; ++i)
			{
				generatorsToTurnOn[i].StartGenerating(LevelManager.Instance.MainPlayer.go);
			}

            for (int i = 0, n = spawnMarkersTriggered.Length; i < n; ++i)
            {
                // Objects from triggered markers are counted into the linked manager's active
                // value, and given its death action and active status, only when a manager was
                // set.
                var spawnedObjects = spawnMarkersTriggered[i].Spawn(true);
                for (int j = 0, m = spawnedObjects.Count; j < m; ++j)
                {
                    var combatData = ComponentAccessor.GetAccessor(spawnedObjects[j]).combatData;
                    var obDef = combatData.objectDescription.ObjectDefinitionReference;
                    // Keep track of ones in the spawner that only do it after linked processes are done
                    if (spawnManager != null)
                    {
                        spawnManager.currentActiveValue += (int)(obDef.value * 10.0f);
                        combatData.deathActions.Add(() =>
                        {
                            spawnManager.SpawnedObjectKilled(obDef);
                        });

                        combatData.rulesMixin.AddStatus(spawnManager.activeStatus, combatData.gameObject, combatData.gameObject);
                    }
                }
            }
		}
	}

	public float waveValueVariance;
	public float characterLevelPercentIncreasePerWave;
	// The total value of characters spawned
	public float totalSpawnValue = 40;
	// The approximate value of an individual wave of spawned characters
	public float waveValue = 8;
	// Minimum delay between characters being spawned
	public float spawnDelay = 0.4f;

	public Spawner[] spawners = new Spawner[] { };

	/// <summary>
	/// Fills every spawner's pool and adds its weight to totalSpawnerWeight before the base setup
	/// loads the active status and level.
	/// </summary>
	public override void SpawnCharacters()
	{
		for (int i = 0, n = spawners.Length; i < n; ++i)
		{
			var spawner = spawners[i];

			spawner.Populate(this);

			totalSpawnerWeight += spawner.weight;
		}

		base.SpawnCharacters();
	}

	public override void Update()
	{
		if (active && LevelManager.Exists)
		{
			if (currentSpawnValue < totalSpawnValue)
			{
				// waveNeedsSpawning is true at first and again after each spawn. A new wave
				// therefore begins once a character has spawned since the last wave began and all
				// tracked value has died.
				if (currentActiveValue == 0 && waveNeedsSpawning)
				{
					currentWaveSpawnValue = 0;
					waveValueInstance = waveValue;
					if (waveValueVariance > 0)
					{
						waveValueInstance += RulesManager.random.Range(0.0f, waveValueVariance);
					}

					if (waveNumber > 0 && characterLevelPercentIncreasePerWave > 0)
					{
						// From the second wave on, the level drifts by a random percent within
						// plus or minus the setting. A level of 10 with 5 percent can land
						// anywhere from 9.5 to 10.5.
						characterLevelValue += (characterLevelValue * RulesManager.random.Range(characterLevelPercentIncreasePerWave * -1.0f, characterLevelPercentIncreasePerWave) * 0.01f);
					}

					waveNumber++;
					nextSpawnTime = Time.time + waveStartDelay;
					waveNeedsSpawning = false;
				}

				// Spawning continues while the wave total is below its target, so the last
				// character may overshoot. With a target of 8.5 and characters worth 3, three
				// spawn for a total of 9.
				if (Time.time >= nextSpawnTime && currentWaveSpawnValue < waveValueInstance)
				{
					nextSpawnTime = Time.time + spawnDelay;

					spawners.Shuffle();

					Spawner selectedSpawner = null;

					// A weighted pick walks the shuffled spawners, subtracting each weight until
					// the roll falls below a spawner's weight. If nothing matches, the last
					// spawner is used.
					randomSpawnerWeight = RulesManager.random.Next(0, totalSpawnerWeight);

					// With weights A 3 and B 1 shuffled in that order, a roll of 3 subtracts A's 3
					// to reach 0. That is below B's 1, so B is chosen.
					for (int i = 0, n = spawners.Length; i < n; ++i)
					{
						selectedSpawner = spawners[i];

						if (randomSpawnerWeight >= selectedSpawner.weight)
						{
							randomSpawnerWeight -= selectedSpawner.weight;
						}
						else
						{
							break;
						}
					}

					currentWaveSpawnValue += selectedSpawner.Spawn().value;

					waveNeedsSpawning = true;
				}
			}
			else if (currentActiveValue == 0)
			{
				CompleteGenerating();
			}

			// The base Update runs the off-camera teleport check.
			base.Update();
		}
	}

	public enum TeamAffected
	{
		/// <summary>
		/// Each value is a single bit so teams can be combined as a mask.
		/// </summary>
		Team1 = 1,
		Team2 = 2,
		Team3 = 4,
		Team4 = 8,
		Team5 = 16,
		Team6 = 32,
		Team7 = 64,
		Team8 = 128,
	}
}
