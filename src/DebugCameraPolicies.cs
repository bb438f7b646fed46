using UnityEngine;
using Rules;
using GARLETOREditor;

/// <summary>
/// An empty component with no fields or behavior.
/// </summary>
public class DebugCameraPolicies : MonoBehaviour {
}
