using System.Collections.Generic;
using UnityEngine;

// Allows changing a set of audio category volumes in the audio controller via a slider widget
// Attach this component to a slider
// Saves the values to settingsData which are restored after a reboot
[RequireComponent(typeof(UISlider))]
public class AudioCategoryVolumeSlider : MonoBehaviour
{
    /// <summary>
    /// The slider handle's world position is cached so a release sound plays only when the handle
    /// actually moved, not on every onChange.
    /// </summary>
    public Transform sliderPosition;
    public List<string> audioCategories = new List<string>();
    public string soundOnRelease = string.Empty;
    Vector3 sliderCurrentPosition = new Vector3();

    /// <summary>
    /// Loads the saved volume before subscribing to onChange, so setting sliderValue here does not
    /// write the value straight back.
    /// </summary>
    void Start()
    {
        UISlider slider = GetComponent(typeof(UISlider)) as UISlider;
        sliderCurrentPosition = sliderPosition.position;

        // Read current values from SettingData.
        if(AudioController.DoesInstanceExist() && Singleton<GameManager>.Instance.SavedData != null && audioCategories.Count > 0)
        {
            // Just check one. They should all have the same value.
            string audioCategory = audioCategories[0];
            // Only the first category is read; all listed categories are expected to share one
            // saved volume, defaulting to 1 when none is stored.
            SettingsData.AudioSettingData data = GetAudioSettingsData(audioCategory);
            slider.sliderValue = data.volumePercent;
        }

        EventDelegate.Add(slider.onChange, OnSliderChange);
    }

    void OnDestroy()
    {
        // OnSliderChange will save settings to disk, but that won't happen if the slider's value doesn't change.
        // So we'll go ahead and save to disk as well
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Writes the slider value for every listed category, skipping categories the audio controller
    /// does not know.
    /// </summary>
    void OnSliderChange()
    {
        float value = UIProgressBar.current.value;

        // Save to settingsData and update audio categories
        if(AudioController.DoesInstanceExist() && Singleton<GameManager>.Instance.SavedData != null)
        {
            foreach(string category in audioCategories)
            {
                AudioCategory audioCategory = AudioController.GetCategory(category);
                if(audioCategory == null)
                {
                    continue;
                }

                // Save to Settings Data
                SettingsData settingsData = Singleton<GameManager>.Instance.SavedData.settingsData;
                // The setting is saved even for a disabled category, so its volume is kept for
                // when it is re-enabled.
                settingsData.SetAudioSetting(category, value);

                SettingsData.AudioSettingData data = GetAudioSettingsData(category);

                // Only update the volume if the audio category is enabled.
                if(data.enabled)
                {
                    //set the volume in the audio controller
                    audioCategory.Volume = data.Volume;
                }
            }

            // Comparing positions keeps the sound from playing when onChange fires without the
            // handle moving.
            if(sliderCurrentPosition != sliderPosition.position)
            {
                sliderCurrentPosition = sliderPosition.position;
                PlayReleaseSound();
            }
        }
    }

    void PlayReleaseSound()
    {
        // Play a sound on release to indicate change in audio volume
        if(AudioController.DoesInstanceExist() && !string.IsNullOrEmpty(soundOnRelease))
        {
            AudioController.Play(soundOnRelease);
        }
    }

    /// <summary>
    /// Returns the saved setting for the category, with full volume (1) when nothing is stored.
    /// </summary>
    SettingsData.AudioSettingData GetAudioSettingsData(string audioCategory)
    {
        SettingsData settingsData = Singleton<GameManager>.Instance.SavedData.settingsData;

        const float defaultVolume = 1f;
        return settingsData.GetAudioSetting(audioCategory, defaultVolume);
    }
}
