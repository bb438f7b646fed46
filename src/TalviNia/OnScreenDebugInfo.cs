using UnityEngine;

namespace TalviNia
{
    /// <summary>
    /// The on-screen debug overlay of a camera; debug builds enable it.
    /// </summary>
    public class OnScreenDebugInfo : MonoBehaviour
    {
    }
}
