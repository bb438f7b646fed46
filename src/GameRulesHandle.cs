/*
 * Forwards input and level events from the EntityController on the same GameObject to the rules
 * system as named events such as "tap_action" and "landing". Start subscribes each handler once;
 * without an EntityController on the same GameObject, nothing is wired.
 */
using System.Collections;
using Rules;
using UnityEngine;
using TalviNia;
using System;

public class GameRulesHandle : RulesHandle
{
    public void Start()
    {
        EntityController entityController = gameObject.GetComponent<EntityController>();
        if (entityController != null)
        {
            entityController.OnTapForAction += OnTapForAction;
            entityController.OnTapForActionLeft += OnTapForActionLeft;
            entityController.OnTapForActionRight += OnTapForActionRight;
            entityController.OnReleaseForAction += OnReleaseForAction;
            entityController.OnStartLevel += OnStartLevel;
            entityController.OnTapForStart += OnTapForStart;
            entityController.OnLanding += OnLand;
        }
    }

    public void OnTapForStart(Hashtable data)
    {
        FireEvent("tap_start", gameObject);
    }
    
    public void OnStartLevel(Hashtable data)
    {
        // Unlike the other handlers, this one goes straight to m_rulesMixin.OnEvent, passing this
        // GameObject twice and null.
        m_rulesMixin.OnEvent("level_start", gameObject, gameObject, null);
    }

    public void OnTapForAction(Hashtable data)
    {
        // Adds the debug one-button mode as a float argument named "oneButtonMode"; like every
        // handler here, it ignores the incoming data table.
        FireEventWithArg("tap_action", gameObject, gameObject, "oneButtonMode", Convert.ToSingle(Singleton<GameManager>.Instance.Debug.debugOneButtonMode));
    }

    public void OnTapForActionLeft(Hashtable data)
    {
        FireEvent("tap_action_left", gameObject);
    }

    public void OnTapForActionRight(Hashtable data)
    {
        FireEvent("tap_action_right", gameObject);
    }

    public void OnReleaseForAction(Hashtable data)
    {
        FireEvent("release_action", gameObject);
    }
    
    public void OnLand(Hashtable data)
    {
        FireEvent("landing", gameObject);
    }
}
