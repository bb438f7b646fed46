/*
 * Implements the game side of the rules engine. Condition callbacks turn session, scene and
 * character state into floats, search callbacks build and narrow pools of candidate GameObjects,
 * and IGameCallbacks members handle spawning, rule effects, status lifetimes and player progress.
 * Init creates the single instance, passes it to RulesManager.Init and fills the engine's
 * condition, search and affect tables; the condition and search lists put the Common* callbacks
 * before this file's own. Most conditions return 1.0 for true and 0.0 for false, and the rest
 * return a raw measure such as a distance, level or health percent. Search callbacks share the
 * pooled ObjectList passed as found: the first search in a chain replaces its contents, and later
 * ones intersect, filter or sort it. Most of what OnStatusAdded starts for a status (VFX, SFX,
 * camera policy, music, colliders, button registration) is undone again in OnStatusRemoved.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System;
using System.Linq;
using Rules;
using Rules.StarRewards;

using Audio;
using TalviNia;
using Utilities;
using carnage.common.services.players;

/*

Rules Engine Callbacks and Supporting Methods

For MOST of the below, you shouldn't REALLY need to do anything here to add something here explicitly.
You should be able to use the asset classes in Rules_Definition (Conditions, Searches, etc.) and it will just find it based on the name strings. 
All this stuff here is safe to ignore unless you are changing some major engine functionality. Or just curiosity really.

*/
public partial class RulesSystemCallbacks : IGameCallbacks
{

    /// <summary>
    /// Game-specific condition callbacks. Each nested class has one Evaluate method that reads the
    /// condition's value or datas, the condition target and self, and returns a float.
    /// </summary>
    public class ConditionCallbacks
    {
        /// <summary>
        /// None of these condition classes has fields, so one shared instance per class serves
        /// every evaluation.
        /// </summary>
        public static IConditionCallback[] callbacks =
        {
            new LevelScore(),
            new LevelTime(),
            new LevelKills(),
			new LevelDamageDone(),
            new LevelDamageTaken(),
            new LevelMeleeDamage(),
            new LevelRangeDamage(),
            new LevelEnvironment(),
            new CurrentMissionLevel(),
            new Relationship(),
            new Level(),
            new IsPlayerControlled(),
            new secondaryRangeResource(),
            new secondaryMeleeResource(),
            new AIMoraleHealthSelf(),
            new AIMoraleHealthGroup(),
            new AIEnemySideLeft(),
            new AIEnemyDistance(),
            new AIEnemyDistanceHorizontal(),
            new Distance(),
            new DistanceInFront(),
            new DistanceBetweenBones(),
            new DistanceFromBone(),
            new HorizontalDistance(),
            new VerticalDistance(),
            new DistanceToTheGround(),
            new IsInFront(),
            new HealthPercent(),
            new IsAlive(),
            new ObjectTag(),
            new ObjectInHazard(),
			new ObjectAboveBreakablePlatform(),
			new IsBossLevel(),
			new WeaponHeat(),
            new IsDescent(),
            new IsOnScreen(),
            new IsGrounded(),
			new IsLedgeInFront(),
            new IsWallInFront(),
            new ClearPath(),
            new IsFacing(),
            new IsFacingMe(),
            new IsMovingForward(),
            new IsCreatorDead(),
            new CurrentPrefabGroupHasTag(),
            new OnboardingComplete(),
            new CurrentScene(),
			new CurrentScreen(),
			new LevelSceneName(),
            new SelectedMission(),
			new SelectedMissionIsCompleted(),
            new HasWeaponArchetype(),
            new RewardUnlocked(),
            new IsRestrictedMovementByCamera(),
            new PremiumLevel(),
            new IsStandaloneVersion(),
            new IsPremiumVersion(),
            new IsControllerConnected(),
            new RandomFromObjectValue(),
            new InScreenFrame(),
            new TutorialFlowComplete(),
            new AnimationVariableBool(),
            new WeaponType(),
            new CurrentMissionType(),
            new NumBoost(),
            new EliteRarity(),
            new CurrentCampaignChallengeIndex(),
            new CurrentCampaignMissionDifficulty(),
            new CurrentMissionDeathCount(),
            new CarnageStateLevel(),
            new Currency()
        };

        /// <summary>
        /// Builds a new list on every call, with the common conditions first and this class's array
        /// after them. Init wraps the result in a CallbackableTable, so changing the returned list
        /// does not change either static array.
        /// </summary>
        public static List<IConditionCallback> Get()
        {
            List<IConditionCallback> full = new List<IConditionCallback>(CommonConditionCallbacks.callbacks);
            full.AddRange(callbacks);
            return full;
        }

		//returns the score of the level as a percent of the target (100% is target = score of "LevelScale" attribute in the scene)
		public class LevelScore : IConditionCallback
		{
			public float Evaluate(Condition condition, object conditionTarget, object self, ref List<StatusInstance> foundStatus, RuleContext context)
			{
                // Scores the level against a designer target that comes from the condition's data
                // rather than from the scene.
                float levelScore = Singleton<GameManager>.Instance.SessionData.levelResultsData.levelScore;
                float levelScale = 0.0f;
                // If LevelScale is missing or not a number, TryParse leaves levelScale at 0 and
                // the float division gives infinity or NaN instead of throwing. Example: a score
                // of 500, LevelScale 250 and missionLevel 1 gives 500 / 250 / 2 = 1.0, which is
                // exactly on target.
                float.TryParse(condition.datas.GetMaybe("LevelScale"), NumberStyles.Float, CultureInfo.InvariantCulture, out levelScale);

                //get final value - we scale by your mission level as well to make tougher enemies offset your score
                return levelScore / levelScale / (Singleton<GameManager>.Instance.SessionData.levelResultsData.missionLevel + 1.0f);
			}
		}

        public class LevelTime : IConditionCallback
        {
            public float Evaluate(Condition condition, object conditionTarget, object self, ref List<StatusInstance> foundStatus, RuleContext context)
            {
                // Returns the raw level time from the last results. Unlike the score-style
                // conditions, it is not scaled by LevelScale or by mission level.
                return Singleton<GameManager>.Instance.SessionData.levelResultsData.levelTime;
            }
        }

        public class LevelKills : IConditionCallback
        {
            public float Evaluate(Condition condition, object conditionTarget, object self, ref List<StatusInstance> foundStatus, RuleContext context)
            {
                // Returns the raw kill count from the session results, with no scaling.
                return Singleton<GameManager>.Instance.SessionData.levelResultsData.levelKills;
            }
        }

        public class LevelDamageDone : IConditionCallback
        {
            public float Evaluate(Condition condition, object conditionTarget, object self, ref List<StatusInstance> foundStatus, RuleContext context)
            {
                // Uses the same scaling as LevelScore. Example: 1200 damage, LevelScale 400 and
                // missionLevel 2 give 1200 / 400 / 3 = 1.0.
                float levelScore = Singleton<GameManager>.Instance.SessionData.levelResultsData.levelDamageDone;
                float levelScale = 0.0f;
                float.TryParse(condition.datas.GetMaybe("LevelScale"), NumberStyles.Float, CultureInfo.InvariantCulture, out levelScale);

                //get final value - we scale by your mission level as well to make tougher enemies offset your score
                return levelScore / levelScale / (Singleton<GameManager>.Instance.SessionData.levelResultsData.missionLevel + 1.0f);
            }
        }

        public class LevelDamageTaken : IConditionCallback
        {
            public float Evaluate(Condition condition, object conditionTarget, object self, ref List<StatusInstance> foundStatus, RuleContext context)
            {
                // Uses the same LevelScale and mission-level scaling as the other damage
                // conditions, but applies it to damage taken.
                float levelScore = Singleton<GameManager>.Instance.SessionData.levelResultsData.levelDamageTaken;
                float levelScale = 0.0f;
                float.TryParse(condition.datas.GetMaybe("LevelScale"), NumberStyles.Float, CultureInfo.InvariantCulture, out levelScale);

                //get final value - we scale by your mission level as well to make tougher enemies offset your score
                return levelScore / levelScale / (Singleton<GameManager>.Instance.SessionData.levelResultsData.missionLevel + 1.0f);
            }
        }

        public class LevelMeleeDamage : IConditionCallback
        {
            public float Evaluate(Condition condition, object conditionTarget, object self, ref List<StatusInstance> foundStatus, RuleContext context)
            {
                // Scales melee damage like LevelScore. A missing LevelScale gives a zero divisor
                // and a non-finite result.
                float levelScore = Singleton<GameManager>.Instance.SessionData.levelResultsData.levelMeleeDamage;
                float levelScale = 0.0f;
                float.TryParse(condition.datas.GetMaybe("LevelScale"), NumberStyles.Float, CultureInfo.InvariantCulture, out levelScale);

                //get final value - we scale by your mission level as well to make tougher enemies offset your score
                return levelScore / levelScale / (Singleton<GameManager>.Instance.SessionData.levelResultsData.missionLevel + 1.0f);
            }
        }

        public class LevelRangeDamage : IConditionCallback
        {
            public float Evaluate(Condition condition, object conditionTarget, object self, ref List<StatusInstance> foundStatus, RuleContext context)
            {
                // Scales ranged damage like LevelScore. Example: 300 damage, LevelScale 100 and
                // missionLevel 0 give 3.0.
                float levelScore = Singleton<GameManager>.Instance.SessionData.levelResultsData.levelRangeDamage;
                float levelScale = 0.0f;
                float.TryParse(condition.datas.GetMaybe("LevelScale"), NumberStyles.Float, CultureInfo.InvariantCulture, out levelScale);

                //get final value - we scale by your mission level as well to make tougher enemies offset your score
                return levelScore / levelScale / (Singleton<GameManager>.Instance.SessionData.levelResultsData.missionLevel + 1.0f);
            }
        }
        
		public class LevelEnvironment : IConditionCallback
		{
			public float Evaluate(Condition condition, object conditionTarget, object self, ref List<StatusInstance> foundStatus, RuleContext context)
			{
                // Compares the condition value with the current scene's "Environment" data entry
                // using an exact, case-sensitive string match.
                Scene scene = Singleton<GameManager>.Instance.SessionData.currentScene;
                // Equals is called on condition.value, so a missing scene entry that comes back as
                // null simply fails to match and the result is 0.
                if (condition.value.Equals(scene.data.GetMaybe("Environment")))
                {
                    return 1.0f;
                }
                return 0.0f;
			}
		}
		
		public class CurrentMissionLevel : IConditionCallback
		{
			public float Evaluate(Condition condition, object conditionTarget, object self, ref List<StatusInstance> foundStatus, RuleContext context)
			{
                // Outside a level there is no LevelManager, so the level comes from the Scene
                // definition named in the session.
                if (!Singleton<LevelManager>.Exists)
                {
                    // The Scene is found by sceneDefinitionName, the same key that LevelSceneName
                    // and CurrentCampaignMissionDifficulty use.
                    Scene content = (Scene)RulesManager.Instance().GetByName<Scene>(Singleton<GameManager>.Instance.SessionData.sceneDefinitionName);
                    if ( null != content )
                    {
                        return content.level;
                    }
                    // The LevelManager read below is reached without a LevelManager only when this
                    // Scene lookup fails.
                    GARLETORDebug.LogError("Calling CurrentMissionLevel without a LevelManager. May need to create a 'LastMissionLevel' Condition if this is necessary");
                }
                return Singleton<LevelManager>.Instance.CurrentLevel;
			}
		}

        public class Relationship : IConditionCallback
        {
            public float Evaluate(Condition condition, object conditionTarget, object self, ref List<StatusInstance> foundStatus, RuleContext context)
            {
                // Both self and the target must be non-null, or the result is 0 whatever value the
                // condition asks for.
                if (self != null && conditionTarget != null)
                {
                    RelationshipType relationship = RelationshipType.NONE;
                    ComponentAccessor selfAccessor = ComponentAccessor.GetAccessor(self as GameObject);
                    ComponentAccessor conditionTargetAccessor = ComponentAccessor.GetAccessor(conditionTarget as GameObject);
                    if (selfAccessor.combatData == conditionTargetAccessor.combatData)
                    {
                        relationship = RelationshipType.ALLY;
                    }

                    uint myFaction = selfAccessor.combatData.Allegiance;
                    uint otherFaction = conditionTargetAccessor.combatData.Allegiance;

                    // Allegiance is a bit mask, and any shared bit makes the pair allies. Example:
                    // 0b01 and 0b11 share bit 0, so they are ALLY; 0b01 and 0b10 share nothing, so
                    // they are ENEMY.
                    if ((myFaction & otherFaction) != 0)
                    {
                        relationship = RelationshipType.ALLY;
                    }
                    else
                    {
                        relationship = RelationshipType.ENEMY;
                    }


                    // The enum's name text is compared, so the condition value must be "ALLY" or
                    // "ENEMY" exactly. The branches above never leave NONE in place.
                    string resultRelationship = relationship.ToString();
                    if (condition.value.Equals(resultRelationship))
                    {
                        return 1.0f;
                    }
                }
                return 0.0f;
            }
        }

		public class Level : IConditionCallback
		{
			public float Evaluate(Condition condition, object conditionTarget, object self, ref List<StatusInstance> foundStatus, RuleContext context)
			{
				// Only GameObject targets have a combat level here. Any other target type, null
				// included, reports 0.
				if(conditionTarget is GameObject)
				{
					int level = ComponentAccessor.GetAccessor(conditionTarget as GameObject).combatData.m_level;
					return level;
				}
				return 0.0f;
			}
		}

        public class IsPlayerControlled : IConditionCallback
        {
            public float Evaluate(Condition condition, object conditionTarget, object self, ref List<StatusInstance> foundStatus, RuleContext context)
            {
                // Player control means the object's cached name is "host". A null or
                // non-GameObject target makes IsObjectPlayerControlled log an onboarding error and
                // return false.
                if (IsObjectPlayerControlled(conditionTarget as GameObject))
                {
                    return 1.0f;
                }
                return 0.0f;
            }
        }
		
		public class IsAlive : IConditionCallback
		{
			public float Evaluate(Condition condition, object conditionTarget, object self, ref List<StatusInstance> foundStatus, RuleContext context)
			{
                GameObject conditionTargetGObject = conditionTarget as GameObject;
                if (conditionTargetGObject != null)
                {
                    ComponentAccessor targetComponents = ComponentAccessor.GetAccessor(conditionTargetGObject);

                    // A target with no combat data counts as not alive and returns 0, the same as
                    // a dead one.
                    if (targetComponents.combatData != null && targetComponents.combatData.IsAlive)
                    {
                        return 1.0f;
                    }
                }
                return 0.0f;
			}
		}

