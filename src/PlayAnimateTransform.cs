/*
 * Plays the assigned AnimateTransform when a collider enters this trigger. With PlayerOnly set,
 * only an object whose combat data marks it as the main player character starts it, and objects
 * without combat data are ignored.
 */
using UnityEngine;

public class PlayAnimateTransform : MonoBehaviour
{
    public bool PlayerOnly = true;
    public AnimateTransform animateTarget;
    public void OnTriggerEnter(Collider other)
	{
        if (animateTarget != null)
        {
            if (PlayerOnly == false)
            {
                animateTarget.PlayAnimateTransform();
            }
            else if (other != null)
            {
                var combatData = ComponentAccessor.GetAccessor(other.gameObject).combatData;
                if (combatData != null && combatData.IsMainPlayerCharacter)
                {
                    animateTarget.PlayAnimateTransform();
                }
            }
        }
    }

}
