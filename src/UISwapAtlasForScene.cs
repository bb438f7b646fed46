/*
 * Points this UIAtlas's replacement at a scene-specific atlas loaded through the AssetManager. The
 * choice is made on Awake and again whenever the TransitionManager loads scene assets; the other
 * transition callbacks do nothing.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

[RequireComponent(typeof(UIAtlas))]
public class UISwapAtlasForScene : MonoBehaviour, TransitionListener
{
    public string[]     SceneNames;
    public string[]     AtlasNames;
    public string       DefaultAtlasName;
    private UIAtlas     m_atlas;

    private void Awake()
    {
        UpdateCurrentAtlas();
        Singleton<TransitionManager>.Instance.Register(this);
    }

    public TransitionManager.AsyncLoadOp OnUnloadScene(TransitionManager.TransitionParams transition)
    {
        return TransitionManager.AsyncLoadOp.NoOp;
    }

    public TransitionManager.AsyncLoadOp OnLoadSceneAssets(TransitionManager.TransitionParams transition)
    {
        UpdateCurrentAtlas();
        return TransitionManager.AsyncLoadOp.NoOp;
    }

    public TransitionManager.AsyncLoadOp OnLoadingSceneComplete(TransitionManager.TransitionParams transition)
    {
        return TransitionManager.AsyncLoadOp.NoOp;
    }

    void UpdateCurrentAtlas()
    {
        m_atlas = GetComponent<UIAtlas>();

        string fullPath = DefaultAtlasName;
        {
	        // SceneNames and AtlasNames are parallel arrays. The first scene equal to the current
	        // screen picks its atlas; otherwise DefaultAtlasName is used.
	        for (int index = 0; index < SceneNames.Length; ++index)
	        {
	            if (Singleton<GameManager>.Instance.CurrentScreen() == SceneNames[index])
	            {
	                fullPath = AtlasNames[index];
	                break;
	            }
	        }
        }

		string name = null;
		string folder = null;
		
        // Splits at the last slash: "UI/Atlases/Main" gives the name "Main" and the folder
        // "UI/Atlases/", and a path without a slash uses an empty folder.
        if (fullPath.Contains("/"))
        {
            name = fullPath.Substring(fullPath.LastIndexOf("/") + 1);
            folder = fullPath.Remove(fullPath.LastIndexOf("/") + 1);
        }
        else
        {
            name = fullPath;
            folder = String.Empty;
        }
        
        // The swap runs only when the replacement's name differs from the chosen one, so repeated
        // calls for the same scene load nothing.
        if (m_atlas.replacement.name != name)
        {
            var atlasGo = Singleton<AssetManager>.Instance.GetAsset(name, folder) as GameObject;
            var atlasToReplaceWith = atlasGo.GetComponent<UIAtlas>();

            // lets remove the old texture from memory
            var oldTexture = m_atlas.texture;

            m_atlas.replacement = atlasToReplaceWith;
            Resources.UnloadAsset(oldTexture);
        }
    }
}
