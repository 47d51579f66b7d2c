/*
 * Loads a language-specific sprite into the sibling Image by inserting a lowercase language folder
 * between the stored path's folder and file name. The load is redone each time the localization
 * manager raises its language-change event. Awake subscribes and applies the current language, and
 * OnDestroy unsubscribes.
 */
using System.IO;

using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class ZLocalizationImage : ZComponentBase
{
	public string orgImagePath;

    void Awake()
    {
        Singleton<ZLocalizationManager>.Instance.LanguangeChangeEvent += OnLanguageChange;
        OnLanguageChange(Singleton<ZLocalizationManager>.Instance.CurrentLang);
    }

	public void SetImagePath(string imagePath)
	{
		orgImagePath = imagePath;
		OnLanguageChange(Singleton<ZLocalizationManager>.Instance.CurrentLang);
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
		string fileName = Path.GetFileName(orgImagePath);
		string folderName = Path.GetDirectoryName(orgImagePath);
		// For example, path "UI/start.png" with language "KR" becomes "UI/kr/start.png".
		string imagePath = folderName + "/" + lang.ToLower() + "/" + fileName;

		GameUtils.SetResourceByPath(gameObject.GetComponent<Image>(), imagePath, true);
    }

	/// <summary>
	/// Reuses the component already on the object or adds one, then applies the path at once.
	/// </summary>
	private static ZLocalizationImage GetOrCreate(Component comp, string text)
	{
		var img = comp.GetComponent<ZLocalizationImage> ();
		if (img == null) {
			img = comp.gameObject.AddComponent<ZLocalizationImage> ();
		} 
		img.SetImagePath (text);
		return img;
	}

	public static ZLocalizationImage SetPath (Component comp, string path)
	{
		ZLocalizationImage img = ZLocalizationImage.GetOrCreate (comp, path);
		img.SetImagePath (path);
		return img;
	}
}
