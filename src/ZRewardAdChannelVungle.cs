/*
 * Wraps the Vungle SDK as one reward ad channel bound to a single placement, the ad unit id. Init
 * checks the partner, starts the SDK and subscribes to its events. The SDK then reports back
 * through handlers that mark initialization, record per-placement playability in m_PlayableAds,
 * flag the app as leaving for an ad, and forward rewarded or closed results to the callback given
 * to Init. Dispose removes those subscriptions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ZRewardAdChannelVungle : ZRewardAdChannelBase
{
    bool m_bInited;
    /// <summary>
    /// Holds the last known playability for each placement id, filled by the SDK's playable event
    /// or by the first IsReady query.
    /// </summary>
    Dictionary<string, bool> m_PlayableAds = new Dictionary<string, bool>();

    public ZRewardAdChannelVungle()
    {

    }

    string GetAppId()
    {
        return ZAdConstant.VUNGLE_APP_ID_ANDROID;
    }

    public override bool Init(ZAdUnit adUnit, IZRewardAdCallback callback)
    {
        base.Init(adUnit, callback);

        if (adUnit.adPartner != "vungle")
        {
            Debug.LogError("Invalid adunit for vungle ad channel");
            return false;
        }

        // m_bInited becomes true only when the SDK's initialize event fires, so a second Init on
        // the same instance is refused only after that has happened.
        if (m_bInited)
        {
            Debug.LogError("Already initialized");
            return false;
        }

        var PlacementIds = new[] { adUnit.adUnitId };

        m_bInited = false;

        var appID = GetAppId();

        Debug.Log(string.Format("initialize vungle sdk with: {0} - {1}", GetAppId(), adUnit.adUnitId));
        Vungle.init(appID, PlacementIds);

        initializeEventHandlers();

        return true;
    }

    public override void OnApplicationPause(bool paused)
    {
        if(paused)
        {
            Vungle.onPause();
        }
        else
        {
            Vungle.onResume();
        }
    }

    private void initializeEventHandlers()
    {
        Vungle.onInitializeEvent += Vungle_onInitializeEvent;
        Vungle.onAdStartedEvent += Vungle_onAdStartedEvent;
        Vungle.onAdFinishedEvent += Vungle_onAdFinishedEvent;
        Vungle.adPlayableEvent += Vungle_AdPlayableEvent;
    }

    private void deInitializeEventHandlers()
    {
        Vungle.onInitializeEvent -= Vungle_onInitializeEvent;
        Vungle.onAdStartedEvent -= Vungle_onAdStartedEvent;
        Vungle.onAdFinishedEvent -= Vungle_onAdFinishedEvent;
        Vungle.adPlayableEvent -= Vungle_AdPlayableEvent;
    }


    private void Vungle_AdPlayableEvent(string placement, bool playable)
    {
        m_PlayableAds[placement] = playable;
    }

    private void Vungle_onInitializeEvent()
    {
        Debug.Log("Vungle Ad SDK Initialized Successfully");
        m_bInited = true;
    }

    void Vungle_onAdStartedEvent(string obj)
    {
        Debug.Log("Vungle Ad " + obj + " Started");
        ZAdLogic.SetLeavingApplicationReason(ZAdLogic.LEAVING_APPLICATION_REASON.PAUSE_FOR_AD);
    }

    void Vungle_onAdFinishedEvent(string arg1, AdFinishedEventArgs arg2)
    {
        Debug.Log(string.Format("Vungle Ad {0} onAdFinished, Is watch finished: {1}, Watched Time: {2}, Was Clicked: {3}",
            arg1, arg2.IsCompletedView, arg2.TimeWatched, arg2.WasCallToActionClicked));

        if (m_callback == null)
        {
            Debug.LogError("Invalid parent maanger");
            return;
        }

        // Only a fully watched ad grants the reward, and that reward result carries no type or
        // amount. A skipped or partial view reports a close instead.
        if (arg2.IsCompletedView)
        {
            m_callback.OnRewardAdRewarded(this, new ZRewardAdResult() { });
        }
        else
        {
            m_callback.OnRewardAdClosed(this, new EventArgs());
        }
    }

    public override bool Show()
    {
        try
        {
            Vungle.playAd(m_adUnit.adUnitId);
            return true;
        }
        catch (Exception e)
        {
            Debug.LogError(e.Message);
            return false;
        }
    }

    public override bool Load()
    {
        try
        {
            // Load, like Show, returns false only when the SDK call throws, not when no ad is
            // available.
            Vungle.loadAd(m_adUnit.adUnitId);
            return true;
        }
        catch (Exception e)
        {
            Debug.LogError(e.Message);
            return false;
        }
    }

    public override bool IsReady()
    {
        if(!m_PlayableAds.ContainsKey(m_adUnit.adUnitId))
        {
            // The SDK is queried only when the placement has no cached entry. After that, the
            // value changes only through the playable event.
            m_PlayableAds[m_adUnit.adUnitId] = Vungle.isAdvertAvailable(m_adUnit.adUnitId) ? true : false;
        }

        return m_PlayableAds[m_adUnit.adUnitId];
    }

    public override void Dispose()
    {
        deInitializeEventHandlers();
        m_bInited = false;
    }

    public override void Update()
    {

    }
}