		public class ObjectTag : IConditionCallback
		{
			/// <summary>
			/// Handles two kinds of target. A GameObject is checked against its object definition's
			/// tags, and a TagList is scanned by name. Any other target returns 0.
			/// </summary>
			public float Evaluate(Condition condition, object conditionTarget, object self, ref List<StatusInstance> foundStatus, RuleContext context)
			{
                GameObject conditionTargetGObject = conditionTarget as GameObject;
                if (conditionTargetGObject != null)
                {
                    ComponentAccessor targetComponents = ComponentAccessor.GetAccessor(conditionTargetGObject);
                    // For a GameObject, the tags come from the definition that the combat data's
                    // object description references. This requires both combat data and a
                    // description on the target.
                    ObjectDescription objDesc = targetComponents.combatData.objectDescription;
                    if (objDesc.ObjectDefinitionReference.tags.Contains(condition.value))
                    {
                        return 1.0f;
                    }
				}
                else if (conditionTarget is TagList)
                {
                    TagList tagList = conditionTarget as TagList;
                    // A linear scan that stops at the first tag whose name exactly equals the
                    // condition value.
                    for (int i = 0, iMax = tagList.tagList.Count; i < iMax; i++)
                    {
                        if (tagList.tagList[i].name.Equals(condition.value))
                        {
                            return 1.0f;
                        }
                    }
                }
				return 0.0f;
			}
		}
		
		public class secondaryRangeResource : IConditionCallback
		{
			public float Evaluate(Condition condition, object conditionTarget, object self, ref List<StatusInstance> foundStatus, RuleContext context)
			{
				// Returns the target's remaining secondary resource as a raw amount read from its
				// combat data.
				return ComponentAccessor.GetAccessor(conditionTarget as GameObject).combatData.secondaryResourceRemaining;
			}
		}
		
		public class secondaryMeleeResource : IConditionCallback
		{
			public float Evaluate(Condition condition, object conditionTarget, object self, ref List<StatusInstance> foundStatus, RuleContext context)
			{
				return ComponentAccessor.GetAccessor(conditionTarget as GameObject).combatData.secondaryResourceRemaining;
			}
		}
		
		public class AIMoraleHealthSelf : IConditionCallback
		{
			public float Evaluate(Condition condition, object conditionTarget, object self, ref List<StatusInstance> foundStatus, RuleContext context)
			{
				// Reads the health percent of conditionTarget. Despite the class name, self is not
				// used.
				CombatData combatData = ComponentAccessor.GetAccessor(conditionTarget as GameObject).combatData;
				float value = combatData.CurrentHealthPercent;
				return value;
			}
		}
		
		
		public class AIMoraleHealthGroup : IConditionCallback
		{
			public float Evaluate(Condition condition, object conditionTarget, object self, ref List<StatusInstance> foundStatus, RuleContext context)
			{
				GameObject conditionTargetGObject = conditionTarget as GameObject;
				// With "ALLY", GetTagSearchString returns the target's own tag. The group
				// therefore includes the target itself, and only live members, because
				// GetAllegianceObjects removes the dead.
				string tag = SearchCallbacks.GetTagSearchString(conditionTargetGObject, "ALLY");

				// The pooled ObjectList is disposed when the using block ends, after the average
				// has been computed.
				using (var allies = SearchCallbacks.GetAllegianceObjects(tag))
                {
                    float returnValue = 0.0f;
                    List<object> allyObjects = allies.list;
                    foreach (object ally in allyObjects)
                    {
                        CombatData combatData = ComponentAccessor.GetAccessor(ally as GameObject).combatData;
                        returnValue += combatData.CurrentHealthPercent;
                    }
                    // The count check avoids dividing by zero: with no live allies the result
                    // stays 0. Example: allies at 0.8 and 0.4 average to 0.6.
                    if (allyObjects.Count > 0)
                    {
                        returnValue /= allyObjects.Count;
                    }
                    return returnValue;
                }
			}
		}
		
		
		public class AIEnemySideLeft : IConditionCallback
		{
			public float Evaluate(Condition condition, object conditionTarget, object self, ref List<StatusInstance> foundStatus, RuleContext context)
			{
				GameObject conditionTargetGObject = conditionTarget as GameObject;
				// Enemies are the live objects on the opposite team tag, Team2 for a Team1 target
				// and the reverse.
				string tag = SearchCallbacks.GetTagSearchString(conditionTargetGObject, "ENEMY");

				using (var enemies = SearchCallbacks.GetAllegianceObjects(tag))
                {
                    List<object> enemyObjects = enemies.list;
                    Vector3 position = conditionTargetGObject.transform.position;
                    foreach (object enemy in enemyObjects)
                    {
                        GameObject enemyObject = enemy as GameObject;
                        CharacterManager manager = ComponentAccessor.GetAccessor(enemyObject).characterManager;
                        Vector3 centerPoint = manager.GetCenterPoint();
                        // Returns 1 as soon as any enemy's center point has a smaller x than the
                        // target's position. Example: target x 5 and an enemy center at x 3 gives
                        // 1.
                        if (position.x > centerPoint.x)
                        {
                            return 1.0f;
                        }
                    }
                    return 0.0f;
                }
			}
		}
		
		
		public class AIEnemyDistance : IConditionCallback
		{
			public float Evaluate(Condition condition, object conditionTarget, object self, ref List<StatusInstance> foundStatus, RuleContext context)
			{
			GameObject conditionTargetGObject = conditionTarget as GameObject;
				// Enemies are the live objects on the opposing team tag, in the order the tag
				// lookup and dead-object removal leave them.
				string tag = SearchCallbacks.GetTagSearchString(conditionTargetGObject, "ENEMY");

				using (var enemies = SearchCallbacks.GetAllegianceObjects(tag))
                {
                    List<object> enemyObjects = enemies.list;
                    CharacterManager manager = ComponentAccessor.GetAccessor(conditionTargetGObject).characterManager;
                    Vector3 centerPointA = manager.GetCenterPoint();
                    foreach (object enemy in enemyObjects)
                    {
                        GameObject enemyObject = enemy as GameObject;
                        CharacterManager enemyManager = ComponentAccessor.GetAccessor(enemyObject).characterManager;
                        Vector3 centerPointB = enemyManager.GetCenterPoint();
                        Vector3 delta = centerPointA - centerPointB;
                        // The loop returns on its first pass, so the value is the 3D distance to
                        // whichever enemy is first in the list. float.MaxValue is returned only
                        // when there are no live enemies.
                        return delta.magnitude;
                    }
                    return float.MaxValue;
                }
			}
		}
		
		
		public class AIEnemyDistanceHorizontal : IConditionCallback
		{
			public float Evaluate(Condition condition, object conditionTarget, object self, ref List<StatusInstance> foundStatus, RuleContext context)
			{
				GameObject conditionTargetGObject = conditionTarget as GameObject;
				string tag = SearchCallbacks.GetTagSearchString(conditionTargetGObject, "ENEMY");

				using (var enemies = SearchCallbacks.GetAllegianceObjects(tag))
                {
                    List<object> enemyObjects = enemies.list;
                    CharacterManager manager = ComponentAccessor.GetAccessor(conditionTargetGObject).characterManager;
                    Vector3 centerPointA = manager.GetCenterPoint();
                    foreach (object enemy in enemyObjects)
                    {
                        GameObject enemyObject = enemy as GameObject;
                        CharacterManager enemyManager = ComponentAccessor.GetAccessor(enemyObject).characterManager;
                        Vector3 centerPointB = enemyManager.GetCenterPoint();
                        // A signed x difference from the first listed enemy, positive when the
                        // target is to the right. Example: target x 4 and enemy x 7 give -3. With
                        // no enemies the result is float.MaxValue.
                        return centerPointA.x - centerPointB.x;
                    }
                    return float.MaxValue;
                }
			}
		}
		
		
		public class Distance : IConditionCallback
		{
			public float Evaluate(Condition condition, object conditionTarget, object self, ref List<StatusInstance> foundStatus, RuleContext context)
			{
				GameObject conditionTargetGObject = conditionTarget as GameObject;
				GameObject selfGObject = self as GameObject;
				// Passing the Vector3 positions to Vector2.Distance drops z, so the distance is
				// measured in the x-y plane only.
				return Vector2.Distance(conditionTargetGObject.transform.position, selfGObject.transform.position);
			}
		}
		
		public class DistanceInFront : IConditionCallback
		{
			public float Evaluate(Condition condition, object conditionTarget, object self, ref List<StatusInstance> foundStatus, RuleContext context)
			{
				Transform targetTransform = (conditionTarget as GameObject).transform;
				Vector3 target = targetTransform.position;

				Transform selfTransform = (self as GameObject).transform;
				Vector3 source = selfTransform.position;

				// A dot product above 0.5 between forward and the normalized offset means the
				// target lies within about 60 degrees of self's forward. Inside that cone the x-y
				// distance is returned; outside it the result is 9999.0.
				float dotProduct = Vector3.Dot((target - source).normalized, selfTransform.forward);
				if (dotProduct > 0.5f)
				{
					return Vector2.Distance(target, source);
				}
				return 9999.0f;
			}
		}

		public class DistanceBetweenBones : IConditionCallback
		{
			public float Evaluate(Condition condition, object conditionTarget, object self, ref List<StatusInstance> foundStatus, RuleContext context)
			{
				GameObject targetGO = conditionTarget as GameObject;
				GameObject selfGO = self as GameObject;

				// Unlike the GetMaybe calls above, Get is used for both bone names, and the bones
				// are found through each object's CharacterManager.
				string selfBone = condition.datas.Get("selfBone");
				string targetBone = condition.datas.Get("targetBone");

				// The distance between the two bones is measured in the x-y plane, because the
				// positions are converted to Vector2.
				GameObject selfBoneGameObject = ComponentAccessor.GetAccessor(selfGO).characterManager.FindBoneGameObject(selfBone);
				GameObject targetBoneGameObject = ComponentAccessor.GetAccessor(targetGO).characterManager.FindBoneGameObject(targetBone);
				
				return Vector2.Distance(targetBoneGameObject.transform.position, selfBoneGameObject.transform.position);
			}
		}
		
		
		public class DistanceFromBone : IConditionCallback
		{
			public float Evaluate(Condition condition, object conditionTarget, object self, ref List<StatusInstance> foundStatus, RuleContext context)
			{
				GameObject targetGO = conditionTarget as GameObject;
				GameObject selfGO = self as GameObject;
				// Measures from one of self's bones to the target's root transform. The target
				// needs no CharacterManager, but self does.
				string selfBone = condition.datas.Get("selfBone");
				GameObject selfBoneGameObject = ComponentAccessor.GetAccessor(selfGO).characterManager.FindBoneGameObject(selfBone);
				return Vector2.Distance(targetGO.transform.position, selfBoneGameObject.transform.position);
			}
		}
		
		
		public class HorizontalDistance : IConditionCallback
		{
			public float Evaluate(Condition condition, object conditionTarget, object self, ref List<StatusInstance> foundStatus, RuleContext context)
			{
				GameObject targetGO = conditionTarget as GameObject;
				GameObject selfGO = self as GameObject;
				// Returns the absolute x gap, so the sign of the side is lost. Example: x values 2
				// and -3 give 5.
				float difference = (targetGO.transform.position.x - selfGO.transform.position.x);
				return Math.Abs(difference);
			}
		}
		
		public class VerticalDistance : IConditionCallback
		{
			public float Evaluate(Condition condition, object conditionTarget, object self, ref List<StatusInstance> foundStatus, RuleContext context)
			{
				GameObject targetGO = conditionTarget as GameObject;
				GameObject selfGO = self as GameObject;

				// Returns the absolute y gap. It says nothing about which object is higher.
				float difference = targetGO.transform.position.y - selfGO.transform.position.y;
				return Math.Abs(difference);
			}
		}
		
		public class DistanceToTheGround : IConditionCallback
		{
			public float Evaluate(Condition condition, object conditionTarget, object self, ref List<StatusInstance> foundStatus, RuleContext context)
			{
				GameObject targetGO = conditionTarget as GameObject;
				MovementController movement = ComponentAccessor.GetAccessor(targetGO).movementController;
                // Height is measured against the MovementLob behaviour's originalHeight rather
                // than by a raycast, so the target's movement controller must carry a MovementLob.
                MovementLob lob = movement.GetMovementBehaviour<MovementLob>();
				return Math.Abs(movement.cachedTransform.position.y - lob.originalHeight);
			}
		}
		
		public class IsInFront : IConditionCallback
		{
			public float Evaluate(Condition condition, object conditionTarget, object self, ref List<StatusInstance> foundStatus, RuleContext context)
			{
				Transform targetTransform = (conditionTarget as GameObject).transform;
				Vector3 target = targetTransform.position;

				Transform selfTransform = (self as GameObject).transform;
				Vector3 source = selfTransform.position;

				// Uses the same 60-degree forward cone as DistanceInFront, but returns 1 or 0
				// instead of a distance.
				float dotProduct = Vector3.Dot((target - source).normalized, selfTransform.forward);
				if (dotProduct > 0.5f)
				{
					return 1.0f;
				}
				return 0.0f;
			}
		}
		
		public class HealthPercent : IConditionCallback
		{
			public float Evaluate(Condition condition, object conditionTarget, object self, ref List<StatusInstance> foundStatus, RuleContext context)
			{
				// Non-GameObject targets report 0, which is the same value as a target with no
				// health left.
				if(conditionTarget is GameObject)
				{
					float percent = ComponentAccessor.GetAccessor(conditionTarget as GameObject).combatData.CurrentHealthPercent;
					return percent;
				}
				return 0.0f;
			}
		}

        public class ObjectInHazard : IConditionCallback
        {
            public float Evaluate(Condition condition, object conditionTarget, object self, ref List<StatusInstance> foundStatus, RuleContext context)
            {
                GameObject targetObject = conditionTarget as GameObject;
                GameObject selfObject = self as GameObject;

                // self is the object carrying the Hazard and the target is the object being
                // tested. Both must be GameObjects, or the result is 0.
                if (targetObject == null || selfObject == null)
                {
                    return 0.0f;
                }

                Hazard hazard = selfObject.GetComponent<Hazard>();
                if (hazard != null && hazard.ObjectInHazard(targetObject))
                {
                    return 1.0f;
                }

				return 0.0f;
            }
        }

