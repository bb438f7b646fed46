using System.Collections;
using UnityEngine;

/// <summary>
/// The events of one entity (a character, a projectile, a hazard): its components subscribe to
/// the ones they handle and raise the others, each with a table of data (EntityEventData keys) or
/// null. Every event starts with an empty handler, so raising one with no subscriber does
/// nothing.
/// </summary>
public class EntityController : MonoBehaviour
{
    public delegate void EntityEventHandler(Hashtable data);

    // Life cycle
    public EntityEventHandler OnInitialize = delegate { };
    public EntityEventHandler OnReuse = delegate { };
    public EntityEventHandler OnRecycle = delegate { };
    public EntityEventHandler OnPlayerSpawned = delegate { };
    public EntityEventHandler OnEquipmentLoad = delegate { };
    public EntityEventHandler OnStartLevel = delegate { };
    public EntityEventHandler OnChangeSceneNode = delegate { };

    // Combat and progress
    public EntityEventHandler OnDeath = delegate { };
    public EntityEventHandler OnHeal = delegate { };
    public EntityEventHandler OnLevelUp = delegate { };
    public EntityEventHandler OnExpEarned = delegate { };
    public EntityEventHandler OnMeleeAttack = delegate { };
    public EntityEventHandler OnMeleeSecondaryAttack = delegate { };
    public EntityEventHandler OnRangedAttack = delegate { };
    public EntityEventHandler OnRangedSecondaryAttack = delegate { };
    public EntityEventHandler OnRangedSelectedAttack = delegate { };
    public EntityEventHandler OnWeaponCharge = delegate { };
    public EntityEventHandler OnWeaponChargeClear = delegate { };

    // Collisions
    public EntityEventHandler OnEnterCollision = delegate { };
    public EntityEventHandler OnStayCollision = delegate { };
    public EntityEventHandler OnExitCollision = delegate { };

    // Movement
    public EntityEventHandler OnFalling = delegate { };
    public EntityEventHandler OnGrounded = delegate { };
    public EntityEventHandler OnLanding = delegate { };
    public EntityEventHandler OnHitCeiling = delegate { };
    public EntityEventHandler OnHover = delegate { };
    public EntityEventHandler OnMoveUp = delegate { };
    public EntityEventHandler OnMoveDown = delegate { };

    // Input
    public EntityEventHandler OnTapForStart = delegate { };
    public EntityEventHandler OnTapForAction = delegate { };
    public EntityEventHandler OnTapForActionLeft = delegate { };
    public EntityEventHandler OnTapForActionRight = delegate { };
    public EntityEventHandler OnReleaseForAction = delegate { };

    /// <summary>
    /// Raises one of this entity's events.
    /// </summary>
    public void OnEvent(EntityEventHandler entityEvent, Hashtable data)
    {
        if (entityEvent != null)
        {
            entityEvent(data);
        }
    }
}
