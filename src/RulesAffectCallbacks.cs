/*
 * Turns rule affects into game actions. Each nested class implements IAffectCallback, and its
 * Execute receives a source, a target, a numeric value, the rule context and the firing rule. It
 * reads its settings from some mix of value, rule.valueStr, rule.affectValue and the rule.data
 * key/value table. Get puts the common callbacks and this class's own callbacks array into one
 * list. None of the nested classes declares an instance field, so the single instance of each in
 * the array is shared by every execution. DoEndMission and GetLayer are static helpers shared by
 * the level-flow affects.
 */
using Audio;
using online.common;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Utilities;
using Rules;
using GARLETOR;
using online;
using TalviNia;

public class RulesAffectCallbacks
{
	/// <summary>
	/// Builds a new list on every call, with the common callbacks first and this class's entries
	/// after them. The caller owns the returned list, so adding to or removing from it leaves both
	/// source arrays untouched.
	/// </summary>
	public static List<IAffectCallback> Get()
	{
		// Seeding the list from the common array before AddRange keeps the common callbacks ahead
		// of the game-specific ones in the result.
		List<IAffectCallback> result = new List<IAffectCallback>( CommonRulesAffectCallbacks.callbacks );
		result.AddRange( callbacks );
		return result;
	}

	/// <summary>
	/// One instance per affect class. Each is built once in the static initializer and reused for
	/// every rule that fires it. A new affect class only becomes part of what Get returns once an
	/// instance is added here.
	/// </summary>
	public static IAffectCallback[] callbacks =
    {
		new DEBUG_LOG(),
		new Damage(),
		new DamageIgnoreArmor(),
		new DamageIgnoreArmorAndBlock(),
		new MeleeDamage(),
		new RangedDamage(),
		new InstantKill(),
        new DamageCreator(),
		new Heal(),
        new HealPercent(),
        new MoveTo(),
        new HazardRepositionDamagedTarget(),
        new KnockBack(),
        new BoostForward(),
        new BoostForceStop(),
        new BoostBackward(),
        new ActivateNextLevelPrefab(),
		new DeactivateLastLevelPrefab(),
        new PlayNextMusicOnPlaylist(),
        new InvokeSpawnPolicy(),
        new AddMovementLobTuning(),
        new RemoveMovementLobTuning(),
        new ForceMovementLob(),
        new StartFlyingMovementBehavior(),
        new StartSplineMovementBehaviour(),
        new EndHoverMovementBehavior(),
        new CancelChargeWeapon(),
        new ChargeWeapon(),
        new SetProjectileAllegianceToTarget(),
        new ReverseDirection(),
        new AIJUmp(),
        new UpdateSecondaryResource(),
        new ForceFly(),
        new StopMusic(),
        new ClearMusicOnPlaylist(),
        new SetAnimationRandom(),
        new SetAnimationInt(),
        new Tether(),
        new Untether(),
		new MovementFollowPlayerBehavior(),
        new OnRecycle(),
        new SetInstantRecycle(),
        new SetAdvancedMovementBehavior(),
        new CLOSE_GAMEPLAY_POPUP(),
        new CLOSE_POPUP(),
        new CLEAR_POPUP_REQUESTS(),
        new AngledShootAtPlayer(),
        new AngledAimAtPlayer(),
        new AngledShoot(),
        new SpawnRelativeToTarget(),
        new SpawnBelowTarget(),
        new EnableCollider(),
        new GameSpeed(),
        new GameSpeedEvent(),
        new MegaBossDestruction(),
		new AddWeaponHeat(),
		new ResetWeaponHeat(),
        new SetMovementParabola(),
        new InstantHitImpactVFX(),
        new WorldPosImpactVFX(),
        new SetRenderObjectLayer(),
        new DisplayCodex(),
        new UseBigHealthBar(),
        new EndMission(),
        new DisbandGuild(),
        new EjectMemberFromGuild(),
        new LeaveGuild(),
        new Promote(),
        new DemoteSergeant(),
        new CompleteOnboarding(),
        new SetOnboardingComplete(),
        new SetOnboardingIncomplete(),
        new SparkleUI(),
        new UnSparkleUI(),
        new LockUI(),
        new UnlockUI(),
        new ACTIVATE_POPUP(),
        new OnboardingEvent(),
        new SetGoToCharacterSelectFromResults(),
        new UpdateCharacterGroundSlope(),
        new GrantBoostIgnoreLimits(),
        new CameraVFX(),
        new LevelUp(),
        new ReverseMovement(),
        new RulesAffectCallbacks.FacePlayer(),
        new Face(),
        new EndArenaCamera(),
        new DisableChildObject(),
        new ApplyStatusToMainPlayer(),
        new DropLootForPlayer(),
        new GrantPlayerSilver(),
        new CameraTransition(),
        new ScaleObject(),
        new ScaleObjectRevert(),
        new Teleport(),
        new TeleportToCreator(),
        new SetPerformanceBarPercent(),
        new SetPerformanceBarDecayDelay(),
        new AddPerformanceBar(),
        new SetCombatTargetPosition(),
        new ResetCombatTargetPosition(),
        new AimAtCombatTargetPosition(),
        new ExpendBoost(),
        new ShowCreateAccountPopup(),
    };

    public class DEBUG_LOG : IAffectCallback
    {
        public void Execute(object source, object target, float value, RuleContext context, Rule rule)
        {
        }
    }

    /// <summary>
    /// Deals standard damage. value is the raw amount and the target's armor is applied inside
    /// TakeDamage. rule.deathAnimation is set on the target before the hit, so a killing blow can
    /// use it.
    /// </summary>
    public class Damage : IAffectCallback
    {
        public void Execute(object source, object target, float value, RuleContext context, Rule rule)
        {
            GameObject goSource = source as GameObject;
            GameObject goTarget = target as GameObject;
            GameObject goOrigin = context.origin as GameObject;
			ComponentAccessor targetAccessor = ComponentAccessor.GetAccessor( goTarget );
			CombatData combatData = targetAccessor.combatData;
			// The death animation must be set before TakeDamage, because that call can kill the
			// target.
			combatData.SetDeathAnimationVar( rule.deathAnimation );
			// context.origin is passed as the damage origin, separately from the source object
			// that is credited with the hit.
			combatData.TakeDamage( value, goSource, rule.tags.tags, goOrigin );

			if( goTarget.GetComponentInChildren<Animator>() != null )
			{
				// Random.Range with int bounds excludes the upper bound, so type is 0, 1 or 2.
				int type = UnityEngine.Random.Range( 0, 3 );
				// The Animator is looked up a second time here rather than cached. Any Animator on
				// the target or its children receives the "Random Damage" integer.
				goTarget.GetComponentInChildren<Animator>().SetInteger( "Random Damage", type );
			}
        }
    }

	/// <summary>
	/// Same flow as Damage, except that float.MaxValue is passed as the fifth TakeDamage argument.
	/// MeleeDamage and RangedDamage fill that same slot with the attacker's armor-piercing
	/// modifier.
	/// </summary>
	public class DamageIgnoreArmor : IAffectCallback
	{
		public void Execute( object source, object target, float value, RuleContext context, Rule rule )
		{
			GameObject goSource = source as GameObject;
			GameObject goTarget = target as GameObject;
			GameObject goOrigin = context.origin as GameObject;
			ComponentAccessor targetAccessor = ComponentAccessor.GetAccessor( goTarget );
			CombatData combatData = targetAccessor.combatData;
			combatData.SetDeathAnimationVar( rule.deathAnimation );
			combatData.TakeDamage( value, goSource, rule.tags.tags, goOrigin, float.MaxValue );
			if( goTarget.GetComponentInChildren<Animator>() != null )
			{
				int type = UnityEngine.Random.Range( 0, 3 );
				goTarget.GetComponentInChildren<Animator>().SetInteger( "Random Damage", type );
			}
		}
	}

	/// <summary>
	/// Runs only while a LevelManager singleton exists, and otherwise does nothing. It calls
	/// DirectDamage instead of TakeDamage, with no origin and false as the last flag. The reflect
	/// paths in MeleeDamage and RangedDamage pass true in that flag.
	/// </summary>
	public class DamageIgnoreArmorAndBlock : IAffectCallback
	{
		public void Execute( object source, object target, float value, RuleContext context, Rule rule )
		{
			if( Singleton<LevelManager>.Exists )
			{
				GameObject goSource = source as GameObject;
				GameObject goTarget = target as GameObject;
				ComponentAccessor targetAccessor = ComponentAccessor.GetAccessor( goTarget );
				CombatData combatData = targetAccessor.combatData;
				combatData.SetDeathAnimationVar( rule.deathAnimation );
				combatData.DirectDamage( value, goSource, rule.tags.tags, false );
			}
		}
	}

	/// <summary>
	/// Melee hit with the attacker's bonuses, reflection back to the attacker, and stat tracking.
	/// Example: value 10, MeleeDamage modifier 4, MeleeDamagePercent 50 gives a bonus of 4 + 4 * 50
	/// * 0.01 = 6, so 16 goes to TakeDamage.
	/// </summary>
	public class MeleeDamage : IAffectCallback
	{
		public void Execute( object source, object target, float value, RuleContext context, Rule rule )
		{
			GameObject goSource = source as GameObject;
			GameObject goTarget = target as GameObject;
			GameObject goOrigin = context.origin as GameObject;

			ComponentAccessor sourceAccessor = ComponentAccessor.GetAccessor( goSource );
			ComponentAccessor targetAccessor = ComponentAccessor.GetAccessor( goTarget );

			CombatData sourceCD = sourceAccessor.combatData;
			// The flat bonus is read first because the percent bonus below scales only this flat
			// bonus, not the base value. When the flat modifier is 0, the percent modifier has no
			// effect.
			float meleeModifier = sourceCD.rulesMixin.GetModifier( ModifierType.MeleeDamage ); // flat damage bonus from boost: +dmg
			meleeModifier += meleeModifier * sourceCD.rulesMixin.GetModifier( ModifierType.MeleeDamagePercent ) * 0.01f; // percent bonus from boost: +dmg%

            CombatData targetCD = targetAccessor.combatData; // Armor:-dmg

			CombatData combatData = targetAccessor.combatData;

			// The reflect modifier is stored as a percentage, so 25 becomes 0.25.
			float reflect = targetCD.rulesMixin.GetModifier( ModifierType.MeleeReflectPercent ) * 0.01f;

            combatData.SetDeathAnimationVar( rule.deathAnimation );
            // The fifth argument is the attacker's MeleeArmorPiercing modifier. The returned
            // amount drives both the reflection and the stat tracker below.
            float health = combatData.TakeDamage( value + meleeModifier, goSource, rule.tags.tags, goOrigin, sourceAccessor.combatData.rulesMixin.GetModifier(ModifierType.MeleeArmorPiercing) );
            // Reflection happens only when the target has a nonzero reflect modifier and the
            // attacker still has a status tagged "live". Example: reflect 0.25 and a returned
            // amount of 16 send 4 back to the attacker through DirectDamage, with the target as
            // the dealer.
            if( reflect != 0 && sourceCD.rulesMixin.HasStatusWithTag( "live" ) )
            {
                sourceCD.DirectDamage( reflect * health, goTarget, rule.tags.tags, true );
            }

			GameplayStatTracker gameplayStatTracker = goSource.GetComponent<GameplayStatTracker>();
			// Walks up the Creator chain until an object with a GameplayStatTracker is found. This
			// credits damage from spawned objects, such as a projectile created by a player, to
			// the creator that owns the tracker. The walk stops at the first object without an
			// objectDescription or Creator.
			while( gameplayStatTracker == null && sourceAccessor.combatData.objectDescription != null && sourceAccessor.combatData.objectDescription.Creator != null )
			{
				sourceAccessor = ComponentAccessor.GetAccessor( sourceAccessor.combatData.objectDescription.Creator );
				gameplayStatTracker = sourceAccessor.go.GetComponent<GameplayStatTracker>();
			}

			if( gameplayStatTracker != null )
			{
				// Adds the TakeDamage result, not the requested value, to the level's melee damage
				// total.
				gameplayStatTracker.LevelMeleeDamage += health;
			}
        }
    }

