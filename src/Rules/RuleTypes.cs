using System;
using System.Collections.Generic;

namespace Rules
{
   /// <summary>type of blending to use between camera policies</summary>
   public enum CameraBlendMode
   {
      DEFAULT,  // frequently, but not always, used only for camera policies added to the legacy SceneManager registry (see ApplyCameraPolicyRule)
      INHERIT,  // for transition camera policies, use the transition by which a given camera policy was entered
      COPY_FROM_SCENE_CAMERA // grab the mixMode from the SceneCamera mixer - it's really accessed through the scene camera
   }

   /// <summary>type of camera behavior for a given camera policy</summary>
   public enum CameraPolicyType
   {
      /// <summary>
      /// FOLLOW is 0, the default for an unset policy type.
      /// </summary>
      FOLLOW,
      ANIMATED,
      FIXED,
      ORBIT
   }

   /// <summary>method of mesh combination</summary>
   public enum CombineMeshMode
   {
      /// <summary>
      /// NONE is 0, the default for an unset mode.
      /// </summary>
      NONE,
      COMPOSITE_NONE,
      BY_TARGET_MATERIAL,
      BY_UNIQUE_SOURCE_MATERIALS,
      BY_SOURCE_MATERIALS,
   }

   /// <summary>Comparison operator.</summary>
   public enum Comparison
   {
      NONE,   /// operator is optional and should be ignored
      GT,     /// value of item is greater than value
      LT,     /// value of item is less than value
      EQ,     /// value of item is equal to value
      NE,     /// value of item is not equal to value
      GTE,    /// value of item is greater than or equal to value
      LTE,    /// value of item is less than or equal to value
      RNG     /// value of item is within the specified range of values
   };

   /// <summary>Condition list type.</summary>
   public enum ConditionListType
   {
      AND,    /// all conditions must be true
      OR,     /// one or more conditions must be true
      NAND,   /// all conditions must be false
      NOR     /// one or more conditions must be false
   };

	/// <summary>
	/// Copy change collection operation place holder.
	/// </summary>
	public enum CopyChangeCollectionOperation
   {
      APPEND, // append the source to the target
      REPLACE // replace the target with the source
   }

	/// <summary>
	/// Copy change operation place holder.
	/// </summary>
	public enum CopyChangeOperation
   {
      /// <summary>
      /// REPLACE is 0, so an operation left unset replaces the value.
      /// </summary>
      REPLACE,
      ADD,
      SUB, // used on boools as well
      MUL,
      DIV,
      CLEAR,
      REMOVE
   }
   
   /// <summary>Direction.</summary>
   public enum Direction
   {
      /// <summary>
      /// CENTER is 0, the default direction.
      /// </summary>
      CENTER, FRONT, BACK, ABOVE, BELOW
   };

   /// <summary>
	/// Affect callback interface
   /// </summary>
	public interface IAffectCallback
   {
      /** evaluate a affect */
      void Execute(object source, object target, float value, RuleContext context, Rule rule);
   }
   
   /// <summary>
	/// Condition Callback interface
   /// </summary>
	public interface IConditionCallback
   {
      /// <summary>
      /// Returns a float rather than a bool. foundStatus is passed by ref, so an implementation may
      /// replace the list itself and not only add to it.
      /// </summary>
      float Evaluate(Condition condition, object conditionTarget, object self, ref List<StatusInstance> foundStatus, RuleContext context);
   }

   /// <summary>
	/// Generic RULES API Callback interface
	/// the RULES system can not be instantiated without implementing this interface
   /// </summary>
	public interface IGameCallbacks
   {
      /// <summary>for Rule testing framework</summary>
      string GetLocalizedStringByLocID(string locID);
      string GetDebugName(object target);
      object GetGameObjectByName(object source, string name);
      void Log(string s);
      void Error(string s);
      /// <summary>
      /// Number formatting for display is left to the game.
      /// </summary>
      string GetDisplayNumber(float number);
      float GetPower(object target);
      float GetCurrentHealth(object target);
      float GetMaxHealth(object target);
      int GetLevel(object target);
      int GetCurrentMissionLevel();
      int GetCurrentGuildLevel();
      int GetPremiumLevel();
      int GetNumberAquired(object target, string name);
      int GetAverageWargearLevel(object target);
      bool DoesContainerHaveSpace(object target, string containerName);
      string GetObjectName(object target);
      bool IsMissionComplete(object target, string name);
      bool IsUnlocked(string targetName, object target);

