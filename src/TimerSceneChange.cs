using UnityEngine;
using System.Collections;

/// <summary>
/// Waits TimerDuration seconds after Start, then asks the GameManager to transition to
/// SceneChangeTarget.
/// </summary>
public class TimerSceneChange : MonoBehaviour {
	public float TimerDuration;													// How long to wait until triggering scene change
	public string SceneChangeTarget = string.Empty;								// Scene name to transition to
	public bool DestroyCurrentSceneOnLoad = true;								// Should the previous scene layer be destroyed

	///////////////////////////////////////////////////////////////////////////

	// Use this for initialization
	void Start () {
		StartCoroutine(ChangeSceneAfterTime());
	}
	
	///////////////////////////////////////////////////////////////////////////

	IEnumerator ChangeSceneAfterTime()
	{
		yield return new WaitForSeconds(TimerDuration);

		// DestroyCurrentSceneOnLoad decides whether the previous scene layer is destroyed in the
		// transition.
		if(DestroyCurrentSceneOnLoad) 
		Singleton<GameManager>.Instance.TransitionScene(SceneChangeTarget, true);
		else
		Singleton<GameManager>.Instance.TransitionScene(SceneChangeTarget, false);
	}

	///////////////////////////////////////////////////////////////////////////
}
