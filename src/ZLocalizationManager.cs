/*
 * Holds the current language and derives from it the string-table column, number culture and font
 * that the localized UI components read. Setting CurrentLang raises LanguangeChangeEvent. Init
 * must run first: it loads fonts, unescapes table text, maps language codes to columns and
 * availability from the string ID enum, and creates a culture for each available language.
 * Translate reads the current column of a string entry and can format parameters into it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ZLocalizationManager : Singleton<ZLocalizationManager>
{
    public static readonly string TEXT_INTEGER_FORMAT_SPECIFIER = "F0";
    public static readonly string TEXT_DICIMAL_FORMAT_SPECIFIER = "F2";

	public Action<string> LanguangeChangeEvent;

    Dictionary<string, string> reverseLangMap = new Dictionary<string, string>();

    string _currentLang = "EN";
    int _currentLangIndex = 2;
	System.Globalization.CultureInfo _currentCultureInfo = System.Globalization.CultureInfo.CurrentCulture;
	Dictionary<string, System.Globalization.CultureInfo> _specificCultures = new Dictionary<string, System.Globalization.CultureInfo> ();
	Dictionary<string, int> _langCols = new Dictionary<string, int> ();
    Dictionary<string, bool> _langValid = new Dictionary<string, bool>();
    Dictionary<string, Font> _langFont = new Dictionary<string, Font>();
    Font _currentFont;

    static bool _isInited = false;
    public static bool IsInited
    {
        get
        {
            return _isInited;
        }
    }

    public bool IsLanguageSupported(string lang)
    {
        return (_langCols.ContainsKey(lang) && _langValid[lang]);
    }

    public Font CurrentFont
    {
        get
        {
            return _currentFont;
        }
    }

    public string CurrentLang
	{
		get 
		{
            return _currentLang;
        }
		set 
		{
            // An unsupported or unavailable code falls back to "EN", and subscribers receive the
            // code actually applied.
            if (IsLanguageSupported(value))
            {
                _currentLangIndex = _langCols[value];
				_currentLang = value;
			}
			else
			{
				_currentLang = "EN";
				_currentLangIndex = 2;
			}

			// The culture is looked up by the requested code, not the applied one, and falls back
			// to the "EN" culture when none was created for it.
			UpdateCurrentCulture (value);
            UpdateCurrentFont();

			if (LanguangeChangeEvent != null) LanguangeChangeEvent (_currentLang);
		}
	}

	public System.Globalization.CultureInfo CurrentCulture
	{
		get {
			return _currentCultureInfo;	
		}
	}

	void UpdateCurrentFont()
	{
        Font font;
        if(_langFont.TryGetValue(_currentLang, out font))
        {
            _currentFont = font;
        }
        else
        {
            // Relies on the "EN" font that Init adds.
            _currentFont = _langFont["EN"];
        }
	}

	bool UpdateCurrentCulture(string lang)
	{
		if (_specificCultures.ContainsKey (lang)) {
			_currentCultureInfo = _specificCultures [lang];
			return true;
		} 

		_currentCultureInfo = _specificCultures ["EN"];
		return false;
	}

	void InitSpecificCultures()
	{
		if(_langCols.Count == 0)
		{
			return;
		}

		var keys = _langCols.Keys;
		foreach(var key in keys)
		{
			if (!_langValid[key]) continue;

			try
			{
                // The culture name is the LangMap key whose value is this code; a missing mapping
                // or a bad culture name is logged and leaves that language without a culture.
                var cultureKey = reverseLangMap[key];
				_specificCultures[key] = System.Globalization.CultureInfo.CreateSpecificCulture(cultureKey);
			}
			catch(Exception e)
			{
				Debug.LogError(e.Message);
			}
		}

		// Throws unless "EN" is available and its culture was created.
		_currentCultureInfo = _specificCultures ["EN"];
	}

    public void Init()
	{
        var keys = ZPlatformUtils.LangMap.Keys;
        foreach (var key in keys)
        {
            reverseLangMap[ZPlatformUtils.LangMap[key]] = key;
        }
        // Dictionary.Add throws on a repeated key, so Init can run only once per instance.
        _langFont.Add("EN", Resources.Load<Font>("Fonts/Arial Black"));
        _langFont.Add("KR", Resources.Load<Font>("Fonts/GodoB"));

        UpdateCurrentFont();

        var entries = ZTableManager.Instance.GetString().entries;
		// change to \n
		for (int i = 0; i < entries.Count; i++) 
		{
			string[] vals = entries[i].strCol;
			// Columns 0 and 1 are left alone. From column 2 on, backslash-backslash-n becomes a
			// newline and backslash-quote becomes a quote, so Hello\\nWorld ends up on two lines.
			for (int j = 2; j < vals.Length; ++j) 
			{
				if (vals[j] != null && vals[j] != "")
                {
                    vals[j] = vals[j].Replace("\\\\n", "\n");
					vals[j] = vals[j].Replace("\\\"", "\"");
                }
			}
		}

		ZTableString.Entry _avail = ZTableManager.Instance.GetStringByID("TID_LANGUAGE_AVAILABLE");
		foreach(var item in Enum.GetNames(typeof(ZTableString._ID)))
		{
			var itemName = item;
			var val = (int)Enum.Parse(typeof(ZTableString._ID), itemName);
            // Values below 2 and the MAX_RECORD marker are not language columns.
            if (val < 2 || itemName == "MAX_RECORD")
            {
                continue;
            }

            // Dropping the first three characters of the enum name leaves the language code, and
            // the enum value is that language's index into every entry's strCol.
            itemName = itemName.Substring(3);

			_langCols.Add (itemName, val);

            // A language is unavailable only if the availability entry holds "0" in its column;
            // with no such entry every language is available.
            if (_avail != null && _avail.strCol[val] == "0")
            {
                _langValid.Add(itemName, false);
            }
            else
            {
				_langValid.Add (itemName, true);
			}

            Debug.Log(itemName + ": " + val + ": " + _langValid[itemName]);
		}

		InitSpecificCultures ();
        _isInited = true;
	}

	public string Translate(string textCode)
	{
		var entry = ZTableManager.Instance.GetStringByID(textCode);
		if (entry == null)
		{
			// An unknown ID is shown as-is instead of throwing.
			return textCode;
		}
		
		return entry.strCol[_currentLangIndex];
	}

	public string Translate<T>(string textCode, T param)
	{
        string format = Translate(textCode);
        try 
        {
            return string.Format(format, param);
        }
        catch(FormatException)
        {
            // If a placeholder can't be filled, the unformatted translation is returned.
            return format;
        }
	}

    public string Translate(string textCode, object[] param)
    {
        string format = Translate(textCode);
        try
        {
            return string.Format(format, param);
        }
        catch (FormatException)
        {
            return format;
        }
    }

	public static string FormatInt(int num)
	{
		// "F0" prints no fraction and no group separators, so 1234 gives "1234".
		return num.ToString(TEXT_INTEGER_FORMAT_SPECIFIER, ZLocalizationManager.Instance.CurrentCulture);
	}

	public static string FormatInt(float num)
	{
        return num.ToString(TEXT_INTEGER_FORMAT_SPECIFIER, ZLocalizationManager.Instance.CurrentCulture);
    }

	public static string FormatDecimal(float num)
	{
        // For example, 3.14159 gives "3.14", or "3,14" in a culture that uses a decimal comma.
        return num.ToString(TEXT_DICIMAL_FORMAT_SPECIFIER, ZLocalizationManager.Instance.CurrentCulture);
	}
}
