/*
 * Parses the ad_config table, a JSON array of ad placement rows, into Entry objects. The rows are
 * kept both in load order and by integer id. LoadTable clears both collections, parses the text
 * through LoadFromStr, requires an array and has each element fill one Entry. GetEntryByID and
 * entries then serve those rows until the next LoadTable call replaces them.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class ZTableAdConfig : ZTableInterface
{
    /// <summary>
    /// Column positions of a row; MAX_RECORD is the column count of six, the size of Entry.strCol,
    /// whose slots follow the same order.
    /// </summary>
    public enum _ID
    {
        INVLAID_INDEX = -1,
        ID_ID = 0,
        ID_PLATFORM = 1,
        ID_AD_TYPE = 2,
        ID_PARTNER = 3,
        ID_UNIT = 4,
        ID_REFERENCE_ECPM = 5,
        MAX_RECORD = 6
    };

    /// record struct
    public class Entry
    {



        private Int32 _Id;
        public Int32 Id
        {
            get { return _Id; }
        }

        private String _Platform;
        public String Platform
        {
            get { return _Platform; }
        }

        private String _AdType;
        public String AdType
        {
            get { return _AdType; }
        }

        private String _Partner;
        public String Partner
        {
            get { return _Partner; }
        }

        private String _Unit;
        public String Unit
        {
            get { return _Unit; }
        }

        private Single _ReferenceEcpm;
        public Single ReferenceEcpm
        {
            get { return _ReferenceEcpm; }
        }



        /// <summary>
        /// Text form of each column, indexed as in _ID (0 is id, 5 is reference_ecpm); null until
        /// Load runs.
        /// </summary>
        public string[] strCol;

        /// <summary>
        /// Reads each key twice, once into the typed field and once into its strCol slot; the slots
        /// are reset to empty strings first, so a slot the read leaves unset is empty rather than
        /// null.
        /// </summary>
        public void Load(JSONObject obj)
        {
            strCol = new string[6];
            for (int i = 0; i < 6; i++)
            {
                strCol[i] = string.Empty;
            }

            obj.GetField(ref _Id, KEY_ID, null); obj.GetField(ref strCol[0], KEY_ID, null);

            obj.GetField(ref _Platform, KEY_PLATFORM, null); obj.GetField(ref strCol[1], KEY_PLATFORM, null);

            obj.GetField(ref _AdType, KEY_AD_TYPE, null); obj.GetField(ref strCol[2], KEY_AD_TYPE, null);

            obj.GetField(ref _Partner, KEY_PARTNER, null); obj.GetField(ref strCol[3], KEY_PARTNER, null);

            obj.GetField(ref _Unit, KEY_UNIT, null); obj.GetField(ref strCol[4], KEY_UNIT, null);

            obj.GetField(ref _ReferenceEcpm, KEY_REFERENCE_ECPM, null); obj.GetField(ref strCol[5], KEY_REFERENCE_ECPM, null);

        }





    };

    public string GetInstanceFile()
    {
        return TAB_FILE_DATA;
    }

    private const string TAB_FILE_DATA = "ad_config";

    public static readonly string KEY_ID = "id";
    public static readonly string KEY_PLATFORM = "platform";
    public static readonly string KEY_AD_TYPE = "ad_type";
    public static readonly string KEY_PARTNER = "partner";
    public static readonly string KEY_UNIT = "unit";
    public static readonly string KEY_REFERENCE_ECPM = "reference_ecpm";

    private List<Entry> _entries = new List<Entry>();
    /// <summary>
    /// Filled alongside _entries in LoadTable; ids must be unique, because Dictionary.Add throws on
    /// a repeated id and stops the load partway.
    /// </summary>
    private Dictionary<Int32, Entry> _entryByID = new Dictionary<Int32, Entry>();
    public List<Entry> entries { get { return _entries; } }
    public Entry GetEntryByID(Int32 id)
    {
        Entry ret = null;
        if (_entryByID.TryGetValue(id, out ret))
            return ret;
        return null;
    }



    public void LoadTable(string content)
    {
        // Both collections are emptied before parsing, so a parse failure leaves the table empty
        // rather than holding the previous rows.
        _entries.Clear();
        _entryByID.Clear();

        JSONObject jsonObject = LoadFromStr(content);
        if (jsonObject != null)
        {
            // A parsed value that is not an array, such as a single object, raises an exception
            // instead of the empty table a parse failure gives.
            if (jsonObject.type != JSONObject.Type.ARRAY)
                throw ZTableException.ErrorReader("Invalid Input data error, not valid json array! type is {0}", jsonObject.type);

            for (int i = 0; i < jsonObject.Count; i++)
            {
                Entry record = new Entry();
                record.Load(jsonObject[i]);
                _entryByID.Add(record.Id, record);
                _entries.Add(record);
            }
        }
    }

    /// <summary>
    /// Parse errors are logged and turned into null.
    /// </summary>
    public JSONObject LoadFromStr(string jsonStr)
    {
        try
        {
            JSONObject json = JSONObject.Create(jsonStr);
            return json;
        }
        catch (Exception e)
        {
            UnityEngine.Debug.LogError(e.Message);
            return null;
        }
    }
};
