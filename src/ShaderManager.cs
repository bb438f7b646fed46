using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The lighting rig's shader setup: the materials of objects spawned under the rig are handed to
/// it, and it notes when the rig's lighting is ready. Nothing is rendered.
/// </summary>
public class ShaderManager : MonoBehaviour
{
    private List<Material> m_externalMaterials = new List<Material>();
    private bool m_lightingInitialized;

    public void OnLightingInitializationComplete()
    {
        m_lightingInitialized = true;
    }

    public void UpdateExternalMaterial(Material material)
    {
        if (material != null && !m_externalMaterials.Contains(material))
        {
            m_externalMaterials.Add(material);
        }
    }
}
