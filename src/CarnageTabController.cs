/*
 * On enable, enables the first tab in the grid, shows its description and disables every other
 * tab.
 */
using TalviNia.Tags;
using UnityEngine;

public class CarnageTabController : MonoBehaviour {

	[HideInInspector] [RagTag("Tab Grid")]
	public UIGrid tabGrid;
	public UILabel DescriptionLabel;

	private void OnEnable(){
		// count reaches 0 only for the first child; each later child drives it negative and is
		// disabled.
		int count = 1;
		foreach (Transform t in tabGrid.transform) {
			count--;
			if(count < 0){
				t.gameObject.GetComponent<CarnageCategoryTab>().DisableTab();
			}else{
                t.gameObject.GetComponent<CarnageCategoryTab>().EnableTab();
				DescriptionLabel.text = t.gameObject.GetComponent<TabDescription>().getDesc();
			}
		}
	}
}
