/*
 * Loads the game configuration JSON, an array of rows each carrying an id, a name and thirteen int
 * or float columns, into Entry objects. LoadTable empties the list and the id dictionary, parses
 * through LoadFromStr, and throws ZTableException for a non-array root. It then fills both
 * collections with the same Entry instances in array order. Callers read a row with GetEntryByID
 * or walk entries; both reflect only the last load, and a parse failure leaves them empty.
 */
using System.Collections.Generic;
using System.IO;
using System;
using UnityEngine;

[Serializable]
public class ZTableGameConfig : ZTableInterface
{

private const string TAB_FILE_DATA = "game_config";
private List<Entry> _entries = new List<Entry>();
/// <summary>
/// Keyed by Entry.Id and filled in step with _entries, so both hold the same rows after a
/// successful load.
/// </summary>
private Dictionary<int, Entry> _entryByID = new Dictionary<int, Entry>();

    public ZTableGameConfig()
    {
    }

public string GetInstanceFile()
    {
    // Returns the fixed name game_config; LoadTable takes its text from the caller rather than
    // reading this name.
    return TAB_FILE_DATA;
    }

public List<Entry> entries
    {
    get { return _entries; }
    }

public Entry GetEntryByID(int id)
    {
    // An id absent from the last load gives null, so callers must check the result before reading
    // a setting.
    Entry tSearch = null;

    if (_entryByID.TryGetValue(id, out tSearch))
      {
      return tSearch;
      }

    return null;
    }

public void LoadTable(string content)
    {
    // Both collections are cleared before parsing; if the input cannot be parsed, the method
    // returns with them empty instead of keeping the old configuration.
    _entries.Clear();
    _entryByID.Clear();

    JSONObject json = LoadFromStr(content);
    if (json != null)
      {
      if (json.type != JSONObject.Type.ARRAY)
        {
        // The exception is thrown after the clear above, so a caller that catches it finds no rows
        // loaded.
        throw ZTableException.ErrorReader("Invalid Input data error, not valid json array! type is {0}", json.type);
        }

      for (int i = 0; i < json.Count; i++)
        {
        Entry en = new Entry();
        en.Load(json[i]);

        // Dictionary.Add rejects a repeated id with ArgumentException, which stops the loop with
        // earlier rows kept and the duplicate left out of both collections.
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
      // Only the message is logged; the exception goes no further, and null signals failure to
      // LoadTable.
      Debug.LogError(ee.Message);
      return null;
      }
    }

// TABLE Enum define
public enum _ID
    {
    /// <summary>
    /// INVLAID_INDEX is -1, below every slot; the rest count up from 0 in the order Load reads
    /// columns, so MAX_RECORD comes to 15.
    /// </summary>
    INVLAID_INDEX = -1,
    ID_ID = 0,
    ID_NAME,
    ID_INTERSTITIAL_COOLDOWN,
    ID_RETURN_GAME_ADS_COOL_DOWN,
    ID_VIDEO_ADS_REDUCE_NUM,
    ID_VIDEO_ADS_REDUCE_RATIO,
    ID_PURCHASE_REMOVE_ADS,
    ID_SHOW_RATE_CD,
    ID_GUIDE_2_TAP_NUMS,
    ID_IMPROVE_AREA_RATIO,
    ID_IAP_WELCOME,
    ID_WINDOW_CYCLE,
    ID_PIC_PURCHASE_GUIDE,
    ID_NEW_USER_TYPE,
    ID_NEW_USER_TYPE_ANDROID,
    MAX_RECORD
    }

/// <summary>
/// Each KEY_ value is the JSON property name for one column, paired in Load with the field and
/// strCol slot of the same rank in _ID.
/// </summary>
public static readonly string KEY_ID = "id";
public static readonly string KEY_NAME = "name";
public static readonly string KEY_INTERSTITIAL_COOLDOWN = "interstitial_cooldown";
public static readonly string KEY_RETURN_GAME_ADS_COOL_DOWN = "return_game_ads_cool_down";
public static readonly string KEY_VIDEO_ADS_REDUCE_NUM = "video_ads_reduce_num";
public static readonly string KEY_VIDEO_ADS_REDUCE_RATIO = "video_ads_reduce_ratio";
public static readonly string KEY_PURCHASE_REMOVE_ADS = "purchase_remove_ads";
public static readonly string KEY_SHOW_RATE_CD = "show_rate_cd";
public static readonly string KEY_GUIDE_2_TAP_NUMS = "guide_2_tap_nums";
public static readonly string KEY_IMPROVE_AREA_RATIO = "improve_area_ratio";
public static readonly string KEY_IAP_WELCOME = "iap_welcome";
public static readonly string KEY_WINDOW_CYCLE = "window_cycle";
public static readonly string KEY_PIC_PURCHASE_GUIDE = "pic_purchase_guide";
public static readonly string KEY_NEW_USER_TYPE = "new_user_type";
public static readonly string KEY_NEW_USER_TYPE_ANDROID = "new_user_type_android";

public class Entry
    {
    public string[] strCol;
    private int _Id;
    private string _Name;
    private int _InterstitialCooldown;
    private int _ReturnGameAdsCoolDown;
    private int _VideoAdsReduceNum;
    /// <summary>
    /// This ratio and _ImproveAreaRatio are the only float columns; GetField fills them through its
    /// float overload, and the other numbers through the int one.
    /// </summary>
    private float _VideoAdsReduceRatio;
    private int _PurchaseRemoveAds;
    private int _ShowRateCd;
    private int _Guide2TapNums;
    private float _ImproveAreaRatio;
    private int _IapWelcome;
    private int _WindowCycle;
    private int _PicPurchaseGuide;
    private int _NewUserType;
    private int _NewUserTypeAndroid;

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

    public int InterstitialCooldown
        {
        get { return this._InterstitialCooldown; }
        }

    public int ReturnGameAdsCoolDown
        {
        get { return this._ReturnGameAdsCoolDown; }
        }

    public int VideoAdsReduceNum
        {
        get { return this._VideoAdsReduceNum; }
        }

    public float VideoAdsReduceRatio
        {
        get { return this._VideoAdsReduceRatio; }
        }

    public int PurchaseRemoveAds
        {
        get { return this._PurchaseRemoveAds; }
        }

    public int ShowRateCd
        {
        get { return this._ShowRateCd; }
        }

    public int Guide2TapNums
        {
        get { return this._Guide2TapNums; }
        }

    public float ImproveAreaRatio
        {
        get { return this._ImproveAreaRatio; }
        }

    public int IapWelcome
        {
        get { return this._IapWelcome; }
        }

    /// <summary>
    /// Seconds each home carousel page stays before the next one.
    /// </summary>
    public int WindowCycle
        {
        get { return this._WindowCycle; }
        }

    public int PicPurchaseGuide
        {
        get { return this._PicPurchaseGuide; }
        }

    public int NewUserType
        {
        get { return this._NewUserType; }
        }

    public int NewUserTypeAndroid
        {
        get { return this._NewUserTypeAndroid; }
        }

    /// <summary>
    /// strCol keeps the raw text of each column, indexed by _ID: 0 = id … 14 =
    /// new_user_type_android. That makes 15 slots, the same as MAX_RECORD.
    /// </summary>
    public void Load(JSONObject obj)
        {
        // The array size and the loop bound of 14 must grow together when a column is added, or
        // the last GetField goes out of range.
        strCol = new string[15];
        for (int i = 0; i <= 14; i++)
            {
            strCol[i] = string.Empty;
            }
        // Id is read first and becomes the dictionary key in LoadTable, so each row's id must
        // differ from every other's.
        obj.GetField(ref _Id, KEY_ID);
        obj.GetField(ref strCol[0], KEY_ID);
        obj.GetField(ref _Name, KEY_NAME);
        obj.GetField(ref strCol[1], KEY_NAME);
        obj.GetField(ref _InterstitialCooldown, KEY_INTERSTITIAL_COOLDOWN);
        obj.GetField(ref strCol[2], KEY_INTERSTITIAL_COOLDOWN);
        obj.GetField(ref _ReturnGameAdsCoolDown, KEY_RETURN_GAME_ADS_COOL_DOWN);
        obj.GetField(ref strCol[3], KEY_RETURN_GAME_ADS_COOL_DOWN);
        obj.GetField(ref _VideoAdsReduceNum, KEY_VIDEO_ADS_REDUCE_NUM);
        obj.GetField(ref strCol[4], KEY_VIDEO_ADS_REDUCE_NUM);
        obj.GetField(ref _VideoAdsReduceRatio, KEY_VIDEO_ADS_REDUCE_RATIO);
        obj.GetField(ref strCol[5], KEY_VIDEO_ADS_REDUCE_RATIO);
        obj.GetField(ref _PurchaseRemoveAds, KEY_PURCHASE_REMOVE_ADS);
        obj.GetField(ref strCol[6], KEY_PURCHASE_REMOVE_ADS);
        obj.GetField(ref _ShowRateCd, KEY_SHOW_RATE_CD);
        obj.GetField(ref strCol[7], KEY_SHOW_RATE_CD);
        obj.GetField(ref _Guide2TapNums, KEY_GUIDE_2_TAP_NUMS);
        obj.GetField(ref strCol[8], KEY_GUIDE_2_TAP_NUMS);
        obj.GetField(ref _ImproveAreaRatio, KEY_IMPROVE_AREA_RATIO);
        obj.GetField(ref strCol[9], KEY_IMPROVE_AREA_RATIO);
        obj.GetField(ref _IapWelcome, KEY_IAP_WELCOME);
        obj.GetField(ref strCol[10], KEY_IAP_WELCOME);
        // window_cycle lands in _WindowCycle and strCol[11], matching ID_WINDOW_CYCLE = 11.
        obj.GetField(ref _WindowCycle, KEY_WINDOW_CYCLE);
        obj.GetField(ref strCol[11], KEY_WINDOW_CYCLE);
        obj.GetField(ref _PicPurchaseGuide, KEY_PIC_PURCHASE_GUIDE);
        obj.GetField(ref strCol[12], KEY_PIC_PURCHASE_GUIDE);
        obj.GetField(ref _NewUserType, KEY_NEW_USER_TYPE);
        obj.GetField(ref strCol[13], KEY_NEW_USER_TYPE);
        // The last column fills strCol[14]; ID_NEW_USER_TYPE_ANDROID is 14, one below MAX_RECORD.
        obj.GetField(ref _NewUserTypeAndroid, KEY_NEW_USER_TYPE_ANDROID);
        obj.GetField(ref strCol[14], KEY_NEW_USER_TYPE_ANDROID);
        }
    }
}
