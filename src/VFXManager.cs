using System.Collections.Generic;
using Rules;
using UnityEngine;
using TalviNia;



/// <summary>
/// Pools VFXHandle instances per vfx key. All handles sit under one container that survives the
/// next scene load and is destroyed on unload.
/// </summary>
public class VFXManager : Singleton<VFXManager>, TransitionListener {

  /// <summary>
  /// The prefix sub directory that all VFX assets are stored under. 
  /// </summary>
  public const string VFX_RESOURCE_PATH = "VFX/";

  bool m_enableLogging = false;

  GameObject m_vfxContainer = null;
  /// <summary>
  /// Created lazily, so after unload destroys the container, the next access builds a fresh one.
  /// </summary>
  private GameObject vfxContainer
  {
    get
    {
      if (m_vfxContainer == null)
        m_vfxContainer = new GameObject("VFXContainer");
      return m_vfxContainer;
    }
  }

  /// <summary>
  /// Keyed by VFXTrigger.vfx. List order is reuse order, because a reused handle is moved to the
  /// end.
  /// </summary>
  public Dictionary<string, List<VFXHandle>> m_vfxTable = new Dictionary<string, List<VFXHandle>>();
  /// <summary>
  /// Lets StopVFX(status) soft-stop every handle played for a status. Entries leave only through
  /// StopVFX or unload.
  /// </summary>
  Dictionary<StatusInstance, List<VFXHandle>> m_vfxByStatuses = new Dictionary<StatusInstance, List<VFXHandle>>();

  List<VFXQueueEntry> m_vfxQueue = new List<VFXQueueEntry>();
  /// <summary>
  /// int.MaxValue means Update drains the whole queue every frame.
  /// </summary>
  int m_numNewVFXPerFrame = int.MaxValue;

  public VFXManager() {
  }

  public void Initialize() {
    // Without registration, scene transitions never build or clear the caches.
    Singleton<TransitionManager>.Instance.Register(this);
  }

  List<VFXTrigger> levelVFXTriggers = new List<VFXTrigger>();

  /// <summary>
  /// Insert something to be played into the queue
  /// </summary>
  public void QueueVFX(VFXTrigger vfxTrigger, Transform target, Vector3 WorldSpaceCoord, StatusInstance status = null) {
    using (Benchmark.Start("VFXManager:QueueVFX")) {
      var vfxEntry = VFXQueueEntry.pool.Create();
      if (vfxEntry != null) {
        vfxEntry._vfxTrigger = vfxTrigger;
        vfxEntry._target = target;
        vfxEntry._status = status;
        vfxEntry._WorldSpaceCoord = WorldSpaceCoord;
        m_vfxQueue.Add(vfxEntry);
      }
    }
  }
  
