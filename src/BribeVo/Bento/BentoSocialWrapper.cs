using System;
using System.Linq;
using online.common.services.accounts;
using online.common.services.social;
using PlatformSignIn;

namespace BribeVo.Bento
{
    /// <summary>
    /// One social platform the player can log in with. Login signs the player in on the platform
    /// and links that identity, with the player's name there (or the name given), to the game
    /// account on the server; onLoggedIn then tells its listeners, with the wrapper and the
    /// platform's account id, and onLoginFailed tells them of a refused sign-in.
    /// </summary>
    public class BentoSocialWrapper
    {
        public static event Action<BentoSocialWrapper, string> onLoggedIn;

        /// <summary>
        /// The platform refused the sign-in: the wrapper and why.
        /// </summary>
        public static event Action<BentoSocialWrapper, string> onLoginFailed;

        private readonly ExternalIdentityProvider m_provider;

        public BentoSocialWrapper(ExternalIdentityProvider provider)
        {
            m_provider = provider;
        }

        public bool IsLoggedIn
        {
            get { return SignInService.IsSignedIn(m_provider.ToString()); }
        }

        /// <summary>
        /// The player's friends on the platform.
        /// </summary>
        public ExternalIdentityLookup[] GetFriends()
        {
            return SignInService.GetFriendIds(m_provider.ToString()).Select(id => new ExternalIdentityLookup { provider = m_provider, id = id }).ToArray();
        }

        public void Login(string displayName = null)
        {
            SignInService.SignIn(m_provider.ToString(), (signedIn, accountId, platformName, authToken) =>
            {
                if (!signedIn)
                {
                    if (onLoginFailed != null)
                    {
                        onLoginFailed(this, m_provider + " sign-in refused");
                    }
                    return;
                }
                ExternalAuthentication[] externalAuthentications = { new ExternalAuthentication { provider = m_provider, externalUserId = accountId, authToken = authToken } };
                GameAccountManager.Instance.AccountsClient.LinkExternalIdentity(displayName ?? platformName, externalAuthentications)
                    .WithSuccessHandler(resp =>
                    {
                        if (onLoggedIn != null)
                        {
                            onLoggedIn(this, accountId);
                        }
                    })
                    .Execute();
            });
        }
    }
}
