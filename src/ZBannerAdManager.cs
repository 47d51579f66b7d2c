/*
 * Keeps AdMob banner items ordered by eCPM from highest to lowest and shows at most one at a time.
 * Init rebuilds the list and starts loading. Show marks a banner as wanted and shows the first
 * enabled, cached item, while Hide clears that flag and hides the current item. Load callbacks
 * reach HandleAdLoaded, which, while a banner is wanted, switches to a better cached item once one
 * loads. CheckAndLoadAdIfOverdue reloads uncached items after the cache interval, and each item's
 * show and hide are sent on as BannerState events.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;
using System.Text;
using GameEvents;

/// <summary>
/// FindBestBannerAdItem picks only CACHED items, and LoadAds asks every other state, INITIAL or
/// NOFILL, to load again.
/// </summary>
public enum ZenBannerAdState
{
    INITIAL,
    CACHED,
    NOFILL,
}

/// <summary>
/// Carries the item that finished loading so HandleAdLoaded can compare it with the one on screen.
/// </summary>
public class ZenBannerAdLoadedEventArgs : EventArgs
    {
        public ZBannerAdItem adItem;
        public ZenBannerAdLoadedEventArgs(ZBannerAdItem ad)
        {
            adItem = ad;
        }
    }

public class ZBannerAdManager : Singleton<ZBannerAdManager> {
    private List<ZBannerAdItem> m_admobBannerList;
    /// <summary>
    /// Item on screen, or null. It can be null while m_isShowing is true if nothing was cached when
    /// Show ran.
    /// </summary>
    private ZBannerAdItem m_currentAd;
    private DateTime m_lastLoadTime;
    /// <summary>
    /// Records that a banner is wanted, not that one is actually visible.
    /// </summary>
    private bool m_isShowing;

    public ZBannerAdManager() {
        m_isShowing = false;
        m_admobBannerList = new List<ZBannerAdItem>();
    }

    public bool Init(List<ZAdUnit> adUnits) {
		Debug.Log(string.Format("ZBannerAdManager:Init, Initializing BannerAdManager with {0} banner ad units", adUnits.Count));
        // Disposing the old items first means a second Init replaces the list rather than adding
        // to it.
        Destroy();
        // With units at 1.5, 3.0 and 0.5 the list becomes 3.0, 1.5, 0.5, so the 1.5 unit is chosen
        // only if 3.0 is not cached or not enabled.
        adUnits.Sort((ZAdUnit x, ZAdUnit y) => {
            return y.CompareTo(x); // sort banner ad unit descending
        });
        foreach(var item in adUnits) {
            var adItem = CreateBannerItem(item);
            if (adItem == null) {
                continue;
            }
            // Items start hidden, and only Show or HandleAdLoaded makes one visible.
            adItem.Hide();
            m_admobBannerList.Add(adItem);
        }
        return LoadAds();
    }

    public string GenerateDebugAdInfo() {
        var info = new StringBuilder();

        foreach (var item in m_admobBannerList) {
            // One line per item: 1 or 0 for enabled, the item's ad unit, then Loaded or unLoaded.
            info.AppendLine((!item.Enabled ? "0": "1") + ":" + item.AdUnit + ":" + (!item.IsLoaded() ? "unLoaded" : "Loaded"));
        }
        return info.ToString();
    }

    public bool IsBannerShowing() {
        return m_isShowing;
    }

    public bool IsBannerAdReady() {
        return (FindBestBannerAdItem() != null);
    }

    public bool Show() {
        Debug.Log("ZBannerAdManager:Show");
        if (m_isShowing) {
            Debug.Log("ZBannerAdManager:Show, banner ad is already showing");
            return false;
        }
	
        // The flag is set before the search, so if nothing is cached, the loads started below can
        // still bring a banner up through HandleAdLoaded.
        m_isShowing = true;
        m_currentAd = FindBestBannerAdItem();
        if(m_currentAd == null) {
            Debug.Log("ZBannerAdManager:Show, no available banner ad item, load for more ads");
            LoadAds();
            return false;
        }
        Debug.Log("ZBannerAdManager:Show, available banner ad item matched, show it");

        m_currentAd.Show();
        return true;
    }

     private void hideAllBanners() {
        foreach (var banner in m_admobBannerList) {
            banner.Hide();
        }
    }

    public bool Hide() {
        Debug.Log("ZBannerAdManager:Hide");
        if (!m_isShowing) {
            return false;
        }
        m_isShowing = false;
        if(m_currentAd != null) {
            m_currentAd.Hide();
            m_currentAd = null;
        }
        return true;
    }

    private bool IsOverdueSinceLastLoad() {
        // Before the first load m_lastLoadTime is DateTime.MinValue, so this is true. With a limit
        // of 60, a load 61 seconds ago counts as overdue.
        return ((DateTime.Now - m_lastLoadTime).TotalSeconds > ZAdConstant.CACHE_AD_OVERDUE_SECONDS);
    }

    public bool CheckAndLoadAdIfOverdue() {
        if (!IsOverdueSinceLastLoad()) {
            return false;
        }
        Debug.Log("ZBannerAdManager:CheckAndLoadAdIfOverdue, Ad Load Interval Timeup, Check and Reload");
        LoadAds();
        return true;
    }

    public bool LoadAds() {
        Debug.Log("ZBannerAdManager:LoadAds, Load all banner ad units");
        for (int i = 0; i < m_admobBannerList.Count; i++) {
            if (m_admobBannerList[i].AdState == ZenBannerAdState.CACHED) {
                continue;
            }
            m_admobBannerList[i].Load();
        }

        // The time is stamped even when every item was already cached, which restarts the overdue
        // interval.
        m_lastLoadTime = DateTime.Now;
		
        // This always returns true, so Init reports success even when no item was created.
        return true;
    }

    private ZBannerAdItem CreateBannerItem(ZAdUnit adUnit) {
        // Units from any other partner, such as facebook, are dropped here and never enter the
        // list.
        if (adUnit.adPartner.CompareTo(ZAdUnit.AD_UNIT_PARTNER_ADMOB) != 0) {
            Debug.Log(string.Format("ZBannerAdManager:CreateBannerItem, Unsupported adunit partner: {0}, currently only support admob", adUnit.adUnitId));
            return null;
        }
        var adItem = new ZBannerAdItem();
        if (!adItem.Init(adUnit)) {
            Debug.Log("ZBannerAdManager:CreateBannerItem, Failed to Init ZenBannerAdItem");
            return null;
        }
        // Load results go to HandleAdLoaded. Show and hide become BannerState events carrying true
        // or false.
        adItem.OnAdLoaded += HandleAdLoaded;
        adItem.OnAdShow += () => {
            GetEventComp().Send(GameEvents.BannerState.Create(true));
        };
        adItem.OnAdHide += () =>
        {
            GetEventComp().Send(GameEvents.BannerState.Create(false));
        };
        return adItem;
    }

    private void HandleAdLoaded(object sender, ZenBannerAdLoadedEventArgs e) {
        var adItem = e.adItem;

        if (!m_isShowing) {
            Debug.Log("ZBannerAdManager:HandleAdLoaded, Ad is not showing, after loaded, just keep silent");
            return;
        }

        // The current item finished a reload, so it is shown again.
        if (m_currentAd == adItem) {
            Debug.Log("ZBannerAdManager:HandleAdLoaded, Loaded ad is current showing ad");
            adItem.Show();
            return;
        }

        // If the search returns the current item, it keeps showing.
        var availableBanner = FindBestBannerAdItem();
        if (m_currentAd == availableBanner) {
            Debug.Log("ZBannerAdManager:HandleAdLoaded, Find another best ad item");
            return; // just keep silence
        }
        // Because the list is ordered by eCPM, a newly cached higher-paying item takes over from
        // the lower one shown now.
        if(m_currentAd != null) {
            m_currentAd.Hide();
        }

        m_currentAd = availableBanner;
        m_currentAd.Show();
        Debug.Log("ZBannerAdManager:HandleAdLoaded, Find a best ad after this loading, then show it");
    }

    private ZBannerAdItem FindBestBannerAdItem() {
        for(int i = 0; i < m_admobBannerList.Count; i++) {
            if (m_admobBannerList[i].Enabled && m_admobBannerList[i].AdState == ZenBannerAdState.CACHED) {
                return m_admobBannerList[i];
            }
        }
        return null;
    }

    
    /// <summary>
    /// Disposes every item, empties the list and drops m_currentAd; m_isShowing is left as it was,
    /// so a banner that was wanted shows once a new item loads.
    /// </summary>
    public void Destroy() {
        for(int i = 0; i < m_admobBannerList.Count; i++)
        {
            m_admobBannerList[i].Dispose();
        }
        m_admobBannerList.Clear();
        m_currentAd = null;
    }
}
