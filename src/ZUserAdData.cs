/*
 * Counts interstitial ad shows and saves the count through the owning user data on every
 * increment. The count is stored as one int in the save stream and read back only for version 3
 * and later; older saves start at 0.
 */
using System;
using System.IO;

// ======================================================================
// ZUserAdData 广告相关信息
[Serializable]
public class ZUserAdData
{
    ZUserData _userData;
    int _interAdShowCount;

    public ZUserAdData(ZUserData userData)
    {
        _userData = userData;
    }

    public void ShowInterAd()
    {
        _interAdShowCount++;
        _userData.SaveToFile();
    }

    public int GetInterAdShowCount()
    {
        return _interAdShowCount;
    }

    public void Load(int version, BinaryReader br)
    {
        if (version >= 3)
        {
            _interAdShowCount = br.ReadInt32();
        }
    }

    public void Save(BinaryWriter bw)
    {
        bw.Write(_interAdShowCount);
    }
}
