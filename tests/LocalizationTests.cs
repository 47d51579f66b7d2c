/*
 * Loads the tables and starts localization. It then sets the language and checks three things: a
 * live label shows the TID_UI_OK text in that language, the choice is stored under settings.lang,
 * and a language switched off in the tables is not taken.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// J3: a shown label follows the language setting (ZGameSettings.currentLanguage → ZLocalizationManager → ZLocalizeLabel).
[Collection("engine")]
public class LocalizationTests
{
    [Fact]
    public void ShownLabelsFollowTheLanguageSettingAndUnavailableOnesAreRefused()
    {
        ZTableManager.Instance.LoadTables("Tables/0/");
        Singleton<ZLocalizationManager>.Instance.Init();
        ZGameSettings settings = Singleton<ZGameSettings>.Instance;

        GameObject go = new GameObject("Label");
        // The object stays inactive until orgText is set, because Unity runs no component
        // callbacks on inactive objects, so the label is already keyed when it becomes active.
        go.SetActive(false);
        Text text = go.AddComponent<Text>();
        go.AddComponent<ZLocalizeLabel>().orgText = "TID_UI_OK";
        go.SetActive(true);

        settings.currentLanguage = "KR";
        Assert.Equal("확인", text.text);
        Assert.Equal("KR", PlayerPrefs.GetString("settings.lang"));
        settings.currentLanguage = "DE"; // switched off by TID_LANGUAGE_AVAILABLE
        Assert.NotEqual("DE", settings.currentLanguage);
        settings.currentLanguage = "EN";
        Assert.Equal("OK", text.text);
    }
}
