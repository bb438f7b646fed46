using UnityEngine;

/// <summary>
/// Tells whether the game runs on an Android TV: an Android device with no touch screen.
/// </summary>
public class AndroidDeviceInfo : MonoBehaviour
{
    public static bool IsTVDeviceWithAndroidOS()
    {
        return Application.platform == RuntimePlatform.Android && !Input.touchSupported;
    }
}
