/*
 * Event types that each carry one setting value. ZGameSettings builds them in its property
 * providers, so listeners receive the current setting.
 */
using UnityEngine;


namespace ZSettingEvents {
	public class SoundEnabled : ZGameEventBase<SoundEnabled> {
		public bool enabled;
		
		/// <summary>
		/// Gets an instance from the base Create() and sets the value on it; the other Create
		/// overloads here follow the same pattern.
		/// </summary>
		public static SoundEnabled Create(bool enabled) {
			var evt = Create();
			evt.enabled = enabled;
			return evt;
		}
	}
	public class MusicEnabled : ZGameEventBase<MusicEnabled> {
		public bool enabled;
		
		public static MusicEnabled Create(bool enabled) {
			var evt = Create();
			evt.enabled = enabled;
			return evt;
		}
	}
	public class NotificationEnabled : ZGameEventBase<NotificationEnabled> {
		public bool enabled;
		
		public static NotificationEnabled Create(bool enabled) {
			var evt = Create();
			evt.enabled = enabled;
			return evt;
		}
	}
	public class PracticeGuideEnabled : ZGameEventBase<PracticeGuideEnabled> {
		public bool enabled;
		
		public static PracticeGuideEnabled Create(bool enabled) {
			var evt = Create();
			evt.enabled = enabled;
			return evt;
		}
	}

	public class CurrentLanguage : ZGameEventBase<CurrentLanguage> {
		public string lang;
		
		public static CurrentLanguage Create(string lang) {
			var evt = Create();
			evt.lang = lang;
			return evt;
		}
	}
}
