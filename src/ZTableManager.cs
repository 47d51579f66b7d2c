/*
 * Holds the game's data tables behind one lazily created instance. The constructor builds each
 * table and registers it in _tableDict under the asset name its text is loaded from; typed fields
 * give direct access through the getters. Each loader walks the dictionary and passes every text
 * asset to that table's LoadTable. Loading can come from an AssetBundle, from Resources all at
 * once, or as queued tasks, and a raw string can be fed to one named table.
 */
using System;
using System.Collections.Generic;
using System.Security;
using UnityEngine;

[Serializable]
public class ZTableManager
{
  private static ZTableManager _instance;
  /// <summary>
  /// Maps asset names to tables; the loaders look up assets by these keys.
  /// </summary>
  private Dictionary<string, ZTableInterface> _tableDict;
  private ZTableGameConfig _tableGameConfig;
  private ZTableIapStore _tableIapStore;
  private ZTableImage _tableImage;
  private ZTableString _tableString;
  private ZTableAudio _tableAudio;
  private ZTableAdConfig _tableAdConfig;
  private ZTableEvent _tableEvent;
  private ZTableGroup _tableGroup;
  private ZTableBooster _tableBooster;
 
  private ZTableManager()
  {
    _tableDict = new Dictionary<string, ZTableInterface>();

    _tableGameConfig = new ZTableGameConfig();
    _tableDict.Add("game_config", _tableGameConfig);

    _tableIapStore = new ZTableIapStore();
    _tableDict.Add("iap_store", _tableIapStore);

    _tableImage = new ZTableImage();
    _tableDict.Add("image", _tableImage);

    _tableString = new ZTableString();
    _tableDict.Add("string", _tableString);

    _tableAudio = new ZTableAudio();
    _tableDict.Add("audio", _tableAudio);
    
    _tableAdConfig = new ZTableAdConfig();
    _tableDict.Add("ad_config", _tableAdConfig);

    _tableEvent = new ZTableEvent();
    _tableDict.Add("event", _tableEvent);

    _tableGroup = new ZTableGroup();
    _tableDict.Add("group", _tableGroup);

    _tableBooster = new ZTableBooster();
    _tableDict.Add("booster", _tableBooster);
  }

  /// <summary>
  /// Created on first access and kept in the static field from then on.
  /// </summary>
  public static ZTableManager Instance
  {
    get{
      if (_instance == null) _instance = new ZTableManager();
      return _instance;
    }
  }

  public void LoadOneTable(string name, string content)
  {
    // Names not registered in the constructor are ignored without any log.
    if (_tableDict.ContainsKey(name))
      _tableDict[name].LoadTable(content);
  }

  public void LoadTables(AssetBundle bundle)
  {
    foreach (var kv in _tableDict)
    {
      var name = kv.Key;
      // Assets are looked up by table name. A missing asset is logged and skipped, so the
      // remaining tables still load.
      var textAsset = bundle.LoadAsset(name, typeof(TextAsset)) as TextAsset;
      if (textAsset == null)
      {
        Debug.LogError("Table not found: " + name);
        continue;
      }
      kv.Value.LoadTable(textAsset.text);
    }
  }

  public void AddLoadTableTasks(string filepath, Queue<Action> tasks)
  {
    foreach (var kv in _tableDict)
    {
      // Each task captures its own key/value pair, because the foreach variable is scoped per
      // iteration. The task loads one table when the caller runs it.
      tasks.Enqueue(()=>{
        var name = kv.Key;
        // filepath is joined without a separator, so it must end with one: "Tables/" plus "audio"
        // gives "Tables/audio".
        var textAsset = Resources.Load(filepath + name, typeof(TextAsset)) as TextAsset;

        if (textAsset == null)
        {
          Debug.LogError("Table not found: " + name);
          return;
        }
        kv.Value.LoadTable(textAsset.text);
      });
    }
  }

  /// <summary>
  /// Same lookup and skip rule as the queued tasks, but every table is loaded at once.
  /// </summary>
  public void LoadTables(string filepath)
  {
    foreach (var kv in _tableDict)
    {
      var name = kv.Key;
      var textAsset = Resources.Load(filepath + name, typeof(TextAsset)) as TextAsset;

      if (textAsset == null)
      {
        Debug.LogError("Table not found: " + name);
        continue;
      }
      kv.Value.LoadTable(textAsset.text);
    }
  }

  public ZTableGameConfig GetGameConfig()
  {
    return _tableGameConfig;
  }

  /// <summary>
  /// The ByID helpers forward to the matching table, and what an unknown id returns depends on that
  /// table. String and booster entries take a string key; the others take an int.
  /// </summary>
  public ZTableGameConfig.Entry GetGameConfigByID(int id)
  {
    return _tableGameConfig.GetEntryByID(id);
  }

  public ZTableIapStore GetIapStore()
  {
    return _tableIapStore;
  }

  public ZTableIapStore.Entry GetIapStoreByID(int id)
  {
    return _tableIapStore.GetEntryByID(id);
  }

  public ZTableImage GetImage()
  {
    return _tableImage;
  }

  public ZTableImage.Entry GetImageByID(int id)
  {
    return _tableImage.GetEntryByID(id);
  }

  public ZTableString GetString()
  {
    return _tableString;
  }

  public ZTableString.Entry GetStringByID(string id)
  {
    return _tableString.GetEntryByID(id);
  }

  public ZTableAudio GetAudio()
  {
    return _tableAudio;
  }

  public ZTableAudio.Entry GetAudioByID(int id)
  {
    return _tableAudio.GetEntryByID(id);
  }

  public ZTableAdConfig GetAdConfig()
  {
    return _tableAdConfig;
  }

  public ZTableAdConfig.Entry GetAdConfigByID(int id)
  {
    return _tableAdConfig.GetEntryByID(id);
  }

  public ZTableEvent GetEvent()
  {
    return _tableEvent;
  }

  public ZTableEvent.Entry GetEventByID(int id)
  {
    return _tableEvent.GetEntryByID(id);
  }

  public ZTableGroup GetGroup()
  {
    return _tableGroup;
  }

  public ZTableGroup.Entry GetGroupByID(int id)
  {
    return _tableGroup.GetEntryByID(id);
  }

  public ZTableBooster GetBooster()
  {
    return _tableBooster;
  }

  public ZTableBooster.Entry GetBoosterByID(string id)
  {
    return _tableBooster.GetEntryByID(id);
  }
}
