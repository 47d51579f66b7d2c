/*
 * Keeps progress for the current festival event: which images have unlocked over time and which
 * have been opened. Unlocking runs on a cooldown. StartImageUnlockCd stamps a start time once, and
 * CheckNewImageUnlock, which GetImageUnlockIndex also runs, turns each full cooldown period that
 * has passed into one more unlocked image. Every change is saved through the owning user data, and
 * Save and Load handle the fields in one fixed order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

// ======================================================================
// ZUserFestivalEventData
[Serializable]
public class ZUserFestivalEventData
{
    ZUserData _userData;
    int _eventId;
    int _imageUnlockCdStart;
    int _imageUnlockedIndex;
    bool _allImageUnlocked;
    List<int> _imageOpened = new List<int>();
    public ZUserFestivalEventData(ZUserData userData)
    {
        _userData = userData;
    }

    public int eventId
    {
        get { return _eventId; }
    }
    public void InitEvent(int id)
    {
        // Starting an event wipes all progress from the previous one.
        _eventId = id;
        _imageUnlockCdStart = 0;
        _imageUnlockedIndex = 0;
        _allImageUnlocked = false;
        _imageOpened.Clear();

        _userData.SaveToFile();
    }

    public void StartImageUnlockCd()
    {
        // The start time is stamped only when none is set, so repeated calls don't restart a
        // running countdown.
        if (_imageUnlockCdStart <= 0)
        {
            _imageUnlockCdStart = ZTimeUtils.GetLocalNowTime();
            _userData.SaveToFile();
        }
    }
    public void UnlockImage(int count)
    {
        // Adds the count without clamping it to the image count and without setting the
        // all-unlocked flag.
        _imageUnlockedIndex += count;
        _userData.SaveToFile();
    }

    public void UnlockAllImage()
    {
        _allImageUnlocked = true;
        _userData.SaveToFile();
    }


    public void CheckNewImageUnlock()
    {
        var eventEntry = ZTableManager.Instance.GetEventByID(_eventId);
        if (eventEntry == null) return;
        if (eventEntry.IsImageEvent == 0) return;
        if (_allImageUnlocked) return;
        // Nothing unlocks until the cooldown has been started.
        if (_imageUnlockCdStart <= 0) return;
        var cdTime = eventEntry.UnlockCd;
        // Counts whole periods passed: with start 1000, now 8500 and a cooldown of 3600, count is
        // 2.
        int count = Mathf.FloorToInt((ZTimeUtils.GetLocalNowTime() - _imageUnlockCdStart) / cdTime);
        if (count > 0)
        {
            // The start moves forward by whole periods only, so the partial time is kept. In the
            // example it becomes 8200, and the next image needs 3300 more.
            _imageUnlockCdStart += cdTime * count;
            _imageUnlockedIndex += count;
            var list = Singleton<ZImageListManager>.Instance.GetImageEventList(eventEntry.ImagePicSource);
            // Reaching the event's image count clamps the index and marks everything unlocked,
            // which stops further checks.
            if (_imageUnlockedIndex >= list.Count)
            {
                _imageUnlockedIndex = list.Count;
                _allImageUnlocked = true;
            }
            _userData.SaveToFile();
        }

    }

    public int GetNextUnlockDuration()
    {
        var eventEntry = ZTableManager.Instance.GetEventByID(_eventId);
        if (eventEntry == null) return 0;
        if (eventEntry.IsImageEvent == 0) return 0;
        if (_allImageUnlocked) return 0;
        if (_imageUnlockCdStart <= 0) return 0;
        var cdTime = eventEntry.UnlockCd;
        // Returns the time left until the current period ends, never negative; it is also 0 when
        // nothing is counting down.
        return Math.Max(_imageUnlockCdStart + cdTime - ZTimeUtils.GetLocalNowTime(), 0);
    }

    public bool IsAllImageUnlocked()
    {
        return _allImageUnlocked;
    }
    public int GetImageUnlockIndex()
    {
        CheckNewImageUnlock();
        // After all images unlock, the index jumps to int.MaxValue so any position compares as
        // unlocked.
        if (_allImageUnlocked) return int.MaxValue;
        return _imageUnlockedIndex;
    }

    public void OpenImage(int id)
    {
        if (!_imageOpened.Contains(id))
        {
            _imageOpened.Add(id);
            _userData.SaveToFile();
        }
    }

    public bool IsImageOpened(int imageId)
    {
        return _imageOpened.Contains(imageId);
    }

    public void Load(int version, BinaryReader br)
    {
        // Saves older than version 4 hold no festival data, so the fields keep their defaults.
        if (version < 4) return;
        _eventId = br.ReadInt32();
        _imageUnlockCdStart = br.ReadInt32();
        _imageUnlockedIndex = br.ReadInt32();
        int cnt = br.ReadInt32();
        _imageOpened.Clear();
        for (int i = 0; i < cnt; ++i)
        {
            _imageOpened.Add(br.ReadInt32());
        }
        // The all-unlocked flag comes last and can be missing from older saves; in that case it
        // stays false.
        if (!GameUtils.EOF(br))
        {
            _allImageUnlocked = br.ReadBoolean();
        }
    }

    public void Save(BinaryWriter bw)
    {
        bw.Write(_eventId);
        bw.Write(_imageUnlockCdStart);
        bw.Write(_imageUnlockedIndex);
        int cnt = _imageOpened.Count;
        bw.Write(cnt);
        for (int i = 0; i < cnt; ++i)
        {
            bw.Write(_imageOpened[i]);
        }
        bw.Write(_allImageUnlocked);
    }
}
