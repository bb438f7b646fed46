/*
 * Each time the object is enabled, rewinds and restarts every tween on this object and its
 * children, inactive ones included. The reset can be held back by m_framesDelay frames.
 */
using UnityEngine;

public class ResetTweensOnEnableDelayed : MonoBehaviour
{
	[SerializeField]
	private int m_framesDelay;

	private void OnEnable()
	{
		// A delay of 0 resets within OnEnable itself. Any other value defers the reset through
		// Coroutines.DelayFrames.
		if (m_framesDelay == 0)
		{
			ResetTweens();
		}
		else
		{
			StartCoroutine(Coroutines.DelayFrames(m_framesDelay, delegate
			{
				ResetTweens();
			}));
		}
	}

	private void ResetTweens()
	{
		UITweener[] componentsInChildren = base.gameObject.GetComponentsInChildren<UITweener>(true);
		foreach (UITweener uITweener in componentsInChildren)
		{
			uITweener.ResetToBeginning();
			uITweener.enabled = true;
		}
	}
}
