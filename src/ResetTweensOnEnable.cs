using UnityEngine;

public class ResetTweensOnEnable : MonoBehaviour
{
	private void OnEnable()
	{
		// Passing true also includes tweens on inactive children, so they start from the beginning
		// once shown.
		UITweener[] componentsInChildren = base.gameObject.GetComponentsInChildren<UITweener>(true);
		for (int num = componentsInChildren.Length - 1; num > -1; num--)
		{
			componentsInChildren[num].ResetToBeginning();
			componentsInChildren[num].enabled = true;
		}
	}
}
