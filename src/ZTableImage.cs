/*
 * Reads the image table, a JSON array whose rows give an id, a name, a path name, an order, paid
 * modes per platform, a group, an event string and an is_new value. LoadTable empties and refills
 * a list, which keeps array order, and a dictionary keyed by the int id; both hold the same Entry
 * objects. GetEntryByID looks only in the dictionary and returns null when the id was not loaded.
 */
using System.Collections.Generic;
using System.IO;
using System;
using UnityEngine;

[Serializable]
public class ZTableImage : ZTableInterface
{

private const string TAB_FILE_DATA = "image";
private List<Entry> _entries = new List<Entry>();
/// <summary>
/// Keys come from Entry.Id, so two rows sharing an id cannot both be stored; Add throws on the
/// second.
/// </summary>
private Dictionary<int, Entry> _entryByID = new Dictionary<int, Entry>();

    public ZTableImage()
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
    // Clearing before the parse means bad input leaves no images loaded rather than the previous
    // set.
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

        // Dictionary insertion comes before the list append, so a duplicate id stops the load with
        // the list still matching the dictionary.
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
      // Exceptions from JSONObject.Create end here: they are logged by message only, with null as
      // the failure signal.
      Debug.LogError(ee.Message);
      return null;
      }
    }

// TABLE Enum define
public enum _ID
    {
    /// <summary>
    /// Members after INVLAID_INDEX run 0 to 8 in Load's reading order; MAX_RECORD is therefore 9.
    /// </summary>
    INVLAID_INDEX = -1,
    ID_ID = 0,
    ID_NAME,
    ID_PATHNAME,
    ID_ORDER,
    ID_PAID_MODE,
    ID_GROUP,
    ID_EVENT,
    ID_IS_NEW,
    ID_PAID_MODE_ANDROID,
    MAX_RECORD
    }

public static readonly string KEY_ID = "id";
public static readonly string KEY_NAME = "name";
public static readonly string KEY_PATHNAME = "pathname";
public static readonly string KEY_ORDER = "order";
public static readonly string KEY_PAID_MODE = "paid_mode";
public static readonly string KEY_GROUP = "group";
public static readonly string KEY_EVENT = "event";
public static readonly string KEY_IS_NEW = "is_new";
public static readonly string KEY_PAID_MODE_ANDROID = "paid_mode_android";

public class Entry
    {
    public string[] strCol;
    private int _Id;
    private string _Name;
    private string _Pathname;
    private int _Order;
    private int _PaidMode;
    private int _Group;
    private string _Event;
    private int _IsNew;
    private int _PaidModeAndroid;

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

    public string Pathname
        {
        get { return this._Pathname; }
        }

    /// <summary>
    /// Order is read as an int; nothing here sorts by it, so entries stays in JSON array order.
    /// </summary>
    public int Order
        {
        get { return this._Order; }
        }

    public int PaidMode
        {
        get { return this._PaidMode; }
        }

    public int Group
        {
        get { return this._Group; }
        }

    /// <summary>
    /// The image_pic_source of the holiday event the picture belongs to; empty for others.
    /// </summary>
    public string Event
        {
        get { return this._Event; }
        }

    public int IsNew
        {
        get { return this._IsNew; }
        }

    public int PaidModeAndroid
        {
        get { return this._PaidModeAndroid; }
        }

    /// <summary>
    /// strCol mirrors each column as text, indexed by _ID: 0 = id … 8 = paid_mode_android, with
    /// nine slots as in MAX_RECORD.
    /// </summary>
    public void Load(JSONObject obj)
        {
        strCol = new string[9];
        for (int i = 0; i <= 8; i++)
            {
            strCol[i] = string.Empty;
            }
        // Id comes first; LoadTable uses it as the dictionary key right after this method returns.
        obj.GetField(ref _Id, KEY_ID);
        obj.GetField(ref strCol[0], KEY_ID);
        obj.GetField(ref _Name, KEY_NAME);
        obj.GetField(ref strCol[1], KEY_NAME);
        obj.GetField(ref _Pathname, KEY_PATHNAME);
        obj.GetField(ref strCol[2], KEY_PATHNAME);
        obj.GetField(ref _Order, KEY_ORDER);
        obj.GetField(ref strCol[3], KEY_ORDER);
        obj.GetField(ref _PaidMode, KEY_PAID_MODE);
        obj.GetField(ref strCol[4], KEY_PAID_MODE);
        obj.GetField(ref _Group, KEY_GROUP);
        obj.GetField(ref strCol[5], KEY_GROUP);
        // Event is one of two text columns besides name, so _Event and strCol[6] both go through
        // the string overload.
        obj.GetField(ref _Event, KEY_EVENT);
        obj.GetField(ref strCol[6], KEY_EVENT);
        obj.GetField(ref _IsNew, KEY_IS_NEW);
        obj.GetField(ref strCol[7], KEY_IS_NEW);
        obj.GetField(ref _PaidModeAndroid, KEY_PAID_MODE_ANDROID);
        obj.GetField(ref strCol[8], KEY_PAID_MODE_ANDROID);
        }
    }
}
