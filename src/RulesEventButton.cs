/*
 * Turns clicks on this object, hooked up in Start, into a named event on the target rules handle.
 */
using UnityEngine;

public class RulesEventButton : MonoBehaviour 
{
	public RulesHandle m_targetRulesHandle;
	public string m_eventName = string.Empty;

	public virtual void Start () 
	{
		UIEventListener.Get(gameObject).onClick += ButtonPress;
	}

	public void ButtonPress(GameObject go)
	{
		// Clicks do nothing without a target handle or with an empty event name.
		if(m_targetRulesHandle != null)
		{
			if(!string.IsNullOrEmpty(m_eventName))
			{
				m_targetRulesHandle.FireEvent(m_eventName,gameObject,m_targetRulesHandle.gameObject);
			}	
		}
	}
}
