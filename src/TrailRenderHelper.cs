using UnityEngine;

/// <summary>
/// Drives a trail effect: it plays while its object is active and, once asked to fade out, stops
/// playing after fadeTime seconds. Nothing is drawn.
/// </summary>
public class TrailRenderHelper : MonoBehaviour
{
    public float fadeTime = 0.5f;

    private float m_fadeTimer = -1.0f;
    private bool m_isPlaying;

    public bool isPlaying
    {
        get { return m_isPlaying; }
    }

    public void OnEnable()
    {
        m_isPlaying = true;
        m_fadeTimer = -1.0f;
    }

    public void FadeOut()
    {
        if (m_isPlaying && m_fadeTimer < 0.0f)
        {
            m_fadeTimer = fadeTime;
        }
    }

    public void Update()
    {
        if (m_fadeTimer >= 0.0f)
        {
            m_fadeTimer -= Time.deltaTime;
            if (m_fadeTimer <= 0.0f)
            {
                m_fadeTimer = -1.0f;
                m_isPlaying = false;
            }
        }
    }
}