  /// <summary>
  /// Returns null when quality is off, when the trigger or its key is missing, when the status is
  /// removed, when no handle is found, or when the first child is culled for quality. Gore needs
  /// high quality.
  /// </summary>
  public VFXHandle PlayVFX(VFXTrigger vfxTrigger, Transform target, Vector3 WorldSpaceCoord, StatusInstance status = null) {
    using (Benchmark.Start("VFXManager:PlayVFX")) {
      if (DeviceQualityManager.Exists && DeviceQualityManager.Instance.VFXQualityLevel() == DeviceStats.VFXQuality.off) {
        return null;
      }
      if (vfxTrigger == null || string.IsNullOrEmpty(vfxTrigger.vfx)) {
        return null;
      }
      if (status != null && status.isRemoved) {
        return null;
      }
      Log("PLAYVFX : " + vfxTrigger.vfx);
      // This may be a handle that is still playing (the longest-running one), which is then
      // restarted for this request.
      var result = GetBestAvailableVFXHandle(vfxTrigger);
      if (result != null) {
        var vfxQuality = DeviceQualityManager.Instance.VFXQualityLevel();
        // we could have multiple VFX instances, but I'm only checking the first one as that is true in this codebase
        if (vfxQuality < DeviceStats.VFXQuality.ultra && result.transform.childCount > 0 ) {
          var child = result.transform.GetChild(0);
          if (child != null) {
            if (child.CompareTag("VFXHigh") && vfxQuality < DeviceStats.VFXQuality.high ||
              child.CompareTag("VFXUltra") && vfxQuality < DeviceStats.VFXQuality.ultra ||
              child.CompareTag("Gore") && vfxQuality < DeviceStats.VFXQuality.high) {
              return null;
            }
          }
        }
        // Position is the trigger's bone if it resolves, else the target, else WorldSpaceCoord
        // when there is no target.
        Vector3 position;
        Transform skelBone = target;
        if (skelBone != null) {
          position = target.transform.position;
          // lookup bone position if we have a valid bone so we can parent to the correct bone position
          if (vfxTrigger.bone != null) {
            GameObject boneObject = vfxTrigger.bone.Execute(target.gameObject);
            if (boneObject != null) {
              position = boneObject.transform.position;
              skelBone = boneObject.transform;
            }
          }
        } else {
          position = WorldSpaceCoord;
        }
        result.transform.position = position;
        result.m_delay = vfxTrigger.delay;
        // Attached effects take the Animator's local scale, so a model at scale 2 gets an effect
        // at scale 2.
        if (skelBone != null) {
          //grab the scale off the character model to apply to the VFX
          Animator modelAnimator = target.transform.GetComponentInChildren<Animator>();
          if (modelAnimator != null) {
            result.transform.localScale = modelAnimator.transform.localScale;
          }
          if (vfxTrigger.useLastCollisionOrientation) {
            CommonMovementController cmc = target.gameObject.GetComponent<CommonMovementController>();
            if (cmc != null) {
              // Turns the effect's up axis onto the last collision normal.
              result.transform.localRotation = Quaternion.FromToRotation(Vector3.up, cmc.m_lastCollisionNormal);
            }
          }
          // Follows only when trigger.parent is set; otherwise it is placed once and left there.
          result.FollowTargetComponent.Target = vfxTrigger.parent ? skelBone : null;
          result.FollowTargetComponent.OverridePitch = vfxTrigger.overridePitch;
          result.FollowTargetComponent.OverrideYaw = vfxTrigger.overrideYaw;
          if (vfxTrigger.parentOverrideRotation) {
            result.FollowTargetComponent.RotationTarget = target;
          }

          result.FollowTargetComponent.SyncToTarget();
        } else {
          result.FollowTargetComponent.Target = null;
        } 
        // Copied before SetOccupied because SetEmit reads m_forceStop and m_resetOnStart.
        result.m_forceStop = vfxTrigger.forceStop;
        result.m_resetOnStart = vfxTrigger.resetOnStart;
        result.m_playType = vfxTrigger.playType;
        result.SetOccupied();
        // A reused handle no longer belongs to the status it was played for before.
        foreach (var statusHandles in m_vfxByStatuses.Values) {
          statusHandles.Remove(result);
        }
        if (status != null) {
          if (!m_vfxByStatuses.ContainsKey(status)) {
            m_vfxByStatuses.Add(status, new List<VFXHandle>());
          }
          m_vfxByStatuses[status].Add(result);
        }
        return result;
      }
      return null;
    }
  }

  public void StopVFX(VFXHandle handle) {
    handle.MarkForRemoval();
  }

  public void StopVFX(StatusInstance statusInstance) {
    using (Benchmark.Start("VFXManager:StopVFX")) {
      if (m_vfxByStatuses.ContainsKey(statusInstance)) {
        List<VFXHandle> handles = m_vfxByStatuses[statusInstance];
        foreach (var handle in handles) {
          // Soft stop, so particles already emitted finish. An unknown status does nothing.
          StopVFX(handle);
        }

        // nothing is using us anymore. Remove us from the list
        m_vfxByStatuses.Remove(statusInstance);
      }
    }
  }

  /// <summary>
  /// Pre-fills the pool for the key up to maxInstanceCount, with a minimum of 1. Existing handles
  /// count toward it, so repeat calls add nothing. Stops early if an instance can't be created.
  /// </summary>
  public void BuildVFXCache(VFXTrigger vfxTrigger) {
    string vfxKey = vfxTrigger.vfx;
    if (!string.IsNullOrEmpty(vfxKey)) {
      // create new list if we don't have one already
      if (!m_vfxTable.ContainsKey(vfxKey)) {
        Log($"Create new vfxEntry : {vfxTrigger.vfx}");
        m_vfxTable.Add(vfxKey, new List<VFXHandle>());
      }
      // PlayVFX compares the raw value, so a trigger with 0 never grows past what is built here.
      int maxInstanceCount = vfxTrigger.maxInstanceCount;
      if (maxInstanceCount <= 0) {
        maxInstanceCount = 1;
      }

      // Pre cache the Asset so we don't do it multiple times.
      UnityEngine.Object vfxAsset = Singleton<AssetManager>.Instance.GetAsset(vfxKey, VFX_RESOURCE_PATH);
      // The asset is loaded once, before the loop.
      while (m_vfxTable[vfxKey].Count < maxInstanceCount) {
        var vfxHandle = CreateVFXInstance(vfxAsset);

        if (vfxHandle != null) {
          vfxHandle.FollowTargetComponent.IgnoreRotation = vfxTrigger.ignoreRotation;
          m_vfxTable[vfxKey].Add(vfxHandle);
        }
        else {
          break;
        }
      }
    }
  }

