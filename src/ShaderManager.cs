using UnityEngine;

/// <summary>
/// The lighting rig's shader setup: the materials of objects spawned under the rig are handed to
/// it, and it is told when the rig's lighting is ready. Nothing is rendered, so it keeps neither.
/// </summary>
public class ShaderManager : MonoBehaviour
{
    public void OnLightingInitializationComplete()
    {
    }

    public void UpdateExternalMaterial(Material material)
    {
    }
}
