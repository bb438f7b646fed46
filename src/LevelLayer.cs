using UnityEngine;

/// <summary>
/// A Unity component with no logic; it only carries this layer reference.
/// </summary>
public class LevelLayer : MonoBehaviour
{
    public Rules.PrefabGroupLayer m_prefabGroupLayer;
}
