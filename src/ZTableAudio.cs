/*
 * Turns a JSON array of audio rows into Entry objects and keeps each row in two places: a list in
 * array order and a dictionary keyed by the integer id, both pointing at the same instances.
 * LoadTable clears both, parses the text with LoadFromStr, rejects anything but an array, then
 * builds each element with Entry.Load before adding it. GetEntryByID reads only the dictionary, so
 * it reflects the most recent LoadTable call.
 */
using System.Collections.Generic;
using System.IO;
using System;
using UnityEngine;

[Serializable]
public class ZTableAudio : ZTableInterface
{

private const string TAB_FILE_DATA = "audio";
private List<Entry> _entries = new List<Entry>();
private Dictionary<int, Entry> _entryByID = new Dictionary<int, Entry>();

    public ZTableAudio()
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

public Entry GetEntryByID(int id)
    {
    Entry tSearch = null;

    if (_entryByID.TryGetValue(id, out tSearch))
      {
      return tSearch;
      }

    return null;
    }

public void LoadTable(string content)
    {
    // Clearing before parsing means a reload replaces the rows; when parsing fails or the root is
    // not an array, the table stays empty.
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

        // A repeated id makes Dictionary.Add throw ArgumentException before the list is touched,
        // so earlier rows stay loaded and later ones are skipped.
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
      Debug.LogError(ee.Message);
      return null;
      }
    }

// TABLE Enum define
public enum _ID
    {
    INVLAID_INDEX = -1,
    ID_ID = 0,
    ID_NAME,
    ID_TYPE,
    ID_RESOURCE,
    ID_IS_LOCALIZATION,
    ID_SCENES,
    MAX_RECORD
    }

public static readonly string KEY_ID = "id";
public static readonly string KEY_NAME = "name";
public static readonly string KEY_TYPE = "type";
public static readonly string KEY_RESOURCE = "resource";
public static readonly string KEY_IS_LOCALIZATION = "is_localization";
public static readonly string KEY_SCENES = "scenes";

public class Entry
    {
    public string[] strCol;
    private int _Id;
    private string _Name;
    private int _Type;
    private string _Resource;
    private int _IsLocalization;
    private int _Scenes;

    public Entry()
        {
        }

    public int Id
        {
        get { return this._Id; }
        }

    public string Name
        {
        get { return this._Name; }
        }

    public int Type
        {
        get { return this._Type; }
        }

    public string Resource
        {
        get { return this._Resource; }
        }

    public int IsLocalization
        {
        get { return this._IsLocalization; }
        }

    public int Scenes
        {
        get { return this._Scenes; }
        }

    public void Load(JSONObject obj)
        {
        // Every column is read twice, with the GetField overload picked by the ref target's type:
        // once into the typed field, and once into the strCol slot whose index equals its _ID
        // value, as strCol[3] for resource with ID_RESOURCE = 3.
        strCol = new string[6];
        for (int i = 0; i <= 5; i++)
            {
            strCol[i] = string.Empty;
            }
        obj.GetField(ref _Id, KEY_ID);
        obj.GetField(ref strCol[0], KEY_ID);
        obj.GetField(ref _Name, KEY_NAME);
        obj.GetField(ref strCol[1], KEY_NAME);
        obj.GetField(ref _Type, KEY_TYPE);
        obj.GetField(ref strCol[2], KEY_TYPE);
        obj.GetField(ref _Resource, KEY_RESOURCE);
        obj.GetField(ref strCol[3], KEY_RESOURCE);
        obj.GetField(ref _IsLocalization, KEY_IS_LOCALIZATION);
        obj.GetField(ref strCol[4], KEY_IS_LOCALIZATION);
        obj.GetField(ref _Scenes, KEY_SCENES);
        obj.GetField(ref strCol[5], KEY_SCENES);
        }
    }
}
