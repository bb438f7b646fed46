/*
 * Stores the player's per-category audio settings and a social prompt flag for the persistence
 * manager. Each category keeps an enabled flag, a user percent, and the audio controller's volume
 * captured when the entry was created; the volume applied to the controller is the product of the
 * percent and that captured volume. OnLoadPersistentData rebuilds entries from the saved
 * dictionary, and UpdateAudioControllerVolume pushes them to the controller.
 */
using TalviNia;
using System;
using System.Collections.Generic;
using UnityEngine;

public class SettingsData : PersistenceManager.IPersistentDataObject
{
	public bool firstSocialPrompted;
	public Dictionary<string, SettingsData.AudioSettingData> audioSettings = new Dictionary<string, SettingsData.AudioSettingData>();

	public SettingsData()
	{
	}

	/// <summary>
	/// Clears only the audio entries; firstSocialPrompted keeps its value.
	/// </summary>
	public void Reset()
	{
		this.audioSettings.Clear();
	}

	/// <summary>
	/// For each known category, the controller's current volume is stored as the base. If the entry
	/// is enabled, that volume is then replaced by the user's share of it; for example, controller
	/// 0.8 with a stored percent of 0.5 sets 0.4. Categories the controller does not know are
	/// skipped.
	/// </summary>
	public void UpdateAudioControllerVolume()
	{
		foreach (KeyValuePair<string, SettingsData.AudioSettingData> audioSetting in this.audioSettings)
		{
			SettingsData.AudioSettingData value = audioSetting.Value;
			AudioCategory category = AudioController.GetCategory(audioSetting.Key);
			if (category != null)
			{
				value.controllerVolume = category.Volume;
				if (value.enabled)
					category.Volume = value.Volume;
			}
		}
	}

	/// <summary>
	/// Expects a string-keyed dictionary. Its audioSettings entry holds one dictionary per
	/// category, with optional enabled and volumePercent values that default to true and 1. A
	/// missing firstSocialPrompted leaves the current value unchanged.
	/// </summary>
	public void OnLoadPersistentData(object data, int version)
	{
		Dictionary<string, object> dictionary = data as Dictionary<string, object>;
		object audioSettings;
		if (dictionary.TryGetValue("audioSettings", out audioSettings))
		{
			Dictionary<string, object> categories = audioSettings as Dictionary<string, object>;
			foreach (KeyValuePair<string, object> category in categories)
			{
				Dictionary<string, object> setting = category.Value as Dictionary<string, object>;
				object value;
				bool enabled = true;
				float volume = 1f;
				if (setting.TryGetValue("enabled", out value))
					enabled = (bool)value;
				if (setting.TryGetValue("volumePercent", out value))
					volume = Convert.ToSingle(value);
				this.SetAudioSetting(category.Key, enabled, volume);
				this.GetAudioSetting(category.Key, 1f);
			}
		}
		if (!dictionary.ContainsKey("firstSocialPrompted"))
			return;
		this.firstSocialPrompted = (bool)dictionary["firstSocialPrompted"];
	}

	/// <summary>
	/// Falls back to 1 when no AudioController exists yet or the category is unknown.
	/// </summary>
	private float GetAudioControllerVolume(string categoryName)
	{
		if (SingletonMonoBehaviour<AudioController>.DoesInstanceExist())
		{
			AudioCategory category = AudioController.GetCategory(categoryName);
			if (category != null)
				return category.Volume;
		}
		return 1f;
	}

	/// <summary>
	/// An existing entry keeps its captured controller volume; only a new entry reads the
	/// controller's current volume.
	/// </summary>
	public void SetAudioSetting(string key, bool enabled, float volume)
	{
		if (this.audioSettings.ContainsKey(key))
		{
			SettingsData.AudioSettingData audioSetting = this.audioSettings[key];
			audioSetting.enabled = enabled;
			audioSetting.volumePercent = volume;
			this.audioSettings[key] = audioSetting;
		}
		else
		{
			float audioControllerVolume = this.GetAudioControllerVolume(key);
			this.audioSettings.Add(key, new SettingsData.AudioSettingData(enabled, volume, audioControllerVolume));
		}
	}

	/// <summary>
	/// A new entry starts at full volume.
	/// </summary>
	public void SetAudioSetting(string key, bool enabled)
	{
		if (this.audioSettings.ContainsKey(key))
		{
			SettingsData.AudioSettingData audioSetting = this.audioSettings[key];
			audioSetting.enabled = enabled;
			this.audioSettings[key] = audioSetting;
		}
		else
		{
			float audioControllerVolume = this.GetAudioControllerVolume(key);
			this.audioSettings.Add(key, new SettingsData.AudioSettingData(enabled, 1f, audioControllerVolume));
		}
	}

	/// <summary>
	/// A new entry starts enabled.
	/// </summary>
	public void SetAudioSetting(string key, float volume)
	{
		if (this.audioSettings.ContainsKey(key))
		{
			SettingsData.AudioSettingData audioSetting = this.audioSettings[key];
			audioSetting.volumePercent = volume;
			this.audioSettings[key] = audioSetting;
		}
		else
		{
			float audioControllerVolume = this.GetAudioControllerVolume(key);
			this.audioSettings.Add(key, new SettingsData.AudioSettingData(true, volume, audioControllerVolume));
		}
	}

	/// <summary>
	/// A missing key returns a new entry that is not stored, built from defaultVolume and the
	/// controller's current volume.
	/// </summary>
	public SettingsData.AudioSettingData GetAudioSetting(string key, float defaultVolume)
	{
		SettingsData.AudioSettingData audioSettingData;
		if (!this.audioSettings.ContainsKey(key))
		{
			float audioControllerVolume = this.GetAudioControllerVolume(key);
			audioSettingData = new SettingsData.AudioSettingData(true, defaultVolume, audioControllerVolume);
		}
		else
			audioSettingData = this.audioSettings[key];
		return audioSettingData;
	}

	public class AudioSettingData
	{
		public bool enabled;
		public float volumePercent;
		public float controllerVolume;

		public AudioSettingData(bool enabledValue, float volumePercentValue, float controllerVolumeValue)
		{
			this.enabled = enabledValue;
			this.volumePercent = volumePercentValue;
			this.controllerVolume = controllerVolumeValue;
		}

		/// <summary>
		/// The user percent times the captured controller volume; for example, 0.5 × 0.8 = 0.4.
		/// </summary>
		public float Volume
		{
			get
			{
				return this.volumePercent * this.controllerVolume;
			}
		}
	}
}
