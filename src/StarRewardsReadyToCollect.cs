/*
 * Writes the current, previous and next star counts to their labels as text, with no progress
 * slider.
 */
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
        previousTargetLabel.text = previousTargetStars.ToString();
        currentTargetLabel.text = targetStars.ToString();
    }
}
