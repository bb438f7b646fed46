using UnityEngine;
using online.common.services;

/// <summary>
/// Shows a user's picture: the photo downloaded for them, or the default avatar.
/// </summary>
public static class UserInfoExtention
{
    public static void GetPicture(this UserInfo user, UITexture texture)
    {
        Texture2D photo;
        if (CarnageOnlineManager.Instance != null && CarnageOnlineManager.Instance.cachedPhotos.TryGetValue(user.id, out photo))
        {
            texture.mainTexture = photo;
        }
        else
        {
            texture.mainTexture = Singleton<AssetManager>.Instance.GetAsset("avatar_default", "Online/") as Texture;
        }
    }
}
