/*
 * Keeps an ordered list of interstitial items, one per configured ad unit, and decides which one
 * to show. Init builds the items through the CreateAdFloorUnit factory and starts loading them
 * through CacheAds. Update runs CacheAds again every MINUTES_INTERVAL_FOR_AUTOCACHE minutes.
 * ShowAd picks among enabled, loaded items and then refills the cache. A dictionary keyed by ad
 * unit id points at the same items, so AdjustAdUnitPositions can update eCPMs and re-sort without
 * rebuilding anything.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using GoogleMobileAds.Api;

public class ZInterAdManager : Singleton<ZInterAdManager>, IDisposable
{

    // maybe it's better to use settings for those kind of things? which is more convenient for configuration?
    static int MINUTES_INTERVAL_FOR_AUTOCACHE = 20;

    /// <summary>
    /// Display order: ShowAd usually shows the first loaded item in this list.
    /// </summary>
    List<IZInterAdItem> m_cachedAdUnits = new List<IZInterAdItem>();
    Dictionary<string, IZInterAdItem> m_mapAdUnits = new Dictionary<string, IZInterAdItem>();

    DateTime lastCacheTime;
    int lastShowSecond;
    ZLogicBase m_parentLogic;

    #region public virtual

    /// <summary>
    /// Partner names must match exactly in lower case; any other value gives null, and Init then
    /// skips that unit.
    /// </summary>
    public virtual IZInterAdItem CreateAdFloorUnit(String adUnitType)
    {
        switch (adUnitType)
        {
            case "admob":
                return new ZInterAdAdmobItem();
            case "facebook":
                return new ZInterAdFBANItem();
            default:
                break;
        }
        Debug.Log(String.Format("Unsupported inter ad type {0}", adUnitType));
        return null;
    }

    #endregion

    #region private 

    void print(String message)
    {
        Debug.Log(message);
    }


    public String GenerateDebugAdInfo()
    {
        System.Text.StringBuilder allInfo = new System.Text.StringBuilder();

        foreach (IZInterAdItem unit in m_cachedAdUnits)
        {
            // Writes one line per item in list order: 1 or 0 for Enabled, the unit's string form,
            // then Loaded or unLoaded.
            allInfo.AppendLine(String.Concat(unit.Enabled ? "1" : "0", ":", unit.GetAdUnit(), ":", (unit.IsLoaded() ? "Loaded" : "unLoaded")));
        }

        return allInfo.ToString();
    }

    public void SetAdPartnerEnable(String partner, bool enable)
    {
        foreach (IZInterAdItem unit in m_cachedAdUnits)
        {
            // The partner match ignores case, but "all" must be given exactly as written to change
            // every item.
            if (unit.GetAdUnit().adPartner.ToLower() == partner.ToLower() || partner == "all")
            {
                unit.Enabled = enable;
            }
        }
    }

    public bool Init(List<ZAdUnit> adUnitIds, ZLogicBase parentLogic)
    {
        // Disposes and clears the items from any earlier Init, so calling Init again replaces the
        // whole set.
        Dispose();

        m_parentLogic = parentLogic;

        this.lastShowSecond = 0;

        //note: if none spared, we are going to add a default one and load it.
        int nSpareFloors = adUnitIds.Count;
        if (nSpareFloors == 0)
        {
            nSpareFloors = 1;
        }

        // Sorts the caller's list in place with the comparison reversed, so units end up in
        // descending order.
        adUnitIds.Sort((x, y) => y.CompareTo(x));

        int iAd = 0;
        foreach (ZAdUnit unit in adUnitIds.ToArray())
        {
            // Counts input entries, not successful inits: if every listed unit fails, iAd is still
            // above zero and no default unit is added.
            iAd++;
            IZInterAdItem newInter = CreateAdFloorUnit(unit.adPartner);

            ZAdUnit unitTmp = unit;

            // A unit whose item cannot be created or initialized is logged and left out of both
            // collections.
            if (newInter == null || !newInter.Init(unitTmp, parentLogic))
            {
                Debug.Log(String.Format("ZInterAdManager:Init, Failed to init AdFloorUnit for partner: {0} id:{1}", unitTmp.adPartner, unitTmp.adUnitId));
                continue;
            }

            m_cachedAdUnits.Add(newInter);
            // If a unit id is repeated, the list keeps both items but the map points only at the
            // last one.
            m_mapAdUnits[unitTmp.adUnitId] = newInter;
        }

        // Only an empty input list falls back to INTER_AD_UNIT_DEFAULT.
        if (iAd == 0)
        {
            ZAdUnit unitDefault = ZAdUnit.INTER_AD_UNIT_DEFAULT;
            IZInterAdItem newInter = CreateAdFloorUnit(unitDefault.adPartner);
            if (newInter != null && newInter.Init(unitDefault, parentLogic))
            {
                m_cachedAdUnits.Add(newInter);
                m_mapAdUnits[unitDefault.adUnitId] = newInter;
            }
        }

        return CacheAds();
    }

    public void Dispose()
    {
        foreach (IZInterAdItem p in m_cachedAdUnits)
        {
            p.Dispose();
        }
        m_cachedAdUnits.Clear();
        m_mapAdUnits.Clear();
    }

    public bool ChangeAdUnits(List<ZAdUnit> adUnits)
    {
        Dispose();
        return Init(adUnits, m_parentLogic);
    }

    // we assume that there are 2 conditions here.
    // 1. the units are usually the same. the positions may change some times
    // 2. with thie function called, we will change the unit, but the loading situation will not change.
    //     so we can never call update here for the units may change.
    public bool AdjustAdUnitPositions(List<ZAdUnit> adUnits)
    {
        // Skips unit ids that are not already known; this never adds or removes items and starts
        // no loads.
        bool needSort = false;

        foreach (ZAdUnit p in adUnits)
        {
            if (!m_mapAdUnits.ContainsKey(p.adUnitId))
            {
                continue;
            }
            m_mapAdUnits[p.adUnitId].UpdateAdUnit(p);
            needSort = true;
        }

        if (needSort)
        {
            // Sorts by descending eCPM, so an item at 2.5 moves ahead of one at 1.0 and becomes
            // the one ShowAd tries first.
            m_cachedAdUnits.Sort((x, y) => y.GetEcpm().CompareTo(x.GetEcpm()));
            foreach (IZInterAdItem p in m_cachedAdUnits)
            {
                UnityEngine.Debug.Log(String.Format("adjusted ad units {0}:{1}", p.GetAdUnitId(), p.GetEcpm()));
            }
        }
        return true;
    }

    public void Update()
    {
        CheckAutoCache();
        DumpAdStatus();
    }

    void CheckAutoCache()
    {
        // TotalMinutes counts the whole gap, so one of an hour or more also reads as long.
        if ((System.DateTime.Now - lastCacheTime).TotalMinutes >= MINUTES_INTERVAL_FOR_AUTOCACHE)
        {
            CacheAds();
        }
    }

    void DumpAdStatus()
    {
        if (!Debug.isDebugBuild)
        {
            return;
        }
        DateTime time = System.DateTime.Now;
        if (Math.Abs(time.Second - lastShowSecond) > 10)
        {
            lastShowSecond = System.DateTime.Now.Second;
        }
    }

    /// <summary>
    /// Scans in list order for the first enabled, loaded item; returns -1 when none qualifies,
    /// which makes IsReady false.
    /// </summary>
    int FindFirstCachedAdIndex()
    {
        if (m_cachedAdUnits == null)
        {
            print("ZInterAdManager:FindFirstCachedAdIndex, not initialized");
            return -1;
        }

        for (int i = 0; i < m_cachedAdUnits.Count; ++i)
        {
            if (m_cachedAdUnits[i].Enabled && m_cachedAdUnits[i].IsLoaded())
            {
                return i;
            }
        }
        print("ZInterAdManager:FindFirstCachedAdIndex, no loaded ad interstitials");
        return -1;
    }

    List<IZInterAdItem> CollectAllLoadedAds()
    {
        List<IZInterAdItem> result = new List<IZInterAdItem>();
        for (int i = 0; i < m_cachedAdUnits.Count; ++i)
        {
            if (m_cachedAdUnits[i].Enabled && m_cachedAdUnits[i].IsLoaded())
            {
                result.Add(m_cachedAdUnits[i]);
            }
        }
        return result;
    }

    bool CacheAds()
    {
        if (m_cachedAdUnits == null)
        {
            print("ZInterAdManager:CacheAds, not initialized");
            return false;
        }

        for (int i = 0; i < m_cachedAdUnits.Count; ++i)
        {
            IZInterAdItem ad = m_cachedAdUnits[i];
            // Leaves loaded items alone, overdue or not; only unloaded ones get a Load request,
            // and the log line is written even when that request failed.
            if (ad.IsLoaded())
            {
                // overdued, it will load automatically.
                if (ad.IsCachedAdOverdue())
                {
                    continue;
                }
                else
                {
                    // already loaded and it's not overdude. skip!
                    continue;
                }
            }
            else
            {
                if (!ad.Load())
                {
                    print(String.Format("ZInterAdManager:CacheAds, Failed to put ad load task for {0} ad {1}", i, ad.GetHashCode()));
                }
                print(String.Format("ZInterAdManager:CacheAds, Ad {0} is not loaded, Load ad {0}", i, i));
            }
        }

        // Stamping the time here restarts the auto-cache interval whether the call came from Init,
        // Update or ShowAd.
        this.lastCacheTime = System.DateTime.Now;
        return true;
    }

    // for now we just find the first available ad available
    public bool ShowAd()
    {
        List<IZInterAdItem> allAds = CollectAllLoadedAds();
        if (allAds.Count == 0)
        {
            print(String.Format("ZInterAdManager:ShowInterstitial, No available ad, available ad count {0}", allAds.Count));
            CacheAds();
            return false;
        }

        int showIndex = 0;

        //add random factor. 
        int randomBias = UnityEngine.Random.Range(0, 100);
        // Range with integer bounds excludes the maximum, so randomBias runs from 0 to 99 and one
        // call in 100 picks a random loaded ad. With 3 loaded ads, index 0 is chosen about 99% +
        // 1%/3 ≈ 99.3% of the time.
        if (0 == randomBias)
        {
            showIndex = UnityEngine.Random.Range(0, allAds.Count);
        }

        // The method's result comes from the CacheAds call after the show, not from Show.
        allAds[showIndex].Show();
        print(String.Format("ZInterAdManager:ShowInterstitial, Show Ad {0} succeed", allAds[showIndex].GetAdUnitId()));

        // continue loading
        return CacheAds();
    }

    public bool IsReady()
    {
        return (FindFirstCachedAdIndex() >= 0);
    }
    #endregion
}
