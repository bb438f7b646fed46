using UnityEngine;

/// <summary>
/// Part of an effect that plays an animation of its own; Reset starts it again from the
/// beginning when the effect is played.
/// </summary>
public class VFXControlHelper : MonoBehaviour
{
    public void Reset()
    {
        Animation animation = GetComponent<Animation>();
        if (animation != null)
        {
            animation.Play();
        }
    }
}