  /// <summary>
  /// Forgets handles without destroying them; the objects go with the container. Level triggers
  /// must be gathered again before the next gameplay load.
  /// </summary>
  public void ClearVFXCache() {
    m_vfxTable.Clear();
    levelVFXTriggers.Clear();
  }

  /// <summary>
  /// Order: first available handle (reset and moved to the end), then a new one if under
  /// maxInstanceCount, then takeover of the busy handle with the largest LifeTimer. Null when the
  /// key is empty, or when the list is empty and nothing can be created.
  /// </summary>
  public VFXHandle GetBestAvailableVFXHandle(VFXTrigger vfxTrigger) {
    using (Benchmark.Start("VFXManager:GetBestAvailableVFXHandle")) {
      string vfxKey = vfxTrigger.vfx;

      VFXHandle result = null;
      if (!string.IsNullOrEmpty(vfxKey)) {
        // create new list if we don't have one already
        if (!m_vfxTable.ContainsKey(vfxKey)) {
          Log($"Create new vfxEntry : {vfxTrigger.vfx}");
          m_vfxTable.Add(vfxKey, new List<VFXHandle>());
        }

        //look for an available VFX node first
        var handles = m_vfxTable[vfxKey];
        VFXHandle longestRunningHandle = null;
        foreach (var vfxHandle in handles) {
          if (vfxHandle != null && vfxHandle.Available) {
            result = vfxHandle;
            result.Reset();
            break;
          } else if (longestRunningHandle == null || vfxHandle.LifeTimer > longestRunningHandle.LifeTimer) {
            longestRunningHandle = vfxHandle;
          }
        }

        if (result != null) {
          // Move this node to the back (so we're not creating a bunch of the same node type and then trying to reuse to it)
          m_vfxTable[vfxKey].Remove(result);
          m_vfxTable[vfxKey].Add(result);
        }

        // handle being null means we dont have any available VFX, so try to create a new one if we have tte capacity
        if (result == null && handles.Count < vfxTrigger.maxInstanceCount) {
          var vfxAsset = Singleton<AssetManager>.Instance.GetAsset(vfxKey, VFX_RESOURCE_PATH);
          if (vfxAsset != null) {
            result = CreateVFXInstance(vfxAsset);
            result.FollowTargetComponent.IgnoreRotation = vfxTrigger.ignoreRotation;

            if (result != null) {
              m_vfxTable[vfxKey].Add(result);
            }
          }
        }

        // If we still don't have a valid VFX (ie. we are capped toa a specific number), we should trigger a collapisble one if there is one available
        if (result == null && longestRunningHandle != null) {
          result = longestRunningHandle;
        }
      }
      return result;
    }
  }

  /// <summary>
  /// Each handle is an empty parent named after the instance, with the prefab instance as its only
  /// child at the local origin. Initialize's Reset leaves it inactive. Returns null only for a null
  /// prefab.
  /// </summary>
  private VFXHandle CreateVFXInstance(UnityEngine.Object vfxPrefab) {
    using (Benchmark.Start("VFXManager:CreateVFXInstance")) {
      VFXHandle result = null;
      if (vfxPrefab != null) {
        // Parent chain is going to be
        // VFXHandle  <-- There can only be 1 child directly under a handle
        //this is going to SIGNIFICANTLY increase the instance count, but I don't see memory as a prime concern
        //so we can do a lot more with a single vfxpack this way
        GameObject vfxObject = new GameObject();

        GameObject particle = GameObject.Instantiate(vfxPrefab) as GameObject;
        vfxObject.name = UnityObjectNameCache.GetName(particle);

        particle.transform.parent = vfxObject.transform;
        particle.transform.localPosition = Vector3.zero;

        result = vfxObject.AddComponent<VFXHandle>();
        DeviceStats.VFXQuality vfxQuality = DeviceQualityManager.Instance.VFXQualityLevel();

        if (vfxQuality < DeviceStats.VFXQuality.ultra) {
          var allTransforms = particle.GetComponentsInChildren<Transform>(true);
          foreach (var tr in allTransforms) {
            if (tr != null) {
              if (tr.CompareTag("VFXHigh") && vfxQuality < DeviceStats.VFXQuality.high ||
              tr.CompareTag("VFXUltra") && vfxQuality < DeviceStats.VFXQuality.ultra ||
              tr.CompareTag("Gore") && vfxQuality < DeviceStats.VFXQuality.high) {
                // we dont have the quality, don't even create the component
                GameObject.DestroyImmediate(tr.gameObject);
              }
            }
          }
        }
        
        result.Initialize();
        vfxObject.transform.parent = vfxContainer.transform;
      }
      return result;
    }
  }

