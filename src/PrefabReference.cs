/*
 * Loads a named scene additively during a level load and adds its LevelObjects to the caller's
 * list. LoadEnvironment returns an AsyncLoadOp at once, and a coroutine sets isDone when loading
 * ends. An empty scene name finishes immediately.
 */
using System.Collections;
using System.Collections.Generic;

public class PrefabReference : LevelObject
{
	public string scene = string.Empty;
	
	UnityEngine.GameObject loadedScene;
	
	public override TransitionManager.AsyncLoadOp LoadEnvironment(List<LevelObject> levelObjects)
	{
		TransitionManager.AsyncLoadOp op = new TransitionManager.AsyncLoadOp ();
		
		StartCoroutine(LoadLevel(op, levelObjects));
		
		return op;
	}
	
	IEnumerator LoadLevel(TransitionManager.AsyncLoadOp op, List<LevelObject> levelObjects)
	{
		if(string.IsNullOrEmpty(scene))
		{
			op.isDone = true;
			yield break;
		}
		
		UnityEngine.Application.LoadLevelAdditive(scene);
		
		// The scene counts as loaded once an active GameObject with the scene's name is found.
		// Until then the search repeats each frame.
		while(loadedScene == null)
		{
			loadedScene = UnityEngine.GameObject.Find(scene);
			yield return null;
		}

		// Inactive children are included both here and in the renderer pass.
		levelObjects.AddRange(loadedScene.transform.GetComponentsInChildren<LevelObject>(true));
		
		UnityEngine.Renderer[] renderers = loadedScene.GetComponentsInChildren<UnityEngine.Renderer>(true);
		
		for(int i = 0; i < renderers.Length; i++)
		{
			renderers[i].ResetShaders();
		}
		
		op.isDone = true;
	}
}
