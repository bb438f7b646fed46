using UnityEngine;

/// <summary>
/// Fades the light on its object between off and onIntensity over fadeTime seconds. It starts on;
/// Toggle turns the fade the other way.
/// </summary>
public class LightFader : MonoBehaviour
{
    public float onIntensity = 1.0f;
    public float fadeTime = 1.0f;

    private bool m_on = true;

    public void Toggle()
    {
        m_on = !m_on;
    }

    public void Update()
    {
        Light light = GetComponent<Light>();
        if (light != null)
        {
            float step = fadeTime > 0.0f ? onIntensity * Time.deltaTime / fadeTime : onIntensity;
            float goal = m_on ? onIntensity : 0.0f;
            light.intensity = light.intensity < goal ? Mathf.Min(goal, light.intensity + step) : Mathf.Max(goal, light.intensity - step);
        }
    }
}
