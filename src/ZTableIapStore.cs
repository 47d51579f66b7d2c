/*
 * Holds store product rows parsed from a JSON array: each Entry carries an id, a name, a text
 * type, subscription day counts, a float price, a sale value and one identifier string per
 * platform. LoadTable clears the list and the int-keyed dictionary, parses with LoadFromStr and
 * adds every element to both. As a result, GetEntryByID and entries share instances and show only
 * the latest load.
 */
using System.Collections.Generic;
using System.IO;
using System;
using UnityEngine;

[Serializable]
public class ZTableIapStore : ZTableInterface
{

private const string TAB_FILE_DATA = "iap_store";
private List<Entry> _entries = new List<Entry>();
/// <summary>
/// Fed only by LoadTable, with one key per Entry.Id; a second row with the same id throws rather
/// than overwriting.
/// </summary>
private Dictionary<int, Entry> _entryByID = new Dictionary<int, Entry>();

    public ZTableIapStore()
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

    // Unknown ids give null instead of throwing, unlike the dictionary indexer.
    return null;
    }

public void LoadTable(string content)
    {
    // Clearing first makes each call a full replacement, and a null from LoadFromStr then leaves
    // the store empty.
    _entries.Clear();
    _entryByID.Clear();

    JSONObject json = LoadFromStr(content);
    if (json != null)
      {
      if (json.type != JSONObject.Type.ARRAY)
        {
        // string.Format puts the parsed type into the message, so the exception names the JSON
        // kind that arrived in place of an array.
        throw ZTableException.ErrorReader("Invalid Input data error, not valid json array! type is {0}", json.type);
        }

      for (int i = 0; i < json.Count; i++)
        {
        Entry en = new Entry();
        en.Load(json[i]);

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
    /// <summary>
    /// Positions from ID_ID = 0 up to ID_PRODUCT_IDENTIFIER_IOS = 9 are the strCol indexes Load
    /// fills; MAX_RECORD = 10 is the slot count.
    /// </summary>
    INVLAID_INDEX = -1,
    ID_ID = 0,
    ID_NAME,
    ID_TYPE,
    ID_SUBSCRIPTION_FREE_DAYS,
    ID_SUBSCRIPTION_PERIOD,
    ID_PRODUCT_TYPE,
    ID_PRICE_DOLLAR,
    ID_SALE,
    ID_PRODUCT_IDENTIFIER_ANDROID,
    ID_PRODUCT_IDENTIFIER_IOS,
    MAX_RECORD
    }

public static readonly string KEY_ID = "id";
public static readonly string KEY_NAME = "name";
public static readonly string KEY_TYPE = "type";
public static readonly string KEY_SUBSCRIPTION_FREE_DAYS = "subscription_free_days";
public static readonly string KEY_SUBSCRIPTION_PERIOD = "subscription_period";
public static readonly string KEY_PRODUCT_TYPE = "product_type";
public static readonly string KEY_PRICE_DOLLAR = "price_dollar";
public static readonly string KEY_SALE = "sale";
public static readonly string KEY_PRODUCT_IDENTIFIER_ANDROID = "product_identifier_android";
public static readonly string KEY_PRODUCT_IDENTIFIER_IOS = "product_identifier_ios";

public class Entry
    {
    public string[] strCol;
    private int _Id;
    private string _Name;
    /// <summary>
    /// The type is kept as a string, so GetField fills it through the same overload as its strCol
    /// copy.
    /// </summary>
    private string _Type;
    private int _SubscriptionFreeDays;
    private int _SubscriptionPeriod;
    private int _ProductType;
    private float _PriceDollar;
    private int _Sale;
    private string _ProductIdentifierAndroid;
    private string _ProductIdentifierIos;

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

    public string Type
        {
        get { return this._Type; }
        }

    public int SubscriptionFreeDays
        {
        get { return this._SubscriptionFreeDays; }
        }

    public int SubscriptionPeriod
        {
        get { return this._SubscriptionPeriod; }
        }

    public int ProductType
        {
        get { return this._ProductType; }
        }

    public float PriceDollar
        {
        get { return this._PriceDollar; }
        }

    public int Sale
        {
        get { return this._Sale; }
        }

    public string ProductIdentifierAndroid
        {
        get { return this._ProductIdentifierAndroid; }
        }

    public string ProductIdentifierIos
        {
        get { return this._ProductIdentifierIos; }
        }

    public void Load(JSONObject obj)
        {
        // Ten slots, 0 to 9, one per column; the loop sets each to string.Empty before any
        // GetField call writes to it.
        strCol = new string[10];
        for (int i = 0; i <= 9; i++)
            {
            strCol[i] = string.Empty;
            }
        obj.GetField(ref _Id, KEY_ID);
        obj.GetField(ref strCol[0], KEY_ID);
        obj.GetField(ref _Name, KEY_NAME);
        obj.GetField(ref strCol[1], KEY_NAME);
        obj.GetField(ref _Type, KEY_TYPE);
        obj.GetField(ref strCol[2], KEY_TYPE);
        obj.GetField(ref _SubscriptionFreeDays, KEY_SUBSCRIPTION_FREE_DAYS);
        obj.GetField(ref strCol[3], KEY_SUBSCRIPTION_FREE_DAYS);
        obj.GetField(ref _SubscriptionPeriod, KEY_SUBSCRIPTION_PERIOD);
        obj.GetField(ref strCol[4], KEY_SUBSCRIPTION_PERIOD);
        obj.GetField(ref _ProductType, KEY_PRODUCT_TYPE);
        obj.GetField(ref strCol[5], KEY_PRODUCT_TYPE);
        // Price goes through the float overload of GetField; strCol[6] receives the same column
        // through the string overload.
        obj.GetField(ref _PriceDollar, KEY_PRICE_DOLLAR);
        obj.GetField(ref strCol[6], KEY_PRICE_DOLLAR);
        obj.GetField(ref _Sale, KEY_SALE);
        obj.GetField(ref strCol[7], KEY_SALE);
        obj.GetField(ref _ProductIdentifierAndroid, KEY_PRODUCT_IDENTIFIER_ANDROID);
        obj.GetField(ref strCol[8], KEY_PRODUCT_IDENTIFIER_ANDROID);
        // Each platform's product identifier has its own column; the iOS one is last, in
        // strCol[9].
        obj.GetField(ref _ProductIdentifierIos, KEY_PRODUCT_IDENTIFIER_IOS);
        obj.GetField(ref strCol[9], KEY_PRODUCT_IDENTIFIER_IOS);
        }
    }
}
