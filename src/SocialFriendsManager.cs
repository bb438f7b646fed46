using System.Collections.Generic;
using System.Linq;
using online.common.services.social;

/// <summary>
/// The player's friends on the social platforms the player is logged in with: Initialize asks the
/// server which of them play the game, and keeps those in the account's FriendsList.
/// </summary>
public class SocialFriendsManager : Singleton<SocialFriendsManager>
{
    public void Initialize()
    {
        List<ExternalIdentityLookup> friends = BentoSocial.GetLoggedInFriends();
        if (friends.Count == 0)
        {
            return;
        }
        GameAccountManager account = GameAccountManager.Instance;
        account.SocialClient.ReportFriends(friends.ToArray())
            .WithSuccessHandler(response =>
            {
                account.FriendsList = response.externalIdentities.ToList();
                if (account.onClientReportFriendsSuccess != null)
                {
                    account.onClientReportFriendsSuccess();
                }
            })
            .Execute();
    }
}
