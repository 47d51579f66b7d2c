/*
 * Loads localized text rows from a JSON array, each with a string id, a name and one string per
 * language column (en, ch, fr, kr, de, jp, es, pt, it, ru). Unlike the other table classes, the
 * dictionary is keyed by the string id, so GetEntryByID takes a string. LoadTable clears both
 * collections, parses through LoadFromStr and adds each Entry to the dictionary and then the list.
 */
using System.Collections.Generic;
using System.IO;
using System;
using UnityEngine;

[Serializable]
public class ZTableString : ZTableInterface
{

private const string TAB_FILE_DATA = "string";
private List<Entry> _entries = new List<Entry>();
/// <summary>
/// Uses the default string comparer, so lookups are ordinal and case-sensitive: "Title" and "title"
/// are separate keys.
/// </summary>
private Dictionary<string, Entry> _entryByID = new Dictionary<string, Entry>();

    public ZTableString()
    {
    }

public string GetInstanceFile()
    {
    return TAB_FILE_DATA;
    }

public List<Entry> entries
    {
    get { return _entries; }
    }

public Entry GetEntryByID(string id)
    {
    Entry tSearch = null;

    // A null id makes TryGetValue throw ArgumentNullException; an unknown one returns null.
    if (_entryByID.TryGetValue(id, out tSearch))
      {
      return tSearch;
      }

    return null;
    }

public void LoadTable(string content)
    {
    // Clearing here means a reload swaps the whole string set, and a parse failure leaves no
    // strings at all.
    _entries.Clear();
    _entryByID.Clear();

    JSONObject json = LoadFromStr(content);
    if (json != null)
      {
      if (json.type != JSONObject.Type.ARRAY)
        {
        throw ZTableException.ErrorReader("Invalid Input data error, not valid json array! type is {0}", json.type);
        }

      for (int i = 0; i < json.Count; i++)
        {
        Entry en = new Entry();
        en.Load(json[i]);

        // Two rows with the same id text make Add throw ArgumentException, halting the loop with
        // prior rows still loaded.
        _entryByID.Add(en.Id, en);
        _entries.Add(en);
        }
      }
    }

public JSONObject LoadFromStr(string jsonStr)
    {
    try
      {
      JSONObject jsonObj = JSONObject.Create(jsonStr);
      return jsonObj;
      }
    catch (Exception ee)
      {
      // The error is only logged; LoadTable sees null and returns with an empty table.
      Debug.LogError(ee.Message);
      return null;
      }
    }

// TABLE Enum define
public enum _ID
    {
    /// <summary>
    /// The language members run from ID_EN = 2 to ID_RU = 11 after id and name, so MAX_RECORD = 12
    /// matches the twelve strCol slots.
    /// </summary>
    INVLAID_INDEX = -1,
    ID_ID = 0,
    ID_NAME,
    ID_EN,
    ID_CH,
    ID_FR,
    ID_KR,
    ID_DE,
    ID_JP,
    ID_ES,
    ID_PT,
    ID_IT,
    ID_RU,
    MAX_RECORD
    }

public static readonly string KEY_ID = "id";
public static readonly string KEY_NAME = "name";
public static readonly string KEY_EN = "en";
public static readonly string KEY_CH = "ch";
public static readonly string KEY_FR = "fr";
public static readonly string KEY_KR = "kr";
public static readonly string KEY_DE = "de";
public static readonly string KEY_JP = "jp";
public static readonly string KEY_ES = "es";
public static readonly string KEY_PT = "pt";
public static readonly string KEY_IT = "it";
public static readonly string KEY_RU = "ru";

public class Entry
    {
    public string[] strCol;
    private string _Id;
    private string _Name;
    private string _En;
    private string _Ch;
    private string _Fr;
    private string _Kr;
    private string _De;
    private string _Jp;
    private string _Es;
    private string _Pt;
    private string _It;
    private string _Ru;

    public Entry()
        {
        }

    public string Id
        {
        get { return this._Id; }
        }

    public string Name
        {
        get { return this._Name; }
        }

    public string En
        {
        get { return this._En; }
        }

    public string Ch
        {
        get { return this._Ch; }
        }

    public string Fr
        {
        get { return this._Fr; }
        }

    public string Kr
        {
        get { return this._Kr; }
        }

    public string De
        {
        get { return this._De; }
        }

    public string Jp
        {
        get { return this._Jp; }
        }

    public string Es
        {
        get { return this._Es; }
        }

    public string Pt
        {
        get { return this._Pt; }
        }

    public string It
        {
        get { return this._It; }
        }

    public string Ru
        {
        get { return this._Ru; }
        }

    public void Load(JSONObject obj)
        {
        // Every column here is text, so each typed field and its strCol slot are filled by the
        // same string overload of GetField from one key.
        strCol = new string[12];
        for (int i = 0; i <= 11; i++)
            {
            strCol[i] = string.Empty;
            }
        // _Id becomes the dictionary key in LoadTable, so its value decides what GetEntryByID can
        // find.
        obj.GetField(ref _Id, KEY_ID);
        obj.GetField(ref strCol[0], KEY_ID);
        obj.GetField(ref _Name, KEY_NAME);
        obj.GetField(ref strCol[1], KEY_NAME);
        obj.GetField(ref _En, KEY_EN);
        obj.GetField(ref strCol[2], KEY_EN);
        obj.GetField(ref _Ch, KEY_CH);
        obj.GetField(ref strCol[3], KEY_CH);
        obj.GetField(ref _Fr, KEY_FR);
        obj.GetField(ref strCol[4], KEY_FR);
        obj.GetField(ref _Kr, KEY_KR);
        obj.GetField(ref strCol[5], KEY_KR);
        obj.GetField(ref _De, KEY_DE);
        obj.GetField(ref strCol[6], KEY_DE);
        obj.GetField(ref _Jp, KEY_JP);
        obj.GetField(ref strCol[7], KEY_JP);
        obj.GetField(ref _Es, KEY_ES);
        obj.GetField(ref strCol[8], KEY_ES);
        obj.GetField(ref _Pt, KEY_PT);
        obj.GetField(ref strCol[9], KEY_PT);
        obj.GetField(ref _It, KEY_IT);
        obj.GetField(ref strCol[10], KEY_IT);
        obj.GetField(ref _Ru, KEY_RU);
        obj.GetField(ref strCol[11], KEY_RU);
        }
    }
}
