using UnityEngine;

public class ResetSiblingTweensOnEnable : MonoBehaviour
{
	private void OnEnable()
	{
		// Only tweens on this object are reset and restarted, not those on children.
		UITweener[] components = base.gameObject.GetComponents<UITweener>();
		for (int num = components.Length - 1; num > -1; num--)
		{
			components[num].ResetToBeginning();
			components[num].enabled = true;
		}
	}
}
