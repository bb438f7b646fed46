/*
 * Each time the object is enabled, points the inherited rules target at the RulesHandle on a
 * ScreenContext found in the scene.
 */
using UnityEngine;

public class RulesEventScreenContextButton : RulesEventButton
{
	public void OnEnable()
	{
		ScreenContext screenContext = Object.FindObjectOfType(typeof(ScreenContext)) as ScreenContext;
		m_targetRulesHandle = screenContext.GetComponent<RulesHandle>();
	}
}
