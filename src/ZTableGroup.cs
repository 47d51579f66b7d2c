/*
 * Holds the group table, loaded from the "group" data file as a JSON array. Each element becomes
 * an Entry with typed id, name, order, title and icon, plus a string copy of each column in
 * strCol. Entries are kept in file order in entries and by Id for GetEntryByID. The list is not
 * sorted by Order here.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.IO;

//--------------------------------------------------
//This class is the Table of group
//--------------------------------------------------
[Serializable]
public class ZTableGroup : ZTableInterface
{
    //--------------------------------------------------
    // define interface functions                                           
    //--------------------------------------------------                                     
    private const string TAB_FILE_DATA = "group";
    public string GetInstanceFile(){ return TAB_FILE_DATA; }  

    //--------------------------------------------------
    // internal datas                                       
    //--------------------------------------------------	
    private List <Entry> _entries = new List<Entry>();               
    /// <summary>
    /// Keyed by Entry.Id and filled alongside _entries, so both always describe the same rows.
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
        // Gives null when the id is absent, also before any load or after a failed parse.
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
        // Both collections are emptied first, so loading again replaces the previous contents.
        _entries.Clear();
        _entryByID.Clear();

        // A null result means the JSON could not be parsed. The error was logged and the table
        // stays empty without throwing.
        JSONObject root = LoadFromStr(content);
        if (root != null)
        {
		    // Anything other than an array at the root stops the load with a ZTableException.
		    if(root.type != JSONObject.Type.ARRAY)
		    {
			    throw ZTableException.ErrorReader("Invalid Input data error, not valid json array! type is {0}", root.type);
		    }
		
		    for(int i=0; i<root.Count; ++i)
		    {
                Entry entry = new Entry();
                entry.Load(root[i]);
                // A repeated Id makes Dictionary.Add throw before the list add, so the two
                // collections stay matched up to the failing row.
                _entryByID.Add(entry.Id, entry);
                _entries.Add(entry);
            }
        }
    }

    public JSONObject LoadFromStr(string jsonStr)
    {
        try
        {
            // Failures inside parsing are caught and logged; the caller only sees null.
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
    /// Slot numbers into Entry.strCol, with MAX_RECORD as its size. For example, ID_ICON = 4 sits
    /// in the last of 5 slots.
    /// </summary>
    public enum _ID
    {
    	INVLAID_INDEX = -1,

    	ID_ID = 0, //编号
    	ID_NAME = 1, //名称
    	ID_ORDER = 2, //排序
    	ID_TITLE = 3, //标题
    	ID_ICON = 4, //图标
        MAX_RECORD = 5,
    }
    /// <summary>
    /// JSON field names used by Entry.Load, one per _ID column.
    /// </summary>
    public static readonly string KEY_ID = "id"; //编号
    public static readonly string KEY_NAME = "name"; //名称
    public static readonly string KEY_ORDER = "order"; //排序
    public static readonly string KEY_TITLE = "title"; //标题
    public static readonly string KEY_ICON = "icon"; //图标
        /// <summary>
        /// One group row: typed getters over private fields, and the same columns as strings in
        /// strCol.
        /// </summary>
        public class Entry
    {
        //--------------------------------------------------
        // field                                          
        //--------------------------------------------------
        private int _Id; //编号
        private string _Name; //名称
        private int _Order; //排序
        private string _Title; //标题
        private string _Icon; //图标
        
        //copy one for design tableEditor
        public string[]		    strCol;


        //--------------------------------------------------
        // mapping to field                                 
        //--------------------------------------------------
        public int Id { get { return _Id; } }
        public string Name { get { return _Name; } }
        public int Order { get { return _Order; } }
        public string Title { get { return _Title; } }
        public string Icon { get { return _Icon; } }
        

        //--------------------------------------------------
        // Load from a json object                                  
        //--------------------------------------------------
        public void Load(JSONObject obj)
        {
            //copy one for design tableEditor
            strCol = new string[(int)_ID.MAX_RECORD];
            // Slots start as string.Empty, so any slot GetField does not set stays empty instead
            // of null.
            for (int i = 0; i < (int)_ID.MAX_RECORD; ++i)
            {
                strCol[i] = string.Empty;
            }

            // Every key is read into both the typed field and its strCol slot. For example, order
            // fills _Order and strCol[2].
            obj.GetField(ref _Id, KEY_ID);
            obj.GetField(ref strCol[(int)_ID.ID_ID], KEY_ID);
            obj.GetField(ref _Name, KEY_NAME);
            obj.GetField(ref strCol[(int)_ID.ID_NAME], KEY_NAME);
            obj.GetField(ref _Order, KEY_ORDER);
            obj.GetField(ref strCol[(int)_ID.ID_ORDER], KEY_ORDER);
            obj.GetField(ref _Title, KEY_TITLE);
            obj.GetField(ref strCol[(int)_ID.ID_TITLE], KEY_TITLE);
            obj.GetField(ref _Icon, KEY_ICON);
            obj.GetField(ref strCol[(int)_ID.ID_ICON], KEY_ICON);
        }
    }
}
