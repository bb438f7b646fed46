/*
 * Health bar variant that only swaps in the green prefab path.
 */
using UnityEngine;

public class HealthBarGreen : HealthBar
{
    protected override string healthBarPrefabReference { get { return "Prefabs/HealthBarSmallGreen"; } }

}
