using System.Collections;
using UnityEngine;

/// <summary>
/// When played, moves, turns and scales its transform from where it stands by the given offsets
/// over duration seconds, eased by curve. A play while it runs is ignored.
/// </summary>
public class AnimateTransform : MonoBehaviour
{
    public Vector3 positionOffset = Vector3.zero;
    public Vector3 rotationOffset = Vector3.zero;
    public Vector3 scaleMultiplier = Vector3.one;
    public float duration = 1f;
    public AnimationCurve curve = new AnimationCurve(new Keyframe(0f, 0f, 1f, 1f), new Keyframe(1f, 1f, 1f, 1f));

    private bool m_playing = false;

    public void PlayAnimateTransform()
    {
        if (!m_playing)
        {
            StartCoroutine(Animate());
        }
    }

    private IEnumerator Animate()
    {
        m_playing = true;
        Vector3 startPosition = transform.localPosition;
        Quaternion startRotation = transform.localRotation;
        Vector3 startScale = transform.localScale;
        Vector3 endScale = Vector3.Scale(startScale, scaleMultiplier);
        for (float time = 0f; time < duration; time += Time.deltaTime)
        {
            float t = curve.Evaluate(time / duration);
            transform.localPosition = startPosition + positionOffset * t;
            transform.localRotation = startRotation * Quaternion.Euler(rotationOffset * t);
            transform.localScale = Vector3.Lerp(startScale, endScale, t);
            yield return null;
        }
        transform.localPosition = startPosition + positionOffset;
        transform.localRotation = startRotation * Quaternion.Euler(rotationOffset);
        transform.localScale = endScale;
        m_playing = false;
    }
}
