/*
 * Loading-screen view showing the current stage's name and percentage, plus an overall slider and
 * percentage. It is reached through the static Instance set in Awake.
 */
using System.Text;
using Rules;
using UnityEngine;

public class GameLoadingProgressBar : MonoBehaviour
{
	[SerializeField]
	private UISlider loadBarSlider;

	[SerializeField]
	private UILabel progressLabel;

	[SerializeField]
	private UILabel progressValueLabel;

	[SerializeField]
	private UILabel totalProgressValueLabel;

	/// <summary>
	/// Holds the last instance that ran Awake; null before any has.
	/// </summary>
	public static GameLoadingProgressBar Instance = null;

	private StringBuilder m_stringBuilder = new StringBuilder();

	private void Awake()
	{
		Instance = this;
	}

	public void SetCurrentLoadingStageName(string name)
	{
		progressLabel.text = name;
	}

	/// <summary>
	/// progress is a fraction: 0.456 gives (int)45.6 = 45, shown as "45 %". The shared builder is
	/// emptied first and its text interned, so both percentage labels reuse one builder.
	/// </summary>
	public void SetCurrentLoadingStageProgress(float progress)
	{
		m_stringBuilder.Length = 0;
		m_stringBuilder.AppendFormat("{0} %", ((int)(100f * progress)).ToString());
		progressValueLabel.text = StringBuilderIntern.Intern(m_stringBuilder);
	}

	public void SetTotalProgress(float progress)
	{
		loadBarSlider.value = progress;
		m_stringBuilder.Length = 0;
		m_stringBuilder.AppendFormat("{0} %", ((int)(100f * progress)).ToString());
		totalProgressValueLabel.text = StringBuilderIntern.Intern(m_stringBuilder);
	}
}
