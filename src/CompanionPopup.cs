/*
 * Shows the popup's visuals after the child inventory item is pressed and hides them on a later
 * left mouse press. Update looks for the item's UIEventTrigger every frame until it can attach
 * ButtonClicked once, and ButtonClicked only raises a flag that Update acts on.
 */
using UnityEngine;
using TalviNia;

public class CompanionPopup : MonoBehaviour
{
	public TalviNia.InventoryComponentHandler componentHandler;
	public GameObject visuals;
	public BoxCollider compainionDescriptionButtonCollider;
	private EventDelegate buttonClickedDelegate;
	private bool buttonEventAdded = false;
	private UIEventTrigger itemUIEventTrigger = null;
	private bool makeActive = false;

	void Start()
	{
		visuals.SetActive(false);
		buttonClickedDelegate = new EventDelegate(ButtonClicked);
	}

	void Update()
	{
		// attach our callback to the item clicked
		InventoryItemModule item = gameObject.GetComponentInChildren<InventoryItemModule>();
		if(null != item)
		{
            itemUIEventTrigger = item.gameObject.GetComponent<UIEventTrigger>();
			if (null != itemUIEventTrigger && !buttonEventAdded)
			{
                itemUIEventTrigger.onPress.Add(buttonClickedDelegate);
                buttonEventAdded = true;
			}
		}

		// When the flag is set this branch wins, so the mouse press that opened the popup cannot
		// also close it in the same frame.
		if (makeActive && !visuals.activeInHierarchy)
		{
			visuals.SetActive(true);
            makeActive = false;
		}
		else if(Input.GetMouseButtonDown(0))
        {
			visuals.SetActive(false);
		}
	}

	public void ButtonClicked()
	{
		if (!visuals.activeInHierarchy)
		{
			makeActive = true;
		}
	}
}