      /// <summary>For game controller supervision</summary>
      object GetInstanceController(object target);
      object FindChildWithName(object obj, string name);
      object GetCreator(object target);
      Object GetObjectDefinition(object target);
      void ReuseCommonNode(CommonSceneNode node);
      int GetTickCount();
      /// <summary>
      /// Takes the same arguments as IAffectCallback.Execute, so an affect can be passed to the
      /// game unchanged.
      /// </summary>
      void TriggerAffect(object source, object target, float value, RuleContext context, Rule rule);
      object SpawnObject(object source, object target, float value, RuleContext context, Rule rule, Object spawnObject);
      
      // for profiling calls, call begin and end when entering/leaving a call context
      void OnStartCall(int callID, object contextData);
      /// <summary>
      /// Pairs with OnStartCall through callID. contextData is only given at the start, so the end
      /// call must reuse the same callID to close the right context.
      /// </summary>
      void OnEndCall(int callID, bool isTickEvent);

      /// <summary>
      /// Gets the Rules Mixin (StatusManager) attached to the specified game object.
      /// </summary>
      RulesMixin GetRulesMixin(object gameObject);

      /// <summary>
      /// Called when a status is added, which triggers the mixin to do things like updating display panels.
      /// </summary>
      void OnStatusAdded(RulesMixin rm, StatusInstance si);

      /// <summary>
      /// Called when a status is removed, which triggers the mixin to do things like updating display panels.
      /// </summary>
      void OnStatusRemoved(RulesMixin rm, StatusInstance si);

      /// <summary>
      /// Called when a status is updated, which triggers the mixin to do things like updating display panels.
      /// </summary>
      void OnStatusUpdated(RulesMixin rm, StatusInstance si);

      /// <summary>
      /// Called when a status needs to be restored from permanent state.
      /// </summary>
      void OnStatusRestored(RulesMixin rm, StatusInstance si);
   }

   /// <summary>
	/// object creator interface
   /// </summary>
	public interface IObjectCreator<T>
	{
		/// <summary>
		/// Create-only counterpart to IPool, with no matching destroy step.
		/// </summary>
		T Create ();
	}

   /// <summary>
	/// Search callback
   /// </summary>
	public interface ISearchCallback
   {
      /// <summary>
      /// first flags the initial evaluation of a search. found is the ObjectList being built.
      /// </summary>
      void Evaluate(Search search, object searchTarget, RulesSystemCallbacks.ObjectList found, bool first);
   }   
   
   /// <summary>
	/// loot operation tye.
   /// </summary>
	public enum LootOperation
   {
      /// <summary>
      /// GIVE_ALL is 0, the default operation.
      /// </summary>
      GIVE_ALL,
      CHOOSE
   }

   /// <summary>
	/// get loot by target or by self
   /// </summary>
	public enum LootTargetType
   {
      SELF,   
      TARGET
   }

   /// <summary>
	/// loot weight modifiers
   /// </summary>
	public enum LootWeightModifiers
   {
      /// <summary>
      /// Several GraphTo members name a quantity the game supplies through IGameCallbacks. For
      /// example, GraphToGuildLevel uses GetCurrentGuildLevel, and GraphToHealthPercent uses
      /// GetCurrentHealth over GetMaxHealth.
      /// </summary>
      None,
      ModifierAdd,
      GraphToMissionLevelDifference,
      GraphToCharacterLevel,
      GraphToHealthPercent,
      GraphToGuildLevel,
      GraphToPremiumLevel,
      GraphToLootGrade,
      ModifierPercent,
   }

   /// <summary>
   /// Values are implicit and follow declaration order, so inserting a member renumbers everything
   /// after it. If these numbers are stored in data or saves, add new entries only at the end.
   /// </summary>
   public enum ModifierType
   {
      None,
      Health,      // affects the health of the character (game code)
      Power,      // affects the power of the character (game code)
      Armor,      // affects the damage taken of the character (game code)
      Damage,      // affects the damage done of the character (game code)
      DamagePercent,      // affects the damage done of the character (game code)
      Gravity,   // affects gravity of the target (game code)
      Healing,   // affects healing done
      HealCritChance,   // affects chance to heal crit
      HealCritBonusPercent,   // affects bonus for extra healing done via crit
      HealPerKill,   // affects how much you healed after each mob kill
      ArmorPiercing,   // affects how much you ignored armor by
      Level,   // affects character level (game code) 
      BigHitDamageDone,   // affects some value
      HugeHitDamageDone,   // affects some value
      XPBonus,      // affects some value
      LootValue,   // affects some value
      HealthPercent,   // affects some value
      ArmorPercent,   // affects some value
      PowerPercent, // affects some value

