using UnityEngine;

namespace Utilities
{
    /// <summary>
    /// Game-wide actions: the dialogs that end the session when it can't go on (a server error,
    /// new content on the server) and quit so that the player starts again, the app's store page,
    /// and the local player's game object.
    /// </summary>
    public static class GameLogicHelpers
    {
        public const string APP_PAGE_URL = "http://www.studio.example/";

        public static void LaunchResetAppScreen()
        {
            ShowQuitDialog("reset_app_title", "reset_app_description");
        }

        public static void LaunchResetNewContentScreen()
        {
            ShowQuitDialog("new_content_title", "new_content_description");
        }

        public static void GoToAppPage()
        {
            Application.OpenURL(APP_PAGE_URL);
        }

        /// <summary>
        /// The player in the level being played, else the inventory model.
        /// </summary>
        public static GameObject GetPlayerGameObject()
        {
            if (Singleton<LevelManager>.Exists && Singleton<LevelManager>.Instance.MainPlayer != null)
            {
                return Singleton<LevelManager>.Instance.MainPlayer.go;
            }
            return Singleton<GameManager>.Instance.SessionData.InventoryPlayerObject.go;
        }

        private static void ShowQuitDialog(string titleId, string descriptionId)
        {
            TalviNia.LocManager loc = TalviNia.LocManager.Instance;
            ScreenManager.Instance.PushScreen<UIDialogScreen>().Setup(loc.GetLocString(titleId), loc.GetLocString(descriptionId),
                new UIDialogScreen.ButtonParams(loc.GetLocString("BS_Ok"), Color.white, Application.Quit));
        }
    }
}
