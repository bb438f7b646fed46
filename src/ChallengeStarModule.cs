/*
 * Shows a challenge's score and a pass or fail mark, with the fail and success elements toggled
 * opposite each other.
 */
using UnityEngine;

public class ChallengeStarModule : ModuleContext
{
    public void SetCompleted(bool isCompleted, float score)
    {
        UILabel label = GetLabel("score");

        if (  label != null )
        {
            // The score is truncated, so 87.9 shows as "87".
            label.text = ((int)score).ToString();
        }

        GameObject fail = GetElement("fail", true);

        if (fail != null)
        {
            fail.SetActive( !isCompleted );
        }

        GameObject success = GetElement("success", true);

        if (success != null)
        {
            success.SetActive( isCompleted );
        }

    }
}
