/*
 * Holds the in-app purchase verification table, loaded from the "iap_verify" data file as a JSON
 * array. Each element becomes an Entry with typed id, name, platform, type, product type, dollar
 * price and product identifier, plus each column as a string in strCol. Entries are kept in file
 * order in entries and by Id for GetEntryByID. Type is a string while ProductType is an int; they
 * are separate columns.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.IO;

//--------------------------------------------------
//This class is the Table of iap_verify
//--------------------------------------------------
[Serializable]
public class ZTableIapVerify : ZTableInterface
{
    //--------------------------------------------------
    // define interface functions                                           
    //--------------------------------------------------                                     
    private const string TAB_FILE_DATA = "iap_verify";
    public string GetInstanceFile(){ return TAB_FILE_DATA; }  

    //--------------------------------------------------
    // internal datas                                       
    //--------------------------------------------------	
    private List <Entry> _entries = new List<Entry>();               
    /// <summary>
    /// Keyed by Entry.Id and filled in step with _entries, so a row is in both or in neither.
    /// </summary>
    private Dictionary<int, Entry> _entryByID = new Dictionary<int, Entry>();

    //--------------------------------------------------
    // accessor                                             
    //--------------------------------------------------		
    public List <Entry> entries { get { return _entries; } }
    
    
    //--------------------------------------------------
    // public methods                                       
    //--------------------------------------------------		
    public Entry GetEntryByID(int id)
    {
        // Null comes back for an id that is not in the table, or when nothing has been loaded.
        Entry entry = null;
        if(_entryByID.TryGetValue(id , out entry))
        {
            return entry;
        }
        return null;
    }

    //--------------------------------------------------
    // load and save                                       
    //--------------------------------------------------	
    public void LoadTable(string content)
    {
        // Emptying both collections first makes every call a full reload of the table.
        _entries.Clear();
        _entryByID.Clear();

        // If parsing fails, LoadFromStr has already logged the error and returns null. The table
        // is then left empty and LoadTable returns normally.
        JSONObject root = LoadFromStr(content);
        if (root != null)
        {
		    // A parsed root that is not an array ends the load with a ZTableException, reporting
		    // the type found.
		    if(root.type != JSONObject.Type.ARRAY)
		    {
			    throw ZTableException.ErrorReader("Invalid Input data error, not valid json array! type is {0}", root.type);
		    }
		
		    // Rows are added in array order; an empty array leaves both collections empty.
		    for(int i=0; i<root.Count; ++i)
		    {
                Entry entry = new Entry();
                entry.Load(root[i]);
                // The dictionary add comes first, so a duplicate Id throws before the row reaches
                // the list, and both collections stay consistent.
                _entryByID.Add(entry.Id, entry);
                _entries.Add(entry);
            }
        }
    }

    public JSONObject LoadFromStr(string jsonStr)
    {
        try
        {
            // Any exception from parsing is caught here, logged, and reported to the caller as
            // null.
            JSONObject root = JSONObject.Create(jsonStr, -2, false, false);
            return root;
        }
        catch (System.Exception ex)
        {
            Debug.LogError(ex.Message);
            return null;
        }
    }
    /// <summary>
    /// Indexes into Entry.strCol; MAX_RECORD is the array length. For example, ID_PRODUCT_IDENTIFIE
    /// = 6 is the last of 7 slots. A new column goes before MAX_RECORD, and MAX_RECORD rises by
    /// one.
    /// </summary>
    public enum _ID
    {
    	INVLAID_INDEX = -1,

    	ID_ID = 0, //编号
    	ID_NAME = 1, //名称
    	ID_PLATFORM = 2, //平台
    	ID_TYPE = 3, //类型
    	ID_PRODUCT_TYPE = 4, //商品类型
    	ID_PRICE_DOLLAR = 5, //购买金额
    	ID_PRODUCT_IDENTIFIE = 6, //Product标识符
        MAX_RECORD = 7,
    }
    /// <summary>
    /// JSON field names read by Entry.Load; each matches the _ID value with the same suffix.
    /// </summary>
    public static readonly string KEY_ID = "id"; //编号
    public static readonly string KEY_NAME = "name"; //名称
    public static readonly string KEY_PLATFORM = "platform"; //平台
    public static readonly string KEY_TYPE = "type"; //类型
    public static readonly string KEY_PRODUCT_TYPE = "product_type"; //商品类型
    public static readonly string KEY_PRICE_DOLLAR = "price_dollar"; //购买金额
    public static readonly string KEY_PRODUCT_IDENTIFIE = "product_identifie"; //Product标识符
        /// <summary>
        /// One verification row: typed values behind getters and the same columns as strings in
        /// strCol.
        /// </summary>
        public class Entry
    {
        //--------------------------------------------------
        // field                                          
        //--------------------------------------------------
        private int _Id; //编号
        private string _Name; //名称
        private string _Platform; //平台
        private string _Type; //类型
        private int _ProductType; //商品类型
        /// <summary>
        /// Read from JSON as a float; strCol keeps the price separately as a string.
        /// </summary>
        private float _PriceDollar; //购买金额
        private string _ProductIdentifie; //Product标识符
        
        //copy one for design tableEditor
        public string[]		    strCol;


        //--------------------------------------------------
        // mapping to field                                 
        //--------------------------------------------------
        public int Id { get { return _Id; } }
        public string Name { get { return _Name; } }
        public string Platform { get { return _Platform; } }
        public string Type { get { return _Type; } }
        public int ProductType { get { return _ProductType; } }
        public float PriceDollar { get { return _PriceDollar; } }
        public string ProductIdentifie { get { return _ProductIdentifie; } }
        

        //--------------------------------------------------
        // Load from a json object                                  
        //--------------------------------------------------
        public void Load(JSONObject obj)
        {
            //copy one for design tableEditor
            strCol = new string[(int)_ID.MAX_RECORD];
            // Every slot is set to string.Empty first, so a slot GetField does not write reads as
            // empty rather than null.
            for (int i = 0; i < (int)_ID.MAX_RECORD; ++i)
            {
                strCol[i] = string.Empty;
            }

            // Each key fills the typed field and then its strCol slot. For example, price_dollar
            // goes to _PriceDollar and strCol[5].
            obj.GetField(ref _Id, KEY_ID);
            obj.GetField(ref strCol[(int)_ID.ID_ID], KEY_ID);
            obj.GetField(ref _Name, KEY_NAME);
            obj.GetField(ref strCol[(int)_ID.ID_NAME], KEY_NAME);
            obj.GetField(ref _Platform, KEY_PLATFORM);
            obj.GetField(ref strCol[(int)_ID.ID_PLATFORM], KEY_PLATFORM);
            obj.GetField(ref _Type, KEY_TYPE);
            obj.GetField(ref strCol[(int)_ID.ID_TYPE], KEY_TYPE);
            obj.GetField(ref _ProductType, KEY_PRODUCT_TYPE);
            obj.GetField(ref strCol[(int)_ID.ID_PRODUCT_TYPE], KEY_PRODUCT_TYPE);
            obj.GetField(ref _PriceDollar, KEY_PRICE_DOLLAR);
            obj.GetField(ref strCol[(int)_ID.ID_PRICE_DOLLAR], KEY_PRICE_DOLLAR);
            obj.GetField(ref _ProductIdentifie, KEY_PRODUCT_IDENTIFIE);
            obj.GetField(ref strCol[(int)_ID.ID_PRODUCT_IDENTIFIE], KEY_PRODUCT_IDENTIFIE);
        }
    }
}
