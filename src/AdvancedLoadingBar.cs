/*
 * Animates a filled UISprite as a loading indicator and moves a glow object along its fill edge.
 * While the object is active, a coroutine started on enable either sweeps the fill or copies a set
 * value, then places the glow between two marker objects by fill and direction. Disabling resets
 * the sprite.
 */
using System.Collections;
using UnityEngine;

public class AdvancedLoadingBar : MonoBehaviour
{
    [HideInInspector]
	public float fillAmount = -1;
	public UISprite spriteToChange;
	public GameObject GlowSpark;
	public GameObject GS_LeftPos;
	public GameObject GS_RightPos;
	public float LoadingIndicatorRateChange = 0.07f;

	// Use this for initialization
	public void Start()
	{
	}

	public void OnEnable() 
	{
		StartCoroutine(IndicateLoading());
	}

	public void OnDisable()
	{
		if(spriteToChange != null)
		{
			spriteToChange.invert = false;
			spriteToChange.fillAmount = 0;
		}
	}

	public IEnumerator IndicateLoading()
	{
		if (spriteToChange != null)
		{
			while (gameObject.activeSelf) 
			{
				// -1 means sweep; any other value is copied straight to the sprite on each tick.
				if(fillAmount == -1)
				{
					// At the default rate of 0.07 the fill reaches at least 1 after 15 steps, then
					// the direction flips and the fill restarts from 0.
					if(spriteToChange.fillAmount >= 1)
					{
						spriteToChange.invert = !spriteToChange.invert;
						spriteToChange.fillAmount = 0;
					}
					spriteToChange.fillAmount += LoadingIndicatorRateChange;
				}
				else
				{
					spriteToChange.fillAmount = fillAmount;
				}

				if(GlowSpark != null && GS_LeftPos != null && GS_RightPos != null)
				{
					if(spriteToChange.invert)
					{
						// For example, with left x -100, right x 100 and fill 0.25, the inverted
						// case gives 100 - 200*0.25 = 50 and the normal case gives -100 + 50 =
						// -50.
						float x = (GS_RightPos.transform.localPosition.x - ((GS_RightPos.transform.localPosition.x - GS_LeftPos.transform.localPosition.x) * spriteToChange.fillAmount));
						GlowSpark.transform.localPosition = new Vector3(x, GlowSpark.transform.localPosition.y, GlowSpark.transform.localPosition.z);
					}
					else
					{
						float x = (GS_LeftPos.transform.localPosition.x + ((GS_RightPos.transform.localPosition.x - GS_LeftPos.transform.localPosition.x) * spriteToChange.fillAmount));
						GlowSpark.transform.localPosition = new Vector3(x, GlowSpark.transform.localPosition.y, GlowSpark.transform.localPosition.z);
					}
				}

				yield return new WaitForSeconds(0.001f);
			}
		}

		yield return null;
	}
}
