/*
 * An empty MonoBehaviour, with no fields or methods of its own.
 */
using UnityEngine;
using Rules;

public class DebugCameraPolicies : MonoBehaviour {
}
