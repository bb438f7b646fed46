/*
 * Shows one user: SetUser renames the object from the user's display name and id and passes the
 * user and the "AVATAR" texture to UserInfoExtention.GetPicture.
 */
using UnityEngine;

public class AvatarModule : ModuleContext
{

	private UITexture userPortrait;
	
	public void SetUser(online.common.services.UserInfo user)
	{
		if(userPortrait == null)
			userPortrait = GetElement<UITexture>("AVATAR");
		
		gameObject.name = "Avatar : " + user.displayName + " : " + user.id;
		UserInfoExtention.GetPicture(user, userPortrait);
	}
	
	public void SetUserPortraitColor(Color col)
	{
		if(userPortrait == null)
			userPortrait = GetElement<UITexture>("AVATAR");	
		
		userPortrait.color = col;
	}
}
