using UnityEngine;

public class SelectionHelper : UIKeyNavigation {

	InventoryItemModule item;

	// Use this for initialization
	void Start () {
		item = gameObject.GetComponent<InventoryItemModule>();
	}
	
	// Update is called once per frame
	void Update () {
		// Clears the item's highlight on every frame it is not NGUI's selected object.
		if(gameObject != UICamera.selectedObject) {
			item.Select(false);
		}
	}

	protected override void OnKey (KeyCode key)
	{
		base.OnKey (key);
	}
}
