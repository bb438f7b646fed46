/*
 * Health bar variant that loads the dangerous prefab and places the bar 1.7 units above the head
 * with no sideways shift.
 */
using UnityEngine;

public class HealthBarDangerous : HealthBar
{

    protected override string healthBarPrefabReference { get { return "Prefabs/HealthBarSmallDangerous"; } }

    protected override Vector3 PositionOffset
    {
        get
        {
            if (PositionOffsetVector == Vector3.zero)
            {
                PositionOffsetVector = new Vector3(0.0f, 1.7f, 0.0f);
            }
            return PositionOffsetVector;
        }
    }

}
