/*
 * Keeps this object's local position pinned to a point along a horizontally filling sprite, and
 * moves it whenever the bar's fillAmount changes.
 */
using UnityEngine;

public class AttachToProgressBar : MonoBehaviour {

	public enum AttachType
	{
		End,
		Middle,
		Custom
	}

	public AttachType m_attachType;
	public Vector2 m_offset = Vector2.zero;
	public float m_customRatio;
	public UISprite m_progressBar;

	private UIWidget widget;
	public bool m_debugAlwaysUpdate = false;
	private float m_lastPercent = -1000;
	


	// Use this for initialization
	void Start () {
		// This overrides the Inspector setting, so forced per-frame updates only happen if the
		// flag is set after Start.
		m_debugAlwaysUpdate = false;

		widget = m_progressBar.GetComponent<UIWidget>();

		if (m_progressBar != null)
		{
			UpdatePosition();
		}
	}
	
	// Update is called once per frame
	void Update () {
		if ((m_progressBar != null && m_lastPercent != m_progressBar.fillAmount) || m_debugAlwaysUpdate)
		{
			UpdatePosition();
		}
	}

	private void UpdatePosition()
	{
		float percent = m_progressBar.fillAmount;
		Vector3 newPos = m_progressBar.transform.localPosition;

		// The shift is the bar's width times the fill fraction, scaled by the attach type: width
		// 200 at fill 0.5 gives +100 for End and +50 for Middle.
		switch(m_attachType)
		{
		case AttachType.End:
			newPos.x += widget.width * percent;
			break;
		case AttachType.Middle:
			newPos.x += widget.width * (percent * 0.5f);
			break;
		case (AttachType.Custom):
			newPos.x += widget.width * (percent * m_customRatio);
			break;
		default:
			break;
		}
		newPos.x += m_offset.x;
		newPos.y += m_offset.y;

		this.transform.localPosition = newPos;

		// Recorded so that Update skips recalculation until fillAmount changes again.
		m_lastPercent = percent;
	}

	public void SetRatio(float ratio)
	{
		m_customRatio = ratio;
	}
}
