using Rules;

namespace Utilities
{
    /// <summary>
    /// Loads ahead the assets something will need, so that they are at hand when it appears: a
    /// named asset, the effects of statuses and effect triggers, an object's model and its
    /// statuses' effects, and the statuses a challenge's gameplay adds.
    /// </summary>
    public static class LoadHelper
    {
        public static void Preload(string assetName, string path)
        {
            Singleton<AssetManager>.Instance.PreloadAsset(assetName, path);
        }

        public static void Preload(VFXTrigger trigger)
        {
            if (trigger != null && !string.IsNullOrEmpty(trigger.vfx))
            {
                Preload(trigger.vfx, VFXManager.VFX_RESOURCE_PATH);
            }
        }

        public static void Preload(Status status)
        {
            if (status == null)
            {
                return;
            }
            for (int i = 0; i < status.vfxtriggers.Count; i++)
            {
                Preload(status.vfxtriggers[i]);
            }
        }

        public static void Preload(Rules.Object definition)
        {
            if (definition == null)
            {
                return;
            }
            if (!string.IsNullOrEmpty(definition.model))
            {
                Preload(definition.model, "Models/");
            }
            for (int i = 0; i < definition.statusList.Count; i++)
            {
                Preload(definition.statusList[i]);
            }
        }

        public static void Preload(CombatData combatData)
        {
            Preload(combatData.GetComponent<ObjectDescription>().ObjectDefinitionReference);
        }

        public static void Preload(ChallengeGameplay gameplay)
        {
            for (int i = 0; i < gameplay.playerStatuses.Count; i++)
            {
                Preload(gameplay.playerStatuses[i]);
            }
            for (int i = 0; i < gameplay.enemyStatuses.Count; i++)
            {
                Preload(gameplay.enemyStatuses[i]);
            }
        }
    }
}
