/*
 * Walks the rules data reachable from a character, status, effect trigger or object definition,
 * and collects the resource paths it needs: models, wargear models and VFX. The public entry
 * points create a result list and a history set, then pass both down through mutually recursive
 * overloads, one per rules type. The history set keeps each asset name from being listed twice,
 * but it does not stop a structure from being walked again. With a target, wargear models are
 * filtered by their conditions against it; with a null target all of them are kept. The result
 * order follows the order of the walk.
 */
using System.Collections.Generic;
using UnityEngine;

public static class RulesSystemExtensions 
{
    /// <summary>
    /// An object contributes its statuses first, then its own model under "Models/", then
    /// everything reached by the rule list of each boost it displays, with each boost resolved by
    /// name through the rules manager.
    /// </summary>
    public static void GetAllUnityResources(
        this Rules.Object objectDesc,
        object target,
        List<string> resources,
        HashSet<string> history)
    {
        for (int i = 0, iMax = objectDesc.statusList.Count; i < iMax; i++)
        {
            GetAllUnityResources(objectDesc.statusList[i], target, resources, history);
        }

        // Both checks must pass, so an empty model name is never listed or recorded.
        if (!history.Contains(objectDesc.model) && !string.IsNullOrEmpty(objectDesc.model))
        {
            history.Add(objectDesc.model);
            resources.Add("Models/" + objectDesc.model);
        }

        foreach (Rules.BoostDisplayData boostInfo in objectDesc.boostDataList)
        {
            Rules.BoostDescription boostDesc = Rules.RulesManager.Instance().GetByName<Rules.BoostDescription>(boostInfo.boost);
            GetAllUnityResources(boostDesc.ruleList, target, resources, history);
        }
    }

    /// <summary>
    /// Wargear contributes its statuses, then its optional dedicated status, then each model data
    /// entry under "Models/Wargear/".
    /// </summary>
    public static void GetAllUnityResources(
        this Rules.Wargear wargear,
        object target,
        List<string> resources,
        HashSet<string> history)
    {
        for (int i = 0, iMax = wargear.statusList.Count; i < iMax; i++)
        {
            GetAllUnityResources(wargear.statusList[i], target, resources, history);
        }

        if (wargear.dedicatedStatus != null)
        {
            GetAllUnityResources(wargear.dedicatedStatus, target, resources, history);
        }

        for (int i = 0, iMax = wargear.modelDataList.Count; i < iMax; i++)
        {
            Rules.ModelData modelData = wargear.modelDataList[i];
            if (!history.Contains(modelData.model) && !string.IsNullOrEmpty(modelData.model))
            {
                // With no target every model counts; otherwise only models whose conditions hold
                // for the target count, with the target passed in both roles. A rejected model is
                // not recorded in history, so a later entry with the same name whose conditions
                // pass can still add it.
                if (target == null || modelData.conditions.Evaluate("GetAllUnityResources", target, target))
                {
                    history.Add(modelData.model);
                    resources.Add("Models/Wargear/" + modelData.model);
                }
            }
        }
    }

    /// <summary>
    /// An augmentor contributes only what its statuses reach.
    /// </summary>
    public static void GetAllUnityResources(
        this Rules.Augmentor augmentor,
        object target,
        List<string> resources,
        HashSet<string> history)
    {
        for (int i = 0, iMax = augmentor.statusList.Count; i < iMax; i++)
        {
            GetAllUnityResources(augmentor.statusList[i], target, resources, history);
        }
    }

    public static void GetAllUnityResources(
        this Rules.VFXTrigger vfxTrigger,
        object target,
        List<string> resources,
        HashSet<string> history)
    {
        // The trigger's own VFX is added first, then nested triggers are walked, so chained
        // triggers contribute all their effects.
        if (!history.Contains(vfxTrigger.vfx) && !string.IsNullOrEmpty(vfxTrigger.vfx))
        {
            history.Add(vfxTrigger.vfx);
            resources.Add("VFX/" + vfxTrigger.vfx);
        }

        for (int i = 0, iMax = vfxTrigger.vfxTriggerList.Count; i < iMax; i++)
        {
            Rules.VFXTrigger vfxData = vfxTrigger.vfxTriggerList[i];
            GetAllUnityResources(vfxData, target, resources, history);
        }
    }

