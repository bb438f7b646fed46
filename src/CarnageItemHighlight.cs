/*
 * Turns on this item's highlight object and turns off the highlight on each sibling, and each
 * sibling needs this component too.
 */
using UnityEngine;

public class CarnageItemHighlight : MonoBehaviour {

	public GameObject EnabledState;

	public void HighlightleItem(){
		EnabledState.SetActive(true);
		foreach(Transform t in gameObject.transform.parent)
		{
			if(t != gameObject.transform)
			{
				t.gameObject.GetComponent<CarnageItemHighlight>().LowlightItem();
			}

		}
	}

	public void LowlightItem(){
		EnabledState.SetActive(false);
	}
}
