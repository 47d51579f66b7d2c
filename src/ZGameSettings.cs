/*
 * Holds the sound, music, notification, practice-guide and language settings, stored in
 * PlayerPrefs under "settings.*" keys. Awake loads the stored values into the backing fields and
 * registers one property provider per setting with the event component. Each setter writes the new
 * value to PlayerPrefs, then calls NotifyProperty so listeners get the value built by that
 * provider.
 */
using UnityEngine;
using ZSettingEvents;

public class ZGameSettings : Singleton<ZGameSettings>
{
	bool _soundEnabled;
	public bool soundEnabled {
		get { return _soundEnabled; } 
		set {
			_soundEnabled = value;
			PlayerPrefs.SetInt("settings.sound", Bool2Int(_soundEnabled));
			GetEventComp().NotifyProperty<SoundEnabled>();
		}
	}
	
	bool _musicEnabled;
	public bool musicEnabled {
		get { return _musicEnabled; } 
		set {
			_musicEnabled = value;
			PlayerPrefs.SetInt("settings.music", Bool2Int(_musicEnabled));	
			GetEventComp().NotifyProperty<MusicEnabled>();
		}
	}
	
	bool _notificationEnabled;
	public bool notificationEnabled {
		get { return _notificationEnabled; } 
		set {
			_notificationEnabled = value;
			PlayerPrefs.SetInt("settings.notification", Bool2Int(_notificationEnabled));	
			GetEventComp().NotifyProperty<NotificationEnabled>();
		}
	}

	string _currLanguage;
	public string currentLanguage
	{
		get { return _currLanguage; }
		// The language goes through the localization manager and is read back, so the stored and
		// broadcast value is whatever CurrentLang holds afterward, which may differ from value.
		set {
			Singleton<ZLocalizationManager>.Instance.CurrentLang = value;
			_currLanguage = Singleton<ZLocalizationManager>.Instance.CurrentLang;
			PlayerPrefs.SetString("settings.lang", _currLanguage);
			GetEventComp().NotifyProperty<CurrentLanguage>();
		}
	}

	bool _practiceGuideEnabled;
	public bool practiceGuideEnabled {
		get { return _practiceGuideEnabled; } 
		set {
			_practiceGuideEnabled = value;
			PlayerPrefs.SetInt("settings.practiceGuide", Bool2Int(_practiceGuideEnabled));	
			GetEventComp().NotifyProperty<PracticeGuideEnabled>();
		}
	}
		
	int Bool2Int(bool b) {
		return b ? 1 : 0;
	}
	
	/// <summary>
	/// Any non-zero stored integer reads as true.
	/// </summary>
	bool Int2Bool(int i) {
		return i == 0 ? false : true;
	}
	
	// Use this for initialization
	public void Init() {
	}

	/// <summary>
	/// Returns the saved language if the key exists, otherwise the platform's system language;
	/// being static, it needs no instance.
	/// </summary>
	public static string GetSavedLanguage() {
		var defaultLang = ZPlatformUtils.Instance.GetSystemLanguage();
		if(PlayerPrefs.HasKey("settings.lang")) {
			defaultLang = PlayerPrefs.GetString("settings.lang", defaultLang);
			Debug.Log("Restore saved system language: " + defaultLang);
		}
		return defaultLang;
	}
	
	
	void Awake() {
		// Missing keys default to 1, so a new player starts with every toggle on. Writing the
		// fields directly skips the setters' PlayerPrefs writes and notifications.
		_soundEnabled = Int2Bool(PlayerPrefs.GetInt("settings.sound", 1));
		_musicEnabled = Int2Bool(PlayerPrefs.GetInt("settings.music", 1));
		_notificationEnabled = Int2Bool(PlayerPrefs.GetInt("settings.notification", 1));
		_practiceGuideEnabled = Int2Bool(PlayerPrefs.GetInt("settings.practiceGuide", 1));

		var defaultLang = GetSavedLanguage();
		Debug.Log("system language is " + defaultLang);
		Singleton<ZLocalizationManager>.Instance.CurrentLang = defaultLang;

		_currLanguage = Singleton<ZLocalizationManager>.Instance.CurrentLang;
		var evtc = GetEventComp();
		// The lambdas read the backing fields when invoked, so each notification carries the value
		// at that moment.
		evtc.DefineProperty<SoundEnabled>(() => {
			return SoundEnabled.Create(_soundEnabled);
		});
		evtc.DefineProperty<MusicEnabled>(() => {
			return MusicEnabled.Create(_musicEnabled);
		});
		evtc.DefineProperty<NotificationEnabled>(() => {
			return NotificationEnabled.Create(_notificationEnabled);
		});
		evtc.DefineProperty<CurrentLanguage>(() => {
			return CurrentLanguage.Create(_currLanguage);
		});
		evtc.DefineProperty<PracticeGuideEnabled>(() => {
			return PracticeGuideEnabled.Create(_practiceGuideEnabled);
		});
	}
}
