/*
 * On click, pushes the controller controls screen when the main player's input handler reports a
 * connected controller, and the keyboard-and-mouse screen otherwise; nothing happens without a
 * LevelManager.
 */
using UnityEngine;

public class ShowControlsButton : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
		UIEventListener.Get(gameObject).onClick += ButtonPress;
	}
	
	public void ButtonPress(GameObject go)
	{
        if (Singleton<LevelManager>.Exists)
        {
            var gib = Singleton<LevelManager>.Instance.MainPlayer.combatData;
            if (gib != null && gib.GetComponent<GameplayInputHandler>().IsControllerConnected())
                ScreenManager.Instance.PushScreen<UIScreen>("Controls_Controller");
            else
                ScreenManager.Instance.PushScreen<UIScreen>("Controls_KeyboardMouse");
        }
	}
}