		public class ObjectAboveBreakablePlatform : IConditionCallback
		{
			public float Evaluate(Condition condition, object conditionTarget, object self, ref List<StatusInstance> foundStatus, RuleContext context)
			{
				GameObject targetObject = conditionTarget as GameObject;
				GameObject selfObject = self as GameObject;

				if (targetObject == null || selfObject == null)
				{
					return 0.0f;
				}

				// The roles are the reverse of ObjectInHazard: the target carries the
				// BreakablePlatform, and self is the object tested for being above it.
				BreakablePlatform breakablePlatform = targetObject.GetComponent<BreakablePlatform>();
				if (breakablePlatform != null && breakablePlatform.ObjectAboveBreakablePlatform(selfObject))
				{
					return 1.0f;
				}

				return 0.0f;
			}
		}

        public class IsBossLevel : IConditionCallback
        {
            public float Evaluate(Condition condition, object conditionTarget, object self, ref List<StatusInstance> foundStatus, RuleContext context)
            {
                // A level counts as a boss level when the active game mode carries the "chase"
                // tag.
                if (Singleton<GameModeManager>.Instance.ContainGameModeTag("chase")) 
                {
                    return 1.0f;
                }
                return 0.0f;
            }
        }

		public class WeaponHeat : IConditionCallback
		{
			public float Evaluate(Condition condition, object conditionTarget, object self, ref List<StatusInstance> foundStatus, RuleContext context)
			{
				GameObject targetObject = conditionTarget as GameObject;
				if (targetObject != null)
				{
					CombatData combatData = ComponentAccessor.GetAccessor(targetObject).combatData;
					if (combatData != null)
					{
						// A target with no combat data, or one that is not a GameObject, reports a
						// heat of 0.
						return combatData.weaponHeat;
					}
				}
				return 0.0f;
			}
		}

        public class IsDescent : IConditionCallback
        {
            public float Evaluate(Condition condition, object conditionTarget, object self, ref List<StatusInstance> foundStatus, RuleContext context)
            {
                GameObject targetObject = conditionTarget as GameObject;
                if (targetObject != null)
                {
                    MovementController movementController = ComponentAccessor.GetAccessor(targetObject).movementController;
                    MovementLob movementLob = movementController.GetMovementBehaviour<MovementLob>();
                    // Reads the startedDescent flag from the target's MovementLob behaviour, so
                    // the target's movement controller must include one.
                    if (movementLob.startedDescent)
                    {
                        return 1.0f;
                    }
                }
                return 0.0f;
            }
        }

        public class IsOnScreen : IConditionCallback
        {
            public float Evaluate(Condition condition, object conditionTarget, object self, ref List<StatusInstance> foundStatus, RuleContext context)
            {
                GameObject targetGameObject = conditionTarget as GameObject;

				// Returns 0 whenever the SearchManager singleton does not exist, which keeps this
				// condition usable outside a level.
				if (targetGameObject != null && Singleton<SearchManager>.Exists && Singleton<SearchManager>.Instance.IsObjectOnScreen(targetGameObject))
                {
                    return 1.0f;
                }
                return 0.0f;
            }
        }

        public class InScreenFrame : IConditionCallback
        {
            public float Evaluate(Condition condition, object conditionTarget, object self, ref List<StatusInstance> foundStatus, RuleContext context)
            {
                GameObject targetGameObject = conditionTarget as GameObject;

				// Only the target's transform position is tested, so an object whose pivot is just
				// outside the frame counts as outside even when part of it shows.
				if (targetGameObject != null && WorldObjectHelpers.IsObjectInScreenFrame(targetGameObject.transform.position))
                {
                    return 1.0f;
                }
                return 0.0f;
            }
        }

        public class IsGrounded : IConditionCallback
        {
            public float Evaluate(Condition condition, object conditionTarget, object self, ref List<StatusInstance> foundStatus, RuleContext context)
            {
                GameObject targetGameObject = conditionTarget as GameObject;
                // Unity's CharacterController.isGrounded reports whether the controller touched
                // the ground during its last Move call. An object with no movement controller
                // returns 0.
                MovementController movementController = ComponentAccessor.GetAccessor(targetGameObject).movementController;


                if (movementController != null && movementController.TheCharacterController.isGrounded)
                {
                    return 1.0f;
                }
                return 0.0f;
            }
        }

		public class IsLedgeInFront : IConditionCallback
		{
			public float Evaluate(Condition condition, object conditionTarget, object self, ref List<StatusInstance> foundStatus, RuleContext context)
			{
				GameObject targetGameObject = conditionTarget as GameObject;

				float returnValue = 1.0f;

				// The probe point is 2 units ahead of the target. The ray starts 3 units above it
				// and is cast 10 units down along the target's negative up axis against the
				// level's obstacle mask.
				Vector3 position = targetGameObject.transform.position + (targetGameObject.transform.forward * 2.0f);
				int mask = Singleton<LevelManager>.Instance.obstacleCollisionLayerMask;
				Vector3 offset = new Vector3(0, 3, 0);

				RaycastHit raycastHit;
                // A hit sets 1, which means there is obstacle-layer geometry under the probe point
                // within that range. Example: for a target at y 0 the ray covers y 3 down to y -7
                // below the probe point.
                if (!Physics.Raycast(position + offset, -targetGameObject.transform.up, out raycastHit, 10.0f, mask))
				{
                    returnValue = 0.0f;
				}

                return returnValue;
			}
		}

		public class IsWallInFront : IConditionCallback
		{
			public float Evaluate(Condition condition, object conditionTarget, object self, ref List<StatusInstance> foundStatus, RuleContext context)
			{
				GameObject targetGameObject = conditionTarget as GameObject;

				float returnValue = 1.0f;

				Vector3 targetPosition = targetGameObject.transform.position + (targetGameObject.transform.forward * 2.0f);
				// Shift binds tighter than |, so the mask is the OR of three single-layer bits. An
				// unknown layer name makes NameToLayer return -1, and because C# masks the shift
				// count, that term becomes bit 31.
				int mask = 1 << LayerMask.NameToLayer("Ground") | 1 << LayerMask.NameToLayer("PassThrough") | 1 << LayerMask.NameToLayer("Breakable");
				Vector3 offset = new Vector3(0, 3, 0);

                RaycastHit raycastHit;
                // The ray starts 2 units ahead of the target and 3 units up, then runs 10 units
                // forward. Any hit on the three layers returns 1.
                if (!Physics.Raycast(targetPosition + offset, targetGameObject.transform.forward, out raycastHit, 10.0f, mask))
				{
                    returnValue = 0.0f;
				}
                return returnValue;
			}
		}

        public class ClearPath : IConditionCallback
        {
            public float Evaluate(Condition condition, object conditionTarget, object self, ref List<StatusInstance> foundStatus, RuleContext context)
            {
                GameObject selfGameObject = self as GameObject;
                GameObject targetGameObject = conditionTarget as GameObject;
                // Both objects need a CharacterManager with a "CenterRoot_joint" bone. If either
                // is missing, the result is 0 rather than an error.
                CharacterManager selfCharManager = ComponentAccessor.GetAccessor(selfGameObject).characterManager;
                CharacterManager targetCharManager = ComponentAccessor.GetAccessor(targetGameObject).characterManager;

                if (selfCharManager != null && targetCharManager != null)
                {
                    GameObject selfGO = selfCharManager.FindBoneGameObject("CenterRoot_joint");
                    GameObject targetGO = targetCharManager.FindBoneGameObject("CenterRoot_joint");

                    if (selfGO != null && targetGO != null)
                    {
                        // Linecast returns true when the obstacle mask blocks the segment between
                        // the two center bones, so a blocked segment gives 0 and a clear one gives
                        // 1.
                        if (!Physics.Linecast(selfGO.transform.position, targetGO.transform.position, Singleton<LevelManager>.Instance.obstacleCollisionLayerMask))
                        {
                            return 1.0f;
                        }
                        return 0.0f;
                    }
                }
                
                return 0.0f;
            }
        }


        public class IsFacing : IConditionCallback
        {
            public float Evaluate(Condition condition, object conditionTarget, object self, ref List<StatusInstance> foundStatus, RuleContext context)
            {
                GameObject selfGameObject = self as GameObject;
                GameObject targetGameObject = conditionTarget as GameObject;

                Transform selfTransform = selfGameObject.transform;
                Transform targetTransform = targetGameObject.transform;

                // Any non-negative dot counts as facing, so the whole half-space in front of self
                // passes. If the two positions coincide, the normalized offset is zero, the dot is
                // 0 and the result is 1.
                float dotProduct = Vector3.Dot((targetTransform.position - selfTransform.position).normalized, selfTransform.forward);
                if (dotProduct < 0.0f)
                {
                    return 0.0f;
                }
                return 1.0f;
            }
        }

        public class IsFacingMe:IConditionCallback
        {
            public float Evaluate(Condition condition, object conditionTarget, object self, ref List<StatusInstance> foundStatus, RuleContext context)
            {
                GameObject selfGameObject=self as GameObject;
                GameObject targetGameObject=conditionTarget as GameObject;

                Transform selfTransform=selfGameObject.transform;
                Transform targetTransform=targetGameObject.transform;

                // The roles are swapped relative to IsFacing: this tests whether the target's
                // forward points toward self, using the same half-space rule.
                float dotProduct=Vector3.Dot((selfTransform.position-targetTransform.position).normalized,targetTransform.forward);

                if(dotProduct<0.0f)
                {
                    return 0.0f;
                }
                return 1.0f;

            }
        }

        public class IsMovingForward : IConditionCallback
        {
            public float Evaluate(Condition condition, object conditionTarget, object self, ref List<StatusInstance> foundStatus, RuleContext context)
            {
                GameObject selfGameObject = self as GameObject;
                MovementController movementController = ComponentAccessor.GetAccessor(selfGameObject).movementController;
                // Reads self's movement controller, not the condition target's, so the condition
                // describes the evaluating object.
                if (movementController.movingForward)
                {
                    return 1.0f;
                }

                return 0.0f;
            }
        }

        public class IsCreatorDead : IConditionCallback
        {
            public float Evaluate(Condition condition, object conditionTarget, object self, ref List<StatusInstance> foundStatus, RuleContext context)
            {
				// The default is 1, so an object whose description has no Creator reports its
				// creator as dead. It also reports 1 when the creator exists but has no combat
				// data.
				float result = 1.0f;
                GameObject targetGameObject = self as GameObject;
                ObjectDescription description = ComponentAccessor.GetAccessor(targetGameObject).combatData.objectDescription;
                if (description != null && description.Creator != null)
                {
                    CombatData combatData = ComponentAccessor.GetAccessor(description.Creator).combatData;
                    if (combatData != null && combatData.IsAlive)
                    {
                        result = 0.0f;
                    }
                }
                return result;
            }
        }
		
		public class CurrentPrefabGroupHasTag : IConditionCallback
		{
			public float Evaluate(Condition condition, object conditionTarget, object self, ref List<StatusInstance> foundStatus, RuleContext context)
			{
                float result = 0.0f;
                // Each missing step returns 0: no LevelManager, no GAMEPLAY node, a null node, a
                // null prefab group, or a group without the tag.
                if (Singleton<LevelManager>.Exists)
                {
                    if (Singleton<LevelManager>.Instance.m_currentSceneNode.ContainsKey(PrefabGroupLayer.GAMEPLAY))
                    {
                        CommonSceneNode node = Singleton<LevelManager>.Instance.m_currentSceneNode[PrefabGroupLayer.GAMEPLAY];
                        if (node != null)
                        {
                            PrefabGroup group = node.prefabGroupDef;
                            if (group != null && group.tags.Contains(condition.value))
                            {
                                result = 1.0f;
                            }
                        }
                    }
                }
                return result;
			}
		}

        public class OnboardingComplete : IConditionCallback
        {
            public float Evaluate(Condition condition, object conditionTarget, object self, ref List<StatusInstance> foundStatus, RuleContext context)
            {
                // The value is a comma-separated list, and every name must be in the completed
                // onboarding set. The parts are not trimmed, so "a, b" looks for " b". An empty
                // value checks for the empty name.
                string[] comboFlow = condition.value.Split(',');

                foreach (string name in comboFlow)
                {
                    if (!Singleton<OnboardingManager>.Instance.CompletedOnboardingNames.Contains(name))
                    {
                        return 0.0f;
                    }
                }

                return 1.0f;
            }
        }

        public class CurrentScene : IConditionCallback
        {
            public float Evaluate(Condition condition, object conditionTarget, object self, ref List<StatusInstance> foundStatus, RuleContext context)
            {
                // Matches the session's currentSceneName. LevelSceneName below matches the
                // separate sceneDefinitionName field.
                if (Singleton<GameManager>.Instance.SessionData.currentSceneName.Equals(condition.value))
                    return 1.0f;

                return 0.0f;
            }
        }

		public class CurrentScreen : IConditionCallback
		{
			public float Evaluate(Condition condition, object conditionTarget, object self, ref List<StatusInstance> foundStatus, RuleContext context)
			{
				// Type.GetType returns null for a name it cannot resolve, and the result is then
				// 0. Types outside the calling assembly and mscorlib need an assembly-qualified
				// name.
				Type currentType = Type.GetType(condition.value);
				var currentScreen = ScreenManager.Instance.GetTopScreen();

				if (currentScreen.GetType() == currentType)
					return 1.0f;
			
				return 0.0f;
			}
		}

		public class LevelSceneName : IConditionCallback
		{
			public float Evaluate(Condition condition, object conditionTarget, object self, ref List<StatusInstance> foundStatus, RuleContext context)
			{
				// Compares against the scene definition name with ==, which is an ordinal,
				// case-sensitive string comparison.
				if (Singleton<GameManager>.Instance.SessionData.sceneDefinitionName == condition.value)
					return 1.0f;

				return 0.0f;
			}
		}

        public class SelectedMission : IConditionCallback
        {
            public float Evaluate(Condition condition, object conditionTarget, object self, ref List<StatusInstance> foundStatus, RuleContext context)
            {
                // Compares the current mission's name exactly with the condition value.
                if (Singleton<GameManager>.Instance.SessionData.currentMission.name.Equals(condition.value))
                    return 1.0f;

                return 0.0f;
            }
        }
		
		public class SelectedMissionIsCompleted : IConditionCallback
		{
			public float Evaluate(Condition condition, object conditionTarget, object self, ref List<StatusInstance> foundStatus, RuleContext context)
			{
				// Passes a null target, which IsMissionComplete never reads. It asks about the
				// currently selected mission by name.
				if(RulesManager.instance.callbacks.IsMissionComplete(null, Singleton<GameManager>.Instance.SessionData.currentMission.name))
					return 1.0f;
					
				return 0.0f;
			}
		}

