/*
 * Loads the master scene list from rules data in Initialize and finds scene descriptions by exact,
 * case-sensitive name. Dump walks every scene and builds text listing its characters and
 * collectables with their counts per level.
 */
using UnityEngine;
using System;
using System.Text;

using Rules;

public class SceneInfoManager : Singleton<SceneInfoManager>
{
	public SceneInfoData sceneInfoData;

	public void Initialize()
	{
		sceneInfoData = RulesManager.Instance().GetByName<SceneInfoData>("MasterSceneList", true);
	}

    /// <summary>
    /// Initialize must run first. Returns the first match when names repeat, or null when none
    /// match.
    /// </summary>
    public SceneInfoDesc Find(string levelName)
    {
        foreach (SceneInfoDesc desc in sceneInfoData.sceneList)
        {
            if (desc.name.Equals(levelName))
            {
                return desc;
            }
        }
        return null;
    }
	public void Dump()
	{
        StringBuilder builder = new StringBuilder();
        foreach (SceneInfoDesc desc in sceneInfoData.sceneList)
        {
            builder.AppendLine(desc.name);

            foreach (CharacterStats charDesc in desc.characterList.characterList)
            {
                builder.AppendLine("    " + charDesc.name + " (" + charDesc.numberInLevel + ")");
            }

            foreach (CollectableInfo charDesc in desc.collectableList.collectables)
            {
                builder.AppendLine("    " + charDesc.name + " (" + charDesc.numberInLevel + ")");
            }
        }
	}
}
