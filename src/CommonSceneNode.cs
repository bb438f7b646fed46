using UnityEngine;

/// <summary>
/// A stretch of level built from one prefab. The rules name it (IGameCallbacks.ReuseCommonNode,
/// EventNode.SceneNode); its members belong to the level code.
/// </summary>
public class CommonSceneNode : MonoBehaviour
{
}
