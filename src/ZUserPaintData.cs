/*
 * Holds each booster's inventory and how many rewarded-video uses it has had today, keyed by
 * booster id. An entry is created from the booster table's initial amount the first time its id is
 * touched. Video-use counts reset when the day of the last recorded use differs from today. Every
 * change is saved through the owning user data.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;


[Serializable]
public class ZUserPaintData
{
    public class BoosterData
    {
        public int count;
        public int rvUsed = 0;
    }

    ZUserData _userData;
    Dictionary<string, BoosterData> _boosters = new Dictionary<string, BoosterData>();
    int _lastRVBoosterTime = 0;

    public ZUserPaintData(ZUserData userData)
    {
        _userData = userData;
    }

    /// <summary>
    /// The id must exist in the booster table; otherwise no entry is created and the lookup that
    /// follows throws.
    /// </summary>
    public int GetBoosterCount(string id)
    {
        CheckBooster(id);
        return _boosters[id].count;
    }

    public void IncreaseBoosterCount(string id, int count)
    {
        // Negative amounts are ignored rather than treated as a decrease.
        if (count < 0) return;
        CheckBooster(id);
        _boosters[id].count += count;
        _userData.SaveToFile();
    }

    public void DecreaseBoosterCount(string id, int count)
    {
        if (count < 0) return;
        CheckBooster(id);
        // The result is clamped at zero: 2 minus 5 leaves 0.
        _boosters[id].count = Math.Max(0, _boosters[id].count - count);
        _userData.SaveToFile();
    }

    /// <summary>
    /// Only makes sure the booster's entry exists; nothing is returned.
    /// </summary>
    public void GetVideoBoosterCount(string id)
    {
        CheckBooster(id);
    }

    void CheckBooster(string id)
    {
        if (!_boosters.ContainsKey(id))
        {
            var boosterEntry = ZTableManager.Instance.GetBoosterByID(id);
            if (boosterEntry != null)
            {
                _boosters.Add(id, new BoosterData() { count = boosterEntry.InitialNum, rvUsed = 0 });
            }
            _userData.SaveToFile();
        }

    }

    public void CheckRVBoosterRefresh()
    {
        // Before any video use is recorded there is no date to compare against, so nothing resets.
        if (_lastRVBoosterTime <= 0) return;
        var lastDateTime = ZTimeUtils.TimeStampToLocalTime(_lastRVBoosterTime);
        // A use stamped yesterday makes the dates differ, so every booster's count goes back to 0
        // and the stamp moves to now.
        if (DateTime.Today != lastDateTime.Date)
        {
            _lastRVBoosterTime = ZTimeUtils.GetLocalNowTime();
            foreach (var kvp in _boosters)
            {
                kvp.Value.rvUsed = 0;
            }
            _userData.SaveToFile();
        }
    }

    public int GetRvBoosterUsed(string id)
    {
        CheckRVBoosterRefresh();
        CheckBooster(id);
        return _boosters[id].rvUsed;
    }

    public void AddRvBoosterUsed(string id)
    {

        // Refreshing first means the first use on a new day counts as 1, not as yesterday's total
        // plus 1.
        CheckRVBoosterRefresh();
        CheckBooster(id);
        _boosters[id].rvUsed += 1;
        _lastRVBoosterTime = ZTimeUtils.GetLocalNowTime();
        _userData.SaveToFile();
    }

    public void Load(int version, BinaryReader br)
    {
        if (version < 3) return;
        // If the stream ends here, the booster set stays at its default, empty.
        if (!GameUtils.EOF(br))
        {
            var cnt = br.ReadInt32();
            _boosters.Clear();
            for (int i = 0; i < cnt; ++i)
            {
                var key = br.ReadString();
                var count = br.ReadInt32();
                var rvCount = br.ReadInt32();
                _boosters.Add(key, new BoosterData() { count = count, rvUsed = rvCount });
            }
            _lastRVBoosterTime = br.ReadInt32();
        }
    }

    public void Save(BinaryWriter bw)
    {
        // The order matches Load: the count, then the id, amount and video uses of each booster,
        // then the last video-use time.
        bw.Write(_boosters.Count);
        foreach (var kvp in _boosters)
        {
            bw.Write(kvp.Key);
            bw.Write(kvp.Value.count);
            bw.Write(kvp.Value.rvUsed);
        }
        bw.Write(_lastRVBoosterTime);
    }
}