    /// <summary>
    /// A rule gathers from its VFX triggers, spawned objects, animation-variable rule lists and
    /// statuses, then from special cases keyed on its affect type, and finally from its child
    /// rules.
    /// </summary>
    public static void GetAllUnityResources(
        this Rules.Rule rule,
        object target,
        List<string> resources,
        HashSet<string> history)
    {
        for (int i = 0, iMax = rule.vfxtriggers.Count; i < iMax; i++)
        {
            Rules.VFXTrigger vfxTrigger = rule.vfxtriggers[i];
            GetAllUnityResources(vfxTrigger, target, resources, history);
        }

        for (int i = 0, iMax = rule.spawnObjectList.Count; i < iMax; i++)
        {
            GetAllUnityResources(rule.spawnObjectList[i], target, resources, history);
        }

        for (int i = 0, iMax = rule.animationVars.Count; i < iMax; i++)
        {
            GetAllUnityResources(rule.animationVars[i].ruleList, target, resources, history);
        }

        for (int i = 0, iMax = rule.statusList.Count; i < iMax; i++)
        {
            GetAllUnityResources(rule.statusList[i], target, resources, history);
        }

        if (rule.affectType.value.Equals("InstantHitImpactVFX") ||
            rule.affectType.value.Equals("WorldPosImpactVFX"))
        {
            // For these affect types, valueStr names a VFX trigger. Its VFX is added here, and the
            // recursive call below then finds it already in history, so it is listed once while
            // its nested triggers are still walked.
            Rules.VFXTrigger vfxTrigger = Rules.RulesManager.Instance().GetByName<Rules.VFXTrigger>(rule.valueStr);

            if (!history.Contains(vfxTrigger.vfx) && !string.IsNullOrEmpty(vfxTrigger.vfx))
            {
                history.Add(vfxTrigger.vfx);
                resources.Add("VFX/" + vfxTrigger.vfx);
            }

            GetAllUnityResources(vfxTrigger, target, resources, history);
        }

        if (rule.affectType.value.Equals("AngledShootAtPlayer") ||
            rule.affectType.value.Equals("AngledShoot") ||
            rule.affectType.value.Equals("SpawnRelativeToTarget"))
        {
            // These affect types name the spawned object under "projectile" in the rule's data,
            // whereas SpawnBelowTarget uses valueStr.
            string spawnName = rule.data.Get("projectile");
            Rules.Object spawnObject = Rules.RulesManager.Instance().GetByName<Rules.Object>(spawnName);
            GetAllUnityResources(spawnObject, target, resources, history);
        }

        if (rule.affectType.value.Equals("SpawnBelowTarget"))
        {
            Rules.Object spawnObject = Rules.RulesManager.Instance().GetByName<Rules.Object>(rule.valueStr);
            GetAllUnityResources(spawnObject, target, resources, history);
        }

        GetAllUnityResources(rule.rules, target, resources, history);
    }
    
    /// <summary>
    /// A status contributes its triggers' VFX and whatever its rule list reaches.
    /// </summary>
    public static void GetAllUnityResources(
        this Rules.Status status,
        object target,
        List<string> resources,
        HashSet<string> history)
    {
        for (int i = 0, iMax = status.vfxtriggers.Count; i < iMax; i++)
        {
            Rules.VFXTrigger vfxTrigger = status.vfxtriggers[i];
            GetAllUnityResources(vfxTrigger, target, resources, history);
        }

        GetAllUnityResources(status.ruleList, target, resources, history);
    }

    public static void GetAllUnityResources(
        this Rules.EventRules eventRules,
        object target,
        List<string> resources,
        HashSet<string> history)
    {
        // Every event's rule list is walked; null or empty lists are skipped.
        foreach (Rules.RuleList ruleList in eventRules.rulesByEventName.Values)
        {
            if (ruleList != null && ruleList.Rules.Count > 0)
            {
                for (int i = 0, iMax = ruleList.Rules.Count; i < iMax; i++)
                {
                    GetAllUnityResources(ruleList.Rules[i], target, resources, history);
                }
            }
        }
    }

    /// <summary>
    /// For a live character, this covers its object definition and, for each equipped wargear item,
    /// the wargear and its non-null augments. All of these share one history, so shared assets
    /// appear once, and the character's game object is the target for condition checks.
    /// </summary>
    public static List<string> GetAllUnityResources(this CombatData combatData)
    {
        List<string> resources = new List<string>();
        HashSet<string> history = new HashSet<string>();

        GetAllUnityResources(combatData.objectDescription.ObjectDefinitionReference, combatData.gameObject, resources, history);
        for (int i = 0, iMax = combatData.wargearManager.equippedGear.Count; i < iMax; i++)
        {
            Rules.WargearInstance instance = combatData.wargearManager.equippedGear[i];
            GetAllUnityResources(instance.desc, combatData.gameObject, resources, history);
            for (int j = 0, jMax = instance.augments.Length; j < jMax; j++)
            {
                Rules.AugmentorInstance aug = instance.augments[j];
                if (aug != null)
                {
                    GetAllUnityResources(aug.desc, combatData.gameObject, resources, history);
                }
            }
        }

        return resources;
    }

    /// <summary>
    /// This is a standalone entry point with no target, so condition checks are skipped wherever
    /// they apply.
    /// </summary>
    public static List<string> GetAllUnityResources(this Rules.Status status)
    {
        List<string> resources = new List<string>();
        HashSet<string> history = new HashSet<string>();

        GetAllUnityResources(status, null, resources, history);

        return resources;
    }

    public static List<string> GetAllUnityResources(this Rules.VFXTrigger vfxTrigger)
    {
        List<string> resources = new List<string>();
        HashSet<string> history = new HashSet<string>();

        GetAllUnityResources(vfxTrigger, null, resources, history);

        return resources;
    }

    /// <summary>
    /// Adds the object's resources, then runs its creation loot table at the given level and adds
    /// each resulting wargear by name. These use a null target, so no model is filtered by
    /// conditions.
    /// </summary>
    public static List<string> GetObjectAndEquipmentResources(this Rules.Object objectDesc, int level)
    {
        List<string> resources = new List<string>();
        HashSet<string> history = new HashSet<string>();

        GetAllUnityResources(objectDesc, null, resources, history);

        if (objectDesc.lootOnCreation != null)
        {
            List<string> loot = objectDesc.lootOnCreation.Execute(level);
            for (int i = 0, iMax = loot.Count; i < iMax; i++)
            {
                Rules.Wargear wargear = Rules.RulesManager.Instance().GetByName<Rules.Wargear>(loot[i]);
                GetAllUnityResources(wargear, null, resources, history);
            }
        }

        return resources;
    }
}
