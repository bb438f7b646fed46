/*
 * Sends the item's description label text to the handlers of the static onSelect event when
 * ChangeDescription runs, if any handler is attached.
 */
using UnityEngine;

using TalviNia.Tags;

public class StoreItemWithDescription : MonoBehaviour
{
	public delegate void ItemWithDescriptionSelected(string desc);
	public static event ItemWithDescriptionSelected onSelect;

	[HideInInspector]
	[RagTag("Description")]public UILabel ItemDescription;

	public void ChangeDescription()
	{
		if(onSelect != null)
		   onSelect(ItemDescription.text);
	}
}
