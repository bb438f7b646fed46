/*
 * Moves gamepad and key focus on a friends screen with a friends tab and an invite tab. Population
 * events from the panels only set flags, and LateUpdate acts on them once the lists have children.
 * For the friends list it selects the row at local y 0, using the accept button when that row is a
 * friend request. For the invite grid it links the search field and the first grid button up and
 * down.
 */
using UnityEngine;
using TalviNia.Tags;

public class FriendsListScreenSelectionHelper : MonoBehaviour {

	public GameObject myFriendsSelected;
    public GameObject inviteSelected;

	public GameObject myFriendsDeSelected;
	public GameObject inviteDeSelected;

	public GameObject searchField;
	public GameObject grid;
	public GameObject friendsList;

	[RagTag("Close")]
	UIButton close;

	bool populated = false;
	bool searchFlag = false;
	GameObject onDown;

	void Awake(){
		// This value is read only once. SearchButtonOnDown changes the field's onDown but not this
		// copy, so a null here sets searchFlag again on every LateUpdate.
		onDown = searchField.GetComponent<UIKeyNavigation>().onDown;
	}

	void LateUpdate () {
		if (onDown == null) {
			searchFlag = true;
		}

		if (searchFlag) {
			SearchButtonOnDown();
		}

		if (populated) {
			Transform fList = friendsList.transform;
			for (int i =0; i < fList.childCount; i++) {
				Transform child = fList.GetChild(i); // transform of this child
				// Rounding makes a row at y 0.3 count as the top row. The flag is cleared once a
				// row is selected, so this runs once per population.
				if (Mathf.RoundToInt(child.localPosition.y) == 0) {
					if (child.gameObject.GetComponent<BSFriendRequestItem>() != null) {
						RequestSelectionHelper(fList, i);
						return;
					}
					else {
						UIButton selection = fList.GetChild(i).gameObject.GetComponentInChildren<UIButton>();
						if (selection != null) {			
							UICamera.selectedObject = selection.gameObject;
							// Setting onUp to the button itself keeps focus on this row when up is
							// pressed.
							selection.GetComponent<UIKeyNavigation>().onUp = selection.gameObject;
							populated = false;	
							return;
						}
					}
				}
			}
		}
	}

	void RequestSelectionHelper (Transform fList, int i) {

		GameObject onAccept = null;
		GameObject onReject = null;

		// Both buttons are found by child name under the request row.
		onAccept = fList.GetChild(i).Find("Accept Friend Request").gameObject;
		onReject = fList.GetChild(i).Find("Reject Friend Request").gameObject;
		
		onAccept.GetComponent<UIKeyNavigation>().onUp = onAccept;
		onReject.GetComponent<UIKeyNavigation>().onUp = onReject;

		UICamera.selectedObject = onAccept;
		populated = false;
	}

    void OnEnable()
    {
        FriendFinderPanel.onRecommendFriendsPopulated += InviteTabHelper;
        FriendFinderPanel.onSearchResultsPopulated += InviteTabHelper;
		FriendManagerPanel.onFriendsPopulated += SelectFirst;
    }
	
	void OnDisable()
    {
        FriendFinderPanel.onRecommendFriendsPopulated -= InviteTabHelper;
        FriendFinderPanel.onSearchResultsPopulated -= InviteTabHelper;
		FriendManagerPanel.onFriendsPopulated -= SelectFirst;
    }

    public void SelectFirst()
    {
    	// An empty list leaves populated false, so LateUpdate selects nothing.
    	if (friendsList.transform.childCount > 0) {
    		populated = true;
    	}
    }

    public void InviteTabHelper()
    {
    	if (grid.transform.childCount > 0) {
    		searchFlag = true;
    	}
    }

    public void SearchButtonOnDown()
	{
		GameObject button = FindFirstChild(grid);
		button.GetComponent<UIKeyNavigation>().onUp = searchField;
		searchField.GetComponent<UIKeyNavigation>().onDown = button;
		searchFlag = false;	
	}

	GameObject FindFirstChild(GameObject parent){
		UIButton firstButton = parent.GetComponentInChildren<UIButton>();
		if(firstButton != null){
			return firstButton.gameObject;
		}
		// With no button in the grid, the search field is returned, so SearchButtonOnDown links
		// the field up and down to itself.
		return searchField;
	}

    public void MyFriendsClicked()
    {
        myFriendsSelected.SetActive(true);
        myFriendsDeSelected.SetActive(false);
        inviteSelected.SetActive(false);
        inviteDeSelected.SetActive(true);
    }

    // If controller is connected, select search field automatically
    public void InviteClicked()
    {
    	SearchButtonOnDown();
    	myFriendsSelected.SetActive(false);
     	inviteSelected.SetActive(true);
     	myFriendsDeSelected.SetActive(true);
     	inviteDeSelected.SetActive(false);

        if (GamepadManager.Instance.isAnyGamepadConnected())
        {
        	UICamera.selectedObject = searchField;
        }
     }
}
