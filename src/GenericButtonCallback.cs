/*
 * Turns a click, or either of two keys, into up to two actions. It can fire a named rules event
 * through the scene controller's RulesHandle, and send a named message to that controller.
 */
using UnityEngine;

public class GenericButtonCallback : MonoBehaviour
{
	RulesHandle m_sceneRulesHandle;

	public GameObject m_sceneController = null;
	public string m_ruleEventToTrigger = null;

	public KeyCode m_keyboardShortcut;
	public KeyCode m_keyboardShortcutAlternate;

	public string m_callbackName = null;

	// Use this for initialization
	void Start () 
	{
		UIEventListener.Get(gameObject).onClick += ButtonPress;
	
		if(m_sceneController != null)
		{
			m_sceneRulesHandle = m_sceneController.GetComponent<RulesHandle>();
		}
	}
	
	// Update is called once per frame
	void Update()
	{
		if(Input.GetKeyDown(m_keyboardShortcut) || Input.GetKeyDown(m_keyboardShortcutAlternate))
		{
			// Keyboard presses pass null as the clicked object; ButtonPress does not use that
			// argument.
			ButtonPress(null);
		}
	}

	public void ButtonPress(GameObject go)
	{
		if(!string.IsNullOrEmpty(m_ruleEventToTrigger))
		{
			GameObject p = null;
			if(Singleton<LevelManager>.Exists)
			{
				// When no LevelManager exists, the event is fired with a null player.
				p = Singleton<LevelManager>.Instance.MainPlayer.go;
			}
			m_sceneRulesHandle.FireEvent(m_ruleEventToTrigger, p, m_sceneRulesHandle.gameObject);
		}

		if(!string.IsNullOrEmpty (m_callbackName))
		{
			// DontRequireReceiver means a missing method on the controller is ignored without an
			// error.
			m_sceneController.SendMessage(m_callbackName, gameObject, SendMessageOptions.DontRequireReceiver);
		}
	}
}
