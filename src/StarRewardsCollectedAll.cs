/*
 * Shows only the current star count; the two target arguments are accepted but not used.
 */
using UnityEngine;
using Rules;

public class StarRewardsCollectedAll : MonoBehaviour
{
    public UILabel starLabel;
    public void PrepareDisplay(int currentStars, int targetStars, int previousTargetStars)
    {
        starLabel.text = currentStars.ToString();
    }
}
