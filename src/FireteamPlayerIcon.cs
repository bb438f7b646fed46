/*
 * Player icon widget that shows a user's picture, a default avatar or a numbered placeholder
 * label, and can also take a texture directly.
 */
using UnityEngine;
using online.common.services;

public class FireteamPlayerIcon : MonoBehaviour
{
    public UITexture PlayerIcon;
    public UILabel Index;
	
	void Start () 
    {
	    
	}
	
	void Update () 
    {
	
	}
    //--------------------------------------------------------------------------------------------------------------------------- >
    public void SetIcon(UserInfo user, int index = -1)
    {
        // Picture shown and number hidden by default; only the no-user-with-index case reverses
        // this.
        PlayerIcon.gameObject.SetActive(true);
        Index.gameObject.SetActive(false);
        if (user != null)
        {
            user.GetPicture(PlayerIcon);
        }
        else
        {
            // With no user and no index, the default avatar is loaded from AssetManager.
            if (index == -1)
            {
                PlayerIcon.mainTexture = Singleton<AssetManager>.Instance.GetAsset("avatar_default", "Online/") as Texture;
            }
            else
            {
                PlayerIcon.gameObject.SetActive(false);
                // The label is one-based, so index 0 reads "1".
                Index.text = (index+1).ToString();
                Index.gameObject.SetActive(true);
            }
            
        }
    }

    public void SetIcon(Texture texture)
    {
        PlayerIcon.mainTexture = texture;
        PlayerIcon.gameObject.SetActive(true);
        Index.gameObject.SetActive(false);
    }
    //--------------------------------------------------------------------------------------------------------------------------- >
}
