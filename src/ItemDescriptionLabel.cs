/*
 * Shows the text sent by either static onSelect event in this object's UILabel.
 */
using TalviNia.Tags;
using UnityEngine;

public class ItemDescriptionLabel : MonoBehaviour {
	private UILabel DescriptionLabel;

	private void OnEnable() {
		StoreItemWithDescription.onSelect += ChangeDesc;
		TabDescription.onSelect += ChangeDesc;
		DescriptionLabel = this.GetComponent<UILabel>();
	}

	/// <summary>
	/// The events are static, so the handler must be removed here or it keeps firing after this
	/// label is disabled.
	/// </summary>
	private void OnDisable() {
		StoreItemWithDescription.onSelect -= ChangeDesc;
		TabDescription.onSelect -= ChangeDesc;		
	}

	private void ChangeDesc(string desc){
		DescriptionLabel.text = desc;
	}

}