      /// <summary>
      /// The Percent members sit beside flat counterparts such as Damage and DamagePercent, so
      /// choose the one that matches how the value is meant to apply.
      /// </summary>
      DamageReceivedPercent,   // reduce amount of received damage        
      NormalDamageDonePercent, // normal damage done modifier
      BigHitDamageDonePercent,    // big hit damage done modifier
      WeakHitDamageDonePercent,    // weak hit damage done modifier
      HugeHitDamageDonePercent,   // huge hit damage done modifier

      BigHitChance,   // affects chance to get a big hit
      WeakHitChance, // affects chance to get a weak hit
      HugeHitChance, // affects chance to get a huge hit
      Block,         // chance to block
      BlockValue,   // heal you get when you block
      BlockRegen,   // blocks regenerated per second
      DodgeChance,   // dodge probability
      DodgeHit,      // all melee hits are converted to misses while this modifier is active
      DodgeArmorBonusPercent, //modifier for damage to armor when you dodge
      BlockRegenDelay,   // affects how fast you recover your blocks after a block
      Deflect,   // affects chance to deflect a melee attack
      Reflect,   // affects chance to deflect a ranged attack
      LootValuePercent,   // affects percentage of loot received
      XPPercent,   // affects percentage of XP received
      Speed, // affects unit's run speed
      SpeedPercent, // affects unit's run speed
      Stun, // affects unit's ability to run and turn
      IgnoreGravity,   // disables gravity effects on affected units
      Cooldown,   // cooldown time for special case
      CameraHorizontalShakeAmp,   // amplitude of horizontal camera shake
      CameraHorizontalShakeSpeed,   // speed of horizontal camera shake
      CameraVerticalShakeAmp,   // amplitude of vertical camera shake
      CameraVerticalShakeSpeed,   // speed of vertical camera shake
      Sunlight, // affects plant growth (game code)
      Soil,   // affects plant growth (game code)
      Moisture, // affects plant growth (game code)
      Temperature, // affects plant growth (game code)
      CanopyTreeSupport, // affects plant growth (game code)
      RageContainer,    // affects rage item container gain charge speed
      HealthPackContainer,    // affects health pack container gain charge speed
      GrenadeContainer,    // affects grenade container gain charge speed

      TopSpeed, //: Affects player's investment movement speed.
      // the speed at which the target can change its current facing direction.
      TurnAcceleration, //: [SPECIAL] Affects player's investment turn degrees.
      TurnAssist, //: [SPECIAL] Makes it easier for player to target enemies.
      // when target jumps, removes horizontal velocity from turn acceleration.
      JumpAssist, //: [SPECIAL] Makes it easier for the player to target enemies.
      // when true, the target is unable to jump.
      JumpDisable, //: [SPECIAL] Ignores input from Xboxmote.
      // affects how high the target jumps
      JumpHeightPercent,

      RetreatEnabled,   // whether or not retreat is possible

      MeleeDamage,//: Damege.     
      MeleeDamagePercent,
      MeleeArmorPiercing,//: Armor piercing.	     
      RangedDamage,//: Damage. 
      RangedDamagePercent,
      RangedArmorPiercing,   //: Armor piercing
      DamageOverTimePercent,//: % of total that will be applied over time.
      DamageOverTimeCritChance,//: % chance for damage over time to do extra damage.
      DamageOverTimeCritBonus,//: How much bonus damage will be created from a crit.
      DamageOverTimeReceivedDamagePercent,
      LootFind,//: Increses quanity of loot.  No change to quality.
      ScoreEarnedPercent,//: Increases score based off amout earned on event.

      Invulnerable, //: stops the target from getting hurt from anything.
      LifeStealPercent,
      ProjectilePenetration, //: all projectiles will penetrate X enemies.
      ProjectileSpeedPercent, //: all projectiles speed modifier
      SearchClosestAffected,
      WeaponChargeTimePercent, //: reload time modifier
      WeaponOverHeat, //: heat/overheat amount of weapons
      WeaponAddHeatPercentBonus, //: modifier for heat addition for weapon shots
      WeaponCoolRate, //: heat loss rate of main weapon
      WeaponCoolRatePercent, //: heat loss rate of main weapon
      MeleeReflectPercent,
      RangeReflectPercent,
      MultiHitPenetration, // number of consecutive hits on different targets for multi-hit melee attack (in melee case if this value is 2 we have all 3 melee attack hits apply damage, etc. if this is 1 only first two apply damage, etc.)

