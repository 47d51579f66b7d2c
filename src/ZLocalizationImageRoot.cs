/*
 * Activates only the child whose name starts with the current two-letter language code, on Start
 * and on every language change. Before the manager is initialized, the saved language setting is
 * used instead.
 */
using UnityEngine;
using UnityEngine.UI;

public class ZLocalizationImageRoot : ZComponentBase
{
   void Start()
   {
        Singleton<ZLocalizationManager>.Instance.LanguangeChangeEvent += OnLanguageChange;

		if (ZLocalizationManager.IsInited) {
	        OnLanguageChange(Singleton<ZLocalizationManager>.Instance.CurrentLang);
		} else {
			OnLanguageChange(ZGameSettings.GetSavedLanguage());
		}
    }

    void OnDestroy()
    {
        if (Singleton<ZLocalizationManager>.Instance != null)
        {
            Singleton<ZLocalizationManager>.Instance.LanguangeChangeEvent -= OnLanguageChange;
        }
    }

    void OnLanguageChange(string lang)
    {
		Transform t = this.transform;

		bool foundChildForLang = false;
		for (int i = 0; i < t.childCount; ++i) {
			var go = t.GetChild(i).gameObject;
			// Every child's name must have at least two characters; the first two, uppercased, are
			// compared with the code.
			var curLang = go.name.Substring(0, 2).ToUpper();
			if (lang == curLang) {
				foundChildForLang = true;
				break;
			}
		}

		// With no matching child, every child keeps its current active state.
		if (!foundChildForLang) {
			return;
		}

		for (int i = 0; i < t.childCount; ++i) {
			var go = t.GetChild(i).gameObject;
			var curLang = go.name.Substring(0, 2).ToUpper();
			go.SetActive(lang == curLang);
		}
    }
}
