using UnityEngine;

namespace Utilities
{
    /// <summary>
    /// Places things between the world and the screen: where a world position shows on the UI,
    /// and whether it is at an edge of, or inside, the gameplay camera's view.
    /// </summary>
    public static partial class WorldObjectHelpers
    {
        /// <summary>
        /// The position in the UI camera's space over which the world position shows.
        /// </summary>
        public static Vector3 ConvertWorldPosToUIPos(Vector3 worldPos)
        {
            Vector3 viewport = Camera.main.WorldToViewportPoint(worldPos);
            viewport.z = 0f;
            Camera uiCamera = ScreenManager.Instance.MainUICamera.GetComponent<Camera>();
            return uiCamera.ViewportToWorldPoint(viewport);
        }

        public static bool IsOnLeftEdgeOfScreen(Vector3 worldPos)
        {
            return Camera.main.WorldToViewportPoint(worldPos).x <= 0f;
        }

        public static bool IsOnRightEdgeOfScreen(Vector3 worldPos)
        {
            return Camera.main.WorldToViewportPoint(worldPos).x >= 1f;
        }

        public static bool IsObjectInScreenFrame(Vector3 worldPos)
        {
            Vector3 viewport = Camera.main.WorldToViewportPoint(worldPos);
            return viewport.z > 0f && viewport.x >= 0f && viewport.x <= 1f && viewport.y >= 0f && viewport.y <= 1f;
        }
    }
}
