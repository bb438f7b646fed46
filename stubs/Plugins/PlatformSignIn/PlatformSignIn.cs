// Stand-in for the platform sign-in SDKs that the game's Bento social wrappers drive (the
// Facebook SDK, Google Play Games sign-in, Game Center), written for this project from its
// callers: not the libraries' code. No outside account exists here: nobody is signed in and every
// sign-in is refused, so the game plays on its guest device account.

using System;

namespace PlatformSignIn
{
    /// <summary>
    /// Signs the player in on a platform, named as the game names its identity providers.
    /// </summary>
    public static class SignInService
    {
        public static bool IsSignedIn(string platform)
        {
            return false;
        }

        /// <summary>
        /// Answers through onComplete whether the player signed in, and if so the platform's
        /// account id and an auth token for it.
        /// </summary>
        public static void SignIn(string platform, Action<bool, string, string> onComplete)
        {
            onComplete(false, null, null);
        }

        /// <summary>
        /// The account ids of the signed-in player's friends on the platform.
        /// </summary>
        public static string[] GetFriendIds(string platform)
        {
            return new string[0];
        }
    }
}
