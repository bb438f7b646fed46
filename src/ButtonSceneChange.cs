/*
 * A click handler that asks the GameManager to move to the scene named by SceneChangeTarget, and
 * does nothing when that scene is already loaded.
 */
using UnityEngine;

public class ButtonSceneChange : MonoBehaviour
{
	public string SceneChangeTarget = "0. gameloader";
	public bool DestroyCurrentSceneOnLoad = true;
	
	
	public void Start()
	{
		UIEventListener.Get(gameObject).onClick += ButtonPress;
	}
	
	public void ButtonPress(GameObject go)
	{
		if(!Application.loadedLevelName.Equals(SceneChangeTarget))
		{
			Singleton<GameManager>.Instance.TransitionScene(SceneChangeTarget, DestroyCurrentSceneOnLoad);
		}
		
	}
}
