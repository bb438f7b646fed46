using System.Collections.Generic;
using System.Linq;
using BribeVo.Bento;
using online.common.services.social;

/// <summary>
/// The Bento social layer: the social platforms the player can log in with, one wrapper each.
/// </summary>
public static class BentoSocial
{
    public enum WrapperType
    {
        Facebook,
        GooglePlay,
        GameCenter
    }

    private static readonly Dictionary<WrapperType, BentoSocialWrapper> s_wrappers = new Dictionary<WrapperType, BentoSocialWrapper>
    {
        { WrapperType.Facebook, new BentoSocialWrapper(ExternalIdentityProvider.Facebook) },
        { WrapperType.GooglePlay, new BentoSocialWrapper(ExternalIdentityProvider.GooglePlay) },
        { WrapperType.GameCenter, new BentoSocialWrapper(ExternalIdentityProvider.GameCenter) }
    };

    public static bool IsLoggedIn(WrapperType wrapperType)
    {
        return s_wrappers[wrapperType].IsLoggedIn;
    }

    public static void Login(WrapperType wrapperType, string displayName = null)
    {
        s_wrappers[wrapperType].Login(displayName);
    }

    /// <summary>
    /// The player's friends on every platform the player is logged in with.
    /// </summary>
    public static List<ExternalIdentityLookup> GetLoggedInFriends()
    {
        return s_wrappers.Values.Where(x => x.IsLoggedIn).SelectMany(x => x.GetFriends()).ToList();
    }
}
