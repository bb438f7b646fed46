/*
 * Slider that picks a quality level. Each change maps the slider fraction to a level index and
 * shows that level's name. The level is applied only on mouse or touch release, with anti-aliasing
 * kept as it was. An optional sound plays a quarter second after the last change made while
 * pressing.
 */
using UnityEngine;

[RequireComponent(typeof(UISlider))]
public class GraphicsOptionsSlider : MonoBehaviour
{
	private UISlider slider;

	public UILabel qualityLabel;

	public string soundOnRelease = string.Empty;

	private bool doChangeQuality;

	private int newQualitySetting;

	/// <summary>
	/// Maps 0–1 onto step indexes: with 6 steps, 0.5 gives 0.5 × 5 = 2.5, which Mathf.RoundToInt
	/// rounds to the even value 2.
	/// </summary>
	private int PercentToQualityLevel(float percent)
	{
		float step = percent * (float)(slider.numberOfSteps - 1);
		return Mathf.RoundToInt(step);
	}

	private void Start()
	{
		slider = (base.GetComponent(typeof(UISlider)) as UISlider);
		// Starts at mid-slider whatever the current level is; the listener is added afterwards, so
		// nothing is applied here.
		float sliderValue = 0.5f;
		slider.sliderValue = sliderValue;
		if (qualityLabel != null)
		{
			int qualityLevel = PercentToQualityLevel(slider.sliderValue);
			qualityLabel.text = QualitySettings.names[qualityLevel];
		}
		EventDelegate.Add(slider.onChange, OnSliderChange);
	}

	private void OnDestroy()
	{
		PlayerPrefs.Save();
	}

	private void Update()
	{
		if (doChangeQuality && (Input.GetMouseButtonUp(0) || Input.touchCount > 0) && (Input.GetMouseButtonUp(0) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended)))
		{
			// SetQualityLevel also sets the chosen level's own anti-aliasing, so the current value
			// is saved and restored around it.
			int antiAliasing = QualitySettings.antiAliasing;
			QualitySettings.SetQualityLevel(newQualitySetting, applyExpensiveChanges: false);
			QualitySettings.antiAliasing = antiAliasing;
			doChangeQuality = false;
		}
	}

	private void OnSliderChange()
	{
		float value = UIProgressBar.current.value;
		int qualityLevel = PercentToQualityLevel(value);
		// Indexes beyond the names list are ignored and record no pending change.
		if (qualityLabel != null && qualityLevel < QualitySettings.names.Length)
		{
			qualityLabel.text = QualitySettings.names[qualityLevel];
			newQualitySetting = qualityLevel;
			doChangeQuality = true;
		}
		if (!string.IsNullOrEmpty(soundOnRelease))
		{
			// Each change restarts the 0.25 s delay, so a drag plays the sound once, after it
			// settles.
			CancelInvoke("PlayReleaseSound");
			if (Input.GetMouseButton(0) || Input.touchCount > 0)
			{
				Invoke("PlayReleaseSound", 0.25f);
			}
		}
	}

	private void PlayReleaseSound()
	{
		if (SingletonMonoBehaviour<AudioController>.DoesInstanceExist() && !string.IsNullOrEmpty(soundOnRelease))
		{
			AudioController.Play(soundOnRelease);
		}
	}
}
