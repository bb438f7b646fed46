/*
 * Turns an entity's controller events into named rules events. On Start, if the object has an
 * EntityController, the Hashtable handlers are subscribed to its attack, collision, charge and
 * movement events. Each handler reads a target or shot angle from the event Hashtable, falls back
 * to this object as the target, and passes an event name with self and target to
 * RulesMixin.OnEvent or OnEventArg. Collision handling also weighs the target's liveness and
 * relationship to decide whether to raise impact events and call InvokePenetration. The handlers
 * that take two GameObjects are not subscribed here and are meant to be called directly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Rules;

// Add to game objects that need to handle general game rules
public class RulesGameEvents : GameRulesHandle
{
	public RulesGameEvents() : base()
	{
	}
	public void Start()
	{
		// Without an EntityController nothing is subscribed, so none of the Hashtable handlers
		// below run from controller events.
		EntityController rangedController = GetComponent<EntityController>();
		if(rangedController != null)
		{
		  rangedController.OnRangedAttack += OnRangedAttack;
		  rangedController.OnRangedSecondaryAttack += OnRangedSecondaryAttack;
		  rangedController.OnRangedSelectedAttack += OnRangedSelectedAttack;
		  rangedController.OnMeleeAttack += OnMeleeAttack;
		  rangedController.OnMeleeSecondaryAttack += OnMeleeSecondaryAttack;
		  rangedController.OnEnterCollision += OnEnterCollision;
		  rangedController.OnWeaponCharge += OnWeaponCharge;
		  rangedController.OnWeaponChargeClear += OnWeaponChargeClear;
		  rangedController.OnMoveUp += OnMoveUp;
          rangedController.OnHover += OnHover;
          rangedController.OnGrounded += OnGrounded;
          rangedController.OnFalling += OnFall;
        }
	}

	/*
	 * Game rule based events are here
	 */
	
	// When player performs the leveling up in game.  
	public void OnLevelUp(GameObject self, GameObject selected)
	{
		RulesMixin.OnEvent("level_up", self, selected);
	}
	
	public void OnRangedAttackTarget(GameObject self, GameObject selected, float shotAngle)
	{
		// The angle travels as the SHOT_ANGLE argument so rules can read it alongside the event.
		RulesMixin.OnEventArg("ranged_attack_target", self, selected, "SHOT_ANGLE", shotAngle);
	}
	
	/// <summary>
	/// These movement handlers ignore the Hashtable and report this object as both self and target.
	/// </summary>
	public void OnHover(System.Collections.Hashtable ht)
	{
		RulesMixin.OnEvent("hover", gameObject, gameObject);
	}
	
	// A hit ceiling event.
	public void OnHitCeiling(GameObject self, GameObject selected)
	{
		RulesMixin.OnEvent("hit_ceiling", self, selected);
	}
	
	// A falling event.
	public void OnFall(System.Collections.Hashtable ht)
	{
		RulesMixin.OnEvent("fall", gameObject, gameObject);
	}
	
	// Landed back on Ground.
	public void OnGrounded(System.Collections.Hashtable ht)
	{
		RulesMixin.OnEvent("grounded", gameObject, gameObject);
	}
	
	// Moving Forward Changed in value FROM ZERO
	public void OnMoveUp(System.Collections.Hashtable ht)
	{
		RulesMixin.OnEvent("move_up", gameObject, gameObject);
	}
	
	// Moving Forward Changed in value TO ZERO
	public void OnMoveDown(GameObject self, GameObject selected)
	{
		RulesMixin.OnEvent("move_down", self, selected);
	}
	
	// RulesEvent 'melee_secondary_attack'
	public void OnMeleeSecondaryAttack(System.Collections.Hashtable ht)
	{
		RulesMixin.OnEvent("melee_secondary_attack", gameObject, gameObject);
	}
	
	private void OnEnterCollision(Hashtable data)
	{
	    CollisionMessenger.CollisionMessageData collisionData = data[EntityEventData.ENTITY_DATA_COLLISION_MESSAGE] as CollisionMessenger.CollisionMessageData;
		
		bool objValid = true;
		// Both sides are looked up through ComponentAccessor; either combatData may be null, and
		// each case below branches on that.
		CombatData targetData = ComponentAccessor.GetAccessor(collisionData.collider).combatData;
        CombatData selfData = ComponentAccessor.GetAccessor(gameObject).combatData;
        
        // A collider with no combat data keeps objValid true, so it can still reach the Ground
        // layer check.
        if(targetData != null)
        {
            objValid = targetData.IsAlive;
        }
		
		if(selfData != null && objValid)
		{
			if(targetData != null)
			{
				Rules.RelationshipType relation = selfData.GetRelationship(targetData);
				// The relationship enum is compared by its string name against the object
				// definition's collisionRelationships list, and only listed relationships raise
				// impact.
				if ( selfData.objectDescription.ObjectDefinitionReference.collisionRelationships.Contains(relation.ToString()) )
				{
					RulesMixin.OnEvent("impact",gameObject,collisionData.collider);
					selfData.InvokePenetration();
					// A positive MultiHitPenetration modifier lets one collision hit repeatedly.
					if(selfData.rulesMixin.GetModifier(ModifierType.MultiHitPenetration) > 0)
					{
						// The condition is read again on each pass, so the loop ends only when the
						// target dies or m_penetration plus the ProjectilePenetration modifier
						// drops to -1 or below; for example, 2 plus 1 gives 3, which keeps
						// looping.
						while(targetData.IsAlive && (selfData.m_penetration + (int)selfData.rulesMixin.GetModifier(ModifierType.ProjectilePenetration)) > -1)
						{
							RulesMixin.OnEvent("impact",gameObject,collisionData.collider);
							selfData.InvokePenetration();
						}
					}
				}
				else if(!targetData.rulesMixin.HasStatusWithTag("live"))
				{
					selfData.InvokePenetration();
				}
			}
			else
			{
				// Colliders with no combat data only count when they are on the Ground layer.
				if (collisionData.collider.gameObject.layer == LayerMask.NameToLayer("Ground"))
				{
					RulesMixin.OnEvent("groundImpact", gameObject, gameObject);
					selfData.InvokePenetration();
				}
			}
		}
        
	}
	
	// melee attack
	public void OnMeleeAttack(Hashtable data)
	{
	    GameObject target = gameObject;
	    if(data != null)
        {
            object o = null;
            // A missing target key leaves the target as this object.
            GameObject oData = (GameObject)((o = data[EntityEventData.ENTITY_DATA_TARGET]) != null ? o : target);
            target = oData;
        }
		RulesMixin.OnEvent("melee_attack_request", gameObject, target);
	}
	
	// Ranged attack
	public void OnRangedAttack(Hashtable data)
	{
		object o = null;
		GameObject target = (GameObject) (data != null && (o = data[EntityEventData.ENTITY_DATA_TARGET]) != null ? o : null);
		
		float shotAngle = 0.0f;
		
		if (target != null)
		{
			// Get the vector towards the target
			Vector3 shotVector = target.transform.position - transform.position;
		
			// Significant Angle towards this vector
			shotAngle = Vector3.Angle(transform.forward, shotVector);
			// Vector3.Angle is unsigned (0 to 180), so the sign comes from the cross product's z.
			// With forward (1,0,0) and a target at (0,-1,0), the cross is (0,0,-1), which gives
			// -90.
			if (Vector3.Cross(transform.forward, shotVector).z < 0)
				shotAngle = -shotAngle;
		}
		else if (data != null)
		{
			object oAngle = null;
			// With no target, the angle comes from ENTITY_DATA_ANGLE and must be a boxed float;
			// when it is absent the angle is 0.
			shotAngle = (float) ((oAngle = data[EntityEventData.ENTITY_DATA_ANGLE]) != null ? oAngle : 0.0f);
		}
		
		if(target == null)
        {
            target = gameObject;
        }
		
		List<Rules.GameTuningData> tuningDatas = RulesManager.Instance().GetAllOfType<Rules.GameTuningData>();
	   	float forwardAngleCutOff = tuningDatas[0].rangedAttackData.forwardAttackCutOffDistance;
		float rearAngleCutOff = tuningDatas[0].rangedAttackData.rearAttackCutOffDistance;
        // When the "shootBackward" game mode tag is active, the computed target and angle are
        // dropped and back_attack_request targets this object.
        if (Singleton<GameModeManager>.Instance.ContainGameModeTag("shootBackward"))
		{
			RulesMixin.OnEvent("back_attack_request", gameObject, gameObject);
		}
		else
		{
        	RulesMixin.OnEventArg("ranged_attack_request", gameObject, target, "SHOT_ANGLE", shotAngle);
		}
	}
	
	// RulesEvent 'ranged_secondary_attack'
	void OnRangedSecondaryAttack(Hashtable data)
	{
		object o = null;
		GameObject target = (GameObject) (data != null && (o = data[EntityEventData.ENTITY_DATA_TARGET]) != null ? o : null);
		
		float shotAngle = 0.0f;
		
		if (target != null)
		{
			// Get the vector towards the target
			Vector3 shotVector = target.transform.position - transform.position;
		
			// Significant Angle towards this vector
			shotAngle = Vector3.Angle(transform.forward, shotVector);
			if (Vector3.Cross(transform.forward, shotVector).z < 0)
			{
				shotAngle = -shotAngle;
			}
		}
		else
		{
			object oData = data[EntityEventData.ENTITY_DATA_ANGLE];
			shotAngle = (float) ((oData = data[EntityEventData.ENTITY_DATA_ANGLE]) != null ? oData : 0.0f);
		}
		
		if(target == null)
        {
            target = gameObject;
        }
		
		// Unlike the primary attack, there is no game-mode check; the event goes out under the
		// same name as the handler's rule event.
		RulesMixin.OnEventArg("ranged_secondary_attack", gameObject, target, "SHOT_ANGLE", shotAngle);
	}
	
	void OnWeaponCharge(Hashtable data)
    {
        object o = null;
        GameObject target = (GameObject)(data != null && (o = data[EntityEventData.ENTITY_DATA_TARGET]) != null ? o : null);
        
        if(target == null)
        {
            target = gameObject;
        }
        
        bool RangeWeaponCharge = false;
        // The RangeWeaponCharge flag is optional; if it is absent or data is null, the charge is
        // treated as melee.
        if(data != null && data.ContainsKey("RangeWeaponCharge"))
        {
            RangeWeaponCharge = (bool)data["RangeWeaponCharge"];
        }
        
        if(RangeWeaponCharge)
        {
            RulesMixin.OnEvent("rangeWeaponCharge", gameObject, target);
        }
        else
        {
            RulesMixin.OnEvent("meleeWeaponCharge", gameObject, target);
        }
    }
    
    void OnWeaponChargeClear(Hashtable data)
    {
        object o = null;
        GameObject target = (GameObject)(data != null && (o = data[EntityEventData.ENTITY_DATA_TARGET]) != null ? o : null);
        
        if(target == null)
        {
            target = gameObject;
        }
        
        // The target defaults to this object, as in the charge handler, so rules always receive a
        // non-null target.
        RulesMixin.OnEvent("weapon_charge_clear", gameObject, target);
    }
	
	// Ranged attack (request from Selection system)
	
	void OnRangedSelectedAttack(Hashtable data)
	{
		object o = null;
		GameObject target = (GameObject) (data != null && (o = data[EntityEventData.ENTITY_DATA_TARGET]) != null ? o : null);
		
		// Get the vector towards the target
		Vector3 shotVector = target.transform.position - transform.position;
		
		// Significant Angle towards this vector
		float shotAngle = Vector3.Angle(transform.forward, shotVector);
		// The signed angle is computed the same way as in the ranged attack handlers.
		if (Vector3.Cross(transform.forward, shotVector).z < 0)
		{
			shotAngle = -shotAngle;
		}
		
		// This raises the same event as OnRangedAttackTarget, with this object as self.
		RulesMixin.OnEventArg("ranged_attack_target", gameObject, target, "SHOT_ANGLE", shotAngle);		
	}	
}
