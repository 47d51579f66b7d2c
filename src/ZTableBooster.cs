/*
 * Loads the booster table from a JSON array string and serves its rows as a list or by id.
 * LoadTable clears both collections and parses the text. For each record it builds an Entry that
 * reads every column twice, once into a typed field and once as text into strCol. Each row goes
 * into the id dictionary before the list, so the two collections match up to any row that fails.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ZTableBooster : ZTableInterface
{
    private const string TAB_FILE_DATA = "booster";

    public class Entry
    {
        private string _Id;
        private string _Name;
        private string _Icon;
        private int _InitialNum;
        private int _VideoAdsExchangeNum;
        public string[] strCol;

        public Entry()
        {
        }

        public string Id { get { return _Id; } }
        public string Name { get { return _Name; } }
        public string Icon { get { return _Icon; } }
        public int InitialNum { get { return _InitialNum; } }
        public int VideoAdsExchangeNum { get { return _VideoAdsExchangeNum; } }

        public void Load(JSONObject obj)
        {
            // Slots follow the _ID order, 0 to 4, and start empty, so a key that GetField does not
            // fill leaves an empty string rather than null.
            strCol = new string[5];
            for (int i = 0; i < 5; i++)
                strCol[i] = string.Empty;

            obj.GetField(ref _Id, KEY_ID);
            obj.GetField(ref strCol[0], KEY_ID);

            obj.GetField(ref _Name, KEY_NAME);
            obj.GetField(ref strCol[1], KEY_NAME);

            obj.GetField(ref _Icon, KEY_ICON);
            obj.GetField(ref strCol[2], KEY_ICON);

            obj.GetField(ref _InitialNum, KEY_INITIAL_NUM);
            obj.GetField(ref strCol[3], KEY_INITIAL_NUM);

            obj.GetField(ref _VideoAdsExchangeNum, KEY_VIDEO_ADS_EXCHANGE_NUM);
            obj.GetField(ref strCol[4], KEY_VIDEO_ADS_EXCHANGE_NUM);
        }
    }

    /// <summary>
    /// Column numbers start at 0 and match the strCol slots; MAX_RECORD equals the column count, 5.
    /// </summary>
    public enum _ID
    {
        INVLAID_INDEX = -1,
        ID_ID,
        ID_NAME,
        ID_ICON,
        ID_INITIAL_NUM,
        ID_VIDEO_ADS_EXCHANGE_NUM,
        MAX_RECORD
    }

    public static readonly string KEY_ID = "id";
    public static readonly string KEY_NAME = "name";
    public static readonly string KEY_ICON = "icon";
    public static readonly string KEY_INITIAL_NUM = "initial_num";
    public static readonly string KEY_VIDEO_ADS_EXCHANGE_NUM = "video_ads_exchange_num";

    List<Entry> _entries = new List<Entry>();
    Dictionary<string, Entry> _entryByID = new Dictionary<string, Entry>();
    #region properties

    public string GetInstanceFile() { return TAB_FILE_DATA; }
    public List<Entry> entries
    {
        get { return _entries; }
    }

    public Entry GetEntryByID(string id)
    {
        Entry entry = null;
        // Unknown ids return null, so callers must check the result.
        if (_entryByID.TryGetValue(id, out entry))
        {
            return entry;
        }
        return null;
    }

    #endregion

    #region public method
    public ZTableBooster()
    {
    }

    public void LoadTable(string content)
    {
        // Clearing first means a reload replaces the whole table, and a parse failure leaves it
        // empty.
        _entries.Clear();
        _entryByID.Clear();
        var records = LoadFromStr(content);
        if (records != null)
        {
            // A parse that yields an object or a single value instead of an array is a data error
            // and throws.
            if (records.type != JSONObject.Type.ARRAY)
                throw ZTableException.ErrorReader("Invalid Input data error, not valid json array! type is {0}", records.type);

            for (int i = 0; i < records.Count; ++i)
            {
                var record = records[i];
                var entry = new Entry();
                entry.Load(record);
                // Add throws on a repeated id, which stops the load; rows read before it stay in
                // both collections, and the repeated row is in neither.
                _entryByID.Add(entry.Id, entry);
                _entries.Add(entry);
            }
        }
    }

    #endregion

    #region internal method

    public JSONObject LoadFromStr(string jsonStr)
    {
        try
        {
            JSONObject j = JSONObject.Create(jsonStr);
            return j;
        }
        catch (Exception e)
        {
            // Parse errors are logged and turned into null, which LoadTable treats as an empty
            // table.
            Debug.LogError(e.Message);
            return null;
        }
    }
    #endregion

}