  #region TransitionListener

  /// <summary>
  /// Invoked by the TransitionManager to pre-load any asset and scene assets, before we transition into a new state
  /// </summary>
  public TransitionManager.AsyncLoadOp OnLoadSceneAssets(TransitionManager.TransitionParams transition) {
    // ignored
    return TransitionManager.AsyncLoadOp.NoOp;
  }

  /// <summary>
  /// Invoked by the TransitionManager when our scene loading has completed. This includes background loading
  /// the scene and the minimum display lapsed.
  /// </summary>
  public TransitionManager.AsyncLoadOp OnLoadingSceneComplete(TransitionManager.TransitionParams transition) {
    // Only gameplay scenes build caches, from triggers gathered earlier through GetAllVFXTriggers.
    if (Utilities.LevelHelper.IsInGameplay()) {
      var start = Time.realtimeSinceStartup;
      foreach (var trigger in levelVFXTriggers) {
        Singleton<VFXManager>.Instance.BuildVFXCache(trigger);
      }
      // OnUnloadScene destroys the container explicitly.
      DontDestroyOnLoad(vfxContainer);
    }
    return TransitionManager.AsyncLoadOp.NoOp;
  }

  /// <summary>
  /// Invoked by the TransitionManager when the scene was unloaded. So any session resources should be 
  /// destroyed at this point
  /// </summary>
  public TransitionManager.AsyncLoadOp OnUnloadScene(TransitionManager.TransitionParams transition) {
    // Clear any existing cache.
    if (m_vfxTable.Count > 0) {
      // The queue and status cleanup below runs only when at least one key is cached.
      foreach (var kvp in m_vfxTable) {
        string key = kvp.Key;
        var handles = kvp.Value;
        foreach (var vfxHandle in handles) {
          if (vfxHandle != null && !vfxHandle.Available) {
            // If we are still in use, kill it off manually so GPU memory doesn't persist through scene loads
            vfxHandle.MarkForRemoval(true);
          }
        }
      }
      // Those lists point at handles that are about to be destroyed.
      m_vfxByStatuses.Clear();

      for (int i = 0; i < m_vfxQueue.Count; i++) {
        // Queued requests are dropped without playing.
        VFXQueueEntry.pool.Destroy(m_vfxQueue[i]);
      }
      m_vfxQueue.Clear();

      ClearVFXCache(); // clear the cache

      if (m_vfxContainer != null) {
        // Destroys every pooled handle. The field then compares equal to null, so vfxContainer
        // creates a new one.
        GameObject.DestroyImmediate(m_vfxContainer);
      }
    }
    return TransitionManager.AsyncLoadOp.NoOp;
  }

  #endregion
  private void Log(string text) {
    if (m_enableLogging) {
    }
  }

  /// <summary>
  /// First in, first out: plays the oldest entries, pools each right after, then removes them in
  /// one RemoveRange. PlayVFX never queues, so the indices stay valid.
  /// </summary>
  public void Update() {
    using (Benchmark.Start("VFXManager:Update")) {
      if (m_vfxQueue.Count > 0) {
        int numToProcess = m_vfxQueue.Count < m_numNewVFXPerFrame ? m_vfxQueue.Count : m_numNewVFXPerFrame;
        for (int i = 0; i < numToProcess; i++) {
          VFXQueueEntry vfxState = m_vfxQueue[i];
          PlayVFX(vfxState._vfxTrigger, vfxState._target, vfxState._WorldSpaceCoord, vfxState._status);
          VFXQueueEntry.pool.Destroy(vfxState);
        }
        m_vfxQueue.RemoveRange(0, numToProcess);
      }
    }
  }

  public void AddTriggerToLevelTriggers(VFXTrigger trigger) {
    // Linear search. Repeats are ignored, so a trigger shared by many rules is built once.
    if (!levelVFXTriggers.Contains(trigger)) {
      levelVFXTriggers.Add(trigger);
    }
  }

  /// <summary>
  /// Chained triggers in vfxTriggerList are collected too.
  /// </summary>
  public void GetAllVFXTriggers(VFXTrigger vfxTrigger) {
    AddTriggerToLevelTriggers(vfxTrigger);
    for (int i = 0, ic = vfxTrigger.vfxTriggerList.Count; i < ic; i++) {
      GetAllVFXTriggers(vfxTrigger.vfxTriggerList[i]);
    }
  }

