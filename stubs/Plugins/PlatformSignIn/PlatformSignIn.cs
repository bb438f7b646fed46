// Stand-in for the platform sign-in SDKs that the game's Bento social wrappers drive (the
// Facebook SDK, Google Play Games sign-in, Game Center), written for this project from its
// callers: not the libraries' code. No platform is reachable here: a sign-in signs the player in
// at once as a local identity on the platform the game names (its account id made from that
// platform and the name of this machine's user, with a new auth token each time), and the player
// has no friends there.

using System;
using System.Collections.Generic;

namespace PlatformSignIn
{
    /// <summary>
    /// Signs the player in on a platform, named as the game names its identity providers.
    /// </summary>
    public static class SignInService
    {
        /// <summary>
        /// The platforms the player has signed in on.
        /// </summary>
        static readonly HashSet<string> signedIn = new HashSet<string>();

        public static bool IsSignedIn(string platform)
        {
            return signedIn.Contains(platform);
        }

        /// <summary>
        /// Answers through onComplete whether the player signed in, and if so the platform's
        /// account id and an auth token for it.
        /// </summary>
        public static void SignIn(string platform, Action<bool, string, string> onComplete)
        {
            signedIn.Add(platform);
            onComplete(true, platform + "." + Environment.UserName, Guid.NewGuid().ToString("N"));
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
