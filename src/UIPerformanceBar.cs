/*
 * Reflects the main player's performance each frame by toggling the object for the current score
 * multiplier and setting a slider value. When every multiplier key has a fake angle, the slider is
 * mapped piecewise so each performance stage lands on its configured angle; otherwise it shows the
 * raw percentage, optionally scaled. Nothing updates until a main player with combat data exists.
 */
using UnityEngine;

public class UIPerformanceBar : MonoBehaviour
{
	[SerializeField]
	private UISlider SliderBar;
	[SerializeField]
	private UILabel ScoreMultiplier;
	[SerializeField]
	private float m_finalValueCutoff;
	[SerializeField]
	private int[] m_scoreMultiplierKeyValues;
	[SerializeField]
	private GameObject[] m_scoreMultiplierObjects;
	[SerializeField]
	private float[] m_scoreMultiplierFakeAngles;
	[SerializeField]
	private UITweener[] m_scoreCounterActiveTweens;

	private UICounterDisplay m_scoreMultiplierCounter;

	// Keeping a cache not to request MainPlayer.combatData every frame.
	CombatData mpCD;
	/// <summary>
	/// Fetched lazily and then kept; once set, it is never refreshed, even if the main player
	/// changes.
	/// </summary>
	public CombatData MainPlayerCD {
		get
		{
			if ((mpCD == null) && Singleton<LevelManager>.Exists && (Singleton<LevelManager>.Instance.MainPlayer != null))
			{
				mpCD = Singleton<LevelManager>.Instance.MainPlayer.combatData;
			}
			return mpCD;
		}
	}

	/// <summary>
	/// Values of zero or below skip all display changes, so with -1 the first reading is only
	/// recorded.
	/// </summary>
	private int m_currentScoreMultiplier = -1;

	private System.Collections.Generic.Dictionary<int, GameObject> m_scoreMultiplierMap = new System.Collections.Generic.Dictionary<int, GameObject>();
	private System.Collections.Generic.Dictionary<int, float> m_scoreMultiplierAnglesMap = new System.Collections.Generic.Dictionary<int, float>();

	void Awake()
	{
		m_scoreMultiplierCounter = ScoreMultiplier.GetComponent<UICounterDisplay>();
		// The three arrays are parallel by index, and a repeated key makes Dictionary.Add throw.
		for (int i = 0; i < m_scoreMultiplierKeyValues.Length; ++i)
		{
			m_scoreMultiplierMap.Add(m_scoreMultiplierKeyValues[i], m_scoreMultiplierObjects[i]);
		}

		if (m_scoreMultiplierFakeAngles.Length > 0)
		{
			for (int i = 0; i < m_scoreMultiplierKeyValues.Length; ++i)
			{
				m_scoreMultiplierAnglesMap.Add(m_scoreMultiplierKeyValues[i], m_scoreMultiplierFakeAngles[i]);
			}
		}
	}

	void Update()
	{
		if (MainPlayerCD == null) return;
		UpdateScoreMultiplier();
		UpdateSliderBar();
	}

