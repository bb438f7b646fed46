/*
 * Scales this object horizontally to the label's text width plus padding, keeping the original y
 * scale. Start records the starting scales. Update recalculates only when the label's relative
 * size changes, or on every frame when m_debugAlwaysUpdate is set.
 */
using UnityEngine;

public class ResizeToFitText : MonoBehaviour
{
	public UILabel m_label;

	public float m_paddingX = 10f;

	private Vector3 m_originalScale;

	private Vector3 m_textScale;

	private Vector2 m_lastRelativeSize;

	public bool m_debugAlwaysUpdate;

	private void Start()
	{
		m_originalScale = base.transform.localScale;
		m_textScale = m_label.transform.localScale;
		UpdateScale();
	}

	private void Update()
	{
		if (m_lastRelativeSize != m_label.relativeSize || m_debugAlwaysUpdate)
		{
			UpdateScale();
		}
	}

	private void UpdateScale()
	{
		// Stored first, so Update skips frames until the text size changes again.
		m_lastRelativeSize = m_label.relativeSize;
		Vector2 vector = m_originalScale;
		vector.x = m_lastRelativeSize.x;
		// The width is the relative text width times the label's x scale, plus the padding. For
		// example, a width of 5, a scale of 20 and a padding of 10 give 110.
		vector.x = vector.x * m_textScale.x + m_paddingX;
		base.transform.localScale = vector;
	}
}