    /// <summary>
    /// Mirrors MeleeDamage, using the ranged modifier set: RangedDamage, RangedDamagePercent,
    /// RangeReflectPercent and RangedArmorPiercing. The result is added to LevelRangeDamage.
    /// </summary>
    public class RangedDamage : IAffectCallback
    {
        public void Execute(object source, object target, float value, RuleContext context, Rule rule)
        {
            GameObject goSource = source as GameObject;
            GameObject goTarget = target as GameObject;
            GameObject goOrigin = context.origin as GameObject;

            ComponentAccessor sourceAccessor = ComponentAccessor.GetAccessor(goSource);
            ComponentAccessor targetAccessor = ComponentAccessor.GetAccessor(goTarget);

			CombatData sourceCD = sourceAccessor.combatData;
			float rangedModifier = sourceCD.rulesMixin.GetModifier( ModifierType.RangedDamage ); // flat damage bonus from boost: +dmg
			// As in melee, the percent bonus scales only the flat bonus. Example: flat 2 and
			// percent 100 give 2 + 2 = 4 extra damage.
			rangedModifier += rangedModifier * sourceCD.rulesMixin.GetModifier( ModifierType.RangedDamagePercent ) * 0.01f; // percent bonus from boost: +dmg%

			CombatData targetCD = targetAccessor.combatData; // Armor:-dmg

			CombatData combatData = targetAccessor.combatData;

			float reflect = targetCD.rulesMixin.GetModifier(ModifierType.RangeReflectPercent) * 0.01f;

            combatData.SetDeathAnimationVar(rule.deathAnimation);
            float health = combatData.TakeDamage(value + rangedModifier, goSource, rule.tags.tags, goOrigin, sourceAccessor.combatData.rulesMixin.GetModifier(ModifierType.RangedArmorPiercing));
            // Reflection needs a nonzero reflect modifier on the target and a "live" tagged status
            // on the shooter. The amount is reflect times the TakeDamage result.
            if( reflect != 0 && sourceCD.rulesMixin.HasStatusWithTag("live") )
            {
                sourceCD.DirectDamage( reflect * health, goTarget, rule.tags.tags, true);
            }

			GameplayStatTracker gameplayStatTracker = goSource.GetComponent<GameplayStatTracker>();
			// Climbs from a projectile to its creator, and further up as needed, so ranged damage
			// is credited to the object holding the stat tracker.
			while( gameplayStatTracker == null && sourceAccessor.combatData.objectDescription != null && sourceAccessor.combatData.objectDescription.Creator != null )
			{
				sourceAccessor = ComponentAccessor.GetAccessor( sourceAccessor.combatData.objectDescription.Creator );
				gameplayStatTracker = sourceAccessor.go.GetComponent<GameplayStatTracker>();
			}

			if( gameplayStatTracker != null )
			{
				gameplayStatTracker.LevelRangeDamage += health;
			}
		}
    }

    /// <summary>
    /// Kills the target outright through Die, crediting the source's accessor. value is ignored.
    /// </summary>
    public class InstantKill : IAffectCallback
    {
        public void Execute(object source, object target, float value, RuleContext context, Rule rule)
        {
            GameObject goSource = source as GameObject;
            GameObject goTarget = target as GameObject;
            ComponentAccessor sourceAccessor = ComponentAccessor.GetAccessor(goSource);
            ComponentAccessor targetAccessor = ComponentAccessor.GetAccessor(goTarget);

            targetAccessor.combatData.SetDeathAnimationVar(rule.deathAnimation);
            targetAccessor.combatData.Die(sourceAccessor, rule.tags.tags);
        }
    }

    /// <summary>
    /// Damages the source's creator, not the target. The target is passed as the dealer of that
    /// damage. Nothing happens when the source has no objectDescription or no Creator.
    /// </summary>
    public class DamageCreator : IAffectCallback
    {
        public void Execute(object source, object target, float value, RuleContext context, Rule rule)
        {
            GameObject goSource = source as GameObject;
            GameObject goTarget = target as GameObject;
            GameObject goOrigin = context.origin as GameObject;
            ComponentAccessor sourceAccessor = ComponentAccessor.GetAccessor(goSource);
            ComponentAccessor targetAccessor = ComponentAccessor.GetAccessor(goTarget);
            ObjectDescription objectDescription = sourceAccessor.combatData.objectDescription;
            if (objectDescription != null && objectDescription.Creator != null)
            {
                ComponentAccessor creatorCA = ComponentAccessor.GetAccessor(objectDescription.Creator);
                creatorCA.combatData.TakeDamage(value, goTarget, rule.tags.tags, goOrigin);
            }
        }
    }

    /// <summary>
    /// Heals the target by value as an absolute amount, crediting the source. Only runs while a
    /// LevelManager exists.
    /// </summary>
    public class Heal : IAffectCallback
    {
        public void Execute(object source, object target, float value, RuleContext context, Rule rule)
        {
			if( Singleton<LevelManager>.Exists )
			{
				GameObject goSource = source as GameObject;
				GameObject goTarget = target as GameObject;
				ComponentAccessor sourceAccessor = ComponentAccessor.GetAccessor(goSource);
				ComponentAccessor targetAccessor = ComponentAccessor.GetAccessor(goTarget);
				targetAccessor.combatData.Heal(value, sourceAccessor);
			}
        }
    }

    /// <summary>
    /// Heals by a percentage of the target's maximum health. Example: value 25 with
    /// m_maxHealthPoints 200 heals 200 * 0.25 = 50. Only runs while a LevelManager exists.
    /// </summary>
    public class HealPercent : IAffectCallback
    {
        public void Execute(object source, object target, float value, RuleContext context, Rule rule)
        {
			if( Singleton<LevelManager>.Exists )
			{
				GameObject goSource = source as GameObject;
				GameObject goTarget = target as GameObject;
				ComponentAccessor sourceAccessor = ComponentAccessor.GetAccessor( goSource );
				ComponentAccessor targetAccessor = ComponentAccessor.GetAccessor( goTarget );

				float percent = value * 0.01f;
				targetAccessor.combatData.Heal( targetAccessor.combatData.m_maxHealthPoints * percent, sourceAccessor );
			}
        }
    }

    /// <summary>
    /// Sends the source toward the target using the MovementTarget behaviour of its
    /// CommonMovementController. value is the closing distance.
    /// </summary>
    public class MoveTo : IAffectCallback
    {
        public void Execute(object source, object target, float value, RuleContext context, Rule rule)
        {
            GameObject goSource = source as GameObject;
            GameObject goTarget = target as GameObject;
            CommonMovementController commonController = goSource.GetComponent<CommonMovementController>();
            MovementTarget target2 = commonController.GetMovementBehaviour<MovementTarget>();
            // The behaviour instance is configured before SetMovementBehaviour makes it current,
            // so the switch uses the new distance and target.
            target2.m_closingDistance = value;
            target2.m_target = goTarget.transform;
            commonController.SetMovementBehaviour<MovementTarget>();
        }
    }

	/// <summary>
	/// The roles are swapped on purpose. The Hazard is looked up on the rule's source and
	/// repositions the rule's target. The local names goSource and goTarget are reversed relative
	/// to those roles. Does nothing when the source has no Hazard.
	/// </summary>
	public class HazardRepositionDamagedTarget : IAffectCallback
	{
		public void Execute(object source, object target, float value, RuleContext context, Rule rule)
		{
			GameObject goSource = target as GameObject;
			GameObject goTarget = source as GameObject;
			Hazard hazard = goTarget.GetComponent<Hazard>();
			if( hazard != null )
			{
				hazard.RepositionDamagedTarget( goSource );
			}
		}
	}

    /// <summary>
    /// Pushes the target directly away from the source. valueStr holds "speed,duration", for
    /// example "12,0.5", parsed with the invariant culture so a dot is always the decimal
    /// separator.
    /// </summary>
    public class KnockBack : IAffectCallback
    {
        public void Execute(object source, object target, float value, RuleContext context, Rule rule)
        {
            GameObject goSource = source as GameObject;
            GameObject goTarget = target as GameObject;
            MovementController movementController = goTarget.GetComponent<MovementController>();
            RulesMixin targetRulesMixin = RulesManager.Instance().callbacks.GetRulesMixin(goTarget);
			// Skips objects without a MovementController and targets whose Invulnerable modifier
			// is 1 or more.
			if( movementController != null && targetRulesMixin.GetModifier(ModifierType.Invulnerable) < 1.0f )
			{
				MovementForce force = movementController.GetMovementBehaviour<MovementForce>();
				// The direction is normalized before z is zeroed. Any depth difference is
				// therefore dropped after normalizing, and the push can end up with a length below
				// 1.
				force.direction = (goTarget.transform.position - goSource.transform.position).normalized;
				force.direction.z = 0;
				string[] split = rule.valueStr.Split( ',' );
				if( split.Length > 0 )
				{
					force.speed = (float)Convert.ToDouble( split[0], CultureInfo.InvariantCulture );
				}
				if( split.Length > 1 )
				{
					force.duration = (float)Convert.ToDouble( split[1], CultureInfo.InvariantCulture );
				}
				movementController.SetMovementBehaviour<MovementForce>();
			}
        }
    }

    /// <summary>
    /// Pushes the target along its own facing, with z flattened. Speed and duration come from
    /// valueStr in the same "speed,duration" form as KnockBack.
    /// </summary>
    public class BoostForward : IAffectCallback
    {
        public void Execute(object source, object target, float value, RuleContext context, Rule rule)
        {
            GameObject goTarget = target as GameObject;
            MovementController movementController = goTarget.GetComponent<MovementController>();
            MovementForce force = movementController.GetMovementBehaviour<MovementForce>();
            force.direction = goTarget.transform.forward;
            force.direction.z = 0;
			string[] split = rule.valueStr.Split( ',' );
			if( split.Length > 0 )
			{
				force.speed = (float)Convert.ToDouble( split[0], CultureInfo.InvariantCulture );
			}
			if( split.Length > 1 )
			{
				force.duration = (float)Convert.ToDouble( split[1], CultureInfo.InvariantCulture );
			}
            movementController.SetMovementBehaviour<MovementForce>();
        }
    }

	/// <summary>
	/// Switches the target to its force behaviour with speed 0, which holds it in place. duration
	/// is left as it was. Objects without a MovementController are skipped.
	/// </summary>
	public class BoostForceStop : IAffectCallback
	{
		public void Execute(object source, object target, float value, RuleContext context, Rule rule)
		{
			GameObject goTarget = target as GameObject;
			MovementController movementController = goTarget.GetComponent<MovementController>();
			if( movementController != null )
			{
				MovementForce force = movementController.GetMovementBehaviour<MovementForce>();
				force.direction = goTarget.transform.forward;
				force.direction.z = 0;
				force.speed = 0;
				movementController.SetMovementBehaviour<MovementForce>();
			}
		}
	}

	/// <summary>
	/// Pushes the target against its facing, using the same "speed,duration" valueStr as
	/// BoostForward.
	/// </summary>
	public class BoostBackward : IAffectCallback
    {
        public void Execute(object source, object target, float value, RuleContext context, Rule rule)
        {
            GameObject goTarget = target as GameObject;
            MovementController movementController = goTarget.GetComponent<MovementController>();
            MovementForce force = movementController.GetMovementBehaviour<MovementForce>();
            // The direction is written to the shared MovementForce before the edge check below. An
            // early return still leaves this new direction stored on the behaviour, although the
            // behaviour is not activated.
            force.direction = -goTarget.transform.forward;
            force.direction.z = 0;
			// Refuses to push further left once the target is at the left edge of the screen. The
			// check fires only when the backward direction rounds to x = -1, that is, when it
			// points left.
			if( Mathf.RoundToInt( force.direction.x ) == -1 && WorldObjectHelpers.IsOnLeftEdgeOfScreen( goTarget.transform.position ) )
			{
				return;
			}
			string[] split = rule.valueStr.Split( ',' );
			if( split.Length > 0 )
			{
				force.speed = (float)Convert.ToDouble( split[0], CultureInfo.InvariantCulture );
			}
			if( split.Length > 1 )
			{
				force.duration = (float)Convert.ToDouble( split[1], CultureInfo.InvariantCulture );
			}
            movementController.SetMovementBehaviour<MovementForce>();
        }
    }

