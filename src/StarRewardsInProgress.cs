/*
 * Fills three labels with the star counts and sets the progress slider to the fraction of the way
 * from the previous target to the next.
 */
using UnityEngine;
using Rules;

public class StarRewardsInProgress : MonoBehaviour
{
    // Instance Variables
    public UILabel totalStarsLabel;
    public UILabel previousTargetLabel;
    public UILabel currentTargetLabel;
    public UISlider starProgressSlider;

    // Functions
    public void PrepareDisplay(int currentStars, int targetStars, int previousTargetStars)
    {
        totalStarsLabel.text = currentStars.ToString();
        previousTargetLabel.text = previousTargetStars.ToString();
        currentTargetLabel.text = targetStars.ToString();

        // With a previous target of 10, a target of 20 and 15 stars, the slider reads (15 - 10) /
        // (20 - 10) = 0.5.
        if (previousTargetStars < currentStars && previousTargetStars < targetStars)
        {
            starProgressSlider.sliderValue = (currentStars - previousTargetStars) / (float)(targetStars - previousTargetStars);
        }
        else
        {
            // Otherwise the fraction runs from zero stars: 3 of 5 reads 0.6.
            starProgressSlider.sliderValue = currentStars / (float)targetStars;
        }
    }
}