      SavedFromDeath, //used by Clutch to determine if condition for clutch is met (destined to hit 0 hp)

      PerformanceBarDecayTimePercent, //: Performance bar decay time modifier
      PerformanceBarDecayDamagePercent, //: Peformance bar decay damage modifier
      PerformanceBarKillPointsPercent, // Performance bar kill points rate modifier

      //used for RNG
      EliteNoneChance,
      EliteSuperiorChance,
      EliteRareChance,
      EliteEpicChance,
      EliteLegendaryChance,
      EliteNumberChance,
      Respawns,
   };

	/// <summary>
	/// Moveable object movement type, game controller add into object
	/// </summary>
	public enum MovementType
   {
      CHARACTER_CONTROLLER,
      RIGIDBODY,
   }

   /// <summary>
	/// Prefab group z-layer
   /// </summary>
	public enum PrefabGroupLayer
   {
      /// <summary>
      /// DEFAULT is 0, not NONE, so an unset layer reads as DEFAULT.
      /// </summary>
      DEFAULT,
      BACKGROUND,
      GAMEPLAY,
      NONE,
   }

   /// <summary>
	/// Prefab layout options
   /// </summary>
	public enum PrefabOrderType
   {
      FIXED, // prefabs are shown in their set order
      RANDOM, // prefabs are randomized
   }
    
   /// <summary>
	/// relationship type
   /// </summary>
	public enum RelationshipType
   {
      /// <summary>
      /// NONE is 0, so an unset relationship is neither enemy nor ally.
      /// </summary>
      NONE,
      ENEMY,
      ALLY,
   }

   /// <summary>
	/// Sort comparison\test mode
   /// </summary>
	public enum SortComparison
   {
      /// <summary>
      /// Same names and values as the first three Comparison members (NONE 0, GT 1, LT 2), but a
      /// separate type, so converting between them needs a cast.
      /// </summary>
      NONE,
      GT,
      LT
   }

   /// <summary>
	/// status affect
   /// </summary>
	public enum StatusAffect
   {
      /// <summary>
      /// Duration has only RESET and INC members, while cooldown also has SET. NONE is 0, the
      /// default.
      /// </summary>
      NONE,                      // no affect
      RESET_STATUS_DURATION,     // reset affected by status duration
      INC_STATUS_DURATION,       // increment affected status duration
      RESET_STATUS_COOLDOWN,     // reset affected by status cooldown
      INC_STATUS_COOLDOWN,       // increment affected status cooldown
      SET_STATUS_COOLDOWN,       // set affected by status cooldown
      STATUS_EVENT,              // send named event
      EXPIRE_STATUS,             // expire affected status
      REMOVE_STATUS,             // remove affected status immediately
      SET_STATUS_VALUE,          // set status value
      INC_STATUS_VALUE,          // increment the numerical status value
      COPY_STATUS,               // copy the status of the target to the affected
      MOVE_STATUS,               // move the status of the target to the affected        
   }

   /// <summary>
	/// status combine
   /// </summary>
	public enum StatusCombine
   {
      /// <summary>
      /// NONE is 0, so an unset combine mode adds the new status alongside any existing one.
      /// </summary>
      NONE,       /// Adds new status    
      MAX,        /// Keeps the status with the highest Duration OR Value, values are multiplied, modifier types and durations are preserved.
      REPLACE,    /// Replaces the existing status, values ignored, durations are reset, modifier types are preserved.
      MIN,        /// Keeps the status with the lowest Duration OR Value, values are multiplied, modifier types and durations are preserved.
      SUM,        /// Adds the Values and durations, modifier types are preserved.
   }

   /// <summary>
	/// status targets
   /// </summary>
	public enum StatusField
   {
      NONE,
      DURATION,
      VALUE,
      FIRST_MODIFIER  // convenience value for accessing modifiers[0].value
   };

	/// <summary>
	/// Affect\search target type.
	/// </summary>
	public enum TargetType
   {
      /// <summary>
      /// NONE is 0, the default target.
      /// </summary>
      NONE,
      SELF,
      SELECTED,
      RULE_TARGET,
      INSTANCE_CONTROLLER,
      STATUS_CREATOR,
      PARENT,
      CALLER
   }

   /// <summary>
	/// vfx PlayType.
   /// </summary>
   public enum VFXPlayType
   {
      /// <summary>
      /// ONE_SHOT is 0, the default play type.
      /// </summary>
      ONE_SHOT,
      LOOP
   }
}
