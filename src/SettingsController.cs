/*
 * Builds a settings popup from its child SettingsItemModule components, keyed by ID, and ties the
 * music, sound-effect and quality toggles to PlayerPrefs. Start fills the dictionary, then each
 * Init method registers a callback and shows the stored or default option. Toggling a module
 * writes PlayerPrefs through that callback. Quality is only recorded on toggle; it is applied when
 * the close button triggers ClosePopup, which also saves PlayerPrefs.
 */
using UnityEngine;
using System.Collections.Generic;

public class SettingsController: MonoBehaviour
{
	private const string MUSIC = "Music";
	private const string SFX = "SFX";
	private const string LANGUAGE = "Language";
    private const string QUALITY = "Quality";

    /// <summary>
    /// ON and OFF are module option indices, so 0 is the first LocID entry and is also the value
    /// written to PlayerPrefs.
    /// </summary>
    private const int ON = 0;
    private const int OFF = 1;
	
	private const int LANGUAGE_ENGLISH = 0;
	private const int LANGUAGE_FRENCH = 1;

    private const int QUALITY_FASTEST = 0;
    private const int QUALITY_BEAUTIFUL = 1;

    private Dictionary<string, SettingsItemModule> settings = new Dictionary<string, SettingsItemModule>();
    private bool qualitySettingChanged = false;
	
	void Start ()
	{
        qualitySettingChanged = false;

		// Dictionary.Add throws if two child modules share an ID; settings with no module are
		// skipped by the ContainsKey checks below.
		foreach( SettingsItemModule setting in gameObject.GetComponentsInChildren<SettingsItemModule>() )
			settings.Add(setting.ID, setting);

		if (settings.ContainsKey(MUSIC))
			InitMusicSetting();
		if (settings.ContainsKey(SFX))
			InitSFXSetting();
        if (settings.ContainsKey(QUALITY))
            InitQualitySetting();

        TalviNia.Popup popup = gameObject.GetComponent<TalviNia.Popup>();
        if (popup.Close != null)
            UIEventListener.Get(popup.Close.gameObject).onClick += ClosePopup;
	}
	
	void Update (){}

    void ClosePopup(GameObject go)
    {
        TalviNia.Popup popup = gameObject.GetComponent<TalviNia.Popup>();
        if (popup.Close != null)
            UIEventListener.Get(popup.Close.gameObject).onClick -= ClosePopup;

        // The stored level is applied only when a quality toggle happened; Save runs last so every
        // earlier SetInt reaches storage.
        if (qualitySettingChanged)
        {
            QualitySettings.SetQualityLevel(PlayerPrefs.GetInt(QUALITY));
			Singleton<GameManager>.Instance.SessionData.InventoryPlayerObject.characterManager.BuildCombinedModel();
        }

        PlayerPrefs.Save();
    }
	
	void InitMusicSetting()
	{
		settings[ MUSIC ].SetOnToggleCallback( MusicSettingsCallback );
		// A stored value other than ON or OFF leaves the module on its current index; a missing
		// key defaults to ON and is written back.
		if (PlayerPrefs.HasKey(MUSIC))
		{
			if (PlayerPrefs.GetInt(MUSIC) == ON)
				settings[ MUSIC ].SetCurrentSetting(ON);
			else if (PlayerPrefs.GetInt(MUSIC) == OFF)
				settings[ MUSIC ].SetCurrentSetting(OFF);
		}
		else
		{
			settings[ MUSIC ].SetCurrentSetting(ON);
			PlayerPrefs.SetInt(MUSIC, ON);
		}
	}
	
	void MusicSettingsCallback( int setting )
	{
		if (setting == ON)
		{
			PlayerPrefs.SetInt(MUSIC, ON);
			Singleton<Audio.AudioManager>.Instance.PlayMusicPlaylist();
		}
		else
		{
			PlayerPrefs.SetInt(MUSIC, OFF);
			Singleton<Audio.AudioManager>.Instance.StopMusicPlaylist();
		}
	}

	void InitSFXSetting()
	{
		settings[ SFX ].SetOnToggleCallback( SFXSettingsCallback );
		// Stored under the literal key "Sfx", not the module ID in SFX; the callback only records
		// the choice.
		if (PlayerPrefs.HasKey("Sfx"))
		{
			if (PlayerPrefs.GetInt("Sfx") == ON)
				settings[ SFX ].SetCurrentSetting(ON);
			else if (PlayerPrefs.GetInt("Sfx") == OFF)
				settings[ SFX ].SetCurrentSetting(OFF);
		}
		else
		{
			settings[ SFX ].SetCurrentSetting(ON);
			PlayerPrefs.SetInt("Sfx", ON);
		}
	}
	
	void SFXSettingsCallback( int setting )
	{
		if (setting == ON)
		{
			PlayerPrefs.SetInt("Sfx", ON);
		}
		else
		{
			PlayerPrefs.SetInt("Sfx", OFF);
		}
	}
	
	public void OnSetLanguage()
	{
		foreach (SettingsItemModule setting in settings.Values)
		{
			// A zero delta re-reads the current LocID, refreshing each label after a language
			// change without firing any toggle callback.
			setting.ButtonToggle(0);
		}
	}

    void InitQualitySetting()
    {
        settings[QUALITY].SetOnToggleCallback(QualitySettingsCallback);
        int currentQulity = QualitySettings.GetQualityLevel();

        // The live quality level overwrites the stored value on every Start; only levels 4 and 0
        // pick an option, so any other level leaves the module's index unchanged.
        PlayerPrefs.SetInt(QUALITY, currentQulity);

        if (PlayerPrefs.GetInt(QUALITY) == 4)
            settings[QUALITY].SetCurrentSetting(QUALITY_BEAUTIFUL);
        else if (PlayerPrefs.GetInt(QUALITY) == QUALITY_FASTEST)
            settings[QUALITY].SetCurrentSetting(QUALITY_FASTEST);
    }

    void QualitySettingsCallback(int setting)
    {
        if (setting == QUALITY_FASTEST)
        {
            PlayerPrefs.SetInt(QUALITY, QUALITY_FASTEST);
        }
        else
        {
            // Any index other than QUALITY_FASTEST maps to quality level 4.
            PlayerPrefs.SetInt(QUALITY, 4);
        }

        qualitySettingChanged = true;
    }
	
	void ResetProgress()
	{
		// Hides this object, then runs a rules-defined popup chosen by the online manager's login
		// state.
		gameObject.SetActive(false);
		if (CarnageOnlineManager.Instance.IsLoggedIn()) {
			Rules.PopupDesc reset = Rules.RulesManager.Instance().GetByName<Rules.PopupDesc>("resetProgress", true);
			reset.Execute(null, null, null, null, null, null, null);
		} else {
			Rules.PopupDesc resetOffline = Rules.RulesManager.Instance().GetByName<Rules.PopupDesc>("cantResetOffline", true);
			resetOffline.Execute(null, null, null, null, null, null, null);
		}
	}
}
