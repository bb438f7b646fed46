/*
 * Each time the object is enabled, rewinds and restarts every tween on this object only, not on
 * its children.
 */
using UnityEngine;

public class ResetSiblingTweensOnEnable : MonoBehaviour
{
	private void OnEnable()
	{
		UITweener[] components = base.gameObject.GetComponents<UITweener>();
		for (int i = components.Length - 1; i > -1; i--)
		{
			components[i].ResetToBeginning();
			components[i].enabled = true;
		}
	}
}
