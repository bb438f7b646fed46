/*
 * Base class for components that follow an entity's lifecycle. On Awake it finds the
 * EntityController and the object definition, subscribes the initialise, reuse and recycle
 * handlers, and disables itself until initialisation re-enables it.
 */
using System;
using System.Collections;
using UnityEngine;

public class EntityComponent : MonoBehaviour
{
    protected EntityController m_entityController;
    protected Rules.Object m_objectDefinition;

    private Rules.RulesMixin m_rulesMixin;

    public EntityController GetEntityController()
    {
        return m_entityController;
    }

    /// <summary>
    /// Fetched on first access and then kept for the component's lifetime.
    /// </summary>
    public Rules.RulesMixin rulesMixin
    {
        get
        {
            if (m_rulesMixin == null)
            {
                m_rulesMixin = RulesSystemCallbacks.Instance.GetRulesMixin(gameObject);
            }

            return m_rulesMixin;
        }
    }

    /// <summary>
    /// Objects without an EntityController skip all of this and stay enabled. A missing
    /// ObjectDescription logs an error and leaves the handlers unsubscribed.
    /// </summary>
    public virtual void Awake()
    {
        m_entityController = gameObject.GetComponent<EntityController>();
        if (m_entityController != null)
        {
            var desc = gameObject.GetComponent<ObjectDescription>();
            if (desc == null)
            {
                var erro = UnityObjectNameCache.GetName(gameObject) + " is missing an ObjectDescription component";
                GARLETORDebug.LogError("<b><color=red>PREFAB ERROR: " + erro + "</color></b>");
                return;
            }

            m_objectDefinition = desc.ObjectDefinitionReference;

            if (m_entityController == null)
            {
                GARLETORDebug.LogError("<!> [" + UnityObjectNameCache.GetName(gameObject) + "] - Is missing an EntityController");
            }

            m_entityController.OnInitialize += entityEvent_OnInitialize;
            m_entityController.OnReuse += entityEvent_OnReuse;
            m_entityController.OnRecycle += entityEvent_OnRecycle;

            this.enabled = false;
        }
    }

    protected virtual void entityEvent_OnInitialize(Hashtable data)
    {
        this.enabled = true;
    }

    protected virtual void entityEvent_OnReuse(Hashtable data)
    {
    }

    protected virtual void entityEvent_OnRecycle(Hashtable data)
    {
    }
}