        public class HasWeaponArchetype : IConditionCallback
        {
            public float Evaluate(Condition condition, object conditionTarget, object self, ref List<StatusInstance> foundStatus, RuleContext context)
            {
                GameObject target = conditionTarget as GameObject;

                if (target != null)
                {
                    // GetComponent looks only on the target itself, so a WargearManager on a child
                    // object is not found.
                    WargearManager wargearManager = target.GetComponent<WargearManager>();
                    if (wargearManager != null)
                    {
                        for (int i = 0; i < wargearManager.equippedGear.Count; i++)
                        {
                            // Returns 1 at the first equipped item whose archetype string equals
                            // the value exactly.
                            if (wargearManager.equippedGear[i].desc.archetype.Equals(condition.value))
                            {
                                return 1.0f;
                            }
                        }
                    }
                }

                return 0.0f;
            }
        }
		
		public class RewardUnlocked : IConditionCallback
		{
			public float Evaluate(Condition condition, object conditionTarget, object self, ref List<StatusInstance> foundStatus, RuleContext context)
			{
				// Checks the active character's claimed star rewards through the name overload of
				// HasReceivedStarReward. Names that are not star rewards give 0.
				if(HasReceivedStarReward(condition.value))
					return 1.0f;

				return 0.0f;
			}
		}
        
        public class IsRestrictedMovementByCamera : IConditionCallback
        {
            public float Evaluate(Condition condition, object conditionTarget, object self, ref List<StatusInstance> foundStatus, RuleContext context)
            {
                GameObject world = conditionTarget as GameObject;

                if (world != null)
                {
                    MovementController movementController = ComponentAccessor.GetAccessor(world).movementController;
                    // Returns 1 when the movement controller reports that the camera framing
                    // blocks movement.
                    if (!movementController.CanMoveRelativeToCameraFraming())
                    {
                        return 1.0f;
                    }
                }

                return 0.0f;
            }
        }

        public class PremiumLevel : IConditionCallback
        {
            public float Evaluate(Condition condition, object conditionTarget, object self, ref List<StatusInstance> foundStatus, RuleContext context)
            {
                // Reads the premium level from the callbacks object registered with RulesManager.
                return RulesManager.Instance().callbacks.GetPremiumLevel();
            }
        }

        public class IsStandaloneVersion : IConditionCallback
        {
            public float Evaluate(Condition condition, object conditionTarget, object self, ref List<StatusInstance> foundStatus, RuleContext context)
            {
                return 0;
            }
        }

        public class IsPremiumVersion : IConditionCallback
        {
            public float Evaluate(Condition condition, object conditionTarget, object self, ref List<StatusInstance> foundStatus, RuleContext context)
            {
                return 0;
            }
        }
        
        public class IsControllerConnected : IConditionCallback
        {
            public float Evaluate(Condition condition, object conditionTarget, object self, ref List<StatusInstance> foundStatus, RuleContext context)
            {
                // Returns 0 when GamepadManager has no instance, so the check can run before input
                // is set up.
                if (GamepadManager.Instance != null && GamepadManager.Instance.isAnyGamepadConnected())
                {
                    return 1.0f;
                }

                return 0.0f;
            }
        }

        //used for missions. Generate a random value between 0 -> your CONDITION_VALUE divided by the object's value
        public class RandomFromObjectValue : IConditionCallback
        {
            public float Evaluate(Condition condition, object conditionTarget, object self, ref List<StatusInstance> foundStatus, RuleContext context)
            {
                // The direct cast throws for a target that is not a GameObject, unlike the as
                // casts used by the other conditions.
                Rules.Object rulesObject = RulesSystemCallbacks.GetObject((GameObject)conditionTarget);
                // Object values of zero or below return 0 before any division, so the random range
                // is never built from a zero or negative divisor.
                if (rulesObject.value > 0)
                {
                    // Produces a random value in the range [0, condition.value / rulesObject.value).
                    // For example, condition 10 with an object value of 4 gives a range of 0 to
                    // 2.5. The float.Parse call throws if the value is not numeric.
                    float multiplier = float.Parse(condition.value, CultureInfo.InvariantCulture) / rulesObject.value;

                    return RulesManager.random.Range(0.0f, multiplier);
                }
                return 0.0f;
            }
        }

        public class TutorialFlowComplete:IConditionCallback
        {
            public float Evaluate(Condition condition,object conditionTarget,object self,ref List<StatusInstance> foundStatus,RuleContext context)
            {
                // Only the active character named "ultraMarine" can fail this check, and only
                // while mission "1-002" is incomplete. Every other character passes.
                if(CarnageOnlineManager.Instance.Client.ActiveCharacterName == "ultraMarine" && !RulesManager.Instance().callbacks.IsMissionComplete(conditionTarget,"1-002"))
                {
                    // The debug skipTutorial flag lets that character pass anyway.
                    if(Singleton<GameManager>.Instance.m_debug.skipTutorial == true)
                    {
                        return 1.0f;
                    }
                    return 0.0f;
                }
                return 1.0f;
            }
        }

        public class AnimationVariableBool:IConditionCallback
        {
            public float Evaluate(Condition condition,object conditionTarget,object self,ref List<StatusInstance> foundStatus,RuleContext context)
            {
                GameObject targetGameObject=conditionTarget as GameObject;

                // Uses the first Animator on the target or its children and reads the bool
                // parameter named by the value. Unity logs a warning and returns false for a
                // parameter that does not exist.
                Animator gameObjectAnimator=targetGameObject.GetComponentInChildren<Animator>();

                if(gameObjectAnimator!=null)
                {
                    if(gameObjectAnimator.GetBool(condition.value))
                    {
                        return 1.0f;
                    }
                    else
                    {
                        return 0.0f;
                    }

                }
                return 0.0f;

            }
        }

        public class WeaponType:IConditionCallback
        {
            public float Evaluate(Condition condition,object conditionTarget,object self,ref List<StatusInstance> foundStatus,RuleContext context)
            {
                // The target here is a Wargear definition, not a GameObject. Any other target type
                // returns 0.
                Wargear wargear=conditionTarget as Wargear;

                if(wargear!=null)
                {
                    // Either a matching tag or an exact archetype match is enough for a result of
                    // 1.
                    if(wargear.tags.Contains(condition.value) || (wargear.archetype.Equals(condition.value)))
                    {
                        return 1.0f;
                    }
                }
                return 0.0f;
            }
        }

        public class CurrentMissionType:IConditionCallback
        {
            public float Evaluate(Condition condition,object conditionTarget,object self,ref List<StatusInstance> foundStatus,RuleContext context)
            {
                // Checks the current mission's tag list for the value.
                if (Singleton<GameManager>.Instance.SessionData.currentMission.tags.Contains(condition.value)) {
                    return 1.0f;
                }
                else {
                    return 0.0f;
                }
            }
        }

        public class NumBoost:IConditionCallback
        {
            public float Evaluate(Condition condition,object conditionTarget,object self,ref List<StatusInstance> foundStatus,RuleContext context)
            {
                // The boost is looked up by name to get both the id used in a level and the name
                // used by the online client.
                BoostDescription desc = RulesManager.Instance().GetByName<BoostDescription>(condition.value);

                // Inside a level the count comes from the LevelManager's playerBoosts table keyed
                // by boost id. Outside a level it comes from the active character's quantity on
                // the online client.
                if (Singleton<LevelManager>.Exists)
                {
                    online.common.ObfuscatedInt count = 0;
                    Singleton<LevelManager>.Instance.playerBoosts.TryGetValue(desc.id, out count);
                    return ((int)count);
                }
                else
                {
                    return CarnageOnlineManager.Instance.Client.GetActiveCharacterBoostQuantity(desc.name);
                }
			}
		}

		public class CarnageStateLevel : IConditionCallback
		{
			public float Evaluate(Condition condition, object conditionTarget, object self, ref List<StatusInstance> foundStatus, RuleContext context)
			{
				CombatData combatData = ComponentAccessor.GetAccessor(conditionTarget as GameObject).combatData;
				// Shifts the zero-based perf index up by one, so index 0 reports state level 1.
				return combatData.CurrentPerfIndex + 1;
			}
		}

		public class EliteRarity : IConditionCallback
		{
			public float Evaluate(Condition condition, object conditionTarget, object self, ref List<StatusInstance> foundStatus, RuleContext context)
			{
				GameObject go = conditionTarget as GameObject;
				ComponentAccessor ca = ComponentAccessor.GetAccessor(go);
				// A null accessor gives 0.
				if (ca != null)
				{
					return ca.combatData.eliteRarity;
				}				
				return 0;
			}
		}

        public class CurrentCampaignChallengeIndex : IConditionCallback
        {
            public float Evaluate(Condition condition,object conditionTarget,object self,ref List<StatusInstance> foundStatus,RuleContext context)
            {
                // Returns the index of the challenge currently selected in the session.
                return Singleton<GameManager>.Instance.SessionData.currentChallengeIndex;
            }
        }

        public class CurrentCampaignMissionDifficulty : IConditionCallback
        {
            public float Evaluate(Condition condition,object conditionTarget,object self,ref List<StatusInstance> foundStatus,RuleContext context)
            {
                // The column difficulty is the scene's level plus the current challenge's
                // missionLevelModifier. Example: a level 5 scene with modifier 2 gives column 7,
                // which the session then converts to a percent.
                Scene scene = RulesManager.Instance().GetByName<Scene>(Singleton<GameManager>.Instance.SessionData.sceneDefinitionName);
                Challenge challenge = Singleton<GameManager>.Instance.SessionData.currentMission.challengeList[Singleton<GameManager>.Instance.SessionData.currentChallengeIndex];
                int columnDifficulty = (scene.level + challenge.missionLevelModifier);
				return Singleton<GameManager>.Instance.SessionData.GetPercentDifficultyToContent(columnDifficulty);
            }
        }
        public class CurrentMissionDeathCount : IConditionCallback
        {
            public float Evaluate(Condition condition, object conditionTarget, object self, ref List<StatusInstance> foundStatus, RuleContext context)
            {
                // Returns the death count recorded in the current level results.
                return Singleton<GameManager>.Instance.SessionData.levelResultsData.deathCount;
            }
        }

		public class Currency : IConditionCallback
		{
			public float Evaluate(Condition condition, object conditionTarget, object self, ref List<StatusInstance> foundStatus, RuleContext context)
			{
				float returnValue = 0f;
				// Maps the display names to the Soft, Social and Hard currencies. The match is
				// case-sensitive, and any other value gives 0.
				switch (condition.value)
				{
					case "Silver":
						returnValue = (float)CarnageOnlineManager.Instance.Client.GetCurrencyCount(GameConst.Currency.Soft);
						break;
					case "BloodOre":
                        returnValue = (float)CarnageOnlineManager.Instance.Client.GetCurrencyCount(GameConst.Currency.Social);
						break;
					case "Gold":
                        returnValue = (float)CarnageOnlineManager.Instance.Client.GetCurrencyCount(GameConst.Currency.Hard);
						break;
				}
			
				return returnValue;
			}
		}
    }

    /// <summary>
    /// Holds the single instance. Init creates and registers it, and the Instance and RulesManager
    /// properties call Init before reading it.
    /// </summary>
    public static RulesSystemCallbacks _instance = null;

    public static int SortByMostHurt(object a, object b)
    {
        CombatData cdaga = ComponentAccessor.GetAccessor(a as GameObject).combatData;
        CombatData cdagb = ComponentAccessor.GetAccessor(b as GameObject).combatData;
        // Sorts in ascending order of health percent, so the most hurt come first. Equal values
        // return -1, which is not a consistent comparison.
        if ( cdaga.CurrentHealthPercent > cdagb.CurrentHealthPercent )
        {
            return 1;
        }
        return -1;
    }

    /// <summary>
    /// An IComparer over candidate objects, ordered by squared distance to target. Closest reuses
    /// one instance and sets target before each sort.
    /// </summary>
    public class SortByClosestToTarget : IComparer<object>
    {
        /// <summary>
        /// Must be set before Compare runs, because both candidates are measured against this
        /// object's position.
        /// </summary>
        public GameObject target;

        public SortByClosestToTarget()
        {
        }

        public int Compare(object x, object y)
        {
            GameObject g1 = x as GameObject;
            GameObject g2 = y as GameObject;
			// A farther candidate sorts later, so the nearest objects come first. Closest then
			// trims from the end, which removes the farthest ones.
			if((target.transform.position - g1.transform.position).sqrMagnitude> (target.transform.position - g2.transform.position).sqrMagnitude) return 1;
			return -1;
        }
    }

    /// <summary>
    /// Accepts both capitalized and lower-case boost names and maps them to the lower-case type
    /// names that DoesContainerHaveSpace switches on. Any other spelling misses the lookup.
    /// </summary>
    public static Dictionary<string, string> boostLookup = new Dictionary<string,string>()
    {
        { "Grenade", "grenade" },
        { "Rage", "rage" },
        { "HealthPack", "healthPack" },

        { "grenade", "grenade" },
        { "rage", "rage" },
        { "healthPack", "healthPack" },
    };

    /// <summary>
    /// Used as the source when SpawnObject or TriggerAffect receives a null source.
    /// </summary>
    GameObject dummySourceObj;
    const int FILTERED_OBJECTS_BUFFER = 20;

    GameObject GetDummySourceObj()
    {
        if (dummySourceObj == null )
        {
        }
        return dummySourceObj;
    }

    /// <summary>
    /// Only the first call creates the instance and registers it. Every later call just runs
    /// GetDummySourceObj.
    /// </summary>
    public static void Init()
    {
        if (_instance == null)
        {
            _instance = new RulesSystemCallbacks();
            // RulesManager.Init must run before the tables below are assigned, because they are
            // set on the instance that Init prepares.
            RulesManager.Init(_instance);
            RulesManager.Instance().RulesAffectCallbacks = new CallbackableTable<IAffectCallback>(RulesAffectCallbacks.Get());
            RulesManager.Instance().SearchCallbacks = new CallbackableTable<ISearchCallback>(SearchCallbacks.Get());
            RulesManager.Instance().ConditionCallbacks = new CallbackableTable<IConditionCallback>(ConditionCallbacks.Get());
            RulesManager.Instance().EaseFunctionCallbacks = new EaseLibrary();
            // The sound effect names and the sound alter names are both taken from the same
            // SoundAlterTypes list.
            RulesManager.Instance().SoundEffectCallbackNames = SoundAlterInstance.SoundAlterTypes.GetTypeNameList();
            RulesManager.Instance().SoundAlterCallbackNames = SoundAlterInstance.SoundAlterTypes.GetTypeNameList();
        }

        _instance.GetDummySourceObj();
    }

