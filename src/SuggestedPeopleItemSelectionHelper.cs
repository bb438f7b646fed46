/*
 * Moves UICamera selection away from the sibling whose button is selected. It goes to the next
 * sibling that has a UIButton, or else to the nearest earlier one. If no sibling matches,
 * selection goes to the UIInput under the great-grandparent.
 */
using UnityEngine;

public class SuggestedPeopleItemSelectionHelper : MonoBehaviour {

	public void SelectNextChild()
	{
		Transform parent = transform.parent;
		for (int i = 0; i < parent.childCount; i++)
		{
			GameObject child;
			// Only siblings with an active "Add Button" child count as the current selection. The
			// later search for a target skips this check.
			if (parent.GetChild(i).Find("Add Button").gameObject.activeInHierarchy)
			{
				child = parent.GetChild(i).gameObject.GetComponentInChildren<UIButton>().gameObject;
			}
			else
			{
				continue;
			}

			if (UICamera.selectedObject == child && parent.childCount > 0)
			{
				for (int j = i+1; j < parent.childCount; j++)
				{
					GameObject nextChild = parent.GetChild(j).gameObject;
					if (nextChild.GetComponentInChildren<UIButton>() != null)
					{
						UICamera.selectedObject = nextChild.GetComponentInChildren<UIButton>().gameObject;
						return;
					}
				}
				// Reached only when no later sibling has a button: with siblings A, B, C and C
				// selected, B gets the selection.
				for (int j = i-1; j >= 0; j--)
				{
					GameObject prevChild = parent.GetChild(j).gameObject;
					if (prevChild.GetComponentInChildren<UIButton>() != null)
					{
						UICamera.selectedObject = prevChild.GetComponentInChildren<UIButton>().gameObject;
						return;
					}
				}
				
			}
		}
		//if we're here then the current selected object was not in the array
		UICamera.selectedObject = transform.parent.parent.parent.gameObject.GetComponentInChildren<UIInput>().gameObject;
	}
}