    /// <summary>
    /// Switches the target's movement controller to the MovementAdvance behaviour, with no
    /// parameters.
    /// </summary>
    public class SetAdvancedMovementBehavior : IAffectCallback
    {
        public void Execute(object source, object target, float value, RuleContext context, Rule rule)
        {
            GameObject goTarget = target as GameObject;
            MovementController movementController = goTarget.GetComponent<MovementController>();
            movementController.SetMovementBehaviour<MovementAdvance>();
        }
    }

    /// <summary>
    /// Closes the gameplay popup that valueStr names through the SceneController singleton.
    /// </summary>
    public class CLOSE_GAMEPLAY_POPUP : IAffectCallback
    {

        public void Execute(object source, object target, float value, RuleContext context, Rule rule)
        {
            Singleton<SceneController>.Instance.CloseGameplayPopup(rule.valueStr);
        }
    }

    /// <summary>
    /// Pops the screen that valueStr names from the ScreenManager.
    /// </summary>
    public class CLOSE_POPUP : IAffectCallback
    {

        public void Execute(object source, object target, float value, RuleContext context, Rule rule)
        {
           ScreenManager.Instance.PopScreen(rule.valueStr);
        }
    }

    /// <summary>
    /// Pops every screen, passing false to PopAllScreens. source, target and value are ignored.
    /// </summary>
    public class CLEAR_POPUP_REQUESTS : IAffectCallback
    {

        public void Execute(object source, object target, float value, RuleContext context, Rule rule)
        {
            ScreenManager.Instance.PopAllScreens(false);
        }
    }

    /// <summary>
    /// Advances the level on the prefab layer that valueStr names. If ActivateNextNode reports
    /// there is no next node, the mission ends through DoEndMission.
    /// </summary>
    public class ActivateNextLevelPrefab : IAffectCallback
    {
        public void Execute(object source, object target, float value, RuleContext context, Rule rule)
        {
			// GetLayer falls back to PrefabGroupLayer.NONE when the name matches no layer, so a
			// misspelt valueStr targets NONE rather than failing.
			if( !Singleton<LevelManager>.Instance.ActivateNextNode( GetLayer( rule.valueStr ) ) )
			{
                DoEndMission(source, target, value, context, rule);
			}
		}
	}

    /// <summary>
    /// Replaces the target with the main player before ending the mission, so the end-game status
    /// always lands on the player whatever the rule targeted.
    /// </summary>
    public class EndMission : IAffectCallback
    {
        public void Execute(object source, object target, float value, RuleContext context, Rule rule)
        {
            target = Singleton<LevelManager>.Instance.MainPlayer.go;
            DoEndMission(source, target, value, context, rule);
        }
    }

    /// <summary>
    /// Ends the current mission. It first adds the "playerEndGameStatus" status to the target, then
    /// flags looping music to stop, and then calls OnLevelComplete. Both callers here omit
    /// missionName, so the table carries null under "missionName".
    /// </summary>
    public static void DoEndMission(object source, object target, float value, RuleContext context, Rule rule, string missionName = null)
    {
        Status endGameStatus = RulesManager.Instance().GetByName<Status>("playerEndGameStatus");
        // The status must be looked up by name. If no "playerEndGameStatus" is defined, null is
        // handed to AddStatus.
        RulesManager.GetRulesMixin(target).AddStatus(endGameStatus, source, target);

        Hashtable ht = new Hashtable();
        ht.Add("missionName", missionName);
        // Set before OnLevelComplete runs, so anything that handler starts already sees looping
        // music as stopped.
        Singleton<AudioManager>.Instance.stopLoopingMusic = true;
        Singleton<LevelManager>.Instance.GetCallbacks<CommonLevelManagerCallbacks>().OnLevelComplete(ht);
    }

    /// <summary>
    /// Deactivates a node on the layer that valueStr names, but only while the main player's
    /// current scene node is not the first active node on that layer. Does nothing when there is no
    /// LevelManager instance or no main player.
    /// </summary>
    public class DeactivateLastLevelPrefab : IAffectCallback
	{
		public void Execute( object source, object target, float value, RuleContext context, Rule rule )
		{
			if( Singleton<LevelManager>.Instance != null && Singleton<LevelManager>.Instance.MainPlayer != null )
			{
				MovementController mc = Singleton<LevelManager>.Instance.MainPlayer.movementController;
				if( mc.m_sceneNode != Singleton<LevelManager>.Instance.GetFirstActiveSceneNode( GetLayer( rule.valueStr ) ) )
				{
					Singleton<LevelManager>.Instance.DeactivateNode( GetLayer( rule.valueStr ) );
				}
			}
		}
	}

	/// <summary>
	/// Maps a layer name to PrefabGroupLayer by comparing it with each enum member's ToString. The
	/// comparison is exact and case-sensitive. A null, empty or unknown name returns NONE. Example:
	/// "Background" matches only a member spelled exactly Background.
	/// </summary>
	public static PrefabGroupLayer GetLayer(string layerName)
    {
        PrefabGroupLayer result = PrefabGroupLayer.NONE;
        foreach (PrefabGroupLayer pgLayer in System.Enum.GetValues(typeof(PrefabGroupLayer)))
        {
            if (pgLayer.ToString() == layerName)
            {
                result = pgLayer;
                break;
            }
        }

        return result;
    }
	/// <summary>
	/// Advances the music playlist, but only when an AudioController instance exists. Otherwise it
	/// does nothing.
	/// </summary>
	public class PlayNextMusicOnPlaylist : IAffectCallback
	{
		public void Execute( object source, object target, float value, RuleContext context, Rule rule )
		{
			if( AudioController.DoesInstanceExist() )
			{
                Singleton<AudioManager>.Instance.PlayNextMusicOnPlaylist();
            }
		}
	}
	/// <summary>
	/// Clears the AudioController playlist when an instance exists.
	/// </summary>
	public class ClearMusicOnPlaylist : IAffectCallback
	{
		public void Execute( object source, object target, float value, RuleContext context, Rule rule )
		{
			if( AudioController.DoesInstanceExist() )
			{
				AudioController.ClearPlaylist();
			}
		}
	}

	/// <summary>
	/// Runs the scene node's spawn policies whose spawner name equals valueStr. The source must
	/// carry an EventNode. The target's MovementController supplies the distance travelled that the
	/// policy is evaluated at.
	/// </summary>
	public class InvokeSpawnPolicy : IAffectCallback
	{
		/// <summary>
		/// Spawns one object at the node with random jitter, then sets its allegiance, level,
		/// game-mode status and starting wargear.
		/// </summary>
		private static GameObject SpawnObject( EventNode node, SpawnPolicy spawnPolicy, Rules.Object objectDefinition, List<string> loot )
		{
			GameObject spawnedObject = null;
			Vector3 pos = node.transform.position;
			// Each axis offset is random within plus or minus the policy's extent along the node's
			// own up, right and forward. Example: height 2 moves the spawn anywhere from 2 below
			// to 2 above the node along node.up.
			pos += UnityEngine.Random.Range( -spawnPolicy.height, spawnPolicy.height ) * node.transform.up;
			pos += UnityEngine.Random.Range( -spawnPolicy.length, spawnPolicy.length ) * node.transform.right;
			pos += UnityEngine.Random.Range( -spawnPolicy.depth, spawnPolicy.depth ) * node.transform.forward;
			spawnedObject = WorldObjectHelpers.SpawnObject( node.gameObject, objectDefinition.gameObjectName, objectDefinition, pos, node.transform.rotation );

			ComponentAccessor componentAccessor = ComponentAccessor.GetAccessor( spawnedObject );
			CombatData combatData = componentAccessor.combatData;
			uint allegiance = 0;
			// Allegiance starts empty and takes exactly the policy's mask bits.
			allegiance |= spawnPolicy.GetAllegianceMask();
			combatData.SetAllegiance( allegiance );
			// Level is the current level scaled by (1 + levelModifier) and then truncated.
			// Example: level 10 with levelModifier 0.25 gives 12.5, which becomes 12.
			int level = (int)(Singleton<LevelManager>.Instance.CurrentLevel + (Singleton<LevelManager>.Instance.CurrentLevel * spawnPolicy.levelModifier));
			combatData.LevelSet( level );
			combatData.ApplyGameModeStatus();

            List<WargearManager.WargearData> wargears = new List<WargearManager.WargearData>(loot.Count);
			for( int i = 0; i < loot.Count; i++ )
			{
                // Every loot name becomes wargear at the spawned object's level. The same level
                // fills both level fields, with no augmentors.
                wargears.Add( new WargearManager.WargearData( loot[i], level, level, new AugmentorInstance[0] ) );
			}

			// Assumes the spawned object has a WargearManager. Equipping happens after LevelSet so
			// the gear matches the level set above.
			spawnedObject.GetComponent<WargearManager>().EquipWargear( wargears );

			return spawnedObject;
		}

