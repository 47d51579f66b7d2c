/*
 * Holds the event table. LoadTable parses a JSON array and turns each element into an Entry that
 * keeps typed values plus a parallel string for each column. Each Entry is stored both in file
 * order in entries and by Id for GetEntryByID. The _ID enum gives each column's slot in strCol and
 * the KEY_ constants give its JSON field name. Both must stay in step with the Entry fields and
 * the reads in Entry.Load.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.IO;

//--------------------------------------------------
//This class is the Table of event
//--------------------------------------------------
[Serializable]
public class ZTableEvent : ZTableInterface
{
    //--------------------------------------------------
    // define interface functions                                           
    //--------------------------------------------------                                     
    private const string TAB_FILE_DATA = "event";
    public string GetInstanceFile(){ return TAB_FILE_DATA; }  

    //--------------------------------------------------
    // internal datas                                       
    //--------------------------------------------------	
    private List <Entry> _entries = new List<Entry>();               
    /// <summary>
    /// Keyed by Entry.Id and filled together with _entries, so both hold the same rows.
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
        // Returns null for an unknown id, including when the table has not been loaded or the data
        // failed to parse.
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
        // Clearing both collections first makes each call a full reload rather than an append.
        _entries.Clear();
        _entryByID.Clear();

        JSONObject root = LoadFromStr(content);
        // A null root means parsing failed and was already logged. The table is then left empty
        // and no exception reaches the caller.
        if (root != null)
        {
		    // A root that parses but is not an array, such as a single object, aborts loading with
		    // a ZTableException.
		    if(root.type != JSONObject.Type.ARRAY)
		    {
			    throw ZTableException.ErrorReader("Invalid Input data error, not valid json array! type is {0}", root.type);
		    }
		
		    // Rows load in array order, so entries keeps the file's order; an empty array gives an
		    // empty table.
		    for(int i=0; i<root.Count; ++i)
		    {
                Entry entry = new Entry();
                entry.Load(root[i]);
                // Dictionary.Add throws on a repeated Id. Because it runs before the list add, the
                // rows loaded up to that point stay the same in both collections.
                _entryByID.Add(entry.Id, entry);
                _entries.Add(entry);
            }
        }
    }

    public JSONObject LoadFromStr(string jsonStr)
    {
        try
        {
            // Parse errors are logged and turned into null, which LoadTable treats as an empty
            // table.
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
    /// Values are indexes into Entry.strCol and MAX_RECORD is the array length. A new column takes
    /// the next index before MAX_RECORD, and MAX_RECORD grows by one.
    /// </summary>
    public enum _ID
    {
    	INVLAID_INDEX = -1,

    	ID_ID = 0, //编号
    	ID_NAME = 1, //活动名称
    	ID_TIME_START = 2, //开始时间
    	ID_TIME_END = 3, //结束时间
    	ID_IS_IMAGE_EVENT = 4, //是否为图片活动
    	ID_IMAGE_TITLE = 5, //主界面活动标题
    	ID_IMAGE_DESC = 6, //主界面活动描述
    	ID_IMAGE_BANNER = 7, //主界面活动底图
    	ID_IMAGE_BANNER_DESC = 8, //主界面活动选框题目
    	ID_IMAGE_ICON = 9, //图片标识图标
    	ID_IMAGE_ICON_TITLE = 10, //图片标识图标名称
    	ID_UNLOCK_CD = 11, //冷却时间
    	ID_LOCK_RESOURCE = 12, //解锁消耗资源
    	ID_IMAGE_PIC_SOURCE = 13, //绘画切割版
        MAX_RECORD = 14,
    }
    /// <summary>
    /// JSON field names read by Entry.Load; each pairs with the _ID value of the same suffix.
    /// </summary>
    public static readonly string KEY_ID = "id"; //编号
    public static readonly string KEY_NAME = "name"; //活动名称
    public static readonly string KEY_TIME_START = "time_start"; //开始时间
    public static readonly string KEY_TIME_END = "time_end"; //结束时间
    public static readonly string KEY_IS_IMAGE_EVENT = "is_image_event"; //是否为图片活动
    public static readonly string KEY_IMAGE_TITLE = "image_title"; //主界面活动标题
    public static readonly string KEY_IMAGE_DESC = "image_desc"; //主界面活动描述
    public static readonly string KEY_IMAGE_BANNER = "image_banner"; //主界面活动底图
    public static readonly string KEY_IMAGE_BANNER_DESC = "image_banner_desc"; //主界面活动选框题目
    public static readonly string KEY_IMAGE_ICON = "image_icon"; //图片标识图标
    public static readonly string KEY_IMAGE_ICON_TITLE = "image_icon_title"; //图片标识图标名称
    public static readonly string KEY_UNLOCK_CD = "unlock_cd"; //冷却时间
    public static readonly string KEY_LOCK_RESOURCE = "lock_resource"; //解锁消耗资源
    public static readonly string KEY_IMAGE_PIC_SOURCE = "image_pic_source"; //绘画切割版
        /// <summary>
        /// One table row: typed values behind getters and, in strCol, the same columns as strings
        /// indexed by _ID.
        /// </summary>
        public class Entry
    {
        //--------------------------------------------------
        // field                                          
        //--------------------------------------------------
        private int _Id; //编号
        private string _Name; //活动名称
        /// <summary>
        /// Start and end times are kept as the int values given in the JSON; no conversion happens
        /// here.
        /// </summary>
        private int _TimeStart; //开始时间
        private int _TimeEnd; //结束时间
        /// <summary>
        /// Kept as the int read from JSON rather than a bool; callers compare the number
        /// themselves.
        /// </summary>
        private int _IsImageEvent; //是否为图片活动
        private string _ImageTitle; //主界面活动标题
        private string _ImageDesc; //主界面活动描述
        private string _ImageBanner; //主界面活动底图
        private string _ImageBannerDesc; //主界面活动选框题目
        private string _ImageIcon; //图片标识图标
        private string _ImageIconTitle; //图片标识图标名称
        private int _UnlockCd; //冷却时间
        private string _LockResource; //解锁消耗资源
        private string _ImagePicSource; //绘画切割版
        
        //copy one for design tableEditor
        public string[]		    strCol;


        //--------------------------------------------------
        // mapping to field                                 
        //--------------------------------------------------
        public int Id { get { return _Id; } }
        public string Name { get { return _Name; } }
        public int TimeStart { get { return _TimeStart; } }
        public int TimeEnd { get { return _TimeEnd; } }
        public int IsImageEvent { get { return _IsImageEvent; } }
        public string ImageTitle { get { return _ImageTitle; } }
        public string ImageDesc { get { return _ImageDesc; } }
        public string ImageBanner { get { return _ImageBanner; } }
        public string ImageBannerDesc { get { return _ImageBannerDesc; } }
        public string ImageIcon { get { return _ImageIcon; } }
        public string ImageIconTitle { get { return _ImageIconTitle; } }
        public int UnlockCd { get { return _UnlockCd; } }
        public string LockResource { get { return _LockResource; } }
        public string ImagePicSource { get { return _ImagePicSource; } }
        

        //--------------------------------------------------
        // Load from a json object                                  
        //--------------------------------------------------
        public void Load(JSONObject obj)
        {
            //copy one for design tableEditor
            strCol = new string[(int)_ID.MAX_RECORD];
            // Every slot starts as string.Empty, so a column that GetField leaves unwritten reads
            // as empty rather than null.
            for (int i = 0; i < (int)_ID.MAX_RECORD; ++i)
            {
                strCol[i] = string.Empty;
            }

            // Each key is read twice: into the typed field and into its strCol slot. For example,
            // unlock_cd goes to _UnlockCd and to strCol[11].
            obj.GetField(ref _Id, KEY_ID);
            obj.GetField(ref strCol[(int)_ID.ID_ID], KEY_ID);
            obj.GetField(ref _Name, KEY_NAME);
            obj.GetField(ref strCol[(int)_ID.ID_NAME], KEY_NAME);
            obj.GetField(ref _TimeStart, KEY_TIME_START);
            obj.GetField(ref strCol[(int)_ID.ID_TIME_START], KEY_TIME_START);
            obj.GetField(ref _TimeEnd, KEY_TIME_END);
            obj.GetField(ref strCol[(int)_ID.ID_TIME_END], KEY_TIME_END);
            obj.GetField(ref _IsImageEvent, KEY_IS_IMAGE_EVENT);
            obj.GetField(ref strCol[(int)_ID.ID_IS_IMAGE_EVENT], KEY_IS_IMAGE_EVENT);
            obj.GetField(ref _ImageTitle, KEY_IMAGE_TITLE);
            obj.GetField(ref strCol[(int)_ID.ID_IMAGE_TITLE], KEY_IMAGE_TITLE);
            obj.GetField(ref _ImageDesc, KEY_IMAGE_DESC);
            obj.GetField(ref strCol[(int)_ID.ID_IMAGE_DESC], KEY_IMAGE_DESC);
            obj.GetField(ref _ImageBanner, KEY_IMAGE_BANNER);
            obj.GetField(ref strCol[(int)_ID.ID_IMAGE_BANNER], KEY_IMAGE_BANNER);
            obj.GetField(ref _ImageBannerDesc, KEY_IMAGE_BANNER_DESC);
            obj.GetField(ref strCol[(int)_ID.ID_IMAGE_BANNER_DESC], KEY_IMAGE_BANNER_DESC);
            obj.GetField(ref _ImageIcon, KEY_IMAGE_ICON);
            obj.GetField(ref strCol[(int)_ID.ID_IMAGE_ICON], KEY_IMAGE_ICON);
            obj.GetField(ref _ImageIconTitle, KEY_IMAGE_ICON_TITLE);
            obj.GetField(ref strCol[(int)_ID.ID_IMAGE_ICON_TITLE], KEY_IMAGE_ICON_TITLE);
            obj.GetField(ref _UnlockCd, KEY_UNLOCK_CD);
            obj.GetField(ref strCol[(int)_ID.ID_UNLOCK_CD], KEY_UNLOCK_CD);
            obj.GetField(ref _LockResource, KEY_LOCK_RESOURCE);
            obj.GetField(ref strCol[(int)_ID.ID_LOCK_RESOURCE], KEY_LOCK_RESOURCE);
            obj.GetField(ref _ImagePicSource, KEY_IMAGE_PIC_SOURCE);
            obj.GetField(ref strCol[(int)_ID.ID_IMAGE_PIC_SOURCE], KEY_IMAGE_PIC_SOURCE);
        }
    }
}
