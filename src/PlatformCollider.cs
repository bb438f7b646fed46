using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A platform of a stretch of level. The first time a character lands on it after stepping onto
/// it, the character is put on that stretch's path (CommonSceneNode.OnCharacterLand).
/// ResetPlatforms forgets every landing, so that a character moved by other means is put back on
/// the path of the next platform it lands on.
/// </summary>
public class PlatformCollider : MonoBehaviour
{
    private static Dictionary<GameObject, PlatformCollider> s_landedOn = new Dictionary<GameObject, PlatformCollider>();

    public static void ResetPlatforms()
    {
        s_landedOn.Clear();
    }

    /// <summary>
    /// The character now stands on this platform.
    /// </summary>
    public void OnChangedPlatform(GameObject character)
    {
        PlatformCollider landed;
        if (s_landedOn.TryGetValue(character, out landed) && landed != this)
        {
            s_landedOn.Remove(character);
        }
    }

    public void OnCharacterLand(GameObject character)
    {
        PlatformCollider landed;
        if (s_landedOn.TryGetValue(character, out landed) && landed == this)
        {
            return;
        }
        s_landedOn[character] = this;

        CommonSceneNode node = GetComponentInParent<CommonSceneNode>();
        if (node != null)
        {
            node.OnCharacterLand(this, character);
        }
    }
}