    /// <summary>
    /// Calling Init first means any access through this property sets up the rules engine if that
    /// has not happened yet.
    /// </summary>
    public static RulesSystemCallbacks Instance
    {
        get
        {
            Init();
            return _instance as RulesSystemCallbacks;
        }
    }

    public static RulesManager RulesManager
    {
        get
        {
            Init();
            // C#'s rule for a member named like its type lets RulesManager.Instance() bind to the
            // type's static method rather than re-entering this getter.
            return RulesManager.Instance();
        }
    }

    //return if a mission is complete by name. This is used currently to see if a campaign node is available.
    public bool IsMissionComplete(object target, string name)
    {
        bool bCompleted = false;

		object nodeObject = null;
		// The mission name is looked up in the session's missionNodes. A mission with no node
		// entry counts as not complete.
		if (Singleton<GameManager>.Instance.SessionData.missionNodes.TryGetValue(name, out nodeObject))
		{
			Rules.Node node = nodeObject as Node;
			if (node != null)
			{
			    // Progress is read for that node's id on the active character. A mission counts as
			    // complete only when its name is in that progress's mission list.
			    carnage.common.services.players.LevelProgress data = CarnageDTOExtensions.GetLevelProgressForID(CarnageOnlineManager.Instance.Client.PlayerClient.activeCharacter, node.id);

			    // data should not be null, but just in case an issue somewhere in the code fails during transition...
			    if (null != data && null != data.missions)
			    {
				    bCompleted = data.missions.Contains(name);
			    }
			}
		}
        return bCompleted;
    }

    public string GetDebugName(object target)
    {
		// The first test is a plain reference check. The go != null test uses Unity's overloaded
		// equality, so destroyed objects also return an empty string.
		if (target != null && target is GameObject)
        {
            GameObject go = (GameObject)target;
            if (go != null)
            {
				return UnityObjectNameCache.GetName(go);
            }
        }
        return string.Empty;
    }

    public object GetGameObjectByName(object source, string name)
    {
        return null;
    }

    //returns the relationship between two GameObjects
    public static RelationshipType GetRelationship(object source, object target)
    {
        // Unlike the Relationship condition, this handles null and identical objects itself. Nulls
        // log an error and count as ENEMY, and an object is always its own ALLY.
        GameObject g1 = source as GameObject;
        GameObject g2 = target as GameObject;
        if (g1 == null || g2 == null)
        {
            GARLETORDebug.LogError("<!> Source or target objects are null");
            return RelationshipType.ENEMY;
        }

        if (g1 == g2)
            return RelationshipType.ALLY;

        ComponentAccessor accessor1 = ComponentAccessor.GetAccessor(g1);
        ComponentAccessor accessor2 = ComponentAccessor.GetAccessor(g2);

        if (accessor1.combatData != null && accessor2.combatData != null)
        {
            uint faction1 = accessor1.combatData.Allegiance;
            uint faction2 = accessor2.combatData.Allegiance;

            // Allies share at least one allegiance bit. Example: masks 0b110 and 0b011 share bit
            // 1, so they are ALLY. Missing combat data on either side ends at ENEMY.
            if ((faction1 & faction2) != 0)
                return RelationshipType.ALLY;
        }

        return RelationshipType.ENEMY;
    }

    public void Log(string s)
    {
		if (Singleton<GameManager>.Instance.Debug.debugRulesLogging)
        {
        }
    }

    public void Error(string s)
    {
        // The message is wrapped in rich-text tags so it stands out in Unity's console.
        GARLETORDebug.LogError("<b><color=yellow>RULES ERROR: " + s + "</color></b>");
    }

    public static void OnboardingError(string s)
    {
        // Uses its own color to keep onboarding errors apart from rule errors. It is static so
        // IsObjectPlayerControlled can call it.
        GARLETORDebug.LogError("<b><color=#FF3399>ONBOARDING ERROR: " + s + "</color></b>");
    }

    public float GetPower(object target)
    {
        return 0f;
    }

    public float GetCurrentHealth(object target)
    {
        // Returns 0 for a non-GameObject target or one without combat data, so callers cannot tell
        // those cases from a target at zero health.
        CombatData data = null;
        if (target != null && target is GameObject)
        {
            data = ComponentAccessor.GetAccessor(target as GameObject).combatData;
        }
        return data != null ? data.m_healthPoints : 0f;
    }

    public float GetMaxHealth(object target)
    {
        // Returns 0 on the same conditions as GetCurrentHealth.
        CombatData data = null;
        if (target != null && target is GameObject)
        {
            data = ComponentAccessor.GetAccessor(target as GameObject).combatData;
        }
        return data != null ? data.m_maxHealthPoints : 0f;
    }

    public string GetObjectName(object target)
    {
        // Returns the cached name of the target as a GameObject.
        return UnityObjectNameCache.GetName(target as GameObject);
    }

	//default gameobject search by tag Ex: search: targettag="Projectile"
    public class SearchCallbacks
    {
        static Dictionary<string, List<object>> m_cachedTeamSearchData;
        static float m_lastTimeClearedTeamSearchCache;
        static float m_lastTimeClearedLaneDistanceSearchCache;

        public static ObjectList GetAllegianceObjects(string tagName)
        {
            // The caller owns the pooled list that is returned and must dispose it; every caller
            // in this file uses a using block.
            ObjectList objs = ObjectList.pool.Create();
            List<object> list = objs.list;

            // Unity's FindGameObjectsWithTag returns only active objects, so inactive team members
            // are never candidates.
            GameObject[] fromTag = GameObject.FindGameObjectsWithTag(tagName);
            if(fromTag != null)
                list.AddRange(fromTag);

            // Iterating backward keeps the indices that are still to be visited valid while dead
            // entries are removed. The order of the remaining items may change.
            for (int i = list.Count - 1; i >= 0; i--)
            {
                GameObject g = list[i] as GameObject;
                ComponentAccessor accessor = ComponentAccessor.GetAccessor(g);
                if ( !accessor.combatData.IsAlive )
                {
                    ListHelpers.SwapDelete(list, i);
                }
            }

            return objs;
        }

        public static Vector3 SearchGetDirection(Search search, object searchTarget)
        {
            // The normalized direction is scaled by the search's directionOffset, so the returned
            // vector has that length. Example: FRONT with offset 2 gives twice the forward vector.
            Vector3 direction = GetDirection(search.direction, searchTarget);
            direction *= search.directionOffset;
            return direction;
        }

        public static Vector3 GetDirection(Direction eDirection, object searchTarget)
        {
            Vector3 direction = Vector3.zero;
            GameObject targetObject = searchTarget as GameObject;
            CharacterManager manager = ComponentAccessor.GetAccessor(targetObject).characterManager;
            Vector3 position = manager == null ? targetObject.transform.position : manager.GetCenterPoint();

            // Only FRONT, BACK, ABOVE and BELOW set a direction. Any other value leaves the zero
            // vector, and Normalize keeps it at zero.
            switch (eDirection)
            {
                case Direction.FRONT:
                    direction += targetObject.transform.forward; break;
                case Direction.BACK:
                    direction += -targetObject.transform.forward; break;
                case Direction.ABOVE:
                    direction += targetObject.transform.up; break;
                case Direction.BELOW:
                    direction += -targetObject.transform.up; break;
            }

            direction.Normalize();
            return direction;
        }

        public static string GetTagSearchString(GameObject searchingObject, string Allegiance)
        {
            string strTag = string.Empty;
            // ALLY returns the searcher's own tag. ENEMY, ALL and the empty string all return the
            // opposite team, so ALL does not include the searcher's side.
            switch (Allegiance)
            {
                case "ALLY":
                    strTag = searchingObject.tag;
                    break;
                case "ENEMY":
                case "ALL":
                case "":
                    
                    // Example: a Team1 searcher asking for "ENEMY" gets "Team2". A searcher on
                    // neither team tag logs an error and gets an empty string.
                    if (searchingObject.tag == "Team1")
                    {
                        strTag = "Team2";
                    }
                    else if (searchingObject.tag == "Team2")
                    {
                        strTag = "Team1";
                    }
                    else
                    {
                        GARLETORDebug.LogError("Tried to do a TEAM search for a thing that wasn't on Team1 or Team2: " + searchingObject);
                    }
                    break;
                default:
                    GARLETORDebug.LogError("Tried to search for a TEAM with a value that isn't valid: " + Allegiance);
                    break;
            }

            return strTag;
        }

        static RaycastHit[] GetRaycastHitForSearch(Search search, GameObject searchingObject)
        {
            Vector3 direction = SearchGetDirection(search, searchingObject);
            CharacterManager manager = ComponentAccessor.GetAccessor(searchingObject).characterManager;
            Vector3 position = manager == null ? searchingObject.transform.position : manager.GetCenterPoint();
            // Starting at position - direction moves the origin back by the direction's length.
            // Unity rays do not report colliders that contain their origin.
            RaycastHit[] results = Physics.RaycastAll(position - direction, direction, search.length);
            return results;
        }

        /// <summary>
        /// Collects every active Team1 and Team2 object. Unlike GetAllegianceObjects it keeps dead
        /// ones. The caller must dispose the pooled result.
        /// </summary>
        public static ObjectList SearchGetDefaultList()
        {
            ObjectList objs = ObjectList.pool.Create();
            List<object> list = objs.list;

            GameObject[] team1 = GameObject.FindGameObjectsWithTag("Team1");
            if (team1 != null && team1.Length > 0)
                list.AddRange(team1);

            GameObject[] team2 = GameObject.FindGameObjectsWithTag("Team2");
            if (team2 != null && team2.Length > 0)
                list.AddRange(team2);

            return objs;
        }

        static ObjectList SphereSearch(Search search, Vector3 position, Vector3 direction, ObjectList objects)
        {
            ObjectList objs = ObjectList.pool.Create();
            List<object> list = objs.list;

            // These debug lines only show in the editor's Scene view and have no effect on the
            // result.
            Debug.DrawLine(position + direction * search.radius, position + direction * search.radius + direction * search.radius, Color.yellow);
            Debug.DrawLine(position + direction * search.radius, position + direction * search.radius - direction * search.radius, Color.yellow);

            // Candidates are measured from their CharacterManager center point, or from their
            // transform when they have none. Comparing squared values avoids square roots.
            // Example: radius 3 gives 9, so a center at offset (2, 2, 0), with squared distance 8,
            // is included.
            float radiusSquared = search.radius * search.radius;
            List<object> candidates = objects.list;
            for (int i = 0, iMax = candidates.Count; i < iMax; i++)
            {
                GameObject g = candidates[i] as GameObject;
                CharacterManager manager = ComponentAccessor.GetAccessor(g).characterManager;
                Vector3 center = manager == null ? g.transform.position : manager.GetCenterPoint();
                if ((center - position).sqrMagnitude <= radiusSquared)
                {
                    list.Add(g);
                }
            }

            return objs;
        }

        public class GameObjectTag : ISearchCallback
        {
            public void Evaluate(Search search, object searchTarget, ObjectList found, bool first)
            {
                // Looks up the GameObjects registered under the search value and copies them into
                // a pooled object list.
                List<GameObject> gameObjectResults = ObjectTag.GetObjectsForTag(search.value);

                using (var objListPool = ObjectList.pool.Create())
                {
                    List<object> genericObjList = objListPool.list;
                    foreach (GameObject go in gameObjectResults)
                    {
                        genericObjList.Add(go.gameObject);
                    }

                    // The first search in a chain replaces found with these objects. A later
                    // search keeps only the objects found already holds that are also in this set.
                    if (first)
                        ObjectList.SwapLists(found, objListPool);
                    else
                        found.Intersect(objListPool);
                }
            }
        }

        public class RayFirstEntityFromRightMuzzle : ISearchCallback
        {
            public void Evaluate(Search search, object searchTarget, ObjectList found, bool first)
            {
                GameObject searchingObject = searchTarget as GameObject;
                // The tag is resolved from the search value, so the value must be ALLY, ENEMY, ALL
                // or empty.
                string strTag = GetTagSearchString(searchingObject, search.value);
                if (first)
                {
                    //if this is the first search, populate it with all game objects
                    using (ObjectList objs = GetAllegianceObjects(strTag))
                    {
                        ObjectList.SwapLists(found, objs);
                    }
                }

                Vector3 direction = SearchGetDirection(search, searchingObject);
                // The ray is tilted by angleOffset degrees about the searcher's right axis. The
                // origin, though, is backed off along the untilted direction.
                Vector3 finalDirection = (Quaternion.AngleAxis(search.angleOffset, searchingObject.transform.right) * direction);

                CharacterManager manager = ComponentAccessor.GetAccessor(searchingObject).characterManager;
                GameObject noId = manager.FindBoneGameObject("RightMuzzle_joint");
                Vector3 sourcePosition = searchingObject.transform.position;
                // The ray starts at the searcher's x and z but at the height of its right muzzle
                // bone.
                sourcePosition.y = noId.transform.position.y;
                RaycastHit[] results = Physics.RaycastAll(sourcePosition - direction, finalDirection, search.length);
                using (ObjectList returnObjs = ObjectList.pool.Create())
                {
                    if (results.Length > 0)
                    {
                        // Unity's RaycastAll returns hits in no guaranteed order, so the nearest
                        // hit that is also a candidate has to be found by scanning.
                        RaycastHit closest = results[0];
                        foreach (RaycastHit result in results)
                        {
                            // The current pick is replaced when a candidate hit is nearer, or when
                            // the current pick is not a candidate at all, so a non-candidate first
                            // hit can be displaced.
                            if (result.distance < closest.distance || !found.list.Contains(closest.transform.gameObject))
                            {
                                if (found.list.Contains(result.transform.gameObject))
                                    closest = result;
                            }
                        }
                        // This final check keeps a non-candidate out of the result when no hit
                        // belonged to the candidate list.
                        if (found.list.Contains(closest.transform.gameObject))
                            returnObjs.list.Add(closest.transform.gameObject);
                    }
                    // found ends with at most one object, the nearest candidate on the ray.
                    ObjectList.SwapLists(found, returnObjs);
                }
            }
        }

