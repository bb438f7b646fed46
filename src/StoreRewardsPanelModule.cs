/*
 * Switches between the store and reward headers and shows or hides the category list, all found
 * through GetElement by name.
 */
using UnityEngine;

using TalviNia.Tags;

public class StoreRewardsPanelModule : ModuleContext
{
	public GameObject backgroundBlocker;
	public UIPopupList uiPopupListScript;
	
	public void Update()
	{
		// Checked every frame, so the blocker is up exactly while the popup list is open.
		backgroundBlocker.SetActive(uiPopupListScript.isOpen);
	}
	
	public void SetPanelStore(bool isActive)
	{
		GameObject header = GetElement("header_store",true);
		header.SetActive(isActive);
	}
	
	public void SetPanelReward(bool isActive)
	{
		GameObject header = GetElement("header_rewards",true);
		header.SetActive(isActive);
	}
	
	public void HideCategoryList()
	{
		GameObject categoryList = GetElement("category_list", true);
		categoryList.gameObject.SetActive(false);
	}
	
	public void ActivateCategoryList()
	{
		GameObject categoryList = GetElement("category_list", true);
		categoryList.gameObject.SetActive(true);
	}
}
