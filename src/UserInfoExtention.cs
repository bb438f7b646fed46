using UnityEngine;
using online.common.services;

/// <summary>
/// Shows a user's picture: the photo downloaded for them, or the default avatar, which is always
/// at hand in the resources (a leaderboard shows it in a level too, where the asset manager loads
/// nothing new).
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
            texture.mainTexture = Resources.Load<Texture>("Online/avatar_default");
        }
    }
}