	private void UpdateSliderBar()
	{
		// The angle map holds one entry per key only when fake angles were given.
		if (m_scoreMultiplierAnglesMap.Count == m_scoreMultiplierKeyValues.Length)
		{
			float maxFakeAngle = m_scoreMultiplierFakeAngles[m_scoreMultiplierFakeAngles.Length - 1];
			Rules.PerformanceStage currentPerformanceStage = null;
			// Picks the stage with the highest Points strictly below the performance percentage on
			// a 0–100 scale.
			foreach (Rules.PerformanceStage ps in CombatData.performanceTuningData.PerformaceStrata)
			{
				if (ps.Points < MainPlayerCD.GetPerformancePercentage() * 100.0f)
				{
					if(currentPerformanceStage == null || ps.Points > currentPerformanceStage.Points)
					{
						currentPerformanceStage = ps;
					}
				}
			}

			Rules.PerformanceStage nextPerformanceStage = null;
			if(currentPerformanceStage != null)
			{
				int indexOfCurrent = CombatData.performanceTuningData.PerformaceStrata.IndexOf(currentPerformanceStage);
				// The next stage is the following list entry, so this relies on the strata being
				// sorted by ascending Points.
				if (indexOfCurrent < CombatData.performanceTuningData.PerformaceStrata.Count - 1)
				{
					nextPerformanceStage = CombatData.performanceTuningData.PerformaceStrata[indexOfCurrent + 1];
				}
			}

			float currentPerformanceIndex = 0.0f;
			if(currentPerformanceStage != null)
			{
				currentPerformanceIndex = currentPerformanceStage.Points;
			}
			// Below every stage, the bar heads toward the first stage and first angle; past the
			// last stage, it heads to 100 and the last angle.
			float nextPerformanceIndex = CombatData.performanceTuningData.PerformaceStrata[0].Points;
			if(nextPerformanceStage != null)
			{
				nextPerformanceIndex = nextPerformanceStage.Points;
			}
			else if(currentPerformanceStage != null)
			{
				nextPerformanceIndex = 100;
			}

			float currentAxisPos = currentPerformanceIndex / 100.0f * 360.0f;
			float nextAxisPos = nextPerformanceIndex / 100.0f * 360.0f;

			float currentPerformanceAngle = 0.0f;
			if(currentPerformanceStage != null)
			{
				// Throws KeyNotFoundException if a stage's ScoreMultiplier is not among the
				// configured keys.
				currentPerformanceAngle = m_scoreMultiplierAnglesMap[(int)currentPerformanceStage.ScoreMultiplier];
			}
			float nextPerformanceAngle = m_scoreMultiplierFakeAngles[0];
			if(nextPerformanceStage != null)
			{
				nextPerformanceAngle = m_scoreMultiplierAnglesMap[(int)nextPerformanceStage.ScoreMultiplier];
			}
			else if(currentPerformanceStage != null)
			{
				nextPerformanceAngle = maxFakeAngle;
			}

			// Fake-angle degrees per degree of real performance; equal axis positions give NaN or
			// infinity, which the next line turns into zero.
			float ratio = (nextPerformanceAngle - currentPerformanceAngle)/(nextAxisPos - currentAxisPos);

			ratio = (float.IsNaN(ratio) || float.IsInfinity(ratio)) ? 0.0f : ratio;

			// Stages at 20 and 50 with angles 90 and 180 at performance 0.3 give 90/360 + 0.1 ×
			// 90/108 ≈ 0.333; at 0.5 the result is exactly 0.5.
			float m_lastPercent = (currentPerformanceAngle/360.0f + (MainPlayerCD.GetPerformancePercentage() - currentPerformanceIndex/100.0f) * ratio);
			
			SliderBar.value = m_lastPercent;
		}
		else
		{
			// A cutoff strictly between 0 and 1 caps the bar below full; any other value leaves
			// the percentage unscaled.
			if (m_finalValueCutoff > 0 && m_finalValueCutoff < 1)
			{
				SliderBar.value = MainPlayerCD.GetPerformancePercentage() * m_finalValueCutoff;
			}
			else
			{
				SliderBar.value = MainPlayerCD.GetPerformancePercentage();
			}
		}
	}

	private void UpdateScoreMultiplier()
	{
		int newMultiplier = (int)MainPlayerCD.PerfScoreMultiplier;

		if (m_currentScoreMultiplier > 0)
		{
			if (newMultiplier != m_currentScoreMultiplier)
			{
				if (m_scoreMultiplierMap.ContainsKey(m_currentScoreMultiplier))
				{
					m_scoreMultiplierMap[m_currentScoreMultiplier].SetActive(false);
				}
				
				if (m_scoreMultiplierMap.ContainsKey(newMultiplier))
				{
					m_scoreMultiplierMap[newMultiplier].SetActive(true);
				}
			}
			
			// Only increases animate; equal or lower values just set the label text.
			if (newMultiplier > m_currentScoreMultiplier)
			{
				foreach (UITweener tween in m_scoreCounterActiveTweens)
				{
					tween.ResetToBeginning();
					tween.enabled = true;
				}
				
				
				m_scoreMultiplierCounter.Display(m_currentScoreMultiplier, newMultiplier);
				
				// This replaces any earlier callback; when counting ends, each position tween
				// snaps to its end value and all tweens are disabled.
				m_scoreMultiplierCounter.OnCounterFinished = delegate(){
					foreach(UITweener tween in m_scoreCounterActiveTweens)
					{
						TweenPosition tweenPosition = tween as TweenPosition;
						if (tweenPosition != null)
						{
							tweenPosition.value = tweenPosition.to;
						}
						tween.enabled = false;
					}
				};
			}
			else
			{
				ScoreMultiplier.text = newMultiplier.ToString();
			}
		}
		
		m_currentScoreMultiplier = newMultiplier;
	}
}
