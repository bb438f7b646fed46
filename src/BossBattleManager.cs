using UnityEngine;

/// <summary>
/// Part of a boss's stretch of level: the two points a tether between the player and the boss
/// runs between.
/// </summary>
public class BossBattleManager : MonoBehaviour
{
    public GameObject tetherStart;
    public GameObject tetherEnd;

    public GameObject GetTetherStartPosition()
    {
        return tetherStart;
    }

    public GameObject GetTetherEndPosition()
    {
        return tetherEnd;
    }
}
