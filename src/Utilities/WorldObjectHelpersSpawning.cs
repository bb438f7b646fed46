using System.Collections.Generic;
using UnityEngine;

namespace Utilities
{
    /// <summary>
    /// Spawning: an entity of a rules object put into the world, and a character with its level,
    /// allegiance and wargear.
    /// </summary>
    public static partial class WorldObjectHelpers
    {
        /// <summary>
        /// Puts an entity of the definition into the world, a pooled one when one is free: named,
        /// placed, given its creator and built from its definition (ObjectDescription.Setup).
        /// </summary>
        public static GameObject SpawnObject(GameObject creator, string objectName, Rules.Object objectDefinition, Vector3 position, Quaternion rotation)
        {
            GameObject spawned = Singleton<EntityObjectManager>.Create().Reuse(objectDefinition);
            if (!string.IsNullOrEmpty(objectName))
            {
                spawned.name = objectName;
            }
            spawned.transform.position = position;
            spawned.transform.rotation = rotation;

            ObjectDescription description = spawned.GetComponent<ObjectDescription>();
            description.Creator = creator;
            description.Setup();
            return spawned;
        }

        /// <summary>
        /// Spawns a character at a place in the world, on an allegiance and at a level, wearing the
        /// wargear its definition rolls on creation at the wargear level.
        /// </summary>
        public static GameObject SpawnCharacter(GameObject creator, Rules.Object characterDefinition, GameObject location, uint allegiance, int level, int wargearLevel)
        {
            GameObject character = SpawnObject(creator, characterDefinition.gameObjectName, characterDefinition, location.transform.position, location.transform.rotation);

            CombatData combatData = ComponentAccessor.GetAccessor(character).combatData;
            combatData.SetAllegiance(allegiance);
            combatData.LevelSet(level);
            combatData.ApplyGameModeStatus();

            WargearManager wargearManager = character.GetComponent<WargearManager>();
            if (characterDefinition.lootOnCreation != null && wargearManager != null)
            {
                List<WargearManager.WargearData> wargear = new List<WargearManager.WargearData>();
                foreach (string wargearName in characterDefinition.lootOnCreation.Execute(level, character, Rules.RulesManager.random))
                {
                    wargear.Add(new WargearManager.WargearData(wargearName, wargearLevel, wargearLevel, new Rules.AugmentorInstance[0]));
                }
                wargearManager.EquipWargear(wargear);
            }
            return character;
        }
    }
}
