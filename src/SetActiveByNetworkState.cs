/*
 * Each frame, once a GameAccountManager exists, shows this object while the player is logged in.
 * When showWhenConnected is false, it shows the object while logged out instead.
 */
using UnityEngine;

public class SetActiveByNetworkState : MonoBehaviour
{
	public bool showWhenConnected = true;

	private void Update()
	{
		if (GameAccountManager.Exists)
		{
			bool show = CarnageOnlineManager.Instance.IsLoggedIn();
			if (!showWhenConnected)
			{
				show = !show;
			}
			base.gameObject.SetActive(show);
		}
	}
}
