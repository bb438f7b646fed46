/*
 * Switches a tab between its enabled and disabled looks by toggling two state objects and the
 * label colour. Enabling one tab disables all of its siblings under the same parent.
 */
using TalviNia.Tags;
using UnityEngine;

public class CarnageCategoryTab : MonoBehaviour {

	public GameObject EnabledState;
	public GameObject DisabledState;
	[HideInInspector] [RagTag("Tab Label")]
	public UILabel TabLabel;

	public Color EnabledLabelColor;
	public Color DisabledLabelColor;

	public void EnableTab(){
		DisabledState.SetActive(false);
		EnabledState.SetActive(true);
		TabLabel.color = EnabledLabelColor;

		// Every sibling must carry this component, or the GetComponent result is null.
		foreach (Transform t in gameObject.transform.parent) {
			if (t != gameObject.transform) {
				t.gameObject.GetComponent<CarnageCategoryTab>().DisableTab();
			}
		}
	}

	public void DisableTab(){
		EnabledState.SetActive(false);
		DisabledState.SetActive(true);
		TabLabel.color = DisabledLabelColor;
	}
}
