using UnityEngine;
using Rules;

public class StarRewardsReadyToCollect : MonoBehaviour
{
    // Instance Variables
    public UILabel totalStarsLabel;
    public UILabel previousTargetLabel;
    public UILabel currentTargetLabel;

    // Functions
    public void PrepareDisplay(int currentStars, int targetStars, int previousTargetStars)
    {
        totalStarsLabel.text = currentStars.ToString();
        // Both target labels show targetStars; previousTargetStars goes unused.
        previousTargetLabel.text = targetStars.ToString();
        currentTargetLabel.text = targetStars.ToString();
    }
}
