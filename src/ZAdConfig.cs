/*
 * Holds three ordered lists of ad units (fullscreen, banner, rewarded) and converts them to and
 * from JSON nested under content.floors, with the rewarded list stored under the
 * video_interstitial key. SaveToLocal writes ToJson's text to PlayerPrefs, and LoadFromLocal reads
 * it back through LoadFromStr. Equals compares the lists element by element. CheckAllPlacementSame
 * compares them position by position with IsSamePlacement. AdjustEcpmsByConfig copies ecpm values
 * from another config's units that share partner and unit id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class ZAdConfig
{
    /// <summary>
    /// JSON field names shared by ToJson and LoadFromStr, so the layout written is the layout read
    /// back.
    /// </summary>
    public static readonly string KEY_CONTENT = "content";
    public static readonly string KEY_FLOORS = "floors";
    public static readonly string KEY_FULLSCREEN = "fullscreen";
    public static readonly string KEY_BANNER = "banner";
    public static readonly string KEY_VIDEOINTERSTITIAL = "video_interstitial";
    public static readonly string KEY_ECPM = "ecpm";
    public static readonly string KEY_PARNTER = "partner";
    public static readonly string KEY_UNIT = "unit";
    /// <summary>
    /// Order matters: Equals and CheckAllPlacementSame compare by position, so the same units in
    /// another order count as different.
    /// </summary>
    public List<ZAdUnit> fullscreenEntries = new List<ZAdUnit>();
    public List<ZAdUnit> bannerEntries = new List<ZAdUnit>();
    public List<ZAdUnit> rewardEntries = new List<ZAdUnit>();

    public ZAdConfig()
    {

    }

    /// <summary>
    /// A null argument keeps that field's empty default list, so none of the three lists is null
    /// after this constructor.
    /// </summary>
    public ZAdConfig(List<ZAdUnit> fullscreenEntries, List<ZAdUnit> bannerEntries, List<ZAdUnit> rewardedEntries)
    {
        if (fullscreenEntries != null)
        {
            this.fullscreenEntries = fullscreenEntries;
        }
        if (bannerEntries != null)
        {
            this.bannerEntries = bannerEntries;
        }
        if (rewardedEntries != null)
        {
            this.rewardEntries = rewardedEntries;
        }
    }

    public override bool Equals(object obj)
    {
        // The exact type check means a subclass instance never equals a plain ZAdConfig.
        if (obj == null || GetType() != obj.GetType())
        {
            return false;
        }

        ZAdConfig o = (ZAdConfig)obj;
        // SequenceEqual needs equal lengths and pairwise equal units in the same order, using
        // ZAdUnit's own equality.
        return fullscreenEntries.SequenceEqual(o.fullscreenEntries) && 
               bannerEntries.SequenceEqual(o.bannerEntries) && 
               rewardEntries.SequenceEqual(o.rewardEntries);
    }

    /// <summary>
    /// Check if configs are absolutely "same", but ecpm can be different
    /// </summary>
    private bool CheckListPlacementSame(List<ZAdUnit> lhs, List<ZAdUnit> rhs)
    {
        // A null list on either side or a length mismatch counts as different before any unit is
        // compared.
        if (lhs == null || rhs == null || lhs.Count != rhs.Count)
        {
            return false;
        }

        for (int i = 0; i < lhs.Count; ++i)
        {
            if (!lhs[i].IsSamePlacement(rhs[i]))
            {
                return false;
            }
        }
        return true;
    }

    public bool CheckAllPlacementSame(ZAdConfig config)
    {
        // The same instance is trivially equal, and this check runs before the null check.
        if (this == config)
        {
            return true;
        }

        if (config == null)
        {
            return false;
        }

        return CheckListPlacementSame(fullscreenEntries, config.fullscreenEntries) &&
               CheckListPlacementSame(bannerEntries, config.bannerEntries) &&
               CheckListPlacementSame(rewardEntries, config.rewardEntries);
    }

    public override int GetHashCode()
    {
        return fullscreenEntries.GetHashCode() ^ bannerEntries.GetHashCode() ^ rewardEntries.GetHashCode();
    }

    private List<ZAdUnit> RetriveFloorEntries(JSONObject obj)
    {
        // The exception is caught in LoadFromStr, which then returns false.
        if (obj.type != JSONObject.Type.ARRAY)
        {
            throw new UnityException("Invalid Input data error");
        }
        List<ZAdUnit> result = new List<ZAdUnit>();
        for (int i = 0; i < obj.Count; ++i)
        {
            ZAdUnit unit = new ZAdUnit();
            // Every element must be an object with ecpm, partner and unit fields; one bad element
            // fails the whole list, so no partial list is returned.
            if (obj[i].type != JSONObject.Type.OBJECT ||
                !obj[i].GetField(ref unit.adECPM, KEY_ECPM) ||
                !obj[i].GetField(ref unit.adPartner, KEY_PARNTER) ||
                !obj[i].GetField(ref unit.adUnitId, KEY_UNIT))
            {
                throw new UnityException("Invalid AdRemoteConfig Json");
            }
            result.Add(unit);
        }
        return result;
    }

    private JSONObject GenerateJsonByFloorEntries(List<ZAdUnit> entries)
    {
        var unitArr = new JSONObject(JSONObject.Type.ARRAY);
        foreach (var unit in entries)
        {
            var obj = new JSONObject();
            obj.SetField(KEY_ECPM, unit.adECPM);
            obj.SetField(KEY_PARNTER, unit.adPartner);
            obj.SetField(KEY_UNIT, unit.adUnitId);
            unitArr.Add(obj);
        }
        return unitArr;
    }

    public bool LoadFromStr(string jsonStr)
    {
        try
        {
            // Any exception in this block, from bad text or a missing field, ends in the catch.
            // Lists are assigned one at a time, so a failure on banner leaves fullscreenEntries
            // already replaced and the other two unchanged.
            JSONObject root = JSONObject.Create(jsonStr, -2, false, false);
            JSONObject content = root.GetField(KEY_CONTENT);
            JSONObject floors = content.GetField(KEY_FLOORS);

            fullscreenEntries = RetriveFloorEntries(floors.GetField(KEY_FULLSCREEN));
            bannerEntries = RetriveFloorEntries(floors.GetField(KEY_BANNER));
            // The rewarded list is read from the video_interstitial key, matching what ToJson
            // writes.
            rewardEntries = RetriveFloorEntries(floors.GetField(KEY_VIDEOINTERSTITIAL));
            return true;
        }
        catch (Exception e)
        {
            Debug.LogError(e.Message);
            return false;
        }
    }

    public JSONObject ToJson()
    {
        // Builds {content:{floors:{fullscreen:[...],banner:[...],video_interstitial:[...]}}}, the
        // shape LoadFromStr expects.
        var root = new JSONObject();
        var content = new JSONObject();
        var floors = new JSONObject();

        floors.SetField(KEY_FULLSCREEN, GenerateJsonByFloorEntries(fullscreenEntries));
        floors.SetField(KEY_BANNER, GenerateJsonByFloorEntries(bannerEntries));
        floors.SetField(KEY_VIDEOINTERSTITIAL, GenerateJsonByFloorEntries(rewardEntries));
        content.SetField(KEY_FLOORS, floors);
        root.SetField(KEY_CONTENT, content);
        return root;
    }

    public bool IsValidConfig()
    {
        // One unit in any list is enough, so a config with only a single banner unit is valid.
        return fullscreenEntries.Count > 0 || bannerEntries.Count > 0 || rewardEntries.Count > 0;
    }

    /// <summary>
    /// 更新List里的ecpm和config的ecpm window
    /// </summary>
    private int AdjustEcpmsForAdUnits(List<ZAdUnit> baseUnits, List<ZAdUnit> cmpUnits)
    {
        int returnCount = 0;
        // For each base unit, Find takes the first compare unit with the same partner and unit id
        // and copies its ecpm. Example: base [A,B], compare [A with ecpm 5] gives A ecpm 5 and
        // returns 1.
        foreach (var bUnit in baseUnits)
        {
            //find if there's a won matching unit
            var tuple = cmpUnits.Find(unit => (unit.adPartner == bUnit.adPartner &&
                                              unit.adUnitId == bUnit.adUnitId));
            if (tuple != null)
            {
                bUnit.adECPM = tuple.adECPM;
                returnCount++;
            }
        }
        return returnCount;
    }

    public int AdjustEcpmsByConfig(ZAdConfig config)
    {
        // Returns the total number of updated units across all three lists; config must not be
        // null.
        return AdjustEcpmsForAdUnits(bannerEntries, config.bannerEntries) +
         AdjustEcpmsForAdUnits(fullscreenEntries, config.fullscreenEntries) +
         AdjustEcpmsForAdUnits(rewardEntries, config.rewardEntries);
    }

    public bool SaveToLocal()
    {
        // Returns true regardless of the write.
        PlayerPrefs.SetString(ZAdConstant.AD_REMOTE_CONFIG_STORAGE_KEY, ToJson().ToString());
        return true;
    }

    public bool LoadFromLocal()
    {
        string data = PlayerPrefs.GetString(ZAdConstant.AD_REMOTE_CONFIG_STORAGE_KEY, string.Empty);
        // A missing key yields the empty default, reported here as a failed load.
        if (data.Length == 0)
        {
            Debug.LogWarning("ZAdRemoteConfig:LoadFromLocal, Failed to load ad remote config from pref.");
            return false;
        }
        return LoadFromStr(data);
    }
}