  public void GetAllVFXTriggers(Rule rule) {
    for (int i = 0, ic = rule.vfxtriggers.Count; i < ic; i++) {
      GetAllVFXTriggers(rule.vfxtriggers[i]);
    }
    for (int i = 0, ic = rule.spawnObjectList.Count; i < ic; i++) {
      GetAllVFXTriggers(rule.spawnObjectList[i]);
    }
    for (int i = 0, ic = rule.animationVars.Count; i < ic; i++) {
      GetAllVFXTriggers(rule.animationVars[i].ruleList);
    }
    for (int i = 0, ic = rule.statusList.Count; i < ic; i++) {
      GetAllVFXTriggers(rule.statusList[i]);
    }

    // For these affect types, valueStr names a VFXTrigger.
    if (rule.affectType.value.Equals("InstantHitImpactVFX") ||
      rule.affectType.value.Equals("WorldPosImpactVFX")) {
      VFXTrigger vfxTrigger = RulesManager.Instance().GetByName<VFXTrigger>(rule.valueStr, true);
      if (vfxTrigger != null) {
        GetAllVFXTriggers(vfxTrigger);
      }
    }

    if (rule.affectType.value.Equals("AngledShootAtPlayer") ||
      rule.affectType.value.Equals("AngledShoot") ||
      rule.affectType.value.Equals("SpawnRelativeToTarget")) {
      // The projectile object is named under the "projectile" data key.
      string projectileName = rule.data.Get("projectile");
      var projectile = RulesManager.Instance().GetByName<Rules.Object>(projectileName, true);
      GetAllVFXTriggers(projectile);

    }

    // LocationSpawn VFX
    if (rule.affectType.value.Equals("SpawnBelowTarget")) {
      // For this type, valueStr names the object spawned.
      var objToSpawn = RulesManager.Instance().GetByName<Rules.Object>(rule.valueStr, true);
      GetAllVFXTriggers(objToSpawn);
    }

    GetAllVFXTriggers(rule.rules);
  }

  public void GetAllVFXTriggers(Rules.Status status) {
    for (int i = 0, ic = status.vfxtriggers.Count; i < ic; i++) {
      GetAllVFXTriggers(status.vfxtriggers[i]);
    }
    GetAllVFXTriggers(status.ruleList);
  }

  public void GetAllVFXTriggers(Rules.EventRules eventRules) {
    foreach (var rules in eventRules.rulesByEventName.Values) {
      if (rules != null && rules.Rules.Count > 0) {
        for (int i = 0, ic = rules.Rules.Count; i < ic; i++) {
          GetAllVFXTriggers(rules.Rules[i]);
        }
      }
    }
  }

  public void GetAllVFXTriggers(Rules.Wargear wargear) {
    for (int i = 0, ic = wargear.statusList.Count; i < ic; i++) {
      GetAllVFXTriggers(wargear.statusList[i]);
    }
    if (wargear.dedicatedStatus != null) {
      GetAllVFXTriggers(wargear.dedicatedStatus);
    }
  }

  public void GetAllVFXTriggers(Rules.Object objectDesc) {
    for (int i = 0, ic = objectDesc.statusList.Count; i < ic; i++) {
      GetAllVFXTriggers(objectDesc.statusList[i]);
    }
    foreach (var boost in objectDesc.boostDataList) {
      BoostDescription boostDescr = RulesManager.Instance().GetByName<BoostDescription>(boost.boost, true);
      // Boosts are looked up by name and only their rule lists are walked.
      GetAllVFXTriggers(boostDescr.ruleList);
    }
  }

  /// <summary>
  /// Loot is rolled once at this level, and only the wargear from that roll is walked.
  /// </summary>
  public void GetAllVFXTriggers(Rules.Object objectDesc, int level) {
    GetAllVFXTriggers(objectDesc);
    if (objectDesc.lootOnCreation != null) {
      var loot = objectDesc.lootOnCreation.Execute(level, null, null, 0);
      for (int i = 0, ic = loot.Count; i < ic; i++) {
        var wargear = RulesManager.Instance().GetByName<Rules.Wargear>(loot[i], true);
        GetAllVFXTriggers(wargear);
      }
    }
  }

  public void GetAllVFXTriggers(CombatData combatData) {
    // Covers the object definition plus the description of every equipped gear item.
    GetAllVFXTriggers(combatData.objectDescription.ObjectDefinitionReference);
    for (int i = 0, ic = combatData.wargearManager.equippedGear.Count; i < ic; i++) {
      GetAllVFXTriggers(combatData.wargearManager.equippedGear[i].desc);
    }
  }
}
