/*
 * Each time the object is enabled, rewinds and restarts every tween on this object and its
 * children, inactive ones included.
 */
using UnityEngine;

public class ResetTweensOnEnable : MonoBehaviour
{
	private void OnEnable()
	{
		UITweener[] componentsInChildren = base.gameObject.GetComponentsInChildren<UITweener>(true);
		for (int i = componentsInChildren.Length - 1; i > -1; i--)
		{
			componentsInChildren[i].ResetToBeginning();
			componentsInChildren[i].enabled = true;
		}
	}
}