        public class RayAllEntitiesFromRightMuzzle : ISearchCallback
        {
            public void Evaluate(Search search, object searchTarget, ObjectList found, bool first)
            {
                GameObject searchingObject = searchTarget as GameObject;
                if (first)
                {
                    string strTag = GetTagSearchString(searchingObject, search.value);
                    //if this is the first search, populate it with all game objects
                    using (ObjectList objs = GetAllegianceObjects(strTag))
                    {
                        ObjectList.SwapLists(found, objs);
                    }
                }

                // Unlike the first-entity search, this ray is not rotated by angleOffset.
                Vector3 direction = SearchGetDirection(search, searchingObject);

                CharacterManager manager = ComponentAccessor.GetAccessor(searchingObject).characterManager;
                GameObject noId = manager.FindBoneGameObject("RightMuzzle_joint");

                Vector3 sourcePosition = searchingObject.transform.position;
                sourcePosition.y = noId.transform.position.y;
                RaycastHit[] results = Physics.RaycastAll(sourcePosition - direction, direction, search.length);
                using (ObjectList returnObjs = ObjectList.pool.Create())
                {
                    if (results.Length > 0)
                    {
                        foreach (RaycastHit result in results)
                        {
                            // Every candidate the ray passes through is kept, except the searcher
                            // itself.
                            if (searchingObject != result.transform.gameObject && found.list.Contains(result.transform.gameObject))
                                returnObjs.list.Add(result.transform.gameObject);
                        }
                    }
                    ObjectList.SwapLists(found, returnObjs);
                }
            }
        }

        public class RayAllEntityTopMiddleBottom : ISearchCallback
        {
            public void Evaluate(Search search, object searchTarget, ObjectList found, bool first)
            {
                GameObject searchingObject = searchTarget as GameObject;

                using (ObjectList returnObjs = ObjectList.pool.Create())
                {
                    // A null searcher skips the casts, and the swap below then leaves found empty.
                    if (searchingObject != null)
                    {
                        string strTag = GetTagSearchString(searchingObject, search.value);
                        if (first)
                        {
                            //if this is the first search, populate it with all game objects
                            using (ObjectList objs = GetAllegianceObjects(strTag))
                            {
                                ObjectList.SwapLists(found, objs);
                            }
                        }

                        Vector3 direction = SearchGetDirection(search, searchingObject);

                        CharacterManager manager = ComponentAccessor.GetAccessor(searchingObject).characterManager;
                        // The three parallel rays start at the head bone, the center point and the
                        // feet. The searcher therefore needs a "Head_joint" bone.
                        Vector3 head = manager.FindBoneGameObject("Head_joint").transform.position;
                        Vector3 mid = manager.GetCenterPoint();
                        Vector3 foot = searchingObject.transform.position;

                        RaycastHit[] results = Physics.RaycastAll(head - direction, direction, search.length);
                        foreach (RaycastHit result in results)
                        {
                            // Each ray adds only candidates not already collected, so an object
                            // crossed by several rays appears once.
                            if (found.list.Contains(result.transform.gameObject) && !returnObjs.list.Contains(result.transform.gameObject))
                                returnObjs.list.Add(result.transform.gameObject);
                        }

                        results = Physics.RaycastAll(mid - direction, direction, search.length);
                        foreach (RaycastHit result in results)
                        {
                            if (found.list.Contains(result.transform.gameObject) && !returnObjs.list.Contains(result.transform.gameObject))
                                returnObjs.list.Add(result.transform.gameObject);
                        }

                        results = Physics.RaycastAll(foot - direction, direction, search.length);
                        foreach (RaycastHit result in results)
                        {
                            if (found.list.Contains(result.transform.gameObject) && !returnObjs.list.Contains(result.transform.gameObject))
                                returnObjs.list.Add(result.transform.gameObject);
                        }
                    }
                    ObjectList.SwapLists(found, returnObjs);
                }
            }
        }

        public class SphereRightMuzzleJoint : ISearchCallback
        {
            public void Evaluate(Search search, object searchTarget, ObjectList found, bool first)
            {
                if (first)
                {
                    // The first search starts from every Team1 and Team2 object, dead ones
                    // included, instead of an allegiance-filtered pool.
                    using (ObjectList objs = SearchGetDefaultList())
                    {
                        ObjectList.SwapLists(found, objs);
                    }
                }

                GameObject searchingObject = searchTarget as GameObject;
                Vector3 direction = SearchGetDirection(search, searchingObject);

                Vector3 sourcePosition;

                {
                    CharacterManager manager = ComponentAccessor.GetAccessor(searchingObject).characterManager;
                    GameObject noId = manager.FindBoneGameObject("RightMuzzle_joint");
                    // The sphere is centered on the right muzzle bone, so the searcher needs a
                    // CharacterManager with that bone.
                    sourcePosition = noId.transform.position;
                }

                using (ObjectList returnObjs = SphereSearch(search, sourcePosition, direction, found))
                {
                    found.Intersect(returnObjs);
                }
            }
        }

        public class AllegianceDistanceDirection : ISearchCallback
        {
            public void Evaluate(Search search, object searchTarget, ObjectList found, bool first)
            {
                // Range filtering is delegated to SearchManager, with search.length as the range,
                // search.value as the allegiance and search.direction as the side.
                using (var results = SearchManager.Instance.FindObjectsFilterRangeAllegianceDirection(searchTarget, search.length, search.value, search.direction))
                {
                    if (!first)
                    {
                        found.Intersect(results);
                    }
                    else
                    {
                        ObjectList.SwapLists(found, results);
                    }
                }
            }
        }

        public class ClosestNumAllegianceDistanceDirection : ISearchCallback
        {
            public void Evaluate(Search search, object searchTarget, ObjectList found, bool first)
            {
                // The number of objects to take comes from the searcher's rules mixin. A
                // GameObject without a RulesHandle makes GetRulesMixin throw.
                RulesMixin mixin = RulesManager.Instance().callbacks.GetRulesMixin(searchTarget);

                // The modifier is truncated to an int. Example: 2.7 asks for 2 objects.
                int searchMod = (int)mixin.GetModifier(ModifierType.SearchClosestAffected);

                using (var results = SearchManager.Instance.FindClosestNumObjectsFilterRangeAllegianceDirection(searchTarget, searchMod, search.length, search.value, search.direction))
                {
                    if (!first)
                    {
                        found.Intersect(results);
                    }
                    else
                    {
                        ObjectList.SwapLists(found, results);
                    }
                }
            }
        }

        public class ClosestAllegianceDirection : ISearchCallback
        {
            public void Evaluate(Search search, object searchTarget, ObjectList found, bool first)
            {
                object result = SearchManager.Instance.FindClosestObjectFilterAllegianceDirection(searchTarget, search.value, search.direction);
                // The single result is put into a pooled list so it can be intersected or swapped
                // like the other searches' results.
                using (var singleRes = ObjectList.pool.Create())
                {
                    singleRes.list.Add(result);
                    if (!first)
                    {
                        found.Intersect(singleRes);
                    }
                    else
                    {
                        ObjectList.SwapLists(found, singleRes);
                    }
                }
            }
        }

        public class Closest : ISearchCallback
        {
            /// <summary>
            /// One sorter per Closest instance is reused across calls, with its target overwritten
            /// on each evaluation.
            /// </summary>
            SortByClosestToTarget sorter = new SortByClosestToTarget();

            public void Evaluate(Search search, object searchTarget, ObjectList found, bool first)
            {
                sorter.target = searchTarget as GameObject;
                // Because of the comparer's order, the farthest objects end up at the end and are
                // the ones removed.
                found.list.Sort(sorter);

                // search.length is used as the number of objects to keep. Example: length 3 on
                // five candidates removes the two farthest.
                while (found.list.Count > search.length)
                {
                    found.list.RemoveAt(found.list.Count - 1);
                }
            }
        }

        public class MostHurt : ISearchCallback
        {
            static Comparison<object> dag;
            public void Evaluate(Search search, object searchTarget, ObjectList found, bool first)
            {
                found.list.Sort(SortByMostHurt);
                // After sorting the lowest health percents to the front, trimming from the end
                // keeps the search.length most hurt. Example: length 1 keeps the single lowest.
                while (found.list.Count > search.length)
                {
                    found.list.RemoveAt(found.list.Count - 1);
                }
            }
        }

        public class Team : ISearchCallback
        {
            public void Evaluate(Search search, object searchTarget, ObjectList found, bool first)
            {
                string strTag;

                GameObject searchingObject = searchTarget as GameObject;
                // The tag is resolved from the search value, so a value outside ALLY, ENEMY, ALL
                // and empty logs an error and gives an empty tag.
                strTag = GetTagSearchString(searchingObject, search.value);

                using (ObjectList objs = GetAllegianceObjects(strTag))
                {
                    if (first)
                    {
                        //if this is the first search, populate it with all game objects
                        ObjectList.SwapLists(found, objs);
                    }
                    else
                    {
                        found.Intersect(objs);
                    }
                }
            }
        }

        public class AllCharacters : ISearchCallback
        {
            public void Evaluate(Search search, object searchTarget, ObjectList found, bool first)
            {
                // Unlike Team, this includes dead characters from both teams, because nothing
                // filters by IsAlive.
                object[] team1 = GameObject.FindGameObjectsWithTag("Team1");
                object[] team2 = GameObject.FindGameObjectsWithTag("Team2");

                using (ObjectList objs = ObjectList.pool.Create())
                {
                    List<object> list = objs.list;
                    list.AddRange(team1);
                    list.AddRange(team2);

                    if (first)
                    {
                        //if this is the first search, populate it with all game objects
                        ObjectList.SwapLists(found, objs);
                    }
                    else
                    {
                        found.Intersect(objs);
                    }
                }
            }
        }

        public class MainPlayer : ISearchCallback
        {
            public void Evaluate(Search search, object searchTarget, ObjectList found, bool first)
            {
                if (Singleton<LevelManager>.Exists && Singleton<LevelManager>.Instance.MainPlayer != null)
                {
                    // The main player is appended without replacing or intersecting found, whether
                    // or not this is the first search.
                    found.list.Add(Singleton<LevelManager>.Instance.MainPlayer.go);
                }
            }
        }

        public static ISearchCallback[] callbacks =
        {
            new MainPlayer(),
            new Team(),
            new GameObjectTag(),
            new RayFirstEntityFromRightMuzzle(),
            new RayAllEntitiesFromRightMuzzle(),
            new RayAllEntityTopMiddleBottom(),
            new SphereRightMuzzleJoint(),
            new SearchCallbacks.AllegianceDistanceDirection(),
            new AllCharacters(),
            new ClosestAllegianceDirection(),
            new ClosestNumAllegianceDistanceDirection(),
            new MostHurt(),
            new Closest()
        };

        /// <summary>
        /// Builds a new list each call, with the common searches first and this class's searches
        /// after them.
        /// </summary>
        public static List<ISearchCallback> Get()
        {
            List<ISearchCallback> full = new List<ISearchCallback>(CommonSearchCallbacks.callbacks);
            full.AddRange(callbacks);
            return full;
        }
    }

    public int GetCurrentMissionLevel()
    {
        int currentLevel = 0;
        // Sources are tried in order: the running level, then campaign data, then the last level
        // results.
        if (Singleton<LevelManager>.Exists)
        {
            currentLevel = Singleton<LevelManager>.Instance.CurrentLevel;
        }
        else if (Singleton<CampaignManager>.Exists)
        {
            Mission mission = Singleton<CampaignManager>.Instance.LastSelectedMission.mission;
            Scene mscene = RulesManager.Instance().GetByName<Scene>(mission.content);
            // In the campaign branch the level comes from the session's current node, for the
            // first entry and the current challenge index.
            currentLevel = Singleton<GameManager>.Instance.SessionData.currentNode.GetMissionDifficultyLevel(0, Singleton<GameManager>.Instance.SessionData.currentChallengeIndex);
        }
        else
        {
            // The float missionLevel is truncated toward zero. Example: 3.9 gives 3.
            currentLevel = (int)Singleton<GameManager>.Instance.SessionData.levelResultsData.missionLevel;
        }
        return currentLevel;
    }
	
	public int GetCurrentGuildLevel()
	{
		return 0;
	}

    public int GetPremiumLevel()
    {
        return 0;
    }

    public int GetAverageWargearLevel(object target)
    {
        GameObject go = target as GameObject;
        if (go == null)
        {
            //This is only tested on unit characters so far
            //Probably shouldn't fail silently, because we
            //know it's about to break and it would be more obvious
            //to throw an exception than let execution continue
            throw new Exception("GetAverageWargearLevel received a target type that it didn't know what to do with");
        }

        // The tuning value wargearNumForAverageLevel is passed to the WargearManager found on the
        // target itself.
        WargearManager wm = go.GetComponent<WargearManager>();
        return wm.GetTopAverageLevel(GameTuningData.Get().wargearNumForAverageLevel);
    }

    public bool IsUnlocked(string targetName, object target)
    {
        // returns availability of unlockable item by name
        PlayerData pdata = Singleton<GameManager>.Instance.SavedData.PersistentPlayerData;

	    // An item is unlocked when the player owns a character of the type derived from the name,
	    // or when the name matches a claimed star reward.
	    if
	    (
	        null != Array.Find(CarnageOnlineManager.Instance.Client.PlayerClient.player.characters, x => x.characterType == CharacterTypeUtil.GetCharacterType(targetName))
            || HasReceivedStarReward(targetName))
	    {
		    return true;
	    }

        // Only names that resolve to a campaign Node reach CampaignManager. Anything else that
        // failed the checks above is locked.
        Node nodeTarget = RulesManager.Instance().GetByName<Node>(targetName, false);
        if(null != nodeTarget )
        {
            return Singleton<CampaignManager>.Instance.IsNodeAvailable(nodeTarget);
        }

        return false;
    }

	    public static bool HasReceivedStarReward(string reward)
	    {
            // A name that is no star reward, such as a node's, has not been received.
            StarReward rewardContent = RulesManager.Instance().GetByName<StarReward>(reward, true);
            // Requires an active character. A null claimed list counts as nothing claimed.
            List<int> rewards = CarnageOnlineManager.Instance.Client.PlayerClient.activeCharacter.starRewardsClaimed;
            if (rewards != null && rewardContent != null && rewards.Contains(rewardContent.id))
			{
				return true;
			}
		    return false;
	    }

    public static bool HasReceivedStarReward(int starRewardId)
    {
        // The id overload skips the name lookup and checks the claimed list directly.
        List<int> rewards = CarnageOnlineManager.Instance.Client.PlayerClient.activeCharacter.starRewardsClaimed;
        if (rewards != null && rewards.Contains(starRewardId))
        {
            return true;
        }
        return false;
    }


