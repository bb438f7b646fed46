// Stand-in for the platform sign-in SDKs that the game's Bento social wrappers drive (the
// Facebook SDK, Google Play Games sign-in, Game Center), written for this project from its
// callers: not the libraries' code. No platform is reachable here: a sign-in signs the player of
// the data folder (GAME_DATA_DIR) in at once as a local identity on the platform the game names
// (its account id made from that platform, the name of this machine's user and the data folder's
// name, which is also the player's name there, with a new auth token each time). The identities
// signed in on a platform on this machine are kept beside the data folders, so that a sign-in
// lasts, and a player's friends there are the other identities signed in on it.

using System;
using System.IO;
using System.Linq;
using UnityEngine;

namespace PlatformSignIn
{
    /// <summary>
    /// Signs the player in on a platform, named as the game names its identity providers.
    /// </summary>
    public static class SignInService
    {
        public static bool IsSignedIn(string platform)
        {
            return File.Exists(Path.Combine(SignedInFolder(platform), AccountId(platform)));
        }

        /// <summary>
        /// Answers through onComplete whether the player signed in, and if so the platform's
        /// account id, the player's name there and an auth token for it.
        /// </summary>
        public static void SignIn(string platform, Action<bool, string, string, string> onComplete)
        {
            Directory.CreateDirectory(SignedInFolder(platform));
            File.WriteAllText(Path.Combine(SignedInFolder(platform), AccountId(platform)), string.Empty);
            onComplete(true, AccountId(platform), DataFolder.Name, Guid.NewGuid().ToString("N"));
        }

        /// <summary>
        /// The account ids of the signed-in player's friends on the platform.
        /// </summary>
        public static string[] GetFriendIds(string platform)
        {
            return Directory.GetFiles(SignedInFolder(platform)).Select(Path.GetFileName).Where(id => id != AccountId(platform)).ToArray();
        }

        /// <summary>
        /// The data folder of the player who signs in.
        /// </summary>
        static DirectoryInfo DataFolder
        {
            get { return new DirectoryInfo(Application.persistentDataPath).Parent; }
        }

        static string AccountId(string platform)
        {
            return platform + "." + Environment.UserName + "." + DataFolder.Name;
        }

        /// <summary>
        /// The folder of the identities signed in on the platform, an empty file each named by its
        /// account id, in the folder that holds the data folder.
        /// </summary>
        static string SignedInFolder(string platform)
        {
            return Path.Combine(DataFolder.Parent.FullName, "platform-sign-in", platform);
        }
    }
}
