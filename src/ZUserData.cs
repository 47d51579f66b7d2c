/*
 * Keeps the player's persistent progress: painted and finished image ids, a lifetime finish count,
 * levels unlocked by video, a subscription date, an import counter and three sub-objects for
 * paint, ad and festival data. Most mutators rewrite the whole file at once through SaveToFile.
 * LoadFromFile reads fields in the same order they are written. Fields after the subscription date
 * are read only while bytes remain, so shorter files leave them at their defaults. The version
 * read first goes to the sub-objects so they can read their own sections.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using System.Security.Cryptography;

[Serializable]
public class ZUserData
{
    /// <summary>
    /// 3 adds the booster data and the ad data, 4 the festival event, 5 the import count.
    /// </summary>
    public static readonly int DATA_VERSION = 5;

    public enum ItemType
    {
        INVALID = -1,
        COIN = 0,
        GEM = 1,
    }

    // parse item type
    public static ItemType GetItemTypeByName(string name)
    {
        try
        {
            // Case-insensitive, so "coin" gives COIN, and a numeric string such as "1" parses to
            // GEM. A null name throws ArgumentNullException, which derives from ArgumentException,
            // so it also yields INVALID.
            return (ItemType) Enum.Parse(typeof (ItemType), name, true);
        }
        catch(ArgumentException)
        {
            return ItemType.INVALID;
        }
    }

    string _userId = String.Empty;

    public ZUserPaintData paintData;
    public ZUserFestivalEventData festivalEvent;
    public ZUserAdData adData;

    public ZUserData()
    {
        // Each sub-object receives this instance as its owner.
        paintData = new ZUserPaintData(this);
        festivalEvent = new ZUserFestivalEventData(this);
        adData = new ZUserAdData(this);
    }
	
    public string GetUserId()
    {
        return _userId;
    }


    private List<int> _finishedImages = new List<int>();
    /// <summary>
    /// Only rises; RemoveImage does not lower it.
    /// </summary>
    private int _accumulatedFinishCount = 0;
    private List<int> _paintedImages = new List<int>();

    private int _tryPaintCount = 0;

    HashSet<int> _unlockedLevelsByVideo = new HashSet<int>();

    DateTime _subscriptionExpirationDate = new DateTime();

    private int _importImageCount = 0;

    /// <summary>
    /// How many times each image was shown, by image id.
    /// </summary>
    Dictionary<int, int> _showImageIdCountDic = new Dictionary<int, int>();

    public Dictionary<int, int> ShowImageIdCountDic
    {
        get { return _showImageIdCountDic; }
    }

    /// <summary>
    /// Imports made so far; deleting an imported picture does not lower it.
    /// </summary>
    public int GetImportImageCount()
    {
        return _importImageCount;
    }

    /// <summary>
    /// Takes the next import slot and returns its index, counting from 0.
    /// </summary>
    public int AddImportImage()
    {
        // Post-increment: with 0 imports the call returns 0 and the count becomes 1.
        int index = _importImageCount++;
        SaveToFile();
        return index;
    }

    public void SetPaintedImage(int imageId)
    {
        if (_paintedImages.Contains(imageId))
        {
            return;
        }
        // Newest first; a repeated id is ignored and causes no write.
        _paintedImages.Insert(0, imageId);
        SaveToFile();
    }

    public bool IsImageFinished(int imageId)
    {
        return _finishedImages.Contains(imageId);
    }

    public void SetFinishedImage(int imageId)
    {
        if (_finishedImages.Contains(imageId))
        {
            return;
        } 
        _finishedImages.Insert(0, imageId);
        // Rises only on a first finish, so duplicates do not inflate it.
        _accumulatedFinishCount++;
        SaveToFile();
    }

    public void RemoveImage(int imageId)
    {
        if (_finishedImages.Contains(imageId))
        {
            _finishedImages.Remove(imageId);
        }

        if (_paintedImages.Contains(imageId))
        {
            _paintedImages.Remove(imageId);
        }
        SaveToFile();
    }

    public void TryPaint()
    {
        ++_tryPaintCount;
        SaveToFile();
    }

    public int TryPaintCount()
    {
        return _tryPaintCount;
    }

    public bool IsPaintedImage(int imageId)
    {
        return _paintedImages.Contains(imageId);
    }

    public int[] GetPaintedImageIds()
    {
        int[] result = new int[_paintedImages.Count];
        _paintedImages.CopyTo(result);
        return result;
    }

    public int PaintedImageCount()
    {
        return _paintedImages.Count;
    }

    public int FinishedImageCount()
    {
        return _finishedImages.Count;
    }

    public int AccumulateFinishedImageCount()
    {
        return _accumulatedFinishCount;
    }

    public event Action LoadedEvent;

    public void SetSubscriptionExpirationDate(DateTime date)
    {
        // Skips the file write when the date is unchanged.
        if (_subscriptionExpirationDate == date)
        {
            return;
        }
        _subscriptionExpirationDate = date;
        SaveToFile();
    }

    public bool AlreadyPurchased
    {
        get { return Singleton<ZGameRuntime>.Instance.userIAPData.AlreadyPurchased; }
    }

    public static String USERDATA_FILE_NAME
    {
        get { return Application.persistentDataPath + "/userdata"; }
    }

    public bool SaveToFile()
    {
        try
        {
            using (FileStream fs = File.Create(USERDATA_FILE_NAME))
            {
                BinaryWriter bw = new BinaryWriter(fs);
                // LoadFromFile reads these in exactly this sequence, so a new field belongs at the
                // end of both methods.
                bw.Write(DATA_VERSION);
                // BinaryWriter length-prefixes strings, which ReadString relies on.
                bw.Write(_userId);
                bw.Write(_paintedImages.Count);
                foreach (int imageId in _paintedImages)
                {
                    bw.Write(imageId);
                }
                // ToBinary packs ticks and kind into one long that FromBinary restores.
                bw.Write(_subscriptionExpirationDate.ToBinary());
                bw.Write(_unlockedLevelsByVideo.Count);
                foreach (var i in _unlockedLevelsByVideo)
                {
                    bw.Write(i);
                }
                bw.Write(_finishedImages.Count);
                foreach (var i in _finishedImages)
                {
                    bw.Write(i);
                }

                bw.Write(_accumulatedFinishCount);
                bw.Write(_tryPaintCount);
                paintData.Save(bw);
                adData.Save(bw);
                festivalEvent.Save(bw);
                bw.Write(_importImageCount);
            }
            return true;
        }
        catch (Exception e)
        {
            Debug.LogError("Failed to save userdata: " + e.Message);
            return false;
        }
    }

    public bool LoadFromFile()
    {
        try
        {
            using (FileStream fs = File.Open(USERDATA_FILE_NAME, FileMode.Open))
            {
                BinaryReader br = new BinaryReader(fs);
                // Lists are appended to, not cleared, so loading expects a freshly constructed
                // instance.
                int version = br.ReadInt32();
                _userId = br.ReadString();
                var count = br.ReadInt32();
                for (int i = 0; i < count; ++i)
                {
                    _paintedImages.Add(br.ReadInt32());
                }
                _subscriptionExpirationDate = DateTime.FromBinary(br.ReadInt64());
                if (!GameUtils.EOF(br))
                {
                    count = br.ReadInt32();                    
					int levelId;
                    for (int i = 0; i < count; ++i)
                    {
						levelId = br.ReadInt32();
                        _unlockedLevelsByVideo.Add(levelId);
                    }
                }

                if (!GameUtils.EOF(br))
                {
                    count = br.ReadInt32();
                    for (int i = 0; i < count; ++i)
                    {
                        _finishedImages.Add(br.ReadInt32());
                    }
                }

                if (!GameUtils.EOF(br))
                {
                    _accumulatedFinishCount = br.ReadInt32();
                }

                if (!GameUtils.EOF(br))
                {
                    _tryPaintCount = br.ReadInt32();
                }

                paintData.Load(version, br);
                adData.Load(version, br);
                festivalEvent.Load(version, br);
                // Only files written at version 5 or later carry the import count.
                if (version >= 5 && !GameUtils.EOF(br))
                {
                    _importImageCount = br.ReadInt32();
                }
            }
            // Fires only after a full read; a missing file ends in the catch and returns false.
            if (LoadedEvent != null)
            {
                LoadedEvent();
            }
            return true;
        }
        catch (Exception e)
        {
            Debug.LogError(e.Message);
            return false;
        }
    }

    public void UnlockVideoLevel(int levelId)
    {
        // The set ignores a repeated id, though the file is still rewritten.
        _unlockedLevelsByVideo.Add(levelId);
        SaveToFile();
    }

    public bool IsVideoLevelUnlocked(int levelId)
    {
        return _unlockedLevelsByVideo.Contains(levelId);
    }
}