    public string GetDisplayNumber(float number)
    {
        string result = string.Empty;
        // Below 10 the value is cut to two decimals by the int cast, then its text is cut to four
        // characters. Example: 7.5 becomes 750, then 7.5, giving "7.5". Negative numbers also land
        // here.
        if (number < 10)
        {
            number *= 100;
            number = (int)number;
            number *= .01f;
            result = number.ToString();
            if (result.Length > 3)
            {
                result = result.Substring(0, 4);
            }
        }
        else if (number < 100000)
        {
            // From 10 up to 99999, whole units are shown with no suffix. Example: 12345.7 gives
            // "12345".
            result = ((int)number).ToString();
        }
        else if (number < 10000000)
        {
            number *= .001f;
            // From 100000 up to 10 million, thousands are shown with K. Example: 1234567 gives
            // "1234K", and 9999999 gives "9999K".
            result = ((int)number).ToString() + "K";
        }
        else if (number < 100000000000)
        {
            number *= .000001f;
            // Millions are used below 100 billion. Example: 250000000 gives "250M". Larger values
            // switch to B below.
            result = ((int)number).ToString() + "M";
        }
        else
        {
            number *= .000000001f;
            result = ((int)number).ToString() + "B";
        }
        return result;
    }


	public int GetLevel(object target)
	{
        // GameObjects report their combat level, level data objects report their stored level, and
        // anything else gives 0.
        if (target is GameObject)
        {
            CombatData data = ComponentAccessor.GetAccessor(target as GameObject).combatData;
            return data != null ? data.m_level : 0;
        }
        else if (target is SessionData.LevelDataObject)
        {
            return (target as SessionData.LevelDataObject).level;
        }

        return 0;
	}

    public bool DoesContainerHaveSpace(object target, string containerName)
    {
        string typename = null;
        // Names missing from boostLookup are logged as bad data and report no space.
        boostLookup.TryGetValue(containerName, out typename);
        if (typename == null)
        {
            Error("Loot containerHasSpace requirement has BAD DATA: " + containerName);
            return false;
        }

        int maxAmount = int.MaxValue;
        RulesMixin mixin = RulesManager.Instance().callbacks.GetRulesMixin(target);
        // The capacity for each container type comes from the target's rules mixin modifiers.
        switch (typename)
        {
            case "healthPack":
                maxAmount = (int)mixin.GetModifier(ModifierType.HealthPackContainer);
                break;
            case "rage":
                maxAmount = (int)mixin.GetModifier(ModifierType.RageContainer);
                break;
            case "grenade":
                maxAmount = (int)mixin.GetModifier(ModifierType.GrenadeContainer);
                break;
        }

        GameObject goTarget = target as GameObject;
        if (goTarget != null)
        {
            CombatData data = ComponentAccessor.GetAccessor(goTarget).combatData;
            // Space exists while the in-game count is below the cap. Example: a cap of 3 with 2
            // held gives true, and with 3 held gives false.
            if (data != null && maxAmount > BoostCombatHelpers.GetNumInGameBoosts(data, typename))
            {
                return true;
            }
        }

        return false;
    }

    public static List<string> temporarilyAquiredWargear = new List<string>();

    public int GetNumberAquired(object target, string name)
    {
        //Note: This is slow because it will search every every wargear and boosts streaming from the server.
        //But, it doesn't seem to matter at the moment because "give" is kind of a one-time thing (if we even need it).
		int acquiredCount = 0;

        //give gear from missions and store boxes
		Wargear wargear= RulesManager.Instance().GetByName<Wargear>(name.ToString(), false);

        // Only names that resolve to a Wargear definition are counted; any other name gives 0.
        if (wargear != null)
        {
			// Counts are summed across reward, store and supply-cache items matched by item name,
			// and owned items matched by transaction definition id.
			acquiredCount += CarnageOnlineManager.Instance.Client.GetActiveCharacterRewardItems().Where(x=>x.ItemName==name).Count();
			acquiredCount += CarnageOnlineManager.Instance.Client.GetActiveCharacterStoreItems().Where(x=>x.ItemName==name).Count();
			acquiredCount += CarnageOnlineManager.Instance.Client.GetActiveCharacterSupplyCacheItems().Where(x=>x.ItemName==name).Count();
            // daily rewards not parsed as store items. also need to filter by current streakday
            long wargearTxDefId = CarnTxUtil.GetWargearTxId(wargear.id);
            acquiredCount += CarnageOnlineManager.Instance.Client.GetActiveCharacterOwnedItems().Where(x => x.itemDef_id == wargearTxDefId).Count();

	        carnage.common.services.players.Character activeCharacter = CarnageOnlineManager.Instance.Client.PlayerClient.activeCharacter;
	        // Only daily reward slots from the current streak index onward are counted. Example:
	        // streak 2 of 7 checks slots 2 to 6, and a streak at or past the end counts none.
	        for (int i =activeCharacter.dailyRewardStreak, imax = activeCharacter.dailyRewardItems.Length; i < imax; ++i)
	        {
	            Reward r = activeCharacter.dailyRewardItems[i];
	            if (r.type == RewardType.WARGEAR && r.id == wargear.id)
	            {
		            ++acquiredCount;
	            }
	        }
		}
		
		return acquiredCount;
    }
	
    public Rules.Object GetObjectDefinition(object target)
    {
        if (target == null)
        {
        }

        // A codex entry, a GameObject with an ObjectDescription and an object name are each
        // resolved in turn. Any other target gives null.
        if (target is CodexMapEntry)
        {
            return (target as CodexMapEntry).codexObjectDefinition;
        }

		GameObject go = target as GameObject;
		if(go != null)
		{
        	ObjectDescription desc = go.GetComponent<ObjectDescription>();
			return desc.ObjectDefinitionReference;
		}

        string str = target as string;
		if(str != null)
		{
			return RulesManager.Instance().GetByName<Rules.Object>(str, true);
		}

        return null;
    }

    public void ReuseCommonNode(CommonSceneNode node)
    {
        //reuse objects that were disabled
        List<GameObject> prefabs = null;

		// Reactivates every prefab that MegaBossDestructible recorded for this node's GameObject.
		// Nodes with no entry are left alone.
		MegaBossDestructible.nodeLookup.TryGetValue(node.gameObject, out prefabs);
		if (prefabs != null)
		{
			for (int i = 0, iMax = prefabs.Count; i < iMax; ++i)
			{
				prefabs[i].SetActive(true);
			}
		}
    }

    public object GetInstanceController(object target)
    {
        GameObject instance = null;
        return instance;
    }

    public object FindChildWithName(object obj, string name)
    {
        return GameObjectHelpers.FindChildWithName(obj as GameObject, name);
    }

    public int GetTickCount()
    {
        // Unity's Time.time truncated to whole seconds since the game started. Example: 12.9
        // seconds gives 12.
        return (int)UnityEngine.Time.time;
    }

    public object SpawnObject(object source, object target, float value, RuleContext context, Rule rule, Rules.Object spawnObject)
    {
        GameObject gameObj = null;
        // The whole spawn runs inside a Benchmark scope labeled with the spawned object's name.
        using (Benchmark.Start(Rules.StringBuilderIntern.Intern(Rules.StringBuilderIntern.Get().Append("SpawnObject:").Append(spawnObject.gameObjectName))))
        {
            if (source == null)
            {
                source = dummySourceObj;
            }

            GameObject sourceObject = source as GameObject;
            ComponentAccessor accessor = ComponentAccessor.GetAccessor(sourceObject);

            // Target, context and rule are checked only after a null source has been replaced, and
            // each missing one throws.
            if (target == null)
            {
                throw new Exception("RulesSystemCallbacks.TriggerAffect Null target - error" + rule.name); //we really shouldn't get here.
            }
            if (context == null)
            {
                throw new Exception("RulesSystemCallbacks.TriggerAffect Null context - error" + rule.name); //crash
            }
            if (rule == null)
            {
                throw new Exception("RulesSystemCallbacks.TriggerAffect Null rule - error"); //crash
            }


            object dummyResult;
            GameObject spawnChildObject=null;
            Vector3 shotDirection=Vector3.right;
            Vector3 spawnPosition=sourceObject.transform.position;


            // Spawning starts at the named child bone when the definition names one and the bone
            // is found. Otherwise it starts at the source's position.
            if(!string.IsNullOrEmpty(spawnObject.spawnFromChildGameObject))
            {
                spawnChildObject=accessor.characterManager.FindBoneGameObject(spawnObject.spawnFromChildGameObject);

                if(spawnChildObject!=null)
                {
                    spawnPosition=spawnChildObject.transform.position;
                }
            }



            // Objects tagged "character" are spawned as characters with the source's allegiance.
            // Everything else is spawned as a plain world object with identity rotation.
            if (!spawnObject.tags.Contains("character"))
            {
				gameObj = WorldObjectHelpers.SpawnObject(sourceObject, spawnObject.gameObjectName, spawnObject, spawnPosition, Quaternion.identity);
            }
            else
            {
				// The rule value minus one is passed for both level arguments. Example: value 5
				// gives 4, and 0.5 truncates to 0 and gives -1.
				gameObj = WorldObjectHelpers.SpawnCharacter(sourceObject, spawnObject, sourceObject, accessor.combatData.Allegiance, (int)value-1, (int)value-1);
                // Recording the source as Creator lets IsCreatorDead and GetCreator trace the
                // spawn back to it.
                gameObj.GetComponent<ObjectDescription>().Creator = sourceObject;

            }

            // without a combat data target, aim the default way
            string aimMode = rule.valueStr;
            if (aimMode == "AimAtCombatDataTarget" && accessor.combatData.currentTargetPosition == Vector3.zero)
            {
                aimMode = null;
            }

            switch (aimMode)
            {
                case "AimAtTarget":
                    {
                        GameObject target_go = target as GameObject;
                        // The spawned object is turned to face the target's "CenterRoot_joint"
                        // bone, so the target needs a CharacterManager with that bone.
                        Transform targetCenterPoint = ComponentAccessor.GetAccessor(target_go).characterManager.FindBoneGameObject("CenterRoot_joint").transform;
                        gameObj.transform.LookAt(targetCenterPoint);
                        float angle = Vector3.Angle(gameObj.transform.position, targetCenterPoint.position);
                        break;
                    }
                case "AimAtCombatDataTarget":
                    {
                        float angle = 0;
                        // Vector3.Angle is unsigned, from 0 to 180, so the sign comes from the
                        // check below: aims below the source become negative.
                        angle += Vector3.Angle((accessor.combatData.currentTargetPosition  - spawnChildObject.transform.position).normalized, sourceObject.transform.forward);
                        if (accessor.combatData.currentTargetPosition .y < sourceObject.transform.position.y) { angle *= -1; }
                        angle += spawnObject.angleOffset;
                        // The rotation is about the source's negative right axis, so a positive
                        // angle tilts the shot up from forward. Example: a target 30 degrees below
                        // with a 5 degree offset gives -25.
                        Vector3 finalDirection = (Quaternion.AngleAxis(angle, -sourceObject.transform.right) * sourceObject.transform.forward);
                        gameObj.transform.LookAt(gameObj.transform.position + finalDirection);
                        // ShotAngle is pushed to the source's animation only for a nonzero angle,
                        // so a level shot leaves the animator unchanged.
                        if (angle != 0f)
                        {
                            AnimationController ac = sourceObject.GetComponent<AnimationController>();

                            if (ac != null)
                            {
                                ac.ForceInput("ShotAngle", angle);
                            }
                        }
                        break;
                    }
                default:
                    {

                        if((spawnChildObject!=null) && (UnityObjectNameCache.GetName(sourceObject).Equals("host")))
                        {
                            // "BACKWARDS" in valueStr fires along the source's back instead of its
                            // forward. This applies both to "host" with a spawn bone and to every
                            // other source.
                            if(!string.IsNullOrEmpty(rule.valueStr) && rule.valueStr.Equals("BACKWARDS"))
                            {
                                shotDirection=-sourceObject.transform.forward;
                            }
                            else
                            {
                                shotDirection=sourceObject.transform.forward;
                            }
                        }
                        else
                        {
                            spawnChildObject=null;
                            if(sourceObject!=null)
                            {
                                if(!string.IsNullOrEmpty(rule.valueStr) && rule.valueStr.Equals("BACKWARDS"))
                                {
                                    shotDirection=-sourceObject.transform.forward;
                                }
                                else
                                {
                                    shotDirection=sourceObject.transform.forward;
                                }

                            }
                        }


                        float angle = 0f;
                        
                        // The context's SHOT_ANGLE variable, when set, adds to the angle. Example:
                        // SHOT_ANGLE 10 with angleOffset 5 tilts the shot up by 15 degrees.
                        dummyResult = context.GetVariable("SHOT_ANGLE");
                        angle += dummyResult != null ? Convert.ToSingle(dummyResult) : 0f;
                        angle += spawnObject.angleOffset;
                        shotDirection = (Quaternion.AngleAxis(angle, -sourceObject.transform.right) * shotDirection);
                        gameObj.transform.LookAt(gameObj.transform.position + shotDirection);
                        if (angle != 0f)
                        {
                            AnimationController ac = sourceObject.GetComponent<AnimationController>();

                            if (ac != null)
                            {
                                ac.ForceInput("ShotAngle", angle);
                            }
                        }
                    }
                    break;
            }

            // Projectile setup runs after the LookAt calls, once the spawned object's rotation is
            // final.
            ProjectileMovement moveController = gameObj.GetComponent<ProjectileMovement>();
            if (moveController != null)
            {
                moveController.Initialize(spawnObject);
            }

            MovementController movement = gameObj.GetComponent<MovementController>();
            if (movement != null)
            {
                // One movement update runs straight away, on the frame the object is spawned.
                movement.Update();
            }
        }

        return gameObj;
    }

