/*
 * Wraps one AdMob interstitial as an IZInterAdItem. Init builds the SDK ad object and hooks its
 * events. Load resets the failure count and sends a request, and failed loads retry through Reload
 * until the count reaches the reload limit. A close starts a fresh load and posts an inter-closed
 * event to the parent logic on the main thread. The stored load time drives the overdue check.
 */
using System;
using UnityEngine;
using GoogleMobileAds.Api;

public class ZInterAdAdmobItem : IZInterAdItem
{
    private InterstitialAd m_adInst;
    private ZAdUnit m_unit;
    /// <summary>
    /// Consecutive failed loads since the last success or the last explicit Load; this count bounds
    /// the automatic retries.
    /// </summary>
    private int m_iLoadFailedCount;
    /// <summary>
    /// Set when a request is sent and again when it succeeds, so the overdue age counts from the
    /// latest success.
    /// </summary>
    DateTime m_lastLoadTime;

    public ZInterAdAdmobItem()
    {
    }

    void AdInst_OnAdFailedToLoad(object sender, AdFailedToLoadEventArgs e)
    {
        Debug.Log("ZInterAdAdmobItem:AdInst_OnAdFailedToLoad, Ad Failed to load for reason:" + e.Message);
        m_iLoadFailedCount++;
        // Retries only while the count is below the limit. With a limit of 3, failures one and two
        // retry, and after the third failure nothing happens until Load is called again.
        if (m_iLoadFailedCount < ZAdConstant.AD_RELOAD_COUNT_LIMIT)
        {
            Debug.Log("ZInterAdAdmobItem:AdInst_OnAdFailedToLoad, Load Failed Count is:" + m_iLoadFailedCount);
            Reload();
        }
    }

    void AdInst_OnAdLoaded(object sender, EventArgs e)
    {
        m_iLoadFailedCount = 0;
        m_lastLoadTime = DateTime.Now;
        Debug.Log("ZInterAdAdmobItem:AdInst_OnAdLoaded, Ad Loaded");
    }

    void AdInst_OnAdClosed(object sender, EventArgs e)
    {
        Debug.Log("ZInterAdAdmobItem:OnAdClosed, Ad Closed, Load This Ad Again");
        // Starts the next load right away so another ad is cached for the next show.
        Load();
        if (m_parentLogic != null)
        {
            Singleton<ZMainThreadRunner>.Instance.CallInMainThread(() =>
            {
                m_parentLogic.GetEventComp().Send(ZGameEventBase<GameEvents.ZAdInterClosedEvent>.Create());
            });
        }
    }
    void AdInst_OnAdLeavingApplication(object sender, EventArgs e)
    {
        ZAdLogic.SetLeavingApplicationReason(ZAdLogic.LEAVING_APPLICATION_REASON.PAUSE_FOR_AD);
    }
    public override bool Init(ZAdUnit adUnit, ZLogicBase parentLogic)
    {
        // Unhooks and destroys any previous SDK ad before a new one is created.
        Dispose();
        if (!base.Init(adUnit, parentLogic))
        {
            return false;
        }
        m_parentLogic = parentLogic;
        m_unit = adUnit;
        m_adInst = CreateInterstitialAd(adUnit.adUnitId);
        return true;
    }

    public override void Dispose()
    {
        if (m_adInst != null)
        {
            m_adInst.OnAdFailedToLoad -= AdInst_OnAdFailedToLoad;
            m_adInst.OnAdLoaded -= AdInst_OnAdLoaded;
            m_adInst.OnAdClosed -= AdInst_OnAdClosed;
            m_adInst.OnAdLeavingApplication -= AdInst_OnAdLeavingApplication;
            m_adInst.Destroy();
        }
    }

    InterstitialAd CreateInterstitialAd(string adUnitId)
    {
        InterstitialAd adInterstitial = new InterstitialAd(adUnitId);
        m_iLoadFailedCount = 0;
        m_lastLoadTime = DateTime.Now;

        adInterstitial.OnAdFailedToLoad += AdInst_OnAdFailedToLoad;
        adInterstitial.OnAdLoaded += AdInst_OnAdLoaded;
        adInterstitial.OnAdClosed += AdInst_OnAdClosed;
        adInterstitial.OnAdLeavingApplication += AdInst_OnAdLeavingApplication;
        return adInterstitial;
    }

    protected bool Reload()
    {
        if (m_adInst == null)
        {
            Debug.Log("ZInterAdAdmobItem:Load, Not yet initialized");
            return false;
        }

        // Returns false while an ad is already loaded, so a cached ad is not replaced by a new
        // request.
        if (m_adInst.IsLoaded())
        {
            Debug.Log("ZInterAdAdmobItem:Load, Already loaded");
            return false;
        }
        AdRequest request = new AdRequest.Builder().AddTestDevice("SIMULATOR").AddTestDevice("B620A90FBD29BD8AF6B8220871C33D50").Build();
        m_adInst.LoadAd(request);
        m_lastLoadTime = DateTime.Now;
        return true;
    }
    public override bool Load()
    {
        m_iLoadFailedCount = 0;
        return Reload();
    }

    public override bool IsLoaded()
    {
        if (m_adInst == null)
        {
            return false;
        }
        return m_adInst.IsLoaded();
    }

    /// <summary>
    /// An ad that is not loaded never counts as overdue; a loaded one is overdue once more than
    /// CACHE_AD_OVERDUE_SECONDS have passed since m_lastLoadTime.
    /// </summary>
    public override bool IsCachedAdOverdue()
    {
        if (!IsLoaded())
        {
            return false;
        }
        return (DateTime.Now - m_lastLoadTime).TotalSeconds > ZAdConstant.CACHE_AD_OVERDUE_SECONDS;
    }
    public override bool Show()
    {
        if (m_adInst == null)
        {
            Debug.Log("ZInterAdAdmobItem:Show, Not yet initialized");
            return false;
        }
        if (m_adInst.IsLoaded())
        {
            m_adInst.Show();
            return true;
        }
        // With nothing loaded this only starts a load, and the method returns false whether or not
        // the request went out.
        Debug.Log("ZInterAdAdmobItem:Show, No ad loaded right now, try to load an ad.");
        if (!Load())
        {
            Debug.Log("ZInterAdAdmobItem:Show, Failed to load ad when showing.");
            return false;
        }
        return false;
    }
}
