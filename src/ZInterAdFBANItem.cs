/*
 * Wraps one Audience Network interstitial as an IZInterAdItem, using the same flow as the AdMob
 * item. Init creates the SDK ad and assigns its callbacks. Load resets the failure count and sends
 * a request, and failures retry until the reload limit. A close reloads and posts an inter-closed
 * event to the parent logic on the main thread.
 */
using UnityEngine;
using System;
using AudienceNetwork;

public class ZInterAdFBANItem : IZInterAdItem
{
    /// <summary>
    /// Set at construction and on each successful load; the overdue check measures from here.
    /// </summary>
    DateTime m_lastLoadTime;
    int m_iLoadFailedCount;
    InterstitialAd m_adInst;
    public ZInterAdFBANItem()
    {
        m_iLoadFailedCount = 0;
        m_lastLoadTime = DateTime.Now;
    }

    void OnAdDidLoad()
    {
        UnityEngine.Debug.LogError("FB Ad Loaded:" + m_adUnit.adUnitId);
        m_lastLoadTime = DateTime.Now;
        m_iLoadFailedCount = 0;
    }

    void OnAdDidClose()
    {
        // Reloads at once so a fresh ad is ready for the next show.
        Load();
        if (m_parentLogic != null)
        {
            Singleton<ZMainThreadRunner>.Instance.CallInMainThread(() =>
            {
                m_parentLogic.GetEventComp().Send(ZGameEventBase<GameEvents.ZAdInterClosedEvent>.Create());
            });
        }
    }

    void OnAdDidClick()
    {
        ZAdLogic.SetLeavingApplicationReason(ZAdLogic.LEAVING_APPLICATION_REASON.PAUSE_FOR_AD);
    }

    void OnAdDidFailWithError(String error)
    {
        UnityEngine.Debug.LogError("Failed when loading ad with FB AN with error: " + error);
        m_iLoadFailedCount++;
        if (m_iLoadFailedCount < ZAdConstant.AD_RELOAD_COUNT_LIMIT)
        {
            // Retries only while the failure count stays under AD_RELOAD_COUNT_LIMIT; Load sets
            // the count back to zero.
            Reload();
        }
    }

    public override bool Init(ZAdUnit unit, ZLogicBase parentLogic)
    {
        // Clears the callbacks and disposes any previous SDK ad before building the new one.
        Dispose();
        if (!base.Init(unit, parentLogic))
        {
            return false;
        }
        AdSettings.AddTestDevice("7776635756b32ddfdd21878327da4a7c");
        AdSettings.AddTestDevice("ba9670fa4bc06061cb9805c23fbe0cd8");
        m_adInst = CreateInterstitialAd(m_adUnit.adUnitId);
        UnityEngine.Debug.Log("FB Ad Init succeed: " + m_adUnit.adUnitId);
        return true;
    }

    InterstitialAd CreateInterstitialAd(String adUnitId)
    {
        var interAd = new InterstitialAd(adUnitId); 
        // Assigns an action to be called when the interstitial has loaded.
        interAd.InterstitialAdDidLoad = new FBInterstitialAdBridgeCallback(OnAdDidLoad);
        // Assigns an action to be called when an interstitial has been closed.
        interAd.InterstitialAdDidClose = new FBInterstitialAdBridgeCallback(OnAdDidClose);
        // Assigns an action to be called when the interstitial has been clicked.
        interAd.InterstitialAdDidClick = new FBInterstitialAdBridgeCallback(OnAdDidClick);
        // Assigns an action to be called when the interstitial has failed to load and reports the error produced.
        interAd.InterstitialAdDidFailWithError = new FBInterstitialAdBridgeErrorCallback(OnAdDidFailWithError);

        return interAd;
    }

    /// <summary>
    /// Clears the callbacks before disposal so the released ad no longer calls into this item;
    /// setting m_adInst to null lets a later Init start fresh.
    /// </summary>
    public override void Dispose()
    {
        if (m_adInst != null)
        {
            m_adInst.InterstitialAdDidLoad = null;
            m_adInst.InterstitialAdDidClose = null;
            m_adInst.InterstitialAdDidClick = null;
            m_adInst.InterstitialAdDidFailWithError = null;

            m_adInst.Dispose();
            m_adInst = null;
        }
    }

    public override bool Load()
    {
        m_iLoadFailedCount = 0;
        return Reload();
    }

    protected bool Reload()
    {
        // An exception from the SDK call is logged and reported as false instead of propagating.
        try
        {
            m_adInst.LoadAd();
            UnityEngine.Debug.Log("FB Ad Load: " + m_adUnit.adUnitId);
            return true;
        }
        catch (Exception e)
        {
            UnityEngine.Debug.LogError(e.Message);
            return false;
        }
    }

    public override bool IsLoaded()
    {
		return m_adInst.IsValid();
    }

    /// <summary>
    /// Does not check IsLoaded first, so the age since m_lastLoadTime alone decides.
    /// </summary>
    public override bool IsCachedAdOverdue()
    {
        return (DateTime.Now - m_lastLoadTime).TotalSeconds > ZAdConstant.CACHE_AD_OVERDUE_SECONDS;
    }

    /// <summary>
    /// Passes on the SDK's own result; no load is started when nothing is ready.
    /// </summary>
    public override bool Show()
    {
        return m_adInst.Show();
    }
}