    public void TriggerAffect(object source, object target, float value, RuleContext context, Rule rule)
    {
        if(source==null)
		{
			source=dummySourceObj;
		}

		GameObject sourceObject=source as GameObject;
		GameObject targetObject=target as GameObject;

        if(target==null)
		{
			throw new Exception("RulesSystemCallbacks.TriggerAffect Null target - error"+rule.name);//we really shouldn't get here.
		}
		if(context==null)
		{
			throw new Exception("RulesSystemCallbacks.TriggerAffect Null context - error"+rule.name);//crash
		}
        if (rule == null)
        {
            throw new Exception("RulesSystemCallbacks.TriggerAffect Null rule - error");//crash
        }
		
		//ANIMATION
        if (rule.animationVars != null && rule.animationVars.Count > 0)
        {
			// Animation variables are queued on the target's controller, not the source's. Targets
			// with no AnimationController skip them.
			AnimationController ac = targetObject.GetComponent<AnimationController>();
			if(ac != null)
			{
                foreach (AnimationVar vars in rule.animationVars)
                {
                    if (Singleton<GameManager>.Instance.Debug.debugEventsOfCharacter != null && Singleton<GameManager>.Instance.Debug.debugEventsOfCharacter.Equals(UnityObjectNameCache.GetName(sourceObject)))
                    {
                    }
                    ac.QueueAnimatorInputs(vars);
                }
			}
		}
		// VFX
        for (int i = 0, iMax = rule.vfxtriggers.Count; i < iMax; ++i)
        {
            // Every VFX trigger on the rule is played with a zero offset vector and no status
            // instance.
            PlayVFX(rule.vfxtriggers[i], sourceObject, targetObject, Vector3.zero);
        }
		// SFX
        for (int i = 0, iMax = rule.sfxtriggers.Count; i < iMax; ++i)
        {
            SFXTrigger sfxTrigger = rule.sfxtriggers[i];
            PlaySFXOnRule(sfxTrigger, targetObject, source);	// AudioManager should just return if queue is full and this SFX isn't allowed to interrupt
        }

        //POPUPS
        {
            // Each popup runs inside its own Benchmark scope labeled with its type.
            foreach (PopupDesc p in rule.popups)
            {
                using (Benchmark.Start(Rules.StringBuilderIntern.Intern(Rules.StringBuilderIntern.Get().Append("Execute Popup : ").Append(p.popupType))))
                {
                    p.Execute();
                }
            }
        }
    }

    public void OnStartCall(int index, object contextData)
    {

    }

    public void OnEndCall(int index, bool triggeredByStatus)
    {

    }

    public RulesMixin GetRulesMixin(object target)
    {
        RulesMixin mixin = null;
        // A GameObject without a RulesHandle throws instead of returning null.
        if (target is GameObject && null != target)
        {
            GameObject go = target as GameObject;
            RulesHandle handle = go.GetComponent<RulesHandle>();
            if( null != handle)
            {
                mixin = handle.RulesMixin;
            }
            else
            {
                throw new Exception(UnityObjectNameCache.GetName(go) +" GetRulesMixin : object pointer has no RulesHandle component");
            }
        }

        if (target is OnboardingInstance)
        {
            mixin = (target as OnboardingInstance).rm;
        }

        if (target is SessionData.LevelDataObject)
        {
            // A level data object resolves to its player GameObject's mixin.
            mixin = (target as SessionData.LevelDataObject).playerGameObject.GetComponent<RulesHandle>().RulesMixin;
        }

        // Any string target, whatever it contains, resolves to the inventory player's mixin when
        // that player exists. Otherwise the result is null.
        if (target is string && Singleton<GameManager>.Instance.SessionData.InventoryPlayerObject != null)
        {
            mixin = Singleton<GameManager>.Instance.SessionData.InventoryPlayerObject.go.GetComponent<RulesHandle>().RulesMixin;
        }

        return mixin;
    }

    void OnStatusChange(StatusInstance si)
    {

    }

    public void OnStatusAdded(RulesMixin rm, StatusInstance si)
    {
        //what does this status affects
        //things that SHOULD BE ATTACHED TO ANY status go here
        GameObject go = si.target as GameObject;
        GameObject caster = si.caster as GameObject;

        // Effects tied to a body (VFX, animation, SFX and colliders) apply only when the status
        // target is a GameObject.
        if (go != null)
        {
            for (int i = 0, iMax = si.status.vfxtriggers.Count; i < iMax; ++i)
            {
                // The caster is passed as the VFX source, and the status instance is passed along
                // so VFXManager.StopVFX can later end these effects in OnStatusRemoved.
                PlayVFX(si.status.vfxtriggers[i], caster, go, Vector3.zero, si);
            }

            if (si.status.animationVars != null)
            {
                AnimationController ac = go.GetComponent<AnimationController>();
                if (ac != null)
                {
                    for (int i = 0, iMax = si.status.animationVars.Count; i < iMax; ++i)
                    {
                        ac.ProcessAnimationVar(si.status.animationVars[i]);
                    }
                }
            }

            for (int i = 0, iMax = si.status.sfxtriggers.Count; i < iMax; ++i)
            {
                SFXTrigger sourceSFXTrigger = si.status.sfxtriggers[i];
                PlaySFXOnStatus(sourceSFXTrigger, si, go);	// AudioManager should just return if queue is full and this SFX isn't allowed to interrupt
            }

            if (Singleton<LevelManager>.Exists)
            {
                // Each collider definition takes one collider from the level's pool and attaches
                // it to the target. OnStatusRemoved releases the same number.
                for (int i = 0, iMax = si.status.colliders.Count; i < iMax; ++i)
                {
                    RulesStatusCollider col = Singleton<LevelManager>.Instance.statusColliderPool.Get(si);
                    col.Attach(go, si.status.colliders[i]);
                }
            }
        }

        if (si.status.cameraPolicy != null)
        {
            if (Singleton<LevelManager>.Exists)
            {
                // Camera policies are added only inside a level, and the matching removal is
                // guarded the same way.
                Singleton<LevelManager>.Instance.GameplayCamera.AddGameplayEventCameraPolicy(si);
            }
        }

        if (si.status.musicTrigger != null)
        {
            AudioManager.Instance.AddMusicTrigger(si.status.musicTrigger);
        }

        if (si.status.sfxAlter != null)
        {
            // Applies a global sound alter while the status is active.
            AudioManager.Instance.ApplyGlobalSoundAlter(si.status.sfxAlter, si);
        }

        // Button statuses register as abilities when they have an ability trigger, and as
        // cooldowns otherwise. Removal unregisters them from the same one.
        if (!string.IsNullOrEmpty(si.status.buttonType))
        {
            if (!string.IsNullOrEmpty(si.status.abilityTrigger))
            {
                RulesAbility.RegisterStatus(si);
            }
            else
            {
                RulesCooldown.RegisterStatus(si);
            }
        }
    }

    public void OnStatusRemoved(RulesMixin rm, StatusInstance si)
    {
        //if we have an animation playing, we should remove it after the status expires
        GameObject go = si.target as GameObject;

        // Animation variables that OnStatusAdded processed are reverted one by one on the target's
        // controller.
        if ((go != null) && (si.status.animationVars != null))
        {
            foreach (AnimationVar vars in si.status.animationVars)
            {
                AnimationController ac = go.GetComponent<AnimationController>();
                if (ac != null)
                {
                    ac.RevertAnimationVar(vars);
                }
            }
        }

        if (si.status.cameraPolicy != null)
        {
            if (Singleton<LevelManager>.Exists)
            {
                Singleton<LevelManager>.Instance.GameplayCamera.RemoveGameplayEventCameraPolicy(si);
            }
        }

        // Music triggers marked persistWithoutStatus keep playing after the status ends.
        if ((si.status.musicTrigger != null) && !si.status.musicTrigger.persistWithoutStatus)
        {
            AudioManager.Instance.RemoveMusicTrigger(si.status.musicTrigger);
        }

        // Sounds and effects are ended by status instance, which matches the si passed when they
        // were queued in OnStatusAdded.
        if (si.status.sfxtriggers.Count > 0)
        {
            AudioManager.Instance.StatusExpired(si);
        }

        if (si.status.vfxtriggers.Count > 0)
        {
            VFXManager.Instance.StopVFX(si);
        }

        if (!string.IsNullOrEmpty(si.status.buttonType))
        {
            if (!string.IsNullOrEmpty(si.status.abilityTrigger))
            {
                RulesAbility.UnRegisterStatus(si);
            }
            else
            {
                RulesCooldown.UnRegisterStatus(si);
            }
        }
        if (Singleton<LevelManager>.Exists)
        {
            for (int i = 0, iMax = si.status.colliders.Count; i < iMax; ++i)
            {
                // Release is called once per collider definition, which balances the Get calls
                // made in OnStatusAdded.
                Singleton<LevelManager>.Instance.statusColliderPool.Release(si);
            }
        }
    }

    public void OnStatusUpdated(RulesMixin rm, StatusInstance si)
    {

    }

    public string GetLocalizedStringByLocID(string locID)
    {
        // Returns whatever LocManager gives for the id.
        string locString = LocManager.Instance.GetLocString(locID);

        return locString;
    }

    // The following methods are used for persistent status during session.
    public void OnStatusRestored(RulesMixin rm, StatusInstance si)
    {
        //what does this status affects
        GameObject go = si.target as GameObject;

        // A restored status gets its camera policy, music and sounds again. VFX, animation
        // variables, colliders and button registrations are not set up here.
        if (si.status.cameraPolicy != null)
        {
            Singleton<LevelManager>.Instance.GameplayCamera.AddGameplayEventCameraPolicy(si);
        }

        if (si.status.musicTrigger != null)
        {
            AudioManager.Instance.AddMusicTrigger(si.status.musicTrigger);
        }


        for (int i = 0, iMax = si.status.sfxtriggers.Count; i < iMax; ++i)
        {
            SFXTrigger sfxTrigger = si.status.sfxtriggers[i];
            // Restored sounds go through PlaySFXOnRule with the caster as source, so they are
            // queued without a status instance.
            PlaySFXOnRule(sfxTrigger, go, si.caster);	// AudioManager should just return if queue is full and this SFX isn't allowed to interrupt
        }

        OnStatusChange(si);
    }
    public static Rules.Object GetObject(GameObject gameObject)
    {


        // Reads the ObjectDescription on the GameObject itself.
        return gameObject.GetComponent<ObjectDescription>().ObjectDefinitionReference;
    }

    public object GetCreator(object target)
    {
        GameObject go = target as GameObject;
        ObjectDescription description = go.GetComponent<ObjectDescription>();
        if (description != null)
        {
            GameObject creator = description.Creator;
            // Unity's overloaded null check means a destroyed creator is also reported as null.
            if (creator == null)
            {
                return null;
            }
            return creator;
        }
        return null;

    }

    public void PlaySFXOnStatus(SFXTrigger sourceTrigger, StatusInstance si, GameObject affected)
    {
        // The trigger's conditions gate both its own sound and its whole subtree, so a failed
        // parent silences all its children.
        if (sourceTrigger.conditions.Evaluate("sfxtrigger", si.caster, si.target))
        {
            if (!string.IsNullOrEmpty(sourceTrigger.sfx))
            {
                // The status instance is passed with the queued sound, linking it to the status
                // that AudioManager.StatusExpired later receives.
                AudioManager.Instance.QueueSFX(sourceTrigger, affected.transform, si, sourceTrigger.sfxAlterList);
            }

			// Recurse
			for(int i = 0, iMax = sourceTrigger.sfxTriggerList.Count; i < iMax; ++i)
			{
				PlaySFXOnStatus(sourceTrigger.sfxTriggerList[i], si, affected);
			}
        }
    }

    public void PlaySFXOnRule(SFXTrigger sourceTrigger, GameObject affected, object source)
    {
        // Works like PlaySFXOnStatus, but evaluates conditions against the rule's source and
        // queues sounds with no status instance.
        if (sourceTrigger.conditions.Evaluate("sfxtrigger", source, affected))
        {
            if (!string.IsNullOrEmpty(sourceTrigger.sfx))
            {
                AudioManager.Instance.QueueSFX(sourceTrigger, affected.transform, null, sourceTrigger.sfxAlterList);
            }

			// Recurse
			for(int i = 0, iMax = sourceTrigger.sfxTriggerList.Count; i < iMax; ++i)
			{
				PlaySFXOnRule(sourceTrigger.sfxTriggerList[i], affected, source);
			}
        }
    }

    public static void PlayVFX(VFXTrigger sourceTrigger, GameObject source, GameObject affected, Vector3 vector, StatusInstance si = null)
    {
        // Child triggers are played only when this trigger's conditions pass, and they inherit the
        // same source, target, offset and status.
        if (sourceTrigger.conditions.Evaluate("vfxtrigger", source, affected))
        {
			if (!string.IsNullOrEmpty(sourceTrigger.vfx))
			{
                Transform tform = null;
                // A null affected object passes a null transform to VFXManager.
                if (affected != null)
                    tform = affected.transform;
                VFXManager.Instance.QueueVFX(sourceTrigger, tform, vector, si);
			}

			// Recurse
			for(int i = 0, iMax = sourceTrigger.vfxTriggerList.Count; i < iMax; ++i)
			{
				PlayVFX(sourceTrigger.vfxTriggerList[i], source, affected, vector, si);
			}
        }
    }

    public static string GetTimeBetween(double startTime, double endTime)
    {
        // The elapsed time is truncated to whole seconds. hours and seconds hold the larger and
        // smaller unit of the chosen pair.
        int elapsedTimeSeconds = (int)(endTime - startTime);

        int hours = 0;
        int seconds = 0;

        string hoursTag = "m";
        string secondsTag = "s";

        // One day, one hour, one minute and one second of elapsed time gives "1d 01h". The
        // remainder below one hour is dropped.
        if (elapsedTimeSeconds >= ActorConstants.SECONDS_PER_DAY)
        {
            hours = elapsedTimeSeconds / ActorConstants.SECONDS_PER_DAY;
            hoursTag = "d";
            seconds = (elapsedTimeSeconds - (hours * ActorConstants.SECONDS_PER_DAY)) / ActorConstants.SECONDS_PER_HOUR;
            secondsTag = "h";
        }
        else if (elapsedTimeSeconds >= ActorConstants.SECONDS_PER_HOUR)
        {
            hours = elapsedTimeSeconds / ActorConstants.SECONDS_PER_HOUR;
            hoursTag = "h";
            seconds = (elapsedTimeSeconds - (hours * ActorConstants.SECONDS_PER_HOUR)) / ActorConstants.SECONDS_PER_MINUTE;
            secondsTag = "m";
        }
        else if (elapsedTimeSeconds >= ActorConstants.SECONDS_PER_MINUTE)
        {
            hours = elapsedTimeSeconds / ActorConstants.SECONDS_PER_MINUTE;
            seconds = elapsedTimeSeconds - (hours * ActorConstants.SECONDS_PER_MINUTE);
        }
        else
        {
            // Under a minute the first part is 0, so 42 seconds gives "0m 42s".
            seconds = elapsedTimeSeconds;
        }

        return string.Format("{0}{1} {2:D2}{3}", hours, hoursTag, seconds, secondsTag);
    }

    public static bool IsObjectPlayerControlled(GameObject target)
    {
		if(target != null)
		{
        	// An object counts as player controlled only when its cached name is exactly "host".
        	if (UnityObjectNameCache.GetName(target).Equals("host"))
			{
				return true;
			}
			return false;
		}
		// A null target logs an onboarding error and returns false.
		OnboardingError("IsPlayerControlled cannot be called in OnBoarding events. THIS CONDITION WILL ALWAYS FAIL");
		return false;
    }
    
}