		public void Execute( object source, object target, float value, RuleContext context, Rule rule )
		{
			GameObject goSource = source as GameObject;
			GameObject goTarget = target as GameObject;
			MovementController movementController = goTarget.GetComponent<MovementController>();
			// Nothing spawns for targets without a MovementController, because the travelled
			// distance comes from that component.
			if( movementController != null )
			{
				EventNode node = goSource.GetComponent<EventNode>();
				CommonSceneNode sceneNode = node.SceneNode;
				LevelManager levelMgr = Singleton<LevelManager>.Instance;
				float distance = goTarget.GetComponent<MovementController>().TotalDistanceTravelled;
				string debugString = string.Empty;
				foreach( var spawnPolicy in node.SceneNode.SpawnPolicies )
				{
					debugString = "<<SPAWNING>> " + UnityObjectNameCache.GetName( sceneNode ) + " spawner = " + spawnPolicy.spawner + "\n";
					// Only policies whose spawner string equals valueStr run. The comparison is an
					// exact, case-sensitive string Equals.
					if( spawnPolicy.spawner.Equals( rule.valueStr ) )
					{
						List<SpawnPolicy.SpawnResult> spawnResults = spawnPolicy.Execute( levelMgr.SceneDefinition, distance, levelMgr.CurrentLevel );
						if( spawnResults != null )
						{
							foreach( var spawnResult in spawnResults )
							{
								debugString += "<<SPAWN>>  spawnResult.obj = " + spawnResult.obj.name + "\n";
								SpawnObject( node, spawnPolicy, spawnResult.obj, spawnResult.loot );
							}
							// Stops after the first matching policy that returns results. A
							// matching policy that returns null lets the loop try later policies.
							break;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Adds the named MovementLobTuning to the target's MovementLob settings. It is skipped when no
	/// tuning has that name, when the target has no movement controller, or when the tuning is
	/// already in the list, so there are no duplicates.
	/// </summary>
	public class AddMovementLobTuning : IAffectCallback
	{
		public void Execute( object source, object target, float value, RuleContext context, Rule rule )
		{
			MovementLobTuning lobTuning = RulesManager.Instance().GetByName<MovementLobTuning>( rule.valueStr );
			if( lobTuning != null )
			{
				ComponentAccessor targetAccessor = ComponentAccessor.GetAccessor( target as GameObject );
				if( targetAccessor.movementController != null )
				{
					MovementLob movementLob = targetAccessor.movementController.GetMovementBehaviour<MovementLob>();
					if( !movementLob.m_lobSettings.Contains( lobTuning ) )
					{
						movementLob.m_lobSettings.Add( lobTuning );
					}
				}
			}
		}
	}

	/// <summary>
	/// Removes the named lob tuning from the target's MovementLob settings. Removing one that is
	/// not present leaves the list unchanged.
	/// </summary>
	public class RemoveMovementLobTuning : IAffectCallback
	{
		public void Execute( object source, object target, float value, RuleContext context, Rule rule )
		{
			MovementLobTuning lobTuning = RulesManager.Instance().GetByName<MovementLobTuning>( rule.valueStr );
			if( lobTuning != null )
			{
				ComponentAccessor targetAccessor = ComponentAccessor.GetAccessor( target as GameObject );
				if( targetAccessor.movementController != null )
				{
					MovementLob movementLob = targetAccessor.movementController.GetMovementBehaviour<MovementLob>();
					movementLob.m_lobSettings.Remove( lobTuning );
				}
			}
		}
	}

	/// <summary>
	/// Forces the target into lob movement, passing rule.affectValue rather than value.
	/// </summary>
	public class ForceMovementLob : IAffectCallback
	{
		public void Execute( object source, object target, float value, RuleContext context, Rule rule )
		{
			MovementController movementController = (target as GameObject).GetComponent<MovementController>();
			movementController.ForceMovementLobBehavior( rule.affectValue );
		}
	}

	/// <summary>
	/// Moves the target along the first Spline found on the source or its children. The spline's
	/// GameObject is what is handed to the movement controller.
	/// </summary>
	public class StartSplineMovementBehaviour : IAffectCallback
	{
		public void Execute( object source, object target, float value, RuleContext context, Rule rule )
		{
			MovementController movementController = ( target as GameObject ).GetComponent<MovementController>();
			GameObject splineGO = ( source as GameObject ).GetComponentInChildren<Spline>().gameObject;
			movementController.StartMovementSplineBehaviour( splineGO );
		}
	}

	/// <summary>
	/// Looks up a MovementHover by the name in valueStr. If found, it installs it on the target's
	/// MovementFlying behaviour and makes flying current. An unknown name leaves movement
	/// unchanged.
	/// </summary>
	public class StartFlyingMovementBehavior : IAffectCallback
	{
		public void Execute( object source, object target, float value, RuleContext context, Rule rule )
		{
			MovementHover behavior = RulesManager.Instance().GetByName<MovementHover>( rule.valueStr );
			if( behavior != null )
			{
				MovementController movementController = ( target as GameObject ).GetComponent<MovementController>();
				MovementFlying movementFlying = movementController.GetMovementBehaviour<MovementFlying>();
				movementFlying.hoverBehavior = behavior;
				movementController.SetMovementBehaviour<MovementFlying>();
			}
		}
	}

	/// <summary>
	/// Finishes the target's flying behaviour and then clears its hover settings. OnBehaviourFinish
	/// runs while hoverBehavior is still set.
	/// </summary>
	public class EndHoverMovementBehavior : IAffectCallback
	{
		public void Execute( object source, object target, float value, RuleContext context, Rule rule )
		{
			MovementController movementController = ( target as GameObject ).GetComponent<MovementController>();
			MovementFlying movementFlying = movementController.GetMovementBehaviour<MovementFlying>();
			movementFlying.OnBehaviourFinish();
			movementFlying.hoverBehavior = null;
		}
	}
    /// <summary>
    /// Switches the target to MovementFollowPlayer when it has a movement controller.
    /// </summary>
    public class MovementFollowPlayerBehavior : IAffectCallback
    {
        public void Execute(object source, object target, float value, RuleContext context, Rule rule)
        {
            MovementController followerMC = ((target as GameObject)).GetComponent<MovementController>();
            if (followerMC != null)
            {
                followerMC.SetMovementBehaviour<MovementFollowPlayer>();
            }
        }
    }
    /// <summary>
    /// Adds value to the source's secondary attack charge. The source, not the target, is the one
    /// charging.
    /// </summary>
    public class ChargeWeapon : IAffectCallback
    {
        public void Execute( object source, object target, float value, RuleContext context, Rule rule )
        {
            GameObject goSource = source as GameObject;
            ComponentAccessor sourceAccessor = ComponentAccessor.GetAccessor( goSource );
			sourceAccessor.combatData.SecondaryAttackCharge( value );
        }
    }

	/// <summary>
	/// Clears the source's secondary attack charge.
	/// </summary>
	public class CancelChargeWeapon : IAffectCallback
	{
		public void Execute( object source, object target, float value, RuleContext context, Rule rule )
		{
			GameObject goSource = source as GameObject;
			ComponentAccessor sourceAccessor = ComponentAccessor.GetAccessor( goSource );
			sourceAccessor.combatData.SecondaryAttackChargeClear();
		}
	}

	/// <summary>
	/// Hands a projectile, the source, over to the target. It copies the target's allegiance when
	/// both have combat data and always re-points the projectile's collision creator to the target.
	/// </summary>
	public class SetProjectileAllegianceToTarget : IAffectCallback
	{
		public void Execute( object source, object target, float value, RuleContext context, Rule rule )
		{
			GameObject projectile = source as GameObject;
			GameObject combatant = target as GameObject;
			ComponentAccessor projectileAccessor = ComponentAccessor.GetAccessor( projectile );
			ComponentAccessor targetAccessor = ComponentAccessor.GetAccessor( combatant );
			
			if( projectileAccessor.combatData != null && targetAccessor.combatData != null )
			{
				projectileAccessor.combatData.SetAllegiance( targetAccessor.combatData.Allegiance );
			}

			// The creator override runs even when allegiance could not be copied. It assumes the
			// projectile has a CollisionMessenger.
			var collisionMessenger = projectile.GetComponent<CollisionMessenger>();
			collisionMessenger.OverrideCreator(combatant);
		}
	}

	/// <summary>
	/// Turns the target around by negating its forward vector, which is a 180° turn.
	/// </summary>
	public class ReverseDirection : IAffectCallback
    {
        public void Execute(object source, object target, float value, RuleContext context, Rule rule)
        {
            GameObject goTarget = target as GameObject;
            goTarget.transform.forward = -goTarget.transform.forward;
        }
    }

	/// <summary>
	/// Turns the target toward the main player. y is zeroed so only yaw changes. Example: a player
	/// 3 units higher and 4 units ahead gives a look direction of (4, 0, z), so the target does not
	/// tilt.
	/// </summary>
	public class FacePlayer : IAffectCallback
	{
		public void Execute( object source, object target, float value, RuleContext context, Rule rule )
		{
			if( Singleton<LevelManager>.Exists )
			{
				GameObject goTarget = target as GameObject;
				Transform tr = goTarget.transform;
				Transform playerTransform = Singleton<LevelManager>.Instance.MainPlayer.go.transform;
				Vector3 direction = playerTransform.position - tr.position;
				direction.y = 0.0f;
				tr.LookAt( tr.position + direction );
			}
		}
	}

	/// <summary>
	/// The reverse of FacePlayer's roles. The source turns to face the target on the horizontal
	/// plane. Only runs while a LevelManager exists.
	/// </summary>
	public class Face : IAffectCallback
	{
		public void Execute( object source, object target, float value, RuleContext context, Rule rule )
		{
			if( Singleton<LevelManager>.Exists )
			{
				GameObject goSource = source as GameObject;
				Transform tr = goSource.transform;
				Transform targetTransform = ( target as GameObject ).transform;
				Vector3 direction = targetTransform.position - tr.position;
				direction.y = 0.0f;
				tr.LookAt( tr.position + direction );
			}
		}
	}

	/// <summary>
	/// Moves the target up a rail by rule.affectValue, with true as the second argument.
	/// </summary>
	public class AIJUmp : IAffectCallback
    {
        public void Execute(object source, object target, float value, RuleContext context, Rule rule)
        {
            MovementController mc = (target as GameObject).GetComponent<MovementController>();
            mc.MoveUpRail(rule.affectValue, true);
        }
    }

    /// <summary>
    /// Adds rule.affectValue, truncated to int, to the target's secondary resource, then clamps the
    /// result to the range 0 to secondaryResourceMax. Example: 3 remaining plus -5 gives -2, which
    /// is clamped to 0. The accessor is named sourceAccessor but wraps the target.
    /// </summary>
    public class UpdateSecondaryResource : IAffectCallback
    {
        public void Execute(object source, object target, float value, RuleContext context, Rule rule)
        {
            ComponentAccessor sourceAccessor = ComponentAccessor.GetAccessor( target as GameObject );
            GameTuningData gameTuning = GameTuningData.Get();

			sourceAccessor.combatData.secondaryResourceRemaining += (int)rule.affectValue;
            if (sourceAccessor.combatData.secondaryResourceRemaining < 0)
            {
                sourceAccessor.combatData.secondaryResourceRemaining = 0;
            }
            else if (sourceAccessor.combatData.secondaryResourceRemaining > gameTuning.secondaryResourceMax)
            {
                sourceAccessor.combatData.secondaryResourceRemaining = gameTuning.secondaryResourceMax;
            }
        }
    }

	/// <summary>
	/// Launches the source with MovementFlyForce. Its forward vector is rotated by an angle about
	/// its negative right axis, and the speed comes from rule data.
	/// </summary>
	public class ForceFly : IAffectCallback
	{
		public void Execute( object source, object target, float value, RuleContext context, Rule rule )
		{
			GameObject goSource = source as GameObject;
			MovementController sourceMC = goSource.GetComponent<MovementController>();
			MovementFlyForce flyForce = sourceMC.GetMovementBehaviour<MovementFlyForce>();

            // The default angle is a random whole number from 0 to 358, because int bounds make
            // the upper bound exclusive. It is formatted as the fallback for a missing "angle"
            // key.
            float temp = UnityEngine.Random.Range(0, 359);
			// float.TryParse sets its out value to 0 when parsing fails. A malformed "angle"
			// therefore gives 0°, not the random default.
			float.TryParse( rule.data.GetMaybe( "angle", temp.ToString( CultureInfo.InvariantCulture ) ), NumberStyles.Float, CultureInfo.InvariantCulture, out temp );
			flyForce.direction = Quaternion.AngleAxis( temp, -goSource.transform.right ) * goSource.transform.forward;

			// A missing "speed" key keeps the current speed, because it is used as the default
			// text. A malformed one sets speed to 0.
			float.TryParse( rule.data.GetMaybe( "speed", flyForce.speed.ToString( CultureInfo.InvariantCulture ) ), NumberStyles.Float, CultureInfo.InvariantCulture, out flyForce.speed );
			sourceMC.SetMovementBehaviour<MovementFlyForce>();
		}
    }

	/// <summary>
	/// Recycles the source through its combat data.
	/// </summary>
	public class OnRecycle : IAffectCallback
	{
		public void Execute( object source, object target, float value, RuleContext context, Rule rule )
		{
			GameObject goSource = source as GameObject;
			ComponentAccessor sourceAccessor = ComponentAccessor.GetAccessor( goSource );
			sourceAccessor.combatData.DoRecycle();
		}
	}

	/// <summary>
	/// Zeroes both the recycle delay and the running timer on the target, so its recycle is due at
	/// once. The local is named goSource but holds the target.
	/// </summary>
	public class SetInstantRecycle : IAffectCallback
	{
		public void Execute( object source, object target, float value, RuleContext context, Rule rule )
		{
			GameObject goSource = target as GameObject;
			ComponentAccessor sourceAccessor = ComponentAccessor.GetAccessor( goSource );
			sourceAccessor.combatData.m_recycleDelay = 0;
			sourceAccessor.combatData.recycleTimer = 0;
		}
	}

	/// <summary>
	/// Stops the music playlist. Unlike the playlist callbacks above, it does not first check that
	/// an audio instance exists.
	/// </summary>
	public class StopMusic : IAffectCallback
	{
		public void Execute( object source, object target, float value, RuleContext context, Rule rule )
		{
            Singleton<AudioManager>.Instance.StopMusicPlaylist();
		}
	}

	/// <summary>
	/// Sets the source's "Random Number" animator integer to a random value from 0 up to, but not
	/// including, (int)rule.affectValue. Example: affectValue 4 gives 0 to 3, and affectValue 1
	/// always gives 0.
	/// </summary>
	public class SetAnimationRandom : IAffectCallback
	{
		public void Execute( object source, object target, float value, RuleContext context, Rule rule )
		{
			GameObject goSource = source as GameObject;
			Animator animator = goSource.GetComponentInChildren<Animator>();
			if( animator != null )
			{
				int type = UnityEngine.Random.Range( 0, (int)rule.affectValue );
				animator.SetInteger( "Random Number", type );
			}
		}
	}

	/// <summary>
	/// Sets the animator integer whose name is valueStr to value truncated toward zero. Example:
	/// 2.9 gives 2.
	/// </summary>
	public class SetAnimationInt : IAffectCallback
	{
		public void Execute( object source, object target, float value, RuleContext context, Rule rule )
		{
			GameObject goSource = source as GameObject;
			Animator animator = goSource.GetComponentInChildren<Animator>();
			if( animator != null )
			{
				animator.SetInteger( rule.valueStr, (int)value );
			}
		}
	}

	/// <summary>
	/// Tethers the main player between the current boss arena's start and end anchors. It needs a
	/// SceneNode as the player's node, a BossBattleManager under it, and both anchors. Otherwise,
	/// or when a tether is already active, it does nothing.
	/// </summary>
	public class Tether : IAffectCallback
	{
		public void Execute( object source, object target, float value, RuleContext context, Rule rule )
		{
			if( Singleton<LevelManager>.Instance.MainPlayer != null )
			{
				MovementController controller = Singleton<LevelManager>.Instance.MainPlayer.movementController;

				if( !controller.IsTetherActive() )
				{
                    object sceneNodeObj = controller.m_sceneNode;
					// m_sceneNode is cast through object to SceneNode, so a node of another type
					// yields null and skips the tether.
					SceneNode sceneNode = sceneNodeObj as SceneNode;
					if( sceneNode != null )
					{
						BossBattleManager bossBattleMgr = sceneNode.gameObject.GetComponentInChildren<BossBattleManager>();
						if( bossBattleMgr != null )
						{
							GameObject tetherStart = bossBattleMgr.GetTetherStartPosition();
							GameObject tetherEnd = bossBattleMgr.GetTetherEndPosition();
							if( tetherStart != null && tetherEnd != null )
							{
								Vector3 start = tetherStart.transform.position;
								Vector3 end = tetherEnd.transform.position;
								controller.ActivateTether( start, end );
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Turns tether mode off for the main player when a tether is active.
	/// </summary>
	public class Untether : IAffectCallback
	{
		public void Execute( object source, object target, float value, RuleContext context, Rule rule )
		{
			if( Singleton<LevelManager>.Instance.MainPlayer != null )
			{
				MovementController controller = Singleton<LevelManager>.Instance.MainPlayer.movementController;
				if( controller.IsTetherActive() )
				{
					controller.TetherMode( false );
				}
			}
		}
	}

    /// <summary>
    /// Fires a projectile from the source at an angle chosen by where the main player is relative
    /// to it. The angle is then jittered and applied both to the shot and to the source's
    /// "ShotAngle" animation input. The data keys shootUpAngle, shootDownAngle, heightNoise and
    /// innacuracyAngle are optional, and "projectile" names the object definition.
    /// </summary>
    public class AngledShootAtPlayer : IAffectCallback
    {
        public void Execute(object source, object target, float value, RuleContext context, Rule rule)
        {

			float shootUpAngle = 35.0f;
            float shootDownAngle = -35.0f;
             
			float heightNoise = 0.0f;
			float innacuracyAngle = 0.0f;

			shootUpAngle = (float)Convert.ToDouble(rule.data.GetMaybe("shootUpAngle", shootUpAngle.ToString(CultureInfo.InvariantCulture)), CultureInfo.InvariantCulture);
			shootDownAngle = (float)Convert.ToDouble(rule.data.GetMaybe("shootDownAngle", shootDownAngle.ToString(CultureInfo.InvariantCulture)), CultureInfo.InvariantCulture);
			
			heightNoise = (float)Convert.ToDouble(rule.data.GetMaybe("heightNoise", heightNoise.ToString(CultureInfo.InvariantCulture)), CultureInfo.InvariantCulture);
			innacuracyAngle = (float)Convert.ToDouble(rule.data.GetMaybe("innacuracyAngle", innacuracyAngle.ToString(CultureInfo.InvariantCulture)), CultureInfo.InvariantCulture);

			string projectile = rule.data.Get( "projectile" );
			Rules.Object objectDefinition = RulesManager.Instance().GetByName<Rules.Object>( projectile );

			// The projectile definition is shared, so its angleOffset is saved here and restored
			// at the end. Other spawns of the same definition keep their own angle.
			float oldAngle = objectDefinition.angleOffset;

			Direction dir = Direction.CENTER;

			// Without both the LevelManager and SearchManager singletons, the direction stays
			// CENTER and the definition's own angle is kept.
			if (Singleton<LevelManager>.Exists && Singleton<SearchManager>.Exists)
				dir = Singleton<SearchManager>.Instance.GetDirectionBetweenObjects(source as GameObject, Singleton<LevelManager>.Instance.MainPlayer.go);

			switch(dir)
			{
				case Direction.ABOVE:
					objectDefinition.angleOffset = shootUpAngle;
					break;
				case Direction.BELOW:
					objectDefinition.angleOffset = shootDownAngle;
					break;
				case Direction.FRONT:
					objectDefinition.angleOffset = 0.0f;
					break;
				// CENTER and any other direction leave angleOffset at its saved value. The
				// inaccuracy below is still added on top.
				default:
					break;
			}

			// Example: player above, shootUpAngle 35 and innacuracyAngle 5 give an offset anywhere
			// from 30 to 40.
			objectDefinition.angleOffset +=	UnityEngine.Random.RandomRange(-innacuracyAngle, innacuracyAngle);

            // The spawn must happen while the temporary angle is on the definition, before the
            // restore below.
            GameObject projectileGO = (GameObject)RulesManager.Instance().callbacks.SpawnObject( source, target, value, context, rule, objectDefinition );

			// Height noise shifts only the spawned projectile's vertical position after it spawns.
			// With the default 0 it stays put.
			float fakeY = UnityEngine.Random.RandomRange(-heightNoise, heightNoise);

			Vector3 pos = projectileGO.transform.position;
			pos.y += fakeY;
			projectileGO.transform.position = pos;

			// Shotting animation doesn't get angle from burst controller, must tell it acordingly so blend state is set directly
            AnimationController animationController = ((GameObject)source).GetComponent<AnimationController>();
            // The animation gets the jittered angle that was actually used, read before the
            // definition is restored.
            if (animationController != null)
            {
                animationController.ForceInput<float>("ShotAngle", objectDefinition.angleOffset);
            }

			//Resetting object constants to original values.
			objectDefinition.angleOffset = oldAngle;
        }
    }

	/// <summary>
	/// Sets only the source's "ShotAngle" animation input from the player's relative position,
	/// using the same up and down defaults as AngledShootAtPlayer. Nothing is spawned. CENTER and
	/// other directions give 0, not a saved angle.
	/// </summary>
	public class AngledAimAtPlayer : IAffectCallback
	{
		public void Execute( object source, object target, float value, RuleContext context, Rule rule )
		{

			float shootUpAngle = 35.0f;
			float shootDownAngle = -35.0f;

			shootUpAngle = (float)Convert.ToDouble( rule.data.GetMaybe( "shootUpAngle", shootUpAngle.ToString( CultureInfo.InvariantCulture ) ), CultureInfo.InvariantCulture );
			shootDownAngle = (float)Convert.ToDouble( rule.data.GetMaybe( "shootDownAngle", shootDownAngle.ToString( CultureInfo.InvariantCulture ) ), CultureInfo.InvariantCulture );

			Direction dir = Direction.CENTER;
			if( Singleton<LevelManager>.Exists && Singleton<SearchManager>.Exists )
				dir = Singleton<SearchManager>.Instance.GetDirectionBetweenObjects( source as GameObject, Singleton<LevelManager>.Instance.MainPlayer.go );

			float finalAngle = 0;
			switch( dir )
			{
				case Direction.ABOVE:
					finalAngle = shootUpAngle;
					break;
				case Direction.BELOW:
					finalAngle = shootDownAngle;
					break;
				case Direction.FRONT:
					finalAngle = 0.0f;
					break;
				default:
					break;
			}

            // Shotting animation doesn't get angle from burst controller, must tell it acordingly so blend state is set directly
            AnimationController animationController = ( ( GameObject )source ).GetComponent<AnimationController>();
			if( animationController != null )
			{
				animationController.ForceInput<float>( "ShotAngle", finalAngle );
			}

		}
	}

	/// <summary>
	/// Fires the "projectile" definition at a fixed angle from "angle" (default 35) plus random
	/// inaccuracy, with no check of the player's position. Like AngledShootAtPlayer, it restores
	/// the shared definition's angle after spawning and mirrors the angle into the "ShotAngle"
	/// animation input.
	/// </summary>
	public class AngledShoot : IAffectCallback
	{
		public void Execute( object source, object target, float value, RuleContext context, Rule rule )
		{

			float shootAngle = 35.0f;

			float heightNoise = 0.0f;
			float innacuracyAngle = 0.0f;

			shootAngle = (float)Convert.ToDouble( rule.data.GetMaybe( "angle", shootAngle.ToString( CultureInfo.InvariantCulture ) ), CultureInfo.InvariantCulture );

			heightNoise = (float)Convert.ToDouble( rule.data.GetMaybe( "heightNoise", heightNoise.ToString( CultureInfo.InvariantCulture ) ), CultureInfo.InvariantCulture );
			innacuracyAngle = (float)Convert.ToDouble( rule.data.GetMaybe( "innacuracyAngle", innacuracyAngle.ToString( CultureInfo.InvariantCulture ) ), CultureInfo.InvariantCulture );

			string projectile = rule.data.Get( "projectile" );
			Rules.Object objectDefinition = RulesManager.Instance().GetByName<Rules.Object>( projectile );

			float oldAngle = objectDefinition.angleOffset;

			// The fixed angle replaces the definition's own offset rather than adding to it.
			objectDefinition.angleOffset = shootAngle;

			objectDefinition.angleOffset += UnityEngine.Random.RandomRange( -innacuracyAngle, innacuracyAngle );


			GameObject projectileGO = (GameObject)RulesManager.Instance().callbacks.SpawnObject( source, target, value, context, rule, objectDefinition );

			float fakeY = UnityEngine.Random.RandomRange( -heightNoise, heightNoise );
			
			Vector3 pos = projectileGO.transform.position;
			pos.y += fakeY;
			projectileGO.transform.position = pos;
			
			AnimationController animationController = ( (GameObject)source ).GetComponent<AnimationController>();
			if( animationController != null )
			{
				animationController.ForceInput<float>( "ShotAngle", objectDefinition.angleOffset );
			}

			//Resetting object constants to original values.
			objectDefinition.angleOffset = oldAngle;
		}
	}
	
	/// <summary>
	/// Spawns the "projectile" definition and then moves it to the target's position plus random
	/// offsets along world x and y. All four offset keys are required. Example: ahead 2 to 4 and
	/// above 0 to 1, with the target at (10, 0, 0), place it at x 12 to 14 and y 0 to 1.
	/// </summary>
	public class SpawnRelativeToTarget : IAffectCallback
	{
		public void Execute( object source, object target, float value, RuleContext context, Rule rule )
		{
			// rule.data.Get is used instead of GetMaybe, so these keys have no fallback text,
			// unlike the optional keys elsewhere.
			float offsetAheadMin = (float)Convert.ToDouble( rule.data.Get( "aheadOffsetMin" ), CultureInfo.InvariantCulture );
			float offsetAboveMin = (float)Convert.ToDouble( rule.data.Get( "aboveOffsetMin" ), CultureInfo.InvariantCulture );
			float offsetAheadMax = (float)Convert.ToDouble( rule.data.Get( "aheadOffsetMax" ), CultureInfo.InvariantCulture );
			float offsetAboveMax = (float)Convert.ToDouble( rule.data.Get( "aboveOffsetMax" ), CultureInfo.InvariantCulture );

			float offsetAhead = UnityEngine.Random.Range( offsetAheadMin, offsetAheadMax );
			float offsetAbove = UnityEngine.Random.Range( offsetAboveMin, offsetAboveMax );

			string projectile = rule.data.Get( "projectile" );
			Rules.Object objectDefinition = RulesManager.Instance().GetByName<Rules.Object>( projectile );

			GameObject goSource = source as GameObject;
			GameObject goTarget = target as GameObject;
		

			GameObject spawned = (GameObject)RulesManager.Instance().callbacks.SpawnObject( source, target, value, context, rule, objectDefinition );

			Vector3 pos = goTarget.transform.position;
			pos.x += offsetAhead;
			pos.y += offsetAbove;
			// The offsets are in world axes, not relative to the target's facing, so "ahead" is
			// always +x.
			spawned.transform.position = pos;
		}
	}
	/// <summary>
	/// Spawns the definition that valueStr names and, if there is ground within 100 units below the
	/// target, sets it down at that point raised by "aboveOffset". With no hit, the object stays
	/// where SpawnObject put it.
	/// </summary>
	public class SpawnBelowTarget : IAffectCallback
	{
		public void Execute( object source, object target, float value, RuleContext context, Rule rule )
		{
			float offsetAbove = (float)Convert.ToDouble( rule.data.Get( "aboveOffset" ), CultureInfo.InvariantCulture );


			Rules.Object projectileDefinition = RulesManager.Instance().GetByName<Rules.Object>( rule.valueStr );

			GameObject goSource = source as GameObject;
			GameObject goTarget = target as GameObject;

			GameObject spawned = (GameObject)RulesManager.Instance().callbacks.SpawnObject( source, target, value, context, rule, projectileDefinition );


			// Shift binds tighter than OR, so this is the union of the Ground, PassThrough and
			// Breakable layer bits.
			int layerMask = 1 << LayerMask.NameToLayer( "Ground" ) | 1 << LayerMask.NameToLayer( "PassThrough" ) | 1 << LayerMask.NameToLayer( "Breakable" );

			RaycastHit rhit;
			if( Physics.Raycast( goTarget.transform.position,Vector3.down,out rhit,100f,layerMask ) )
			{
				Vector3 pos = rhit.point;
				pos.y += offsetAbove;
				spawned.transform.position = pos;
			}
		}
	}
	/// <summary>
	/// Starts a timed game-speed change. speed defaults to 1, postSpeed to -1 and duration to 0.
	/// The call takes them in the order speed, duration, postSpeed, which differs from the parse
	/// order. Does nothing without a GameManager.
	/// </summary>
	public class GameSpeedEvent : IAffectCallback
	{
		public void Execute( object source, object target, float value, RuleContext context, Rule rule )
		{
			float speed = 1.0f;
			float postSpeed = -1.0f;
			float duration = 0.0f;
			speed = (float)Convert.ToDouble( rule.data.GetMaybe( "speed", speed.ToString( CultureInfo.InvariantCulture ) ), CultureInfo.InvariantCulture );
			postSpeed = (float)Convert.ToDouble( rule.data.GetMaybe( "postSpeed", postSpeed.ToString( CultureInfo.InvariantCulture ) ), CultureInfo.InvariantCulture );
			duration = (float)Convert.ToDouble( rule.data.GetMaybe( "duration", duration.ToString( CultureInfo.InvariantCulture ) ), CultureInfo.InvariantCulture );


			if( Singleton<GameManager>.Exists )
			{
				Singleton<GameManager>.Instance.ExecuteGameSpeedEvent( speed, duration, postSpeed );
			}
		}
	}
	/// <summary>
	/// Sets the game speed directly from "speed", default 1, with no duration. Needs a GameManager
	/// to exist.
	/// </summary>
	public class GameSpeed : IAffectCallback
	{
		public void Execute( object source, object target, float value, RuleContext context, Rule rule )
		{
			float speed = 1.0f;
			speed = (float)Convert.ToDouble( rule.data.GetMaybe( "speed", speed.ToString( CultureInfo.InvariantCulture ) ), CultureInfo.InvariantCulture );

			if( Singleton<GameManager>.Exists )
			{
				Singleton<GameManager>.Instance.GameSpeed = speed;
			}
		}
	}
	/// <summary>
	/// Enables or disables the first Collider on the source itself, not its children. valueStr is
	/// read by Convert.ToBoolean, which takes "true" or "false" in any letter case, turns null into
	/// false and throws on other text.
	/// </summary>
	public class EnableCollider : IAffectCallback
	{
		public void Execute( object source, object target, float value, RuleContext context, Rule rule )
		{
			GameObject owningGO = source as GameObject; 
			bool enabled = Convert.ToBoolean( rule.valueStr );

			if( owningGO != null && owningGO.GetComponent<Collider>() != null )
			owningGO.GetComponent<Collider>().enabled = enabled;
		}
	}
	/// <summary>
	/// Destroys mega-boss destructibles within value of a point, measured horizontally. The point
	/// is the source, or the source's bone that valueStr names. If that bone is not found, the
	/// centre is null and nothing is destroyed.
	/// </summary>
	public class MegaBossDestruction : IAffectCallback
	{
		public void Execute( object source, object target, float value, RuleContext context, Rule rule )
		{
			GameObject goSource = source as GameObject;
			if( !string.IsNullOrEmpty( rule.valueStr ) )
			{
				GameObject go = ComponentAccessor.GetAccessor( goSource ).characterManager.FindBoneGameObject( rule.valueStr );
				goSource = go;
			}

			if(goSource != null)
			{
				MegaBossDestructible.DestroyWithinHorizDistance(goSource, value);
			}
		}
	}
	/// <summary>
	/// Adds value as weapon heat to the target, when it has combat data.
	/// </summary>
	public class AddWeaponHeat : IAffectCallback
	{
		public void Execute( object source, object target, float value, RuleContext context, Rule rule )
		{
			GameObject goTarget = target as GameObject;
			ComponentAccessor accessorT = ComponentAccessor.GetAccessor( goTarget );

			if(accessorT.combatData != null)
				accessorT.combatData.AddWeaponHeat( value );
		}
	}
	/// <summary>
	/// Resets weapon heat on the source, unlike AddWeaponHeat, which acts on the target.
	/// </summary>
	public class ResetWeaponHeat : IAffectCallback
	{
		public void Execute( object source, object target, float value, RuleContext context, Rule rule )
		{
			GameObject goSource = source as GameObject;
			ComponentAccessor accessorS = ComponentAccessor.GetAccessor( goSource );

			if( accessorS.combatData != null )
				accessorS.combatData.ResetWeaponHeat();
		}
	}
	/// <summary>
	/// Puts the target on a parabolic path. The required keys map as follows: aheadOffset to
	/// distance, aboveOffset to Height and duration to durationEnd. The behaviour is made current
	/// only after all three are set.
	/// </summary>
	public class SetMovementParabola : IAffectCallback
	{
		public void Execute( object source, object target, float value, RuleContext context, Rule rule )
		{
			float offsetAhead = (float)Convert.ToDouble( rule.data.Get( "aheadOffset" ), CultureInfo.InvariantCulture );
			float offsetAbove = (float)Convert.ToDouble( rule.data.Get( "aboveOffset" ), CultureInfo.InvariantCulture );
			float duration = (float)Convert.ToDouble( rule.data.Get( "duration" ), CultureInfo.InvariantCulture );

			GameObject goTarget = target as GameObject;
			MovementController movementController = goTarget.GetComponent<MovementController>();
			MovementParabola parabola = movementController.GetMovementBehaviour<MovementParabola>();
			parabola.distance = offsetAhead;
			parabola.durationEnd = duration;
			parabola.Height = offsetAbove;

			movementController.SetMovementBehaviour<MovementParabola>();
		}
	}

	/// <summary>
	/// Casts an instant hit from the source's muzzle height and plays the VFX trigger that valueStr
	/// names where the nearest valid hit lands. Optional data: "angle" (default 0), "bone" (default
	/// "RightMuzzle_joint") and "direction" (a Direction member name, default "FRONT"). value is
	/// the range.
	/// </summary>
	public class InstantHitImpactVFX : IAffectCallback
	{
		public void Execute( object source, object target, float value, RuleContext context, Rule rule )
		{
			GameObject goSource = source as GameObject;
				
			float fShootAngle = 0f;
			fShootAngle = (float)Convert.ToDouble( rule.data.GetMaybe( "angle", fShootAngle.ToString( CultureInfo.InvariantCulture ) ), CultureInfo.InvariantCulture );
			
			string boneName = "RightMuzzle_joint";
			boneName = rule.data.GetMaybe("bone", boneName);
			
			string directionString = "FRONT";
			directionString = rule.data.GetMaybe( "direction", directionString );
			// Enum.Parse here is case-sensitive and throws on a name that is not a Direction
			// member.
			Direction castDirection = (Direction)Enum.Parse( typeof( Direction ), directionString );
			Vector3 sourceDirection = RulesSystemCallbacks.SearchCallbacks.GetDirection( castDirection, goSource );
			// The cast direction is the chosen direction pitched by the angle about the source's
			// right axis.
			Vector3 directionVector = UnityEngine.Quaternion.AngleAxis( fShootAngle, goSource.transform.right ) * sourceDirection;

			GameObject muzzle = ComponentAccessor.GetAccessor( goSource ).characterManager.FindBoneGameObject(boneName);
			
			// The ray starts at the source's x and z but at the muzzle bone's height. The bone
			// must exist on the source.
			Vector3 position = goSource.transform.position;
			position.y = muzzle.transform.position.y;
			
			// A range of 0 or less falls back to 100.
			if(value <= 0.0f)
			{
				value = 100.0f;
			}

			// The start is stepped back by one unrotated direction vector, so colliders the source
			// is already overlapping are still crossed.
			RaycastHit[] hits = Physics.RaycastAll( position - sourceDirection, directionVector, value, Singleton<LevelManager>.Instance.allCollisionLayerMask );

			if( hits.Length > 0 )
			{
                // RaycastAll returns hits in no particular order, so the loop searches for the
                // closest one. It starts from the first hit and replaces it with any nearer hit,
                // or with any hit at all while the current pick is the source itself.
                RaycastHit hit = hits[0];
				foreach( RaycastHit rh in hits )
				{
					ComponentAccessor ca = ComponentAccessor.GetAccessor( rh.transform.gameObject );
					if( rh.distance < hit.distance || hit.transform == goSource.transform )
					{
						if(rh.transform != goSource.transform)
						{
							// A replacement must not be the source and must be either an object
							// without combat data or a living combatant.
							if(ca.combatData == null || ca.combatData.IsAlive)
							hit = rh;
						}
					}
				}
				// If every hit was the source, no effect plays.
				if( hit.transform != goSource.transform )
				{
					Vector3 resultPos = hit.point;
					VFXTrigger trigger = RulesManager.Instance().GetByName<VFXTrigger>( rule.valueStr );
					if( trigger != null )
					{
						RulesSystemCallbacks.PlayVFX( trigger, null, null, resultPos,null );
					}
				}
			}
		}
	}

    /// <summary>
    /// Plays the VFX trigger that valueStr names at the source's current position. An unknown name
    /// plays nothing.
    /// </summary>
    public class WorldPosImpactVFX : IAffectCallback
    {
        public void Execute(object source, object target, float value, RuleContext context, Rule rule)
        {
            GameObject goSource = source as GameObject;
            Vector3 resultPos = goSource.transform.position;
            VFXTrigger trigger = RulesManager.Instance().GetByName<VFXTrigger>(rule.valueStr);
            if (trigger != null)
            {
                RulesSystemCallbacks.PlayVFX(trigger, null, null, resultPos, null);
            }
        }
    }

	/// <summary>
	/// Sets the render layer of the source's character to value truncated to int. Skipped when the
	/// source has no CharacterManager.
	/// </summary>
	public class SetRenderObjectLayer : IAffectCallback
	{
		public void Execute( object source, object target, float value, RuleContext context, Rule rule )
		{
			GameObject goSource = source as GameObject;
			CharacterManager characterManager = ComponentAccessor.GetAccessor( goSource ).characterManager;
			if( characterManager != null )
			{
				characterManager.SetRenderObjectLayer( (int)value );
			}
		}
	}

	/// <summary>
	/// Adds the codex entries that valueStr names, passing along the source's object definition.
	/// </summary>
	public class DisplayCodex :IAffectCallback
	{
		public void Execute( object source, object target, float value, RuleContext context, Rule rule )
		{
			Rules.Object objectDesc = RulesSystemCallbacks.Instance.GetObjectDefinition( source );
			CodexManager.Instance.AddCodexEntries( rule.valueStr, objectDesc );
		}
	}
	/// <summary>
	/// Points the first MegaBossHealthBar that FindObjectOfType returns at the source.
	/// </summary>
	public class UseBigHealthBar : IAffectCallback
	{
		public void Execute( object source, object target, float value, RuleContext context, Rule rule )
		{
			GameObject goSource = source as GameObject;
			UnityEngine.Object.FindObjectOfType<MegaBossHealthBar>().SetBossHealthBarTarget(goSource);
		}
	}

	public class DisbandGuild : IAffectCallback
	{
		public void Execute( object source, object target, float value, RuleContext context, Rule rule )
		{
		}
	}

	public class EjectMemberFromGuild : IAffectCallback
	{
		public void Execute( object source, object target, float value, RuleContext context, Rule rule )
		{
		}
	}

	public class LeaveGuild : IAffectCallback
	{
		public void Execute( object source, object target, float value, RuleContext context, Rule rule )
		{
		}
	}

	public class Promote : IAffectCallback
	{
		public void Execute( object source, object target, float value, RuleContext context, Rule rule )
		{
		}
	}

	public class DemoteSergeant : IAffectCallback
	{
		public void Execute( object source, object target, float value, RuleContext context, Rule rule )
		{
		}
	}

	/// <summary>
	/// Completes the onboarding that the target is, only when the target is an OnboardingInstance.
	/// For any other target it does nothing.
	/// </summary>
	public class CompleteOnboarding : IAffectCallback
	{
		public void Execute( object source, object target, float value, RuleContext context, Rule rule )
		{
			if( target is OnboardingInstance )
				Singleton<OnboardingManager>.Instance.CompleteOnboarding( (OnboardingInstance)target );
		}
	}

	/// <summary>
	/// Completes each comma-separated onboarding name in valueStr. Names are not trimmed, so "a, b"
	/// passes " b" with its leading space.
	/// </summary>
	public class SetOnboardingComplete : IAffectCallback
	{
		public void Execute( object source, object target, float value, RuleContext context, Rule rule )
		{
			string[] names = rule.valueStr.Split( ',' );
			foreach( string name in names )
				Singleton<OnboardingManager>.Instance.CompleteOnboarding( name );
		}
	}

	/// <summary>
	/// Resets each comma-separated onboarding name in valueStr back to incomplete, with the same
	/// untrimmed split.
	/// </summary>
	public class SetOnboardingIncomplete : IAffectCallback
	{
		public void Execute( object source, object target, float value, RuleContext context, Rule rule )
		{
			string[] names = rule.valueStr.Split( ',' );
			foreach( string name in names )
				Singleton<OnboardingManager>.Instance.ResetOnboarding( name );
		}
	}

	/// <summary>
	/// Turns sparkle on for each comma-separated UI name. value, truncated to int, is passed as the
	/// third argument.
	/// </summary>
	public class SparkleUI : IAffectCallback
	{
		public void Execute( object source, object target, float value, RuleContext context, Rule rule )
		{
			string[] names = rule.valueStr.Split( ',' );
			foreach( string name in names )
				Singleton<OnboardingManager>.Instance.SparkleUI( name, true, (int)value );
		}
	}

	/// <summary>
	/// The same as SparkleUI but with false, switching the sparkle off.
	/// </summary>
	public class UnSparkleUI : IAffectCallback
	{
		public void Execute( object source, object target, float value, RuleContext context, Rule rule )
		{
			string[] names = rule.valueStr.Split( ',' );
			foreach( string name in names )
				Singleton<OnboardingManager>.Instance.SparkleUI( name, false, (int)value );
		}
	}

	/// <summary>
	/// Locks each comma-separated UI name through the onboarding manager.
	/// </summary>
	public class LockUI : IAffectCallback
	{
		public void Execute( object source, object target, float value, RuleContext context, Rule rule )
		{
			string[] names = rule.valueStr.Split( ',' );
			foreach( string name in names )
				Singleton<OnboardingManager>.Instance.LockUI( name );
		}
	}

	/// <summary>
	/// Unlocks each comma-separated UI name.
	/// </summary>
	public class UnlockUI : IAffectCallback
	{
		public void Execute( object source, object target, float value, RuleContext context, Rule rule )
		{
			string[] names = rule.valueStr.Split( ',' );
			foreach( string name in names )
				Singleton<OnboardingManager>.Instance.UnlockUI( name );
		}
	}

	/// <summary>
	/// Looks up the PopupDesc that valueStr names and executes it. An unknown name does nothing.
	/// </summary>
	public class ACTIVATE_POPUP : IAffectCallback
	{
		public void Execute( object source, object target, float value, RuleContext context, Rule rule )
		{

			PopupDesc desc = RulesManager.Instance().GetByName<PopupDesc>( rule.valueStr );
			if( desc != null )
			{
				desc.Execute();
			}
		}
	}

	/// <summary>
	/// Forwards the event name in valueStr to the onboarding challenges. Null or empty names are
	/// ignored.
	/// </summary>
	public class OnboardingEvent : IAffectCallback
	{
		public void Execute( object source, object target, float value, RuleContext context, Rule rule )
		{

			if( !string.IsNullOrEmpty( rule.valueStr ) ){
			
				Singleton<OnboardingManager>.Instance.RunRuleEventOnChallenges( rule.valueStr );
			}
		}
	}
	/// <summary>
	/// Sets the session flag that sends the results screen on to the character screen.
	/// </summary>
	public class SetGoToCharacterSelectFromResults : IAffectCallback
	{
		public void Execute( object source, object target, float value, RuleContext context, Rule rule )
		{
			Singleton<GameManager>.Instance.SessionData.GoToCharaterScreenFromResultsScreen = true;
		}
	}

	/// <summary>
	/// Drives the target's "Slope" animation input from the last surface its character collider
	/// hit: -1 or 1 on a slope steeper than slidingBeginAngle, 0 otherwise.
	/// </summary>
	public class UpdateCharacterGroundSlope : IAffectCallback
	{
		public void Execute( object source, object target, float value, RuleContext context, Rule rule )
		{
			GameObject goTarget = target as GameObject;

			if( goTarget != null )
			{
				MovementController movementController = goTarget.GetComponent<MovementController>();
				AnimationController animationController = goTarget.GetComponent<AnimationController>();
				
				if( movementController != null && animationController != null && movementController.m_characterColliderLastHit != null )
				{
					Vector3 collisionNormal = movementController.m_characterColliderLastHit.normal;
					GameTuningData gameTuning = GameTuningData.Get();
					float maxSlopeAngle = gameTuning.movementData.slidingBeginAngle;
					float minSlopeAngle = -gameTuning.movementData.slidingBeginAngle;
					// The slide threshold is the cosine of the begin angle. A normal whose dot
					// with up falls below it lies on a steeper slope. Example: 30° gives about
					// 0.866.
					float minDotValueForSlide = Mathf.Cos( Mathf.Deg2Rad * gameTuning.movementData.slidingBeginAngle );
					
					float upAngle = Vector3.Dot(collisionNormal,Vector3.up);
					float slopeAngle = Vector3.Dot(Vector3.right,collisionNormal);
					
					// The sign of the normal's x picks the side. Example: normal (-0.6, 0.8, 0)
					// has an up dot of 0.8, under 0.866, so it is steep. Its x is negative, so
					// Slope becomes -1. A positive or zero x gives 1.
					bool right = slopeAngle < 0 ? true : false;

					if(upAngle < minDotValueForSlide)
					{
						if(right)
							animationController.ForceInput<float>("Slope", -1);
						else
							animationController.ForceInput<float>("Slope", 1);
					}
					else
					{
						animationController.ForceInput<float>("Slope", 0);
					}

				}
			}
		}
	}

	/// <summary>
	/// Changes no state. It only reports an error through the rules callbacks.
	/// </summary>
	public class GrantBoostIgnoreLimits : IAffectCallback
	{
		public void Execute(object source, object target, float value, RuleContext context, Rule rule)
		{
            RulesManager.Instance().callbacks.Error("RuleAffect GrantBoost is deprecated and should not be called, now entirely server authoritative - this should only ever run on the server");
		}
    }

    /// <summary>
    /// Loads the asset that valueStr names from "VFX/env/", instantiates it and attaches it to the
    /// gameplay camera. Setting transform.parent keeps the world position, so localPosition is then
    /// zeroed to centre the effect on the camera.
    /// </summary>
    public class CameraVFX : IAffectCallback
    {
        public void Execute(object source, object target, float value, RuleContext context, Rule rule)
        {
            UnityEngine.Object vfxObject = Singleton<AssetManager>.Instance.GetAsset(rule.valueStr, "VFX/env/");
            if (vfxObject != null)
            {
                GameObject vfx = UnityEngine.Object.Instantiate(vfxObject) as GameObject;
                vfx.transform.parent = Singleton<LevelManager>.Instance.GameplayCamera.gameObject.transform;
                vfx.transform.localPosition = new Vector3(0, 0, 0);
            }
        }
    }

    /// <summary>
    /// Raises the target's level by value truncated to int, when it has combat data.
    /// </summary>
    public class LevelUp : IAffectCallback
    {
        public void Execute(object source, object target, float value, RuleContext context, Rule rule)
        {
            ComponentAccessor targetAccessor = ComponentAccessor.GetAccessor(target as GameObject);
            if (targetAccessor.combatData != null)
            {
                targetAccessor.combatData.LevelUp((int)value);
            }
        }
    }
	/// <summary>
	/// Reverses the target's movement direction. Targets that are inactive in the hierarchy are
	/// skipped, and an error is logged first when such a target is also dead.
	/// </summary>
	public class ReverseMovement : IAffectCallback
	{
		public void Execute( object source, object target, float value, RuleContext context, Rule rule )
		{
			GameObject goTarget = target as GameObject;
            if (goTarget != null)
            {
                ComponentAccessor targetAccessor = ComponentAccessor.GetAccessor(goTarget);
                if (goTarget.activeInHierarchy == false)
				{
					if( targetAccessor.combatData != null && !targetAccessor.combatData.IsAlive )
					{
						GARLETORDebug.LogError( UnityObjectNameCache.GetName( goTarget ) + " is dead but still trying to run rule ReverseMovement" );
					}
					return;
				}

                if (targetAccessor.movementController != null)
                {
                    targetAccessor.movementController.ReverseDirection();
                }
            }
		}
	}

	/// <summary>
	/// Leaves a fixed arena camera. Only when the current camera policy is FIXED does it switch
	/// back to the previous policy, keeping the current policy's target.
	/// </summary>
	public class EndArenaCamera : IAffectCallback
	{
		public void Execute( object source, object target, float value, RuleContext context, Rule rule )
		{
            if (Singleton<LevelManager>.Exists)
            {
                if (Singleton<LevelManager>.Instance.GameplayCamera.GetCurrentCameraPolicy().CameraPolicy.policyType == CameraPolicyType.FIXED)
                {
                    Singleton<LevelManager>.Instance.GameplayCamera.SwitchToPreviousCameraPolicy(Singleton<LevelManager>.Instance.GameplayCamera.GetCurrentCameraPolicy().Target);
                }
            }
		}
	}

	/// <summary>
	/// Switches the gameplay camera to the CameraPolicy that valueStr names, following the main
	/// player with true as the third flag. An unknown name or a missing LevelManager does nothing.
	/// </summary>
	public class CameraTransition : IAffectCallback
	{
		public void Execute( object source, object target, float value, RuleContext context, Rule rule )
		{
			if( Singleton<LevelManager>.Exists )
			{
				CameraPolicy cameraPolicy = RulesManager.Instance().GetByName<CameraPolicy>( rule.valueStr );
				if( cameraPolicy != null )
				{
					CameraController camera = Singleton<LevelManager>.Instance.GameplayCamera;
					camera.SwitchToCameraPolicy( cameraPolicy, Singleton<LevelManager>.Instance.MainPlayer.go, true );
				}
			}
		}
	}

    /// <summary>
    /// Deactivates the target's child that valueStr names. A missing target or child is ignored.
    /// </summary>
    public class DisableChildObject : IAffectCallback
    {
        public void Execute(object source, object target, float value, RuleContext context, Rule rule)
        {
            GameObject targetGO = target as GameObject;
            if (targetGO != null)
            {
                GameObject childGO = GameObjectHelpers.FindChildWithName(targetGO, rule.valueStr);
                if (childGO != null)
                {
                    childGO.SetActive(false);
                }
            }
        }
    }

	/// <summary>
	/// Adds the status that valueStr names to the main player, with the player as both source and
	/// target. It needs the status, a LevelManager, a main player and a rules mixin.
	/// </summary>
	public class ApplyStatusToMainPlayer : IAffectCallback
	{
		public void Execute( object source, object target, float value, RuleContext context, Rule rule )
		{
			Status status = RulesManager.Instance().GetByName<Status>( rule.valueStr );
			if( status != null && Singleton<LevelManager>.Exists && Singleton<LevelManager>.Instance.MainPlayer != null )
			{
				RulesMixin rulesMixin = Singleton<LevelManager>.Instance.MainPlayer.combatData.rulesMixin;
				if( rulesMixin != null )
				{
                    rulesMixin.AddStatus( status, (object)Singleton<LevelManager>.Instance.MainPlayer.go, (object)Singleton<LevelManager>.Instance.MainPlayer.go );
				}
			}
		}
	}

	/// <summary>
	/// Rolls loot for the main player and queues the results as session wargear rewards. The loot
	/// table is the one valueStr names, or the target's lootOnDeath when valueStr is empty.
	/// </summary>
	public class DropLootForPlayer : IAffectCallback
	{
		public void Execute( object source, object target, float value, RuleContext context, Rule rule )
		{
			Loot lootToDrop;
			if( !string.IsNullOrEmpty( rule.valueStr ) )
			{
                lootToDrop = RulesManager.Instance().GetByName<Loot>(rule.valueStr);
			}
			else
			{
                lootToDrop = RulesSystemCallbacks.GetObject((GameObject)target).lootOnDeath;
			}

            // Inside a level the main player loots. Otherwise the session's inventory player
            // object does.
            GameObject looter;
            if (Singleton<LevelManager>.Exists)
            {
                looter = Singleton<LevelManager>.Instance.MainPlayer.go;
			}
			else
			{
				looter = Singleton<GameManager>.Instance.SessionData.InventoryPlayerObject.go;
			}

            // The loot roll and the item levels below both use the target's level.
            int level = RulesManager.Instance().callbacks.GetLevel(target);
			List<string> resultLoot = lootToDrop.Execute( level, looter, null, 0 );
			for( int i = 0, count = resultLoot.Count; i < count; ++i )
			{
                Wargear wargear = RulesManager.Instance().GetByName<Wargear>(resultLoot[i]);
                int characterLevel = GameLogicFunctions.GetCurrentAverageWargearLevel();
                // The item level combines the loot level with the player's current average wargear
                // level. The max level then depends on that item level and the wargear's rarity.
                int wargearLevel = ItemLogic.GenerateItemLevel(level, characterLevel);
                int wargearMaxLevel = ItemLogic.GenerateItemMaxLevel(wargearLevel, wargear.rarity);
                GameConst.Currency currencyType = GameConst.Currency.Soft;
                Singleton<GameManager>.Instance.SessionData.wargearRewards.Add(new StoreItem(wargear, wargearLevel, wargearLevel, wargearMaxLevel, 0, currencyType));
				// The floating text in the rarity colour appears only inside a level, at the
				// player's screen position. Outside a level the reward is only queued.
				if( Singleton<LevelManager>.Exists )
				{
                    Color rarityColor = Singleton<GameManager>.Instance.SessionData.rarityColors.GetNameColor(wargear.rarity);

                    Vector3 _position = Utilities.WorldObjectHelpers.ConvertWorldPosToUIPos(Singleton<LevelManager>.Instance.MainPlayer.go.transform.position);
					TextKickerGroup.Instance.AddKicker( _position, 1.25f, LocManager.Instance.GetLocString( wargear.locName.id ), rarityColor );
				}
			}

		}
	}

	/// <summary>
	/// Adds value to the main player's currency tracked for the level and announces it as a
	/// one-item "CurrencyBonusFromWeapon" pickup on the event bus. Does nothing outside a level.
	/// </summary>
	public class GrantPlayerSilver : IAffectCallback
	{
		public void Execute( object source, object target, float value, RuleContext context, Rule rule )
		{
			if( Singleton<LevelManager>.Exists )
			{
				GameplayStatTracker tracker = Singleton<LevelManager>.Instance.MainPlayer.go.GetComponent<GameplayStatTracker>();
				tracker.LevelGainedCurrency += value;
                LevelPickup textHolder = new LevelPickup();
                textHolder.type = "CurrencyBonusFromWeapon";
                textHolder.value = value;
                textHolder.quantity = 1;
				Singleton<EventBus>.Instance.Send<OnPickupAwardedEvent>( new OnPickupAwardedEvent() { pickup = textHolder } );
			}
		}
	}

	/// <summary>
	/// Scales the target through its combat data, passing rule.radius and value.
	/// </summary>
	public class ScaleObject : IAffectCallback
	{
		public void Execute( object source, object target, float value, RuleContext context, Rule rule )
		{
			GameObject goTarget = target as GameObject;
			if( goTarget != null )
			{
				ComponentAccessor targetCA = ComponentAccessor.GetAccessor( goTarget );
				if( targetCA.combatData != null )
				{
					targetCA.combatData.Scale( rule.radius ,value );
				}
			}
		}
	}

	/// <summary>
	/// Undoes a scale on the target, passing value to ScaleRevert.
	/// </summary>
	public class ScaleObjectRevert : IAffectCallback
	{
		public void Execute( object source, object target, float value, RuleContext context, Rule rule )
		{
			GameObject goTarget = target as GameObject;
			if( goTarget != null )
			{
				ComponentAccessor targetCA = ComponentAccessor.GetAccessor( goTarget );
				if( targetCA.combatData != null )
				{

					targetCA.combatData.ScaleRevert(value);
				}
			}
		}
	}

	/// <summary>
	/// Moves the source to the target's position. The locals trTarget and trSource are named the
	/// other way round from what they hold.
	/// </summary>
	public class Teleport : IAffectCallback
	{
		public void Execute( object source, object target, float value, RuleContext context, Rule rule )
		{
			GameObject goSource = source as GameObject;
			GameObject goTarget = target as GameObject;

			if( goTarget != null && goSource != null )
			{
				Transform trTarget = goSource.transform;
				Transform trSource = goTarget.transform;
				trTarget.position = trSource.position;
			}
		}
	}

	/// <summary>
	/// Moves the target to its creator's position and raises the "spawn" event on the target's
	/// rules mixin, with the target as both parties. Does nothing when the target has no creator
	/// GameObject.
	/// </summary>
	public class TeleportToCreator : IAffectCallback
	{
		public void Execute( object source, object target, float value, RuleContext context, Rule rule )
		{
			GameObject goTarget = target as GameObject;
			GameObject goSource = RulesManager.Instance().callbacks.GetCreator( target ) as GameObject;

			if( goSource != null )
			{
				Transform trSource = goSource.transform;
				Transform trTarget = goTarget.transform;
				trTarget.position = trSource.position;

				ComponentAccessor ca = ComponentAccessor.GetAccessor( goTarget );

				if( ca.combatData != null )
				{
					ca.combatData.rulesMixin.OnEvent( "spawn", target, target );
				}
			}
		}
	}

	/// <summary>
	/// Sets the target's performance bar from a percentage. Example: value 75 sets 0.75.
	/// </summary>
	public class SetPerformanceBarPercent : IAffectCallback
	{
		public void Execute( object source, object target, float value, RuleContext context, Rule rule )
		{
			GameObject goTarget = target as GameObject;
			ComponentAccessor accessor = ComponentAccessor.GetAccessor( goTarget );
			if( accessor.combatData != null )
			{
				accessor.combatData.SetPerformancePercentage( value * 0.01f );
			}
		}
	}

	/// <summary>
	/// Sets the target's performance drain delay directly to value.
	/// </summary>
	public class SetPerformanceBarDecayDelay : IAffectCallback
	{
		public void Execute( object source, object target, float value, RuleContext context, Rule rule )
		{
			GameObject goTarget = target as GameObject;
			ComponentAccessor accessor = ComponentAccessor.GetAccessor( goTarget );
			if( accessor.combatData != null )
			{
				accessor.combatData.PerfDrainDelay = value;
			}
		}
	}

	/// <summary>
	/// Adds value to the target's performance bar as a Custom performance event.
	/// </summary>
	public class AddPerformanceBar : IAffectCallback
	{
		public void Execute( object source, object target, float value, RuleContext context, Rule rule )
		{
			GameObject goTarget = target as GameObject;
			ComponentAccessor accessor = ComponentAccessor.GetAccessor( goTarget );
			if( accessor.combatData != null )
			{
				accessor.combatData.UpdatePerformanceValue( CombatData.PerformanceEvent.Custom, value );
			}
		}
	}

	/// <summary>
	/// Stores the position of the target's "CenterRoot_joint" bone as the source's current target
	/// position. That bone must exist on the target.
	/// </summary>
	public class SetCombatTargetPosition : IAffectCallback
	{
		public void Execute( object source, object target, float value, RuleContext context, Rule rule )
		{
			GameObject goSource = source as GameObject;
			GameObject goTarget = target as GameObject;
			ComponentAccessor sourceAccessor = ComponentAccessor.GetAccessor( goSource );
			ComponentAccessor targetAccessor = ComponentAccessor.GetAccessor( goTarget );
			if( sourceAccessor.combatData != null && goTarget != null )
			{
				GameObject targetCenter = targetAccessor.characterManager.FindBoneGameObject( "CenterRoot_joint" );
				sourceAccessor.combatData.currentTargetPosition = targetCenter.transform.position;
			}
		}
	}

	/// <summary>
	/// Clears the target's stored combat target position back to the world origin.
	/// </summary>
	public class ResetCombatTargetPosition : IAffectCallback
	{
		public void Execute( object source, object target, float value, RuleContext context, Rule rule )
		{
			GameObject goTarget = target as GameObject;
			ComponentAccessor accessor = ComponentAccessor.GetAccessor( goTarget );
			if( accessor.combatData != null )
			{
				accessor.combatData.currentTargetPosition = Vector3.zero;
			}
		}
	}

	/// <summary>
	/// Sets the target's "ShotAngle" animation input to the unsigned angle, 0 to 180°, between its
	/// forward vector and the direction to its stored target position. Example: a point straight
	/// above with forward along +x gives 90. After a reset, the stored point is the world origin.
	/// </summary>
	public class AimAtCombatTargetPosition : IAffectCallback
	{
		public void Execute( object source, object target, float value, RuleContext context, Rule rule )
		{
			GameObject goTarget = target as GameObject;
			ComponentAccessor accessor = ComponentAccessor.GetAccessor( goTarget );
			AnimationController controller = goTarget.GetComponent<AnimationController>();
			if( accessor.combatData != null && controller != null )
			{
				Transform tr = goTarget.transform;
				Vector3 toTarget = accessor.combatData.currentTargetPosition - tr.position;
				toTarget.Normalize();
				controller.ForceInput<float>( "ShotAngle", Vector3.Angle(tr.forward, toTarget) );
			}
		}
	}

	/// <summary>
	/// Subtracts value, truncated to int, from the player's count of the boost that valueStr names,
	/// then announces the use on the event bus.
	/// </summary>
	public class ExpendBoost : IAffectCallback
	{
		public void Execute( object source, object target, float value, RuleContext context, Rule rule )
		{
			BoostDescription boostDesc = RulesManager.Instance().GetByName<BoostDescription>( rule.valueStr );

			int amountExpended = (int)value;
			Dictionary<int, ObfuscatedInt> playerBoosts = Singleton<LevelManager>.Instance.playerBoosts;

			int idx = boostDesc.id;
			// The boost id indexes the level manager's boost table. An id with no entry throws
			// KeyNotFoundException. The count is not bounded below, so spending more than is held
			// leaves a negative count.
			playerBoosts[idx] = (ObfuscatedInt)( (int)playerBoosts[idx] - amountExpended );


			Singleton<EventBus>.Instance.Send<OnBoostEvent>( new OnBoostEvent() { boostDesc = boostDesc, numUsed = amountExpended } );
		}
	}

	/// <summary>
	/// Pushes the create-account screen when the online manager reports no linked account, using
	/// PushScreenIfNotOnTop.
	/// </summary>
	public class ShowCreateAccountPopup : IAffectCallback
	{
		public void Execute( object source, object target, float value, RuleContext context, Rule rule )
		{
			if( !CarnageOnlineManager.Instance.IsLinkedWithWrapper() )
				BentoSocialUI.PushScreenIfNotOnTop<CreateAccountScreen>();
		}
	}
}
