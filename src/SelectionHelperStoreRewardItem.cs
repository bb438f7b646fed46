using UnityEngine;

public class SelectionHelperStoreRewardItem : UIKeyNavigation {

	StoreRewardItemModule storeItem;
	
	// Use this for initialization
	void Start () {
		// Unlike SelectionHelper, the module is found on this object or any parent.
		storeItem = gameObject.GetComponentInParent<StoreRewardItemModule>();
	}
	
	// Update is called once per frame
	void Update () {
		if(gameObject != UICamera.selectedObject) {
			storeItem.Select(false);
		}
	}
	
	protected override void OnKey (KeyCode key)
	{
		base.OnKey (key);
	}
}
