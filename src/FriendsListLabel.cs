/*
 * Rebuilds the label every frame as a "Friends" heading followed by one display name per line from
 * the online manager's friends list. If the object has no UILabel, nothing is shown.
 */
using UnityEngine;
using online.common.services.social;

public class FriendsListLabel : MonoBehaviour
{
	private UILabel label;


	// Use this for initialization
	void Start () 
	{
		label = gameObject.GetComponent<UILabel>();
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(label != null)
		{
			string friendsList = "Friends\n";
			foreach (ExternalIdentityDTO externalIdentityDto in CarnageOnlineManager.Instance.FriendsList)
			{
				friendsList = friendsList + externalIdentityDto.userInfo.displayName + "\n";
			}
			label.text = friendsList;
		}
	}
}
