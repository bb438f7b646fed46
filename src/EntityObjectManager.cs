/*
 * Pools GameObjects built from one shared template, keyed by their Rules.Object definition. Reuse
 * hands out an idle pooled object or builds a new one, activates it, and lets its EntityController
 * and CombatData reset. Recycle only queues the object; LateUpdate later deactivates everything
 * queued, marks it idle in its pool and notifies its EntityController. The dictionary holds every
 * pooled entry, whether active or idle, while the active list holds only objects handed out and
 * not yet deactivated.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TalviNia;
using UnityEngine;

/// <summary>
/// This class is responsible for managing and pooling a group of shared entity objects.
/// </summary>
public class EntityObjectManager : Singleton<EntityObjectManager>
{
    // ----------------------------------------------------------------------------------------
    // Data structures
    // ----------------------------------------------------------------------------------------
    public class EntityInstance
    {
        /// <summary>
        /// Set to false while the object is handed out; Reuse picks only entries where this is
        /// true.
        /// </summary>
        public bool			available		= true;
        public float		cooldownTimer	= 0;
        public GameObject	worldObject		= null;
    }

    // ----------------------------------------------------------------------------------------
    // Member Fields
    // ----------------------------------------------------------------------------------------
    private const float COOLDOWN_TIME = 1f;    
    /// <summary>
    /// Holds every entry ever created for each definition, idle or in use. Entries leave only when
    /// Reset clears the whole dictionary, so a pool otherwise only grows.
    /// </summary>
    private Dictionary<Rules.Object, List<EntityInstance>> m_objectInstances    = new Dictionary<Rules.Object,List<EntityInstance>>();
    private List<GameObject> m_activeObjectInstances                            = new List<GameObject>();
    /// <summary>
    /// Filled by Recycle and drained by LateUpdate and Reset.
    /// </summary>
    private List<GameObject> m_removeList                                       = new List<GameObject>();

    // ----------------------------------------------------------------------------------------
    // Member Properties
    // ----------------------------------------------------------------------------------------
    public List<GameObject> ActiveObjectInstances { get { return m_activeObjectInstances; } }

    // ----------------------------------------------------------------------------------------
    // Initialization
    // ----------------------------------------------------------------------------------------
    public void Initialize()
    {
    }

    public void Update()
    {
    }

    private void DeactivateFromRemoveList()
    {
        for (int i = 0; i < m_removeList.Count; i++)
        {
            DeactivateEntity(m_removeList[i]);
        }

        m_removeList.Clear();
    }

    // ----------------------------------------------------------------------------------------
    // Reuse and recycling logic
    // ----------------------------------------------------------------------------------------
    public void Reset()
    {
        // Pending recycles are finished first, while the pool entries they belong to still exist
        // and can be marked idle.
        DeactivateFromRemoveList();

        // Only references are dropped; this method destroys no pooled GameObject.
        m_objectInstances.Clear();
        m_activeObjectInstances.Clear();
    }

    public void LateUpdate()
    {
        // Because this runs in LateUpdate, an object recycled during this frame stays active until
        // every Update has run.
        DeactivateFromRemoveList();
    }

    public GameObject Reuse(Rules.Object objectDefinition, Hashtable onReuseData = null)
    {
        EntityInstance entityInstance = null;
        // A new definition gets an empty list, and the lookup is skipped because nothing in it can
        // be idle yet.
        if (!m_objectInstances.ContainsKey(objectDefinition))
        {
            m_objectInstances.Add(objectDefinition, new List<EntityInstance>());
        }
        else
        {
            entityInstance = GetAvailableWorldObjectInstance(objectDefinition);
        }

        if (entityInstance == null)
        {
            entityInstance = CreateWorldObjectInstance(objectDefinition);
        }

        // The entry is marked as taken before the object is activated, so it cannot be handed out
        // a second time until it is recycled.
        entityInstance.available = false;
        entityInstance.cooldownTimer = COOLDOWN_TIME;
        entityInstance.worldObject.SetActive(true);
        m_activeObjectInstances.Add(entityInstance.worldObject);

        ComponentAccessor myAccessor = ComponentAccessor.GetAccessor(entityInstance.worldObject);
        EntityController myEntityController = myAccessor.go.GetComponent<EntityController>();

        if (myEntityController != null)
        {
            // OnReuse receives onReuseData, which may be null, before CombatData respawns.
            myEntityController.OnReuse(onReuseData);
        }

        CombatData myCombatData = myAccessor.combatData;
        if (myCombatData != null)
        {
            myCombatData.Respawn();
        }

        return entityInstance.worldObject;
    }

    public void Recycle(GameObject instance)
    {
        // Deactivation is deferred: the object stays active and in the active list until the next
        // LateUpdate or Reset.
        m_removeList.Add(instance);
    }

    private void DeactivateEntity(GameObject instance)
    {
        if (instance == null) return; // ignore nulls!

        int instanceIndex = m_activeObjectInstances.FindIndex(
            (GameObject go) => { return go == instance; }
            );
        if (instanceIndex >= 0)
        {
            m_activeObjectInstances.RemoveAt(instanceIndex);
        }

        ObjectDescription objDesc = instance.GetComponent<ObjectDescription>();
        // Without an ObjectDescription the object cannot be matched to a pool, so it is destroyed
        // instead of pooled.
        if (objDesc == null)
        {
            GARLETORDebug.LogError("<!> Cannot recycle an object that has no object description");
            GameObject.Destroy(instance);
            return;
        }

        EntityInstance recycledInstance = GetWorldObjectInstance(objDesc.ObjectDefinitionReference, instance);
        // If no pool entry holds this object, for example after Reset has cleared the dictionary,
        // the object is left active.
        if (recycledInstance != null)
        {
            recycledInstance.available = true;
            recycledInstance.worldObject.SetActive(false);
            EntityController entityController = recycledInstance.worldObject.GetComponent<EntityController>();
            if (entityController != null)
            {
                entityController.OnRecycle(null);
            }
        }
    }

    // ----------------------------------------------------------------------------------------
    // Helper function
    // ----------------------------------------------------------------------------------------
    private EntityInstance CreateWorldObjectInstance(Rules.Object objectDefinition)
    {
        EntityInstance newInstance = null;

        // Create the instance if the dictionary if it doesn't exist
        if (!m_objectInstances.ContainsKey(objectDefinition))
        {
            m_objectInstances.Add(objectDefinition, new List<EntityInstance>());
        }

        // Every definition shares the same "ObjectTemplate" asset. Only the name and the
        // ObjectDescription reference set below tell instances apart, and that reference is what
        // DeactivateEntity later uses to find the right pool.
        GameObject template = Singleton<AssetManager>.Instance.GetAsset("ObjectTemplate", string.Empty) as GameObject;
        GameObject objGO = GameObject.Instantiate(template, Vector3.zero, Quaternion.identity) as GameObject;
        objGO.name = objectDefinition.name;

        ObjectDescription objDesc = objGO.GetComponent<ObjectDescription>();
        objDesc.ObjectDefinitionReference = objectDefinition;

        // Building a new instance
        newInstance = new EntityInstance();
        newInstance.available = true;
        newInstance.worldObject = objGO;

        // Store it in the list of instances
        m_objectInstances[objectDefinition].Add(newInstance);

        return newInstance;
    }
    
    private EntityInstance GetAvailableWorldObjectInstance(Rules.Object objectDefinition)
    {
        EntityInstance availableObject = null;

        if (m_objectInstances.ContainsKey(objectDefinition))
        {
            List<EntityInstance> instanceList = m_objectInstances[objectDefinition];
            foreach (EntityInstance instance in instanceList)
            {
                // Entries whose object has been destroyed compare equal to null in Unity, so they
                // are skipped but stay in the list; the first idle match wins.
                if (instance.available && instance.worldObject != null)
                {
                    availableObject = instance;
                    break;
                }
            }
        }
        return availableObject;
    }

    private EntityInstance GetWorldObjectInstance(Rules.Object objectDefinition, GameObject instance)
    {
        EntityInstance found = null;

        if (m_objectInstances.ContainsKey(objectDefinition))
        {
            List<EntityInstance> instanceList = m_objectInstances[objectDefinition];
            foreach (EntityInstance eInstance in instanceList)
            {
                // Matched by GameObject reference, scanning only the list for this one definition.
                if (eInstance.worldObject == instance)
                {
                    found = eInstance;
                    break;
                }
            }
        }
        return found;
    }
}
