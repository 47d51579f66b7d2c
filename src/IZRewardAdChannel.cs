/*
 * Defines the reward-ad channel contract and its Unity Ads implementation. The base class stores
 * the ad unit and the callback that receives loaded, closed and rewarded notices, and it can queue
 * work on the main thread. The Unity channel requests nothing itself. After Init starts the SDK,
 * Update polls for readiness and raises the loaded notice, Show plays the placement, and the show
 * result becomes a rewarded or closed notice.
 */
using System;

using GoogleMobileAds;
using GoogleMobileAds.Api;

using UnityEngine.Advertisements;

/// <summary>
/// Receives a channel's results; ZRewardAdManager passes them on as its own events.
/// </summary>
public interface IZRewardAdCallback
{
    void OnRewardAdLoaded(object sender, EventArgs e);
    void OnRewardAdClosed(object sender, EventArgs e);
    void OnRewardAdRewarded(object sender, ZRewardAdResult e);
}

public abstract class ZRewardAdChannelBase : IDisposable
{
    public bool Enabled { get; set; }

    /// <summary>
    /// Sets Enabled before subclasses run their own checks, so a subclass whose Init then returns
    /// false still leaves Enabled true.
    /// </summary>
    public virtual bool Init(ZAdUnit adUnit, IZRewardAdCallback callback)
    {
        this.Enabled = true;
        m_adUnit = adUnit;
        m_callback = callback;
        return true;
    }

    public virtual void OnApplicationPause(bool paused)
    {

    }

    /// <summary>
    /// Empty hooks for subclasses; the Unity channel raises its loaded notice only from Update, so
    /// it depends on Update being called repeatedly.
    /// </summary>
    public virtual void Update()
    {

    }

    public abstract bool Load();
    public abstract bool Show();
    public abstract bool IsReady();

    public ZAdUnit GetAdUnit()
    {
        return m_adUnit;
    }

    public virtual void UpdateAdUnit(ZAdUnit adUnit)
    {
        m_adUnit = adUnit;
    }

    protected ZAdUnit m_adUnit;
    protected IZRewardAdCallback m_callback;

    public abstract void Dispose();

    /// <summary>
    /// Hands the action to ZMainThreadRunner so callback code runs on the main thread instead of
    /// the thread that raised the SDK event.
    /// </summary>
    protected void RunInMainThread(Action action)
    {
        ZMainThreadRunner.Instance.CallInMainThread(action);
    }
}

public class ZRewardAdChannelUnity : ZRewardAdChannelBase
{
    /// <summary>
    /// Makes the loaded notice fire once per ready period; Show clears it so the next ready
    /// placement is reported again.
    /// </summary>
    bool m_isLoaded;

    public ZRewardAdChannelUnity()
    {
    }

    public override bool Init(ZAdUnit adUnit, IZRewardAdCallback callback)
    {
        base.Init(adUnit, callback);

        // On an unsupported platform Init returns false without initializing the SDK.
        if (!Advertisement.isSupported)
        {
            UnityEngine.Debug.LogError("Unsupported Platform for Unity Ads");
            return false;
        }
        UnityEngine.Debug.Log(String.Format("Init reward ad channel -unity with: partner {0} unitid: {1}", adUnit.adPartner, adUnit.adUnitId));
        string unityGameId = ZAdConstant.UNITY_GAME_ID_ANDROID;
        // Initialize Unity Ads with game ID & enabling test mode.
		Advertisement.Initialize(unityGameId,true);
        UnityEngine.Debug.Log(String.Format("Init reward ad channel -unity with: unity game id: {0}", unityGameId));
        m_callback = callback;
        m_isLoaded = false;
        UnityEngine.Debug.Log(String.Format("Init reward ad channel - unity succeed: {0} - {1}", adUnit.adPartner, adUnit.adUnitId));
        return true;
    }

    public override void Dispose()
    {
    }

    public override void Update()
    {
        // Requires that no ad is on screen, so the loaded notice is not raised while an ad is
        // playing.
        if (!m_isLoaded && Advertisement.IsReady(m_adUnit.adUnitId) && !Advertisement.isShowing)
        {
            m_isLoaded = true;
            if (m_callback != null)
            {
                m_callback.OnRewardAdLoaded(this, new EventArgs());
            }
        }
    }
    /// <summary>
    /// Nothing to request here; readiness is found only by the polling in Update.
    /// </summary>
    public override bool Load()
    {
        return true;
    }

    public override bool Show()
    {
        if (!IsReady())
        {
            UnityEngine.Debug.LogError("Unity Ads is not ready.");
            return false;
        }
		var options = new ShowOptions { resultCallback = HandleShowResult };

        m_isLoaded = false;
        Advertisement.Show(m_adUnit.adUnitId, options); 
        // Records PAUSE_FOR_AD as the leaving reason before the ad takes over the screen.
        ZAdLogic.SetLeavingApplicationReason(ZAdLogic.LEAVING_APPLICATION_REASON.PAUSE_FOR_AD);
        return true;
    }

    public override bool IsReady()
    {
        if (Advertisement.IsReady(m_adUnit.adUnitId))
        {
            return true;
        }
        PlacementState state = Advertisement.GetPlacementState(m_adUnit.adUnitId);
        UnityEngine.Debug.Log("Unity Advertisement is not ready, Current State:"+state);
        return false;
    }


    /// <summary>
    /// A finished video gives a rewarded notice with a default ZRewardAdResult and no closed
    /// notice. A skip gives only a closed notice. A failure is only logged, so the callback hears
    /// nothing.
    /// </summary>
    void HandleShowResult(ShowResult result)
    {
        if (result == ShowResult.Finished)
        {
            UnityEngine.Debug.Log("Video completed - Offer a reward to the player");
            if (m_callback != null)
            {
                m_callback.OnRewardAdRewarded(this, new ZRewardAdResult());
            }
        }
        else if (result == ShowResult.Skipped)
        {
            UnityEngine.Debug.LogWarning("Video was skipped - Do NOT reward the player");
            if (m_callback != null)
            {
                m_callback.OnRewardAdClosed(this, new EventArgs());
            }
        }
        else if (result == ShowResult.Failed)
        {
            UnityEngine.Debug.LogError("Video failed to show");
        }
    }

}
