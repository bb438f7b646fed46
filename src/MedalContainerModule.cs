/*
 * Looks up the medal objects named MEDAL_0, MEDAL_1 and MEDAL_2 through the module context, and
 * can show a medal as completed.
 */
using UnityEngine;

public class MedalContainerModule : ModuleContext
{
	public GameObject GetMedal(int index)
	{
		// Only indices up to 2 are looked up.
		if (index > 2)
		{
			return null;
		}
		return GetElement("MEDAL_" + index, true);
	}

	public void SetMedalCompleted(int index)
	{
		if (index <= 2)
		{
			UISprite sprite = GetSprite("MEDAL_" + index);
			if (sprite != null)
			{
				sprite.gameObject.SetActive(true);
			}
		}
	}
}
