using UnityEngine;

/// <summary>
/// The camera's bloom image effect: its settings, and the flags MobileBloomSettings sets when it
/// picks one effect among several cameras. Nothing is rendered.
/// </summary>
public class GARLETORMobileBloom : MonoBehaviour
{
    public float intensity = 0.5f;
    public float threshhold = 0.6f;
    public float blurWidth = 1.0f;
    public bool fastApproximation;
    public bool isFromSettings;
    public bool isRedundant;
}
