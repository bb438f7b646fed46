/*
 * Holds a combat entity's health, level, experience, score and a main-player performance meter,
 * and resolves incoming damage, death, healing and recycling. Damage comes in through TakeDamage
 * or DirectDamage, which apply the RulesMixin modifiers of both sides, lower health, raise rules
 * events and call Die at zero health. Die credits the killer through the Award methods, which also
 * pass each award up the Creator chain, then notifies the entity controller and starts the recycle
 * countdown. Update runs every frame to advance charging, weapon cooling, the recycle timer and
 * performance drain, and to react to changes in the Health, Level, Gravity and Stun modifiers.
 * entityEvent_OnReuse resets the per-life state; the performance tuning data sits in a static
 * field shared by every instance and is sorted on the first reuse.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TalviNia;
using common.x;
using Rules;
using Utilities;

public class CombatData : EntityComponent 
{
	/// <summary>
	/// Starts true. Die clears it; Respawn and entityEvent_OnReuse set it again. TakeDamage,
	/// DirectDamage and Die check it, so a dead entity takes no damage and dies only once per life.
	/// </summary>
	private bool m_isAlive = true;
	/// <summary>
	/// Copied from the object definition on reuse. DoRecycle returns the object to the
	/// EntityObjectManager only when this is set.
	/// </summary>
	private bool m_resetOnDeath;
	/// <summary>
	/// Set once Recycle has been requested. Update keeps calling DoRecycle while the entity is
	/// dead, and this flag stops a second Recycle. Reuse and Respawn clear it.
	/// </summary>
	private bool m_isRecycling;
	public float m_maxHealthPoints = 100;
	public float m_healthPoints;
	/// <summary>
	/// Together with the next two fields, stores the last Health, HealthPercent and Level modifier
	/// values seen, so Update rebuilds max health or the level only when a modifier actually
	/// changes.
	/// </summary>
	private float currentHealthModifier;
	private float currentHealthPercentModifier;
	private int currentLevelModifier;
	/// <summary>
	/// The Gravity modifier amount already added to the movement controller's gravity. On a change,
	/// Update adds only the difference.
	/// </summary>
	private float currentAdditionalGravity;
	/// <summary>
	/// Allegiance bit mask. Bit 0 marks the player team, and two entities are allies when their
	/// masks share any bit.
	/// </summary>
	private uint m_allegience;
	public int m_level;
	public float m_exp;
	public GameObject healthBar;
	public int kills;
	public float score;
	public float damageDone;
	public float damageTaken;
	public float damageBlocked;
	public float blockRecoveryTime;	
	/// <summary>
	/// Despite its name, this holds the Time.time of the last accepted hit, not an elapsed span.
	/// Update measures the block regeneration delay from it.
	/// </summary>
	public float timeSinceLastHit;
	/// <summary>
	/// Tag an object's definition must carry for kills and hits on it to count toward awards and
	/// damage statistics.
	/// </summary>
	private string validObjectTypeForAwards = "character";

	/// <summary>
	/// Healing applied during the current frame, counting only what fit under max health.
	/// LateUpdate shows it as a single kicker and then clears it.
	/// </summary>
	public float queuedHeal;
	public GameTuningData gtd;

	public AnimationVar m_deathAnimationVar;
	public float secondaryAttackCharge;
	/// <summary>
	/// Seconds needed for a full charge, set by SecondaryAttackCharge. At zero or below, Update
	/// does not advance the charge.
	/// </summary>
	private float chargeRate;
	public bool IsMeleeAttackCharge;
	public float weaponHeat;
	/// <summary>
	/// Damage absorbed by blocking that counts against the BlockValue budget. Update lowers it
	/// after BlockRegenDelay, and LevelSet resets it to zero.
	/// </summary>
	public float m_damageWhileBlocking;
	public int eliteRarity;

	/// <summary>
	/// Stored projectile penetration count. When this plus the ProjectilePenetration modifier
	/// equals -1, InvokePenetration does nothing.
	/// </summary>
	public int m_penetration = -1;

	private static Color blockColor = new Color(0.537f, 0.694f, 1.0f);
	private static Color armorColor = new Color(0.8f, 0.78f, 0.67f);
	
	private static Vector3 kickerOffsetTakeDamage = new Vector3(0.0f, 0.35f, 0.0f);
	private static Vector3 kickerOffsetComboDamage = new Vector3(0.0f, 0.28f, 0.0f);
	private static Vector3 kickerOffsetDirectDamage = new Vector3(0.0f, 0.28f, 0.0f);
	/// <summary>
	/// Offset added to damage kickers so several hits in one frame don't overlap. Each hit shifts
	/// it by damageKickerOffsetIteration, and LateUpdate resets it every frame.
	/// </summary>
	public Vector3 damageKickerOffset = Vector3.zero;
	public Vector3 damageKickerOffsetIteration = new Vector3(0.01f, -0.01f);
	public float killScoreMultiplier = 1.0f;
	public float killSlowSpeed = 0.2f;
	public float killSlowDuration = 0.01f;
	public float hitFlashDuration = 0.1f;
	public int secondaryResourceMax = 5;
	/// <summary>
	/// Last Stun modifier value seen, used to raise "stunned" and "stunBreak" only when the value
	/// crosses zero.
	/// </summary>
	private float stunned = 0.0f;
	public float restedXPMultiplier = 2.0f;
	public float normalXPMultiplier = 1.0f;
	public bool usingRestXPBoost = false;
	/// <summary>
	/// Fraction of incoming damage used as the random spread in SetDamageVariance. A value of 0.05
	/// gives plus or minus 5%.
	/// </summary>
	public float damageVariance = 0.05f;
	public Vector3 currentTargetPosition = Vector3.zero;
	/// <summary>
	/// Option table reused for text kickers. It is cleared before each use, so it holds only the
	/// options of the current kicker.
	/// </summary>
	private Hashtable kickerData = new Hashtable();
	/// <summary>
	/// Callbacks run on death. Die and DoRecycle both run the list and then clear it, so each
	/// callback runs once.
	/// </summary>
	public List<Action> deathActions = new List<Action>();
	/// <summary>
	/// Backed by the saved persistent player data, so only the main player character has a value.
	/// For any other entity, reads return 0 and writes are dropped.
	/// </summary>
	public int secondaryResourceRemaining
	{
		get
		{
			if (IsMainPlayerCharacter)
			{
				return GameManager.Instance.SavedData.PersistentPlayerData.numSecondaryAttackResources;
			}
			else
			{
				return 0;
			}
		}
		set
		{
			if (IsMainPlayerCharacter)
			{
				GameManager.Instance.SavedData.PersistentPlayerData.numSecondaryAttackResources = value;
			}
		}
	}
			
	/// <summary>
	/// Seconds between death and recycling, copied from the definition on reuse. A value of zero or
	/// less makes Die recycle at once.
	/// </summary>
	public float m_recycleDelay = 5;
	public float recycleTimer;
	
	// Performance XP
	public static Rules.PerformanceData performanceTuningData;
	/// <summary>
	/// Performance meter value. UpdatePerformanceValue clamps it between 0 and the Points of the
	/// last stratum.
	/// </summary>
	public float PerfPoints;
	public float PerfScoreMultiplier = 1.0f;
	/// <summary>
	/// Index into the sorted strata of the highest stage reached, or -1 when the meter is below the
	/// first stage.
	/// </summary>
	public int CurrentPerfIndex = -1;
	/// <summary>
	/// Set on reaching the last stratum. While it is set, stages don't step down, and the state
	/// ends only when the meter drains to exactly 0.
	/// </summary>
	public bool InPerfSuperState;
	/// <summary>
	/// Points drained per second by Time events: BaseDrain times the current stage's
	/// DrainMultiplier.
	/// </summary>
	public float PerfDrainRate;
	/// <summary>
	/// Seconds left before time drain resumes. Each DidDamage event refills it.
	/// </summary>
	public float PerfDrainDelay;
	/// <summary>
	/// Handle of the sound played on the last stage increase, stopped before the next one starts.
	/// </summary>
	private AudioObject PerformanceStinger;

	/// <summary>
	/// Set in OnEnable. Update uses it to keep the local z position at zero.
	/// </summary>
	public Transform cachedTransform;
	/// <summary>
	/// Local scale captured in Start. ScaleRevert tweens back to it.
	/// </summary>
	Vector3 originalScale;	
	private RulesMixin m_rulesMixin;
	private WargearManager m_wargearManager;
	private GameplayStatTracker m_gameplayStatTracker;
	private ObjectDescription m_objectDescription;
	
	/// <summary>
	/// The rules mixin is looked up once and cached. A null result is not cached, so it is looked
	/// up again on the next access.
	/// </summary>
	public RulesMixin rulesMixin 
	{
		get 
		{
			if (m_rulesMixin == null) 
			{
				m_rulesMixin = RulesSystemCallbacks.Instance.GetRulesMixin(this.gameObject);
			}
			return m_rulesMixin;
		}
	}
	
	/// <summary>
	/// Same lazy caching as rulesMixin, for a component on this object. A missing component returns
	/// null and is searched for again on every access.
	/// </summary>
	public WargearManager wargearManager 
	{
		get 
		{
			if (m_wargearManager == null)
			{
				m_wargearManager = GetComponent<WargearManager>();
			}
			return m_wargearManager;
		}
	}
	
	public GameplayStatTracker gameplayStatTracker
	{
		get 
		{
			if (m_gameplayStatTracker == null) 
			{
				m_gameplayStatTracker = this.gameObject.GetComponent<GameplayStatTracker>();
			}
			return m_gameplayStatTracker;
		}
	}
	
	public ObjectDescription objectDescription 
	{
		get 
		{
			if (m_objectDescription == null)
			{
				m_objectDescription = this.gameObject.GetComponent<ObjectDescription>();
			}
			return m_objectDescription;
		}
	}
	
	public ComponentAccessor accessor;
	
	/// <summary>
	/// Per-weapon-category counters, keyed by the bucket name from GetVictimName. One instance
	/// holds melee hits and kills, the other ranged.
	/// </summary>
	public class StatTracker
	{
		public Dictionary<string, int> killsByCreatureType = new Dictionary<string, int>();
		public Dictionary<string, int> damageByCreatureType = new Dictionary<string, int>();		
	}
	
	/// <summary>
	/// Kinds of input to UpdatePerformanceValue. Each case scales its value in its own way there.
	/// </summary>
	public enum PerformanceEvent
	{
		Time = 0,
		Kill = 1,
		TookDamage = 2,
		DidDamage = 3,
		Custom = 4,
		Pickup = 5,
	}
	
	public StatTracker m_rangeStats = new StatTracker();
	public StatTracker m_meleeStats = new StatTracker();
	
	public uint Allegiance
	{
		get
		{
			return m_allegience;
		}
	}
	
	public bool IsAlive
	{
		get
		{
			return m_isAlive;
		}
	}
	
	public float MaxHitpoints
	{
		get
		{			
			return m_maxHealthPoints;
		}
	}

	public float expToLevel = -1;
	/// <summary>
	/// Experience needed for the next level, computed on demand and cached in expToLevel; a
	/// negative cache means recompute. Without a level graph it is expForLevel*(1 +
	/// level*valueLevel); for example expForLevel 100, level 3 and valueLevel 0.5 give 100 +
	/// 100*3*0.5 = 250.
	/// </summary>
	public float expRequired
	{
		get
		{
			if (expToLevel < 0) 
			{
				// graph system overrides the old exp->level function.
				if (m_objectDefinition.expLevelGraph != null)
				{
					expToLevel = m_objectDefinition.expLevelGraph.Evaluate(m_level, this);
					expToLevel = GameManager.Instance.ProgressionScale(expToLevel, m_level, this.gameObject);					
				}
				else
				{
					expToLevel = m_objectDefinition.expForLevel + m_objectDefinition.expForLevel * m_level * m_objectDefinition.valueLevel;
				}
			}
			return expToLevel;
		}
	}

	/// <summary>
	/// True only while a LevelManager exists, has a main player, and that player's object is this
	/// object.
	/// </summary>
	public bool IsMainPlayerCharacter
	{
		get
		{
			if (LevelManager.Exists && LevelManager.Instance.MainPlayer != null && LevelManager.Instance.MainPlayer.go == this.gameObject)
			{
				return true;
			}
			else
			{
				return false;
			}
		}
	}

	/// <summary>
	/// Tests bit 0 of the allegiance mask: a mask of 3 is on the player team, a mask of 2 is not.
	/// </summary>
	public bool IsPlayerTeam
	{
		get
		{
			return (m_allegience & 0x01) != 0;
		}
	}
	
	/// <summary>
	/// Health as a number from 0 to 100, not a fraction.
	/// </summary>
	public float CurrentHealthPercent
	{
		get
		{
			return (m_healthPoints/m_maxHealthPoints) * 100;
		}
	}

	/// <summary>
	/// Registers with the shared ComponentAccessor so other components can reach this one through
	/// accessor.combatData. OnDestroy clears the link again.
	/// </summary>
	public override void Awake()
	{
		base.Awake();
		accessor = ComponentAccessor.OnAwake(this);
		accessor.combatData = this;
	}

	private void OnDestroy()
	{
		accessor.combatData = null;
		ComponentAccessor.OnDestroy(this);
	}

	/// <summary>
	/// Pulls tuning values from GameTuningData, replacing the inspector defaults of these fields.
	/// </summary>
	public void Start() 
	{
		gtd = GameTuningData.Get();
		killSlowSpeed = gtd.gameplayData.killSlowSpeed;
		killSlowDuration = gtd.gameplayData.killSlowDuration;
		killScoreMultiplier = gtd.scoreData.killMultiplier;
		hitFlashDuration = gtd.gameplayData.hitFlashDuration;
		secondaryResourceMax = GameTuningData.Get().secondaryResourceMax;
		restedXPMultiplier = GameTuningData.Get().restXPTuningData.restXPmultiplier;
		normalXPMultiplier = GameTuningData.Get().restXPTuningData.normalXPmultiplier;
		originalScale = transform.localScale;
	}
	
    public void OnEnable()
    {
		cachedTransform = transform;
    }

	/// <summary>
	/// Subscribes the collision handler at initialization, not on each reuse, so pooled reuses
	/// don't add it again.
	/// </summary>
	protected override void entityEvent_OnInitialize (Hashtable data)
	{
		base.entityEvent_OnInitialize(data);
		m_entityController.OnEnterCollision += entityEvent_OnEnterCollision;		
	}
	
	/// <summary>
	/// Resets per-life state from the object definition each time a pooled object is reused.
	/// </summary>
	protected override void entityEvent_OnReuse(Hashtable data)
	{
		m_maxHealthPoints = m_objectDefinition.health;
		m_resetOnDeath = m_objectDefinition.resetOnDeath;
		m_penetration = m_objectDefinition.penetration;
		m_recycleDelay = m_objectDefinition.recycleDelay;
		
		// LevelSet rebuilds max health for the definition's level. Health is set to full a few
		// lines later, so the health share LevelSet keeps is overwritten here.
		LevelSet(m_objectDefinition.level);
		
		// The root object takes the definition's layer, while every child hierarchy is forced into
		// the Character layer.
		gameObject.layer = LayerMask.NameToLayer(objectDescription.ObjectDefinitionReference.layer);
		for (int i = 0; i < transform.childCount; i++)
		{
			LayerHelpers.SetLayersRecursively(transform.GetChild(i).gameObject, LayerMask.NameToLayer("Character"), Mathf.Infinity);
		}
		
		m_healthPoints = m_maxHealthPoints;
		m_isAlive = true;
		m_isRecycling = false;
		// Every object except the one named "InventoryPlayer" starts with the advance movement
		// behaviour.
		if (accessor.movementController != null && 
			!this.gameObject.name.Equals("InventoryPlayer"))
		{
			accessor.movementController.SetMovementBehaviour<MovementAdvance>();
		}
		
		// The first reuse of any instance loads the shared strata and sorts them in ascending
		// order of Points. The stage stepping in UpdatePerformanceValue and the clamp to the last
		// entry depend on that order.
		if (performanceTuningData == null)
		{
			GameTuningData gtd = GameTuningData.Get();
			performanceTuningData = gtd.PerformanceData;
			performanceTuningData.PerformaceStrata.Sort(SortByPerformancePoints);
		}
		
		PerfPoints = 0;
		InPerfSuperState = false;
		PerfDrainRate = performanceTuningData.BaseDrain;
		PerfScoreMultiplier = 1.0f;
		PerfDrainDelay = 0.0f;
		CurrentPerfIndex = -1;
		
		// Paired with the unsubscribe in entityEvent_OnRecycle, so repeated reuses don't stack
		// handlers.
		objectDescription.OnSetupComplete += ObjectDescriptionSetupComplete;
		
		eliteRarity = 0;
	}
	
	protected override void entityEvent_OnRecycle(Hashtable data)
	{
		// Characters are registered with the level only under the "limitedEnemies" mode (see
		// SetAllegiance), so only then are they unregistered.
		if (LevelManager.Exists && GameModeManager.Instance.ContainGameModeTag("limitedEnemies"))
		{
			LevelManager.Instance.UnRegisterLevelCharacter(this);
		}
		
		objectDescription.OnSetupComplete -= ObjectDescriptionSetupComplete;
	}
	
	public void ObjectDescriptionSetupComplete(GameObject obj)
	{
	}
	
	/// <summary>
	/// Removes a fraction of score and silver pickup score, chosen by the current challenge index.
	/// For example, a penalty of 0.25 turns a score of 400 into 300.
	/// </summary>
	void AdjustScoreForRespawn()
	{
		if(gameplayStatTracker != null)
		{
			// A list that is too short only logs an error here; the read below is still attempted
			// with the same index.
			if (GameTuningData.Get().scoreData.respawnPenalty.Count <= GameManager.Instance.SessionData.currentChallengeIndex)
			{
				GARLETORDebug.LogError("There are not enough entries in the respawnPenalty list to cover all the difficulty levels available in the game.  Check respawnPenalty in the gametuning XML");
			}
			
			float penaltyPercentage = GameTuningData.Get().scoreData.respawnPenalty[GameManager.Instance.SessionData.currentChallengeIndex];
			
			//Adjust by the respawn penalty amount 
			score -= score * penaltyPercentage;
			gameplayStatTracker.silverPickupScore -= gameplayStatTracker.silverPickupScore * penaltyPercentage;
		}
	}
	
	/// <summary>
	/// Restores full health and life without a pool reuse. It reapplies the challenge statuses and
	/// then applies the respawn score penalty.
	/// </summary>
	public void Respawn()
	{
		m_healthPoints = m_maxHealthPoints;
		m_isAlive = true;
		m_isRecycling = false;
		recycleTimer = 0.0f;

		ApplyGameModeStatus();
		AdjustScoreForRespawn();
	}
		
	/// <summary>
	/// Ascending comparer on Points, used to sort the strata.
	/// </summary>
	int SortByPerformancePoints(Rules.PerformanceStage a, Rules.PerformanceStage b)
	{
		if (a.Points > b.Points)
		{
			return 1;
		}
		if (a.Points == b.Points)
		{
			return 0;
		}
		return -1;
	}
	
	/// <summary>
	/// Acts only for the main player character. It adjusts the meter by event type and clamps it,
	/// then moves CurrentPerfIndex across strata, updating drain rate and score multiplier and
	/// raising rules events for each change.
	/// </summary>
	public void UpdatePerformanceValue(PerformanceEvent eventType, float value)
	{
		if (IsMainPlayerCharacter)
		{
			// Kept so that, after clamping, the code can tell whether the stage has to step up or
			// down.
			float OldPerformancePoints = PerfPoints;
			switch(eventType)
			{
				case PerformanceEvent.Kill:
					PerfPoints += value * performanceTuningData.KillMultiplier;
					break;
				case PerformanceEvent.DidDamage:
					// Dealing damage adds no points. It pauses the time drain for DamageDrainDelay
					// seconds.
					PerfDrainDelay = performanceTuningData.DamageDrainDelay;
					break;
				case PerformanceEvent.TookDamage:
					{
						// For example, a hit of 10% of max health gives value 0.1. With multiplier
						// 50 and a -20% modifier, the penalty is 5 - 1 = 4 points. Max stops a
						// large negative modifier from adding points.
						float bonusPenalty = value * performanceTuningData.TakeDamageMultiplier;
						bonusPenalty += bonusPenalty * rulesMixin.GetModifier(ModifierType.PerformanceBarDecayDamagePercent) * 0.01f;
						PerfPoints -= Mathf.Max(0.0f, bonusPenalty);
						break;
					}
				case PerformanceEvent.Time:
					{
						// Update passes deltaTime as the value, so the drain is per second at the
						// current PerfDrainRate.
						float bonusPenalty = value * PerfDrainRate;
						bonusPenalty += bonusPenalty * rulesMixin.GetModifier(ModifierType.PerformanceBarDecayTimePercent) * 0.01f;
						PerfPoints -= Mathf.Max(0.0f, bonusPenalty);
						break;
					}
				case PerformanceEvent.Custom:
					PerfPoints += value;
					break;
				case PerformanceEvent.Pickup:
					PerfPoints += value * performanceTuningData.PickupPerformanceValue;
					break;
			}
			// The upper bound is the Points of the last, and after sorting the highest, stratum.
			PerfPoints = Mathf.Clamp(PerfPoints, 0.0f, performanceTuningData.PerformaceStrata[performanceTuningData.PerformaceStrata.Count - 1].Points);
			// In the super state the stage does not step down as points fall. Only draining to
			// exactly 0 resets everything to base values and raises "superStateExit".
			if (InPerfSuperState)
			{
				if (PerfPoints == 0)
				{
					InPerfSuperState = false;
					PerfDrainRate = performanceTuningData.BaseDrain;
					PerfScoreMultiplier = 1.0f;
					CurrentPerfIndex = -1;
					rulesMixin.OnEvent("superStateExit", gameObject, gameObject);
				}
			}
			else if (OldPerformancePoints != PerfPoints)
			{
				if (OldPerformancePoints > PerfPoints)
				{
					bool Decreased = false;
					// Steps down, possibly across several stages at once, while the current
					// stage's threshold is above the points. At index -1, the base drain and a
					// score multiplier of 1 are restored.
					while (CurrentPerfIndex >= 0 && performanceTuningData.PerformaceStrata[CurrentPerfIndex].Points > PerfPoints)
					{
						CurrentPerfIndex--;
						Decreased = true;
						if (CurrentPerfIndex >= 0)
						{
							PerfDrainRate = performanceTuningData.BaseDrain * performanceTuningData.PerformaceStrata[CurrentPerfIndex].DrainMultiplier;
							PerfScoreMultiplier = performanceTuningData.PerformaceStrata[CurrentPerfIndex].ScoreMultiplier;
						}
						else
						{
							PerfDrainRate = performanceTuningData.BaseDrain;
							PerfScoreMultiplier = 1.0f;
						}
					}
					if (Decreased)
					{
						rulesMixin.OnEvent("carnageStateDecreased", gameObject, gameObject);
					}
				}
				else // Increased
				{
					bool Incresed = false;
					// Steps up through every stage whose threshold has been reached. For example,
					// with strata at 10, 30 and 60, points going from 5 to 35 move the index from
					// -1 to 1, playing each stage's sound and stopping the previous one. Reaching
					// the last index enters the super state.
					while (CurrentPerfIndex + 1 <= performanceTuningData.PerformaceStrata.Count - 1 && performanceTuningData.PerformaceStrata[CurrentPerfIndex + 1].Points <= PerfPoints)
					{
						CurrentPerfIndex++;
						
						Incresed = true;
						if (CurrentPerfIndex == performanceTuningData.PerformaceStrata.Count - 1)
						{
							InPerfSuperState = true;
							rulesMixin.OnEvent("superStateEnter", gameObject, gameObject);
						}
						PerfDrainRate = performanceTuningData.BaseDrain * performanceTuningData.PerformaceStrata[CurrentPerfIndex].DrainMultiplier;
						PerfScoreMultiplier = performanceTuningData.PerformaceStrata[CurrentPerfIndex].ScoreMultiplier;
						
						if (null != PerformanceStinger)
						{
							AudioController.Stop(PerformanceStinger.audioID);
						}
						PerformanceStinger = AudioController.Play(performanceTuningData.PerformaceStrata[CurrentPerfIndex].sfx);
				}
					if (Incresed)
					{
						rulesMixin.OnEvent("carnageStateIncreased", gameObject, gameObject);
					}
				}
			}
		}
	}

	/// <summary>
	/// Returns null while the meter is below the first stage.
	/// </summary>
	public Rules.PerformanceStage GetCurrentPerformanceStage()
	{
		Rules.PerformanceStage CurrentStage = null;
		if (CurrentPerfIndex >= 0)
		{
			CurrentStage = performanceTuningData.PerformaceStrata[CurrentPerfIndex];
		}
		return CurrentStage;
	}

	/// <summary>
	/// Returns a fraction from 0 to 1 of the top stratum's Points, or 0 before the tuning data has
	/// been loaded.
	/// </summary>
	public float GetPerformancePercentage()
	{
		float result = 0.0f;
		if (performanceTuningData != null)
		{
			result = PerfPoints / performanceTuningData.PerformaceStrata[performanceTuningData.PerformaceStrata.Count - 1].Points;
		}
		return result;
	}

	/// <summary>
	/// Turns a 0 to 1 percentage into points, rounded up, and applies the difference as a Custom
	/// event, so clamping and stage changes take the usual path. For example, a max of 100 and a
	/// percent of 0.455 give 46.
	/// </summary>
	public void SetPerformancePercentage(float percent)
	{
		if (performanceTuningData != null)
		{
			float maxPerformancePoints = performanceTuningData.PerformaceStrata[performanceTuningData.PerformaceStrata.Count - 1].Points;
			float newPerformancePoints = Mathf.Ceil(maxPerformancePoints * percent);
			float deltaPoints = newPerformancePoints - PerfPoints;
			UpdatePerformanceValue(PerformanceEvent.Custom, deltaPoints);
		}
	}
	
	/// <summary>
	/// Negative damage becomes 0.01. Otherwise the damage gets a random spread of plus or minus
	/// damageVariance, so 100 damage at 0.05 lands between 95 and 105.
	/// </summary>
	float SetDamageVariance(float damage)
	{
		if(damage < 0)
		{
			return 0.01f;
		}
		
		float variance = damage * damageVariance;
		float vairDamage = damage + RulesManager.random.Range(-variance, variance);

		return vairDamage;
	}
		
	/// <summary>
	/// Damage tagged "noDirection" never counts as coming from behind. For ranged hits, the
	/// origin's and target's forward vectors are compared; for melee hits, the direction to the
	/// origin is compared with the target's forward vector. Either way the threshold is a dot
	/// product of 0.5, about 60 degrees.
	/// </summary>
	bool DamagedFromBehind(GameObject origin, bool byRangedWeapon, XHashSet<string> damageTypes)
	{
		bool result = true;
		
		if (damageTypes.Contains("noDirection"))
			return false;
		
		if (byRangedWeapon)
		{
			float dot = Vector3.Dot(origin.transform.forward, transform.forward);
			
			if (dot < 0.5f)
			{
				result = false;
			}
		}
		else
		{
			Vector3 toOrigin = Vector3.Normalize(origin.transform.position - transform.position);
			float dot = Vector3.Dot(toOrigin, transform.forward);
			
			if (dot > 0.5f)
				result = false;
		}
		
		return result;
	}

	/// <summary>
	/// Applies a hit in this order: variance, required tags, dodge, the Deflect, Reflect and
	/// Invulnerable early returns, damage percentages, huge hit, block, armor, health loss, events
	/// and stats, kicker, life steal, hit flash, then death or a save. Returns the damage taken off
	/// health, or 0.
	/// </summary>
	public float TakeDamage(float damage, GameObject damageSource, XHashSet<string> damageTypes, GameObject origin, float specialArmorPierce = 0.0f)
	{
		if (m_isAlive && LevelManager.Exists)
		{
			// Variance is applied first, so the percentage modifiers below scale the spread as
			// well.
			damage = SetDamageVariance(damage);
			
			int hitType = 0;
			
			using (Benchmark.Start("CombatData:TakeDamage"))
			{
				bool canDamage = true;
				// A comma-separated list of tags, all of which must appear in damageTypes. If any
				// tag is missing, the hit does nothing and returns 0.
				string requirements = objectDescription.ObjectDefinitionReference.data.GetMaybe("RequiresDamageTag");
				if (!string.IsNullOrEmpty(requirements))
				{
					string[] tags = requirements.Split(',');
					for(int i = 0; i < tags.Length; ++i)
					{
						if (!damageTypes.Contains(tags[i]))
						{
							canDamage = false;
							break;
						}
					}
				}
				
				if (canDamage)
				{
					// Recorded before dodge and block, so even a dodged or blocked hit delays
					// block regeneration.
					timeSinceLastHit = Time.time;
					ComponentAccessor damageSourceAccess = ComponentAccessor.GetAccessor(damageSource);
					float dodgeChance = rulesMixin.GetModifier(ModifierType.DodgeChance);
					float dodgeArmorMod = rulesMixin.GetModifier(ModifierType.DodgeArmorBonusPercent);
					float armor = rulesMixin.GetModifier(ModifierType.Armor);
					// ArmorPercent scales flat armor: 40 armor with +50% gives 60.
					armor = armor + (armor * rulesMixin.GetModifier(ModifierType.ArmorPercent) * 0.01f);
					if (dodgeArmorMod > 0.0f)
					{
						// Armor adds dodge through armor/(50*level + armor), capped at 0.8, times
						// the bonus. At level 2 with 100 armor that is 100/200 = 0.5, so a bonus
						// of 10 adds 5.
						dodgeChance += Mathf.Min(armor / (50 * m_level + armor), 0.8f) * dodgeArmorMod;							
					}
					
					if (dodgeChance > 0.0f)
					{						
						// The attacker's DodgeHit modifier lowers the dodge chance before the
						// roll.
						float dodgeHit = damageSourceAccess.combatData.rulesMixin.GetModifier(ModifierType.DodgeHit);
						dodgeChance -= dodgeHit;
						if (dodgeChance > 0.0f)
						{
							// The roll is against the dodge chance truncated to a whole percent,
							// so 25.7 counts as 25.
							if (RulesManager.random.Next(0, 100) < (int)dodgeChance)
							{
								kickerData.Clear();								
								kickerData.Add(TextKickerGroup.Key.OFFSET_POSITION, kickerOffsetTakeDamage);
								Vector3 kickerPosition = Utilities.WorldObjectHelpers.ConvertWorldPosToUIPos(transform.position);
								TextKickerGroup.Instance.AddKicker(
									kickerPosition,	
									1.07f, 
									LocManager.Instance.GetLocString("dodge"),
									blockColor,
									kickerData);	
								rulesMixin.OnEvent("damage_dodged", gameObject, damageSource);
								return 0;
							}
						}
					}
					
					Color textColor = Color.white;
					RulesMixin damageSourceRules = RulesSystemCallbacks.Instance.GetRulesMixin(damageSource);

					// If Reflect or Deflect are available, this damage has already been handled, so it is not applied again.
					if (rulesMixin.GetModifier(ModifierType.Deflect) > 0.0f || rulesMixin.GetModifier(ModifierType.Reflect) > 0.0f)
					{
						return 0;
					}
					else if (rulesMixin.GetModifier(ModifierType.Invulnerable) > 0.0f)
					{
						// An invulnerable target with a "live" status flashes briefly through a
						// layer swap. The damage is ignored either way.
						if (rulesMixin.HasStatusWithTag("live"))
						{
							StartCoroutine(accessor.characterManager.SetAndRevertObjectLayer(10, 24, 0.1f));
						}
						return 0;
					}
														
					// The attacker's DamagePercent and the victim's DamageReceivedPercent
					// compound: 100 damage with +20% and then +10% gives 132.
					damage = damage + (damage * damageSourceRules.GetModifier(ModifierType.DamagePercent) * 0.01f);
					damage = damage + (damage * rulesMixin.GetModifier(ModifierType.DamageReceivedPercent) * 0.01f);
					
					float hugeHitChance = damageSourceRules.GetModifier(ModifierType.HugeHitChance);
					if (RulesManager.random.Range(0.0f,100.0f) <= hugeHitChance)
					{
						// Critcal Hit
						damage = damage + (damage * (damageSourceRules.GetModifier(ModifierType.HugeHitDamageDonePercent) * 0.01f));
						// hitType 1 marks a huge hit, which later switches the kicker to large
						// yellow text.
						hitType = 1;
						
						damageSourceRules.OnEvent("damage_dealt_critical", damageSource, this.gameObject);
						rulesMixin.OnEvent("damage_taken_critical", this.gameObject, damageSource);
					}
					
					
					float blockAmount = rulesMixin.GetModifier(ModifierType.BlockValue);
					
					// While budget remains, a block absorbs the whole hit even if the hit is
					// larger than what is left. For example, BlockValue 50 with 40 already used
					// absorbs a 30 hit and leaves 70 used, so the next hit breaks the block.
					if (blockAmount > 0.0f && rulesMixin.GetModifier(ModifierType.Block) > 0.0f)
					{
						if (m_damageWhileBlocking < blockAmount)
						{
							m_damageWhileBlocking += damage;
							damageBlocked += damage;
							
							kickerData.Clear();								
							kickerData.Add(TextKickerGroup.Key.OFFSET_POSITION, kickerOffsetTakeDamage);
							float displayDamage = damage;
							// Values above 1 are shown as whole numbers; smaller values are shown
							// with their fraction.
							if (displayDamage > 1.0f)
							{
								displayDamage = (int)displayDamage;
							}
							Vector3 kickerPosition = Utilities.WorldObjectHelpers.ConvertWorldPosToUIPos(transform.position);
							TextKickerGroup.Instance.AddKicker(
								kickerPosition,	
								1.07f, 
								String.Format("({0})", RulesManager.Instance().callbacks.GetDisplayNumber(displayDamage)),
								blockColor,
								kickerData);
							
							damage = 0f;
							rulesMixin.OnEvent("damage_blocked", this.gameObject, damageSource);
						}
						else
						{	
							// The block budget is spent, so this hit passes through and the block
							// is ended through rules events.
							rulesMixin.OnEvent("block_break", this.gameObject, damageSource);
							rulesMixin.OnEvent("end_block_request", this.gameObject, this.gameObject);							
						}
					}

					// Any positive piercing, from the attacker or from the caller's argument,
					// skips armor entirely rather than reducing it.
					float armorPierce = damageSourceRules.GetModifier(ModifierType.ArmorPiercing) + specialArmorPierce;
					if (armor < 0)
						armor = 0;
					float armorDamage = damage;
					if (armorDamage > 0.0f && armorPierce <= 0.0f)
					{
						// Same curve as the dodge bonus, capped at 80%. At level 5 with 250 armor,
						// 250/500 = 0.5, which halves the damage.
						float armorReduction = Mathf.Min(armor / (50 * m_level + armor), 0.8f);
						armorDamage -= armorDamage * armorReduction;
					}
					
					if (armorDamage > 0.0f)
					{
						damageTaken += armorDamage;
						
						m_healthPoints -= armorDamage;
						if (m_healthPoints < 0.0f)
						{
							m_healthPoints = 0.0f;
						}
						
						rulesMixin.OnEvent("damage_taken", this.gameObject, damageSource);
						damageSourceRules.OnEvent("damage_dealt", damageSource, this.gameObject);

						// The damage is passed as a fraction of max health, which the TookDamage
						// multiplier then scales.
						UpdatePerformanceValue(PerformanceEvent.TookDamage, armorDamage/m_maxHealthPoints);
						// The attacker's AwardHit records stats and forwards the hit through the
						// attacker's creator chain.
						damageSourceAccess.combatData.AwardHit(armorDamage, objectDescription.ObjectDefinitionReference, damageTypes);
						kickerData.Clear();								
						kickerData.Add(TextKickerGroup.Key.OFFSET_POSITION, kickerOffsetComboDamage);
						Vector3 kickerPosition = Utilities.WorldObjectHelpers.ConvertWorldPosToUIPos(transform.position);							
						string damageText = String.Empty;
						float textScale = 1.2f;
					
						// Damage under 1 is shown as "1". On an armored target, that text is
						// smaller and uses the armor colour.
						if (armorDamage < 1.0f)
						{												 
							damageText = "1";
							if ((int)armor > 0)
							{
								damageText = String.Format("{0}", damageText);
								textScale = 1.0f;		
								textColor = armorColor;
							}							
						}
						else
						{						
				    		damageText = RulesManager.Instance().callbacks.GetDisplayNumber((int)armorDamage);
							
							if ((int)armor > 0 && armorPierce <= 0.0f)
							{
								damageText = String.Format("{0}", damageText);
								
								// Armor absorbed more than three quarters of the pre-armor damage,
								// so the text is smaller and uses the armor colour.
								if (armorDamage < damage * 0.25f)
								{
									textScale = 1.1f;
									textColor = armorColor;
								}
								else
								{
									textScale = 1.2f;
									textColor = Color.white;
								}
							}
						}
						
						if (hitType == 1)
						{
							textColor = Color.yellow;
							textScale = 1.7f;
						}
						
						TextKickerGroup.Instance.AddKicker(
							kickerPosition + damageKickerOffset,	
							textScale, 
							damageText,
							textColor,
							kickerData);			
						
						damageKickerOffset += damageKickerOffsetIteration;
						
						float lifeStealPercent = damageSourceRules.GetModifier(ModifierType.LifeStealPercent) * 0.01f;
						// Life steal heals the attacker by a share of the applied damage, but only
						// when the victim has a "live" status. For example, 40 damage at 25% heals
						// 10.
						if (lifeStealPercent > 0.0f && rulesMixin.HasStatusWithTag("live"))
						{
							damageSourceAccess.combatData.Heal(armorDamage * lifeStealPercent, damageSourceAccess);
						}
												
						if (accessor.characterManager != null)
						{
							StartCoroutine(accessor.characterManager.SetAndRevertObjectLayer(10, 22, hitFlashDuration));
						}
						
						// Health can be compared with exactly zero because the subtraction above
						// is clamped. A positive SavedFromDeath modifier leaves 1 health point
						// instead of dying.
						if (m_healthPoints == 0.0f)
						{
							float savedFromDeath = rulesMixin.GetModifier(ModifierType.SavedFromDeath);
							if (savedFromDeath <= 0)
							{
								Die(damageSourceAccess, damageTypes);
							}
							else
							{
								m_healthPoints = 1;
								rulesMixin.OnEvent("savedFromDeath", gameObject, damageSource);
							}
						}
						return armorDamage;
					}
				}				
			}
		}
		return 0;
	}

	// For abilities that need to deal damage outside of the weapon attack animation (e.g. thrown weapons)
	public float DirectDamage(float damage, GameObject damageSource, XHashSet<string> damageTypes, bool ignoreType)
	{
		// Unlike TakeDamage, this path has no dodge, block, armor or huge hit. ignoreType also
		// skips the required-tag check.
		if (LevelManager.Exists)
		{							
			if (!ignoreType)
			{
				bool canDamage = true;
				string requirements = objectDescription.ObjectDefinitionReference.data.GetMaybe("RequiresDamageTag");
				if (!string.IsNullOrEmpty(requirements))
				{
					string[] tags = requirements.Split(',');
					for(int i = 0; i < tags.Length; ++i)
					{
						if (!damageTypes.Contains(tags[i]))
						{
							canDamage = false;
							break;
						}
					}
				}
				
				if (!canDamage)
				{
					return 0;
				}
			}

			// A dead or invulnerable target takes nothing and gets 0 back.
			if (m_isAlive && rulesMixin.GetModifier(ModifierType.Invulnerable) <= 0.0f)
			{
				Color textColor = Color.red;
				// The performance penalty uses the raw damage, before any modifier below is
				// applied.
				UpdatePerformanceValue(PerformanceEvent.TookDamage, damage / m_maxHealthPoints);
									
				kickerData.Clear();
				kickerData.Add(TextKickerGroup.Key.OFFSET_POSITION, kickerOffsetDirectDamage);					
				RulesMixin damageSourceRules = RulesSystemCallbacks.Instance.GetRulesMixin(damageSource);
				
				damage = damage + (damage * damageSourceRules.GetModifier(ModifierType.DamagePercent) * 0.01f);
				damage = damage + (damage * rulesMixin.GetModifier(ModifierType.DamageReceivedPercent) * 0.01f);
				
				Vector3 kickerPosition = Utilities.WorldObjectHelpers.ConvertWorldPosToUIPos(transform.position);							
				string countText = string.Empty;
				float textScale = 1.35f;
				
				rulesMixin.OnEvent("damage_taken", this.gameObject, damageSource);
				damageSourceRules.OnEvent("damage_dealt", damageSource, this.gameObject);
				ComponentAccessor damageSourceAccess = ComponentAccessor.GetAccessor(damageSource);
				
				// Damage tagged "damageOverTime" gets the attacker's damage-over-time bonus, the
				// victim's received bonus, and a possible crit that enlarges the kicker.
				if (damageTypes != null && damageTypes.Contains("damageOverTime"))
				{
					damage = damage + (damage * damageSourceAccess.combatData.rulesMixin.GetModifier(ModifierType.DamageOverTimePercent) * 0.01f);
					damage = damage + (damage * rulesMixin.GetModifier(ModifierType.DamageOverTimeReceivedDamagePercent) * 0.01f);
	
					float critChance = damageSourceAccess.combatData.rulesMixin.GetModifier(ModifierType.DamageOverTimeCritChance) * 0.01f;
					if (critChance > 0.0f && RulesManager.random.Range(0.0f, 1.0f) < critChance)
					{
						damage = damage + (damage * damageSourceAccess.combatData.rulesMixin.GetModifier(ModifierType.DamageOverTimeCritBonus) * 0.01f);	
						textScale = 1.75f;
						damageSourceRules.OnEvent("damage_dealt_critical", damageSource, this.gameObject);
						rulesMixin.OnEvent("damage_taken_critical", this.gameObject, damageSource);
					}
				}
				
				m_healthPoints -= damage;
				if (m_healthPoints < 0.0f)
				{
					m_healthPoints = 0.0f;
				}
				
				// The kicker shows at least 1, while health loses the exact amount.
				int displayDamage = ((int)damage);
				if (displayDamage < 1)
					displayDamage = 1;
				
				countText = RulesManager.Instance().callbacks.GetDisplayNumber(displayDamage);
								
				TextKickerGroup.Instance.AddKicker(
					kickerPosition,	
					textScale, 
					countText,
					textColor,
					kickerData);							
								
				// There is no SavedFromDeath check on this path, so reaching zero health always
				// kills.
				if (m_healthPoints == 0.0f)
				{
					Die(damageSourceAccess, damageTypes);
				}
				else
				{
					if (accessor.characterManager != null)
					{					
						// The flash layer depends on whether the target is on the player team.
						if (IsPlayerTeam)
						{
							StartCoroutine(accessor.characterManager.SetAndRevertObjectLayer(10, 23, 0.1f));
						}
						else
						{
							StartCoroutine(accessor.characterManager.SetAndRevertObjectLayer(10, 22, 0.1f));
						}
					}
				}	
				// Returns the modified damage, even when it was more than the health that
				// remained.
				return damage;
			}
		}
		return 0;
	}
			
	public void SetDeathAnimationVar(AnimationVar av)
	{
		// A null argument is ignored, so the previously set death animation stays.
		if (av != null)
		{
			m_deathAnimationVar = av;		
		}
	}
	
	/// <summary>
	/// Runs once per life, in this order: mark dead and clean up, award the killer, apply
	/// knockback, set the death animation, update player death stats, raise events, run death
	/// actions, notify the entity controller, start the recycle timer.
	/// </summary>
	public void Die(ComponentAccessor killer, XHashSet<string> damageTypes)
	{
		if (m_isAlive)
		{
			using (Benchmark.Start("CombatData:Die"))
			{	
				m_isAlive = false;
				m_healthPoints = 0.0f;
				Audio.AudioManager.Instance.KillOnDeath(gameObject);
				
				// Move the non-player character out of the Character layer so that the rail doesnt try to move him.
				if(m_objectDefinition.layer != null && m_objectDefinition.layer.Equals("Character") && !IsMainPlayerCharacter)
				{
					LayerHelpers.SetLayersRecursively(gameObject, "CharacterIgnoreRail", Mathf.Infinity);
				}
				
				if(accessor.characterManager != null)
				{
					accessor.characterManager.m_boneCache.Clear();
				}
				
				// The killer must have a game object. Otherwise this throws after the alive flag
				// and health have already been changed.
				if (killer.go == null)
				{
					throw new Exception(gameObject.name + " Died without a killer - this should be impossible");
				}
				
				Rules.Object victim = objectDescription.ObjectDefinitionReference;
				Rules.RulesMixin victimRules = rulesMixin;
				Rules.RulesMixin killerRules = killer.combatData.rulesMixin;

				// Rewards are given only when the game mode carries "awardExp" and the killer is
				// an enemy of this entity.
				if (GameModeManager.Instance.ContainGameModeTag("awardExp") && RulesSystemCallbacks.GetRelationship(killer.go, this.gameObject) == RelationshipType.ENEMY)
				{
					// if it's a hazzard overwrite the killer to the player.
					if(killer.go.GetComponent("Hazard") as Hazard != null && LevelManager.Exists && !IsPlayerTeam)
					{
						// A hazard that kills a character not on the player team credits the main
						// player instead.
						killer = LevelManager.Instance.MainPlayer;
					}
					
					float killValue = GetTotalValue();
					// Experience is total value times the definition's ratio, raised by the
					// victim's XPPercent. For example, a value of 200, a ratio of 0.5 and +10%
					// give 110.
					float expEarned = killValue * m_objectDefinition.expRewardValueRatio;				
					expEarned = expEarned + (expEarned * victimRules.GetModifier(ModifierType.XPPercent) * 0.01f);
					
					Rules.Object killerDef = killer.combatData.objectDescription.ObjectDefinitionReference;
						
					// Only awards for killing characters.
					if(objectDescription.ObjectDefinitionReference.tags.Contains(validObjectTypeForAwards))
					{
						
						// Kill, score, experience and currency all go to the killer, which may be
						// the replacement from the hazard rule above.
						killer.combatData.AwardKill(1, this, damageTypes);
						killer.combatData.AwardScore((int)killValue);
						killer.combatData.AwardExp(expEarned);
						killer.combatData.AwardCurrency(killValue, this, true);
					}
				}
				
				if (accessor.movementController != null)
				{
					if (!IsMainPlayerCharacter)
					{
						// A non-player victim is pushed straight away from the killer in the x-y
						// plane, at a fixed speed and for a fixed time.
						MovementForce movementForce = accessor.movementController.GetMovementBehaviour<MovementForce>();
						movementForce.direction = (gameObject.transform.position - killer.go.transform.position).normalized;
						movementForce.direction.z = 0;
						movementForce.speed = 8.0f;
						movementForce.duration = 0.73f;
						accessor.movementController.SetMovementBehaviour<MovementForce>();
					}
					else
					{
						accessor.movementController.SetMovementBehaviour<MovementDying>();
					}
				}

				// Setup animation for death.
				AnimationController animController = this.GetComponentInChildren<AnimationController>();				
				if ( animController != null )
				{
					if (m_deathAnimationVar != null)
					{
						// Sets a random input before queuing the death animation, so the animator
						// can choose between variants.
						int rand = RulesManager.random.Next(0, 2);
						animController.ForceInput("Random Number", rand);
						animController.QueueAnimatorInputs(m_deathAnimationVar);
					}
					
					// Kill any overrides that have stuck around.
					animController.ForceInput("Ascend", false);
					animController.ForceInput("Falling", false);
				}			
				
				if (IsMainPlayerCharacter)
				{
					if(gameplayStatTracker != null)
					{
						gameplayStatTracker.LevelDeaths++;
					}
					
					if (killer.go != null)
					{
						// A death caused by a killer tagged "Team2" counts as an enemy death; any
						// other killer counts as an environment death.
						if(killer.go.tag.Equals("Team2"))
						{
							GameManager.Instance.SessionData.levelResultsData.enemyDeathCount++;
						}
						else
						{
							GameManager.Instance.SessionData.levelResultsData.envDeathCount++;
						}
					}
				}
								
				victimRules.OnEvent("death", this.gameObject, killer.go);
				killerRules.OnEvent("kill", killer.go, this.gameObject);
				// Death actions run after the "death" and "kill" events. The list is then cleared
				// so DoRecycle doesn't run them again.
				for (int i = 0, imax = deathActions.Count; i < imax; ++i)
				{
					System.Action deathAction = deathActions[i];
					if (deathAction != null)
					{
						deathAction();
					}
				}
				
				deathActions.Clear();
				// Only player-team deaths pass a table, which flags whether the main player died.
				if (IsPlayerTeam)
				{
					Hashtable data = new Hashtable();					
					data["main"] = IsMainPlayerCharacter;	
					m_entityController.OnDeath(data);
				}
				else
				{
					m_entityController.OnDeath(null);
				}
				
				// Update counts this timer down. A delay of zero or less recycles immediately.
				recycleTimer = m_recycleDelay;
				
				if (recycleTimer <= 0.0f)
				{
					DoRecycle();
				}
			}
		}
	}
	
	/// <summary>
	/// Called by Die when there is no delay, and by Update when the timer runs out or while the
	/// entity stays dead. It runs any death actions left and recycles once, only when
	/// m_resetOnDeath is set.
	/// </summary>
	public void DoRecycle()
	{
		recycleTimer = 0.0f;
		for (int i = 0, imax = deathActions.Count; i < imax; ++i)
		{
			Action deathAction = deathActions[i];
			if (deathAction != null)
			{
				deathAction();
			}
		}
		deathActions.Clear();
		
		if (m_resetOnDeath && !m_isRecycling)
		{
			using (Benchmark.Start("CombatData:DoRecycle"))
			{
				m_isRecycling = true;
				EntityObjectManager.Instance.Recycle(gameObject);
			}
		}
	}
	
	public void Heal(float heal, ComponentAccessor healSource)
	{
		// Does nothing at full health. It adds the healer's flat Healing, may apply a crit bonus,
		// and caps at max. queuedHeal counts only the part applied, so 80/100 healed by 30 ends at
		// 100 with 20 queued.
		if (LevelManager.Exists && m_healthPoints < m_maxHealthPoints)
		{
			float total = heal + healSource.combatData.rulesMixin.GetModifier(ModifierType.Healing);
			
			float critChance = healSource.combatData.rulesMixin.GetModifier(ModifierType.HealCritChance);
			if (RulesManager.random.Range(0.0f,100.0f) <= critChance)
			{
				total = total + (total * healSource.combatData.rulesMixin.GetModifier(ModifierType.HealCritBonusPercent) * 0.01f);
			}
			
			m_healthPoints += total;
			queuedHeal += total;
			
			if (m_healthPoints > m_maxHealthPoints)
			{
				queuedHeal -= m_healthPoints - m_maxHealthPoints;
				m_healthPoints = m_maxHealthPoints;
			}
						
			m_entityController.OnHeal(null);
		}
	}
	
	public void SetAllegiance(uint allegiance)
	{
		m_allegience = allegiance;
		// For a "Team" unity tag, the numeric mask is parsed into an AllegianceTeam value, and
		// that value's name becomes the object's tag.
		if (m_objectDefinition.unityTag.Equals("Team"))
		{
			var teamValue = Enum.Parse(typeof(Rules.AllegianceTeam), allegiance.ToString()); 
			this.gameObject.tag = teamValue.ToString();
		}
		
		if (LevelManager.Exists && GameModeManager.Instance.ContainGameModeTag("limitedEnemies"))
		{
			// Paired with the unregister in entityEvent_OnRecycle under the same mode tag.
			LevelManager.Instance.RegisterLevelCharacter(this);
		}
	}
	
	public void InvokePenetration()
	{
		// The effective count adds the ProjectilePenetration modifier. The object kills itself
		// once the effective count drops below 1. For example, a stored count of 1 with no
		// modifier survives the first call and dies on the second.
		int penetration = m_penetration + (int)rulesMixin.GetModifier(ModifierType.ProjectilePenetration);
		
		if(penetration != -1)
		{
			m_penetration --;
			if (penetration - 1 < 0)
			{
				Die(accessor, new XHashSet<string>() { "ranged" });
			}
		}
	}
	
	/// <summary>
	/// Health keeps its share of the new max (an empty one is refilled) and the blocked-damage
	/// total is cleared. expToLevel is recomputed here only when the definition has a level graph.
	/// </summary>
	public void LevelSet(int level)
	{
		m_level = level;

		// Zero health is treated as full, so the share kept below is 1.
		if (m_healthPoints == 0.0f)
		{
			m_healthPoints = m_maxHealthPoints;
		}
		
		// The entity keeps its share of health across the change: 50/100 becomes 80 when the new
		// max is 160.
		float percent = m_healthPoints / m_maxHealthPoints;

		// Max health is rebuilt from the level-scaled definition health, plus flat Health, then
		// scaled by HealthPercent.
		m_maxHealthPoints = GameManager.Instance.ProgressionScale(m_objectDefinition.health, m_level, this.gameObject);
		m_maxHealthPoints = m_maxHealthPoints + RulesSystemCallbacks.Instance.GetRulesMixin(this.gameObject).GetModifier(ModifierType.Health);
		
		
		m_maxHealthPoints = m_maxHealthPoints + (m_maxHealthPoints * rulesMixin.GetModifier(ModifierType.HealthPercent) * 0.01f);
		m_healthPoints = m_maxHealthPoints * percent;
		
		m_damageWhileBlocking = 0; 

		if (this.objectDescription != null)
		{	
			this.objectDescription.ReApplyStatuses();
		}
		
		if (m_objectDefinition.expLevelGraph != null)
		{
			expToLevel = m_objectDefinition.expLevelGraph.Evaluate(m_level, this);
			expToLevel = GameManager.Instance.ProgressionScale(expToLevel, m_level, this.gameObject);											
		}
		else
		{
			expToLevel = -1;
		}
	}
	
	public void LevelUp(int levelChange)
	{
		// Levels up through LevelSet, then notifies the entity controller and raises "level_up".
		RulesMixin rulesMixin = RulesSystemCallbacks.Instance.GetRulesMixin(gameObject);
		
		LevelSet(m_level + levelChange);
		m_entityController.OnLevelUp(null);
		

		rulesMixin.OnEvent("level_up", this.gameObject, this.gameObject);
		
		
		// track codex unlock milestones
		
		if(this.IsMainPlayerCharacter)
		{
			// For the main player, unlocks the codex entry named from the online client's active
			// character name and the new level, in the form name_level_codex.
			string record_record_name = CarnageOnlineManager.Instance.Client.ActiveCharacterName + "_" + m_level.ToString() + "_codex";
			CodexManager.UnlockCodexWithCodexName(record_record_name);	
		}
		
	
	}
	
	/// <summary>
	/// The same experience is first passed up the creator chain, so owners earn it too. While
	/// enough experience is stored, one level is taken off per loop; LevelSet refreshes expToLevel,
	/// so each loop uses the new level's requirement.
	/// </summary>
	internal void AwardExp(float expEarned)
	{
		if (objectDescription.Creator != null) 
		{
			ComponentAccessor creator = ComponentAccessor.GetAccessor(objectDescription.Creator);
			if (creator.combatData != null) 
			{
				creator.combatData.AwardExp(expEarned);
			}
		}
		
		m_exp += expEarned;
		
		// A requirement of zero or less skips levelling. It throws only when this entity has a
		// creator; otherwise the experience is simply kept.
		if (expRequired <= 0) 
		{
			if (objectDescription.Creator != null) 
			{
				throw new Exception("GameObject = " + objectDescription.Creator.name + " has invalid expRequired = " + expRequired);
			}
		} 
		else 
		{
			while (m_exp >= expRequired) 
			{
				m_exp -= expRequired;
				LevelUp(1);
			}
			
			m_entityController.OnExpEarned(null);
		} 
	}
	
	// This currency is from either a kill, or a campaign object destroyed.
	private void AwardCurrency(float totalValue, CombatData awarder, bool fromKill = false)
	{
		if(awarder == null)
		{
			throw new ArgumentNullException("awarder");
		}
		
		// The creator chain gets the award before this entity's own total is updated.
		if (objectDescription.Creator != null) 
		{
			ComponentAccessor creator = ComponentAccessor.GetAccessor(objectDescription.Creator);
			if (creator.combatData != null) 
			{
				creator.combatData.AwardCurrency(totalValue, awarder, fromKill);
			}
		}
		
		// Only the main player collects currency: value times the awarder's currency ratio, then
		// LootValuePercent. For example, 200 × 0.1 × 1.5 = 30.
		if (LevelManager.Exists && this.gameObject == LevelManager.Instance.MainPlayer.go)
		{
			float currencyEarned = totalValue;
			
			//Adjust currency based on the object definition's currency ratio 
			currencyEarned = currencyEarned * awarder.objectDescription.ObjectDefinitionReference.currencyRewardValueRatio;		
			
			//Adjust currency earned using the personal loot modifiers
			currencyEarned = currencyEarned + (currencyEarned * rulesMixin.GetModifier(ModifierType.LootValuePercent) * 0.01f);
			
			// "currencySplash" fires only when the whole-number part grows: going from 9.6 to 10.1
			// fires it, going from 10.1 to 10.8 doesn't.
			int startingCurrency = (int)this.gameplayStatTracker.LevelGainedCurrency;	
			this.gameplayStatTracker.LevelGainedCurrency += currencyEarned;
			if (fromKill)
			{
				this.gameplayStatTracker.LevelGainedCurrencyFromKills += currencyEarned;
			}
			
			int updatedCurrency = (int)this.gameplayStatTracker.LevelGainedCurrency;	
			
			if (updatedCurrency > startingCurrency && awarder != null)
			{
				awarder.rulesMixin.OnEvent("currencySplash", awarder.gameObject, awarder.gameObject);											
			}
		}
	}

	internal void AwardKill(int killValue, CombatData victimCD, XHashSet<string> damageTypes)
	{
		Rules.Object victim = victimCD.m_objectDefinition;
		Rules.Object slayer = m_objectDefinition;
		
		// When the main player kills someone not on the player team, the victim's power feeds the
		// meter and a slow-motion event runs. Per-type stats and kill events are recorded only
		// when this entity has no creator.
		if (IsMainPlayerCharacter && !victimCD.IsPlayerTeam)
		{
			if(victimCD.objectDescription != null && victimCD.objectDescription.ObjectDefinitionReference != null)
			{
				float perfValue = victimCD.objectDescription.ObjectDefinitionReference.power;
				perfValue += perfValue * rulesMixin.GetModifier(ModifierType.PerformanceBarKillPointsPercent) * 0.01f;
				UpdatePerformanceValue(PerformanceEvent.Kill, perfValue);
			}
			
			GameManager.Instance.ExecuteGameSpeedEvent(killSlowSpeed, killSlowDuration);
			
			if (objectDescription.Creator == null)
			{
				string victimName = GetVictimName(victim.tags);
				
				// The bucket is ranged when damageTypes holds "ranged", and melee otherwise.
				StatTracker stats = m_meleeStats;
				if (damageTypes.Contains("ranged"))
				{
					stats = m_rangeStats;
				}
				
				// A victim with an empty name sends no event and records no stat; only an error is
				// logged.
				if (!String.IsNullOrEmpty(victim.name))
				{
					EventBus.Instance.Send(new OnKillEvent()
						{
							victimId= victim.id,
							victimName = victim.name,
							victimLevel = victimCD.m_level,
							damageTypes = damageTypes,
							rarity = victimCD.eliteRarity
						});				
				
					if (stats.killsByCreatureType.ContainsKey(victimName))
					{
						stats.killsByCreatureType[victimName] += killValue;
					}
					else
					{
						stats.killsByCreatureType.Add(victimName, killValue);			
					}  
				}
				else
				{
					Debug.LogError("A killed mob has no identifier!");
				}
				
				if (OnboardingManager.Exists)
				{
					OnboardingManager.Instance.KilledEnemyEvent();
				}
			}
		}
		
		// The creator chain and the kills counter are updated for every killer, not just the main
		// player.
		if (objectDescription.Creator != null) 
		{
			ComponentAccessor creator = ComponentAccessor.GetAccessor(objectDescription.Creator);
			if (creator.combatData != null) 
			{
				creator.combatData.AwardKill(killValue, victimCD, damageTypes);
			}
		}	
		
		// track kills for myself.
		kills = kills + killValue;
	}
	
	internal void AwardHit(float Damage, Rules.Object victim, XHashSet<string> damageTypes)
	{
		bool isMainPlayerCharacter = IsMainPlayerCharacter;
		// The damage event goes only from the main player. Damage stats and creator forwarding
		// happen only for victims tagged as characters.
		if (isMainPlayerCharacter)
		{
			EventBus.Instance.Send(new OnDamageEvent()
				{
					victim = victim,
					damage = Damage,
					damageTypes = damageTypes
				});
		}
		
		// Only hits on characters
		if(victim.tags.Contains(validObjectTypeForAwards))
		{
			damageDone += Damage;
			
			if(isMainPlayerCharacter)
			{
				GameManager.Instance.ExecuteGameSpeedEvent(gtd.gameplayData.hitSlowSpeed, gtd.gameplayData.hitSlowDuration);

				string victimName = GetVictimName(victim.tags);

				UpdatePerformanceValue(PerformanceEvent.DidDamage, Damage);

				StatTracker stats = m_meleeStats;
				if (damageTypes.Contains("ranged"))
				{
					stats = m_rangeStats;
				}

				// figure out categories by creature type.
				if (stats.damageByCreatureType.ContainsKey(victimName))
				{
					// Damage is truncated to an int on each hit, so fractional amounts never add
					// up here.
					stats.damageByCreatureType[victimName] += (int)Damage;	
				}
				else
				{
					stats.damageByCreatureType.Add(victimName, (int)Damage);			
				}  
			}
			
			if (objectDescription.Creator != null) 
			{
				ComponentAccessor creator = ComponentAccessor.GetAccessor(objectDescription.Creator);
				if (creator.combatData != null) 
				{
					creator.combatData.AwardHit(Damage, victim, damageTypes);
				}
			}
		}
	}

	/// <summary>
	/// Maps the victim's tags to a stat bucket name. The first matching check wins, and "Other" is
	/// the fallback.
	/// </summary>
	internal string GetVictimName(Rules.Tags tags)
	{
		string victimName = "Other";
			   	
		if (tags.Contains("Nob"))
		{
			victimName = "Nobz";
		}
		else if (tags.Contains("Boyz"))
		{
			victimName = "Boyz";
		}
		else if (tags.Contains("Gretchin"))
		{
			victimName = "Gretchin";
		}
		else if (tags.Contains("Squig"))
		{
			victimName = "Squigs";
		}
		
		return victimName;
	}

	internal void AwardScore(int score)
	{
		// The creator chain is updated first. For the main player, Scores gets the raw score; the
		// score field below gets the scaled value.
		if (objectDescription.Creator != null) 
		{
			ComponentAccessor creator = ComponentAccessor.GetAccessor(objectDescription.Creator);
			if (creator.combatData != null) 
			{
				creator.combatData.AwardScore(score);
			}
		}
		
		if (LevelManager.Exists && this.gameObject == LevelManager.Instance.MainPlayer.go && Scores.Exists)
		{
			Scores.Instance.AddScorePoints(score);
		}
		
		//Adjust score by respective policies
		float scoreEarned = score * killScoreMultiplier * PerfScoreMultiplier;
		scoreEarned = scoreEarned + (scoreEarned * rulesMixin.GetModifier(ModifierType.ScoreEarnedPercent) * 0.01f);
		this.score += scoreEarned;
	}
	
	private void entityEvent_OnEnterCollision(Hashtable data)
	{
	
	}
		
	public delegate void CombatDataEvent();
	
#region Secondary Attack Charge
	public void SecondaryAttackCharge(float chargeRate)
	{
		// The stored duration is the given time scaled by WeaponChargeTimePercent as a percent of
		// it: 2 seconds at 150 gives 3 seconds. A modifier of 0 gives 0, and Update then stops
		// charging.
		this.chargeRate = chargeRate * (rulesMixin.GetModifier(ModifierType.WeaponChargeTimePercent) * 0.01f);
	}
	
	public void SecondaryAttackChargeClear()
	{
		chargeRate = 0;
		secondaryAttackCharge = 0.0f;
		bCharged = false;
		IsMeleeAttackCharge = false;
		rulesMixin.OnEvent("chargeCancel", gameObject, gameObject);
	}
	
	/// <summary>
	/// Remembers whether "secondaryFullyCharged" has already fired for the current full charge.
	/// </summary>
	private bool bCharged;
#endregion
	
#region Weapon Overheat
	public void AddWeaponHeat(float heatfloat)
	{
		float overHeatMod = rulesMixin.GetModifier(ModifierType.WeaponOverHeat);
		
		heatfloat += heatfloat * rulesMixin.GetModifier(ModifierType.WeaponAddHeatPercentBonus) * 0.01f;
		
		// "overheat" is raised on every addition that brings heat to WeaponOverHeat or above, not
		// only the first one.
		if (weaponHeat + heatfloat >= overHeatMod)
			rulesMixin.OnEvent("overheat", gameObject, gameObject);
		
		weaponHeat += heatfloat;
	}
	
	public void ResetWeaponHeat()
	{
		weaponHeat = 0;
	}
#endregion
	
	public Rules.RelationshipType GetRelationship(CombatData targetCD)
	{
		// An entity is its own ally and a null target is an enemy. Otherwise masks sharing a bit
		// are allies: 3 and 2 are allies, 1 and 2 are enemies.
		if (this == targetCD)
			return Rules.RelationshipType.ALLY;
		
		if (targetCD != null)
		{
			uint myAllegiance = this.Allegiance;
			uint targetAllegiance = targetCD.Allegiance;
			
			if ((myAllegiance & targetAllegiance) != 0) 
			{
				return Rules.RelationshipType.ALLY;
			}
		}
		
		return Rules.RelationshipType.ENEMY;
	}
	
	public void Update()
	{
		using (Benchmark.Start("CombatData:Update"))
		{	
			#region Charging	
			if (chargeRate > 0)
			{		
				// chargeRate is the number of seconds to reach 100, so 2 seconds advances the
				// charge by 50 per second.
				float advance = (100f / chargeRate) * Time.deltaTime;			
				secondaryAttackCharge += advance;
				// The full-charge event fires once when the charge first passes 100. Later frames
				// keep adding and clamping, so bCharged stays true.
				if (secondaryAttackCharge > 100)
				{					
					secondaryAttackCharge = 100;					
					if (!bCharged)
					{
						rulesMixin.OnEvent("secondaryFullyCharged", gameObject, gameObject);
						OnboardingManager.Instance.RunMeleeWeaponChargedEvent();
					}
					
					bCharged = true;
				}
				else 
				{
					bCharged = false;
				}
			}
			#endregion
			#region Weapon Heat
			if (weaponHeat > 0)
			{
				float coolRate = rulesMixin.GetModifier(ModifierType.WeaponCoolRate);
				// Heat cools per second by WeaponCoolRate × WeaponCoolRatePercent/100: 20 at 50%
				// cools 10 per second. "weaponCooled" fires when the heat reaches zero.
				float heatCoolAmount = coolRate * rulesMixin.GetModifier(ModifierType.WeaponCoolRatePercent) * 0.01f * Time.deltaTime;
		
				if(weaponHeat - heatCoolAmount <= 0)
				{			
					rulesMixin.OnEvent("weaponCooled", gameObject, gameObject);
					weaponHeat = 0.0f;				
				}
				else
				{
					weaponHeat -= heatCoolAmount;
				}
			}
			#endregion
			#region Recycling
			// A running timer recycles when it ends. While the entity is dead and no timer is
			// running, DoRecycle is called each frame, and m_isRecycling stops repeat recycles.
			if (recycleTimer > 0.0f)
			{
				recycleTimer -= Time.deltaTime;
				if (recycleTimer <= 0.0f)
				{
					DoRecycle();
				}
			}
			else if (!m_isAlive)
			{
				DoRecycle();
			}
			#endregion
				
			// Performance XP tracking
			if (PerfDrainDelay > 0)
			{
				PerfDrainDelay -= Time.deltaTime;
			}
			else
			{
				// Once the delay is over, a Time event drains the meter; UpdatePerformanceValue
				// ignores this for anyone but the main player.
				UpdatePerformanceValue(PerformanceEvent.Time, Time.deltaTime);	
			}
				
			// Update maxHitpoints if certain modifiers have changed.
			if (IsAlive)
			{
				float curr = rulesMixin.GetModifier(ModifierType.Health);
				float perc = rulesMixin.GetModifier(ModifierType.HealthPercent);

				// A change in Health or HealthPercent rebuilds max health while keeping the
				// current health share, as LevelSet does.
				if (currentHealthModifier != curr
					|| currentHealthPercentModifier != perc)
				{

					// Need to store this before we do anything, because the level display computes means we are calccing this after we did some calcs, and before we adjust our current health.
					float oldPerc = m_healthPoints / m_maxHealthPoints;
					// handles character levels.
					m_maxHealthPoints = GameManager.Instance.ProgressionScale(m_objectDefinition.health, m_level);
					
					m_maxHealthPoints = m_maxHealthPoints + curr;				
					m_maxHealthPoints = m_maxHealthPoints + (m_maxHealthPoints * perc * 0.01f);
					m_healthPoints = m_maxHealthPoints * oldPerc;
					currentHealthModifier = curr;
					currentHealthPercentModifier = perc;
				}
				
			}
			
			int curLevel = (int)rulesMixin.GetModifier(ModifierType.Level);

			// The Level modifier is applied as a change relative to the last value seen. Going
			// from 0 to 2 raises the level by 2, and removing it later lowers it by 2 again.
			if (currentLevelModifier != curLevel)
			{
				LevelSet(m_level + curLevel - currentLevelModifier);	
				
				currentLevelModifier = curLevel;
			}
			
			float gravity = rulesMixin.GetModifier(ModifierType.Gravity);
			if (currentAdditionalGravity != gravity)
			{
				// Only the difference from the previously applied gravity is added, so the
				// movement controller's own value is preserved.
				accessor.movementController.m_gravity += gravity - currentAdditionalGravity;	
				
				currentAdditionalGravity = gravity;
			}
			
			// The block budget regenerates at BlockRegen per second once BlockRegenDelay seconds
			// have passed since the last hit.
			if (m_damageWhileBlocking > 0 && 
				Time.time >= timeSinceLastHit + rulesMixin.GetModifier(ModifierType.BlockRegenDelay))
			{
				m_damageWhileBlocking -= Time.deltaTime * rulesMixin.GetModifier(ModifierType.BlockRegen);
			}
			
			if (LevelManager.Exists)
			{
				// Keeps the entity on the local z = 0 plane while a level is running.
				if (cachedTransform.localPosition.z != 0)
				{
					cachedTransform.localPosition = new Vector3(cachedTransform.localPosition.x, cachedTransform.localPosition.y, 0.0f);
				}
			}
			
			float stun = rulesMixin.GetModifier(ModifierType.Stun);
			
			// Events fire only when the value crosses zero in either direction. A change between
			// two positive values only updates the stored value.
			if(stun != stunned)
			{
				if(stunned <= 0 && stun > 0)
				{
					rulesMixin.OnEvent("stunned", gameObject, gameObject);
					stunned = stun;
				}
				else if(stunned > 0 && stun <= 0)
				{
					rulesMixin.OnEvent("stunBreak", gameObject, gameObject);
					stunned = stun;
				}
				else
				{
					stunned = stun;
				}
			}
		}
	}
	
	public void LateUpdate()
	{		
		// Shows the frame's total healing, at least 1, as one green kicker. The queue is cleared
		// even when no kicker group exists.
		if (queuedHeal > 0.0f)
		{
            if ((bool)TextKickerGroup.Instance)
			{
       	    	int healValue = (int)queuedHeal;
				if (healValue == 0)
				{
					healValue = 1;
				}
				Vector3 kickerPosition = Utilities.WorldObjectHelpers.ConvertWorldPosToUIPos(transform.position);
				string countText = RulesManager.Instance().callbacks.GetDisplayNumber(healValue);
				TextKickerGroup.Instance.AddKicker(
					kickerPosition,	
					1.35f, 
					countText,
					Color.green);					
			}
			
			queuedHeal = 0.0f;
		}
		
		// Resetting here makes the damage kicker stack start again at zero on the next frame.
		damageKickerOffset = Vector3.zero;
	}
	
	public void ApplyGameModeStatus()
	{
		// Adds the current challenge statuses at the mission level. Player-team characters get the
		// player statuses; others with a "live" status get the enemy statuses plus the level's
		// event statuses. Nothing is added when there is no list or the level is 0 or less.
		List<ChallengeGameplay> statuses = GameManager.Instance.SessionData.currentChallengeGameplay;
		
		// ignore the npc level we pass since we apply to our self.
		int lvl = GameModeManager.Instance.GetMissionLevel();
		
		// only readd the statuses when we have a player and a level.
		if (statuses != null && lvl > 0)
		{
			for(int i = 0, imax = statuses.Count; i < imax; ++i)
			{
				ChallengeGameplay cg = statuses[i];
				if (this.IsPlayerTeam && m_objectDefinition.tags.Contains("character"))
				{	
					for (int s = 0, smax = cg.playerStatuses.Count; s < smax; ++s)
					{
						Rules.Status status = cg.playerStatuses[s];
						this.rulesMixin.AddStatus(status, gameObject, gameObject, lvl);
					}
				}
				else if (this.rulesMixin.HasStatusWithTag("live"))
				{
					for (int s = 0, smax = cg.enemyStatuses.Count; s < smax; ++s)
					{
						Rules.Status status = cg.enemyStatuses[s];
						this.rulesMixin.AddStatus(status, gameObject, gameObject, lvl);
					}
					
					// The level's event statuses are added once for each challenge entry, so two
					// entries add them twice.
					if (LevelManager.Exists)
					{
						// Add level statuses
						for (int s = 0, smax = LevelManager.Instance.enemyEventStatuses.Count; s < smax; ++s)
						{
							this.rulesMixin.AddStatus(LevelManager.Instance.enemyEventStatuses[s], gameObject, gameObject, lvl);
						}
					}
				}
				
			}	
		}
	}
	
	public void Scale(float scale, float time) 
	{
		Transform t = transform;
		// Tweens toward a multiple of the current scale, not the original one, so repeated calls
		// compound. ScaleRevert tweens back to the scale captured in Start.
		Vector3 scaleTo = new Vector3(t.localScale.x * scale, t.localScale.y * scale, t.localScale.z * scale);
		iTween.ScaleTo(gameObject, scaleTo, time);
	}
	
	// Returns this character to its original scale.
	public void ScaleRevert(float time) 
	{
		iTween.ScaleTo(gameObject, originalScale, time);
	}
		
	public float GetTotalValue()
	{
		// Total value is the definition's value at this level plus each equipped item's value at
		// its own level.
		float killValue = m_objectDefinition.CalculateValue(m_level);
		if (wargearManager != null)
		{
			Rules.EquipmentModule equipment = wargearManager.EquipmentModule;
			for (int i = 0, imax = equipment.equipmentList.Count; i < imax; ++i)
			{
				Rules.WargearInstance wargear = equipment.equipmentList[i];
				killValue += wargear.desc.CalculateValue(wargear.level);
			}	
		}
		
		return killValue;
	}
	
	public float GetBaseValue()
	{
		// Unlike GetTotalValue, this sums the plain values, with no level scaling.
		float killValue = m_objectDefinition.value;
		Rules.EquipmentModule equipment = wargearManager.EquipmentModule;
		for (int i = 0, imax = equipment.equipmentList.Count; i < imax; ++i)
		{
			Rules.WargearInstance wargear = equipment.equipmentList[i];
			killValue += wargear.desc.value;
		}
		
		return killValue;
	}
	
	public XDictionary<string, float> GetRatings()
	{
		// Gear ratings are gathered first, then the definition's, into one table with a shared
		// ignore list. Each final rating is value times globalMultiplier.
		XDictionary<string, Rating.Data> tempRatings = new XDictionary<string, Rating.Data>(16, 1.4, 1.0);
		XHashSet<int> ignoreList = new XHashSet<int>();

		foreach(WargearInstance wargear in wargearManager.equippedGear)
		{
			wargear.GetRatings(this.gameObject, tempRatings, ignoreList);
		}
		
		objectDescription.ObjectDefinitionReference.GetRatings(this.gameObject, tempRatings, ignoreList, m_level);
		
		XDictionary<string, float> finalRatings = new XDictionary<string, float>(16, 1.4, 1.0);		
		foreach(var rating in tempRatings)
		{
			finalRatings.Add(rating.Key, rating.Value.value * rating.Value.globalMultiplier);
		}
		
		return finalRatings;
	}
	
	public void SetEliteRarity(int rarity)
	{
		eliteRarity = rarity;
	}
	
	public void Clone(CombatData sourceData)
	{
		// Copies the description, creates the equipment module if there isn't one (after resetting
		// the rules mixin), unequips everything, then equips the source's gear with the same
		// levels and augments.
		m_objectDescription = sourceData.objectDescription;
		
		if (wargearManager.EquipmentModule == null)
		{
			GetComponent<RulesHandle>().ResetRulesMixin();
			wargearManager.InitializeEquipmentModule(sourceData.m_objectDefinition);
		}
	
		
		while (wargearManager.equippedGear.Count > 0)
		{
			wargearManager.UnequipWargear(wargearManager.equippedGear[0].desc.name);
		}
		
		for (int i = 0, imax = sourceData.wargearManager.equippedGear.Count; i < imax; ++i)
		{
			Rules.WargearInstance w = sourceData.wargearManager.equippedGear[i];			
			wargearManager.EquipWargear(w.desc.name, w.level, w.maxLevel, w.augments);
		}
		
		// The level is copied directly rather than through LevelSet, so max health and the
		// experience requirement are not rebuilt here.
		m_level = sourceData.m_level;		
	}
}
