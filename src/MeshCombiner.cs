using UnityEngine;

/// <summary>
/// Combines the meshes of its children into one so that they draw in a single batch; on PC the
/// game removes it (CarnagePCTurnOffMeshCombiners). Nothing is drawn here.
/// </summary>
public class MeshCombiner : MonoBehaviour
{
}
