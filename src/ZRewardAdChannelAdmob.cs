/*
 * Implements the reward-ad channel on the AdMob rewarded-video singleton. Init accepts only the
 * admob partner, attaches handlers to the shared SDK instance and starts the first load. Each
 * handler forwards its result to the callback on the main thread. Failed loads retry up to the
 * reload limit, closing or rewarding starts another load, and m_bIsLoading keeps requests from
 * overlapping.
 */
using System;

using GoogleMobileAds;
using GoogleMobileAds.Api;


public class ZRewardAdChannelAdmob : ZRewardAdChannelBase
{
    /// <summary>
    /// Set only by Init once the partner check passes; Load refuses to run before that.
    /// </summary>
    bool m_bInited;
    bool m_bIsLoading;
    int m_iReloadCount;

    public ZRewardAdChannelAdmob()
    {
    }

    public override bool Init(ZAdUnit unit, IZRewardAdCallback callback)
    {
        base.Init(unit, callback);
        // Any partner other than "admob" makes Init return false, after the base class has already
        // stored the unit and the callback.
        if (unit.adPartner.CompareTo("admob") != 0)
        {
            UnityEngine.Debug.LogError("ZRewardAdChannelAdmob:Init, admob is the only supported reward ad partner for now");
            return false;
        }

        m_bInited = true;
        RewardBasedVideoAd.Instance.OnAdFailedToLoad += (sender, e) =>
        {
            // Cleared in the event handler itself, before the main-thread hop, so a Load issued
            // from the queued work sees the channel as idle.
            m_bIsLoading = false;
            RunInMainThread(() =>
            {
                UnityEngine.Debug.LogError("ZRewardAdChannelAdmob:OnAdFailedToLoad, Failed to load rewarded Ad: " + e.Message);
                m_iReloadCount++;
                // Retries while the count stays under AD_RELOAD_COUNT_LIMIT and calls
                // ImplLoadRewardAd directly, so the count is not reset as it would be by Load.
                if (m_iReloadCount < ZAdConstant.AD_RELOAD_COUNT_LIMIT)
                {
                    ImplLoadRewardAd();
                }
            });
        };

        RewardBasedVideoAd.Instance.OnAdLoaded += (sender, e) =>
        {
            m_bIsLoading = false;

            RunInMainThread(() =>
            {
                bool isLoaded = RewardBasedVideoAd.Instance.IsLoaded();
                UnityEngine.Debug.Log("ZRewardAdChannelAdmob:OnAdLoaded, Reward Ad Loaded, isLoaded:" + isLoaded);
                if (m_callback != null)
                {
                    m_callback.OnRewardAdLoaded(sender, e);
                }

            });
        };
        RewardBasedVideoAd.Instance.OnAdClosed += (sender, e) =>
        {
            RunInMainThread(() =>
            {
                UnityEngine.Debug.Log("ZRewardAdChannelAdmob:OnAdClosed");
                // These handlers use the callback passed to Init, not m_callback.
                if (callback != null)
                {
                    callback.OnRewardAdClosed(sender, e);
                }
                Load();
            });
        };

        RewardBasedVideoAd.Instance.OnAdRewarded += (sender, e) =>
        {
            RunInMainThread(() =>
            {
                UnityEngine.Debug.Log("ZRewardAdChannelAdmob:OnAdRewarded");
                if(callback!=null)
                {
                    ZRewardAdResult result = new ZRewardAdResult();
                    result.type=e.Type;
                    result.amount = e.Amount;
                    callback.OnRewardAdRewarded(sender, result);
                }
                // Both close and reward start a new load; the later call normally returns early
                // because the first request is still loading.
                Load();
            });
        };


        RewardBasedVideoAd.Instance.OnAdLeavingApplication += (sender, e) =>
        {
            UnityEngine.Debug.Log("ZRewardAdChannelAdmob:OnAdLeavingApplication");
            // Runs in the event handler itself, without the main-thread hop the other handlers
            // use.
            ZAdLogic.SetLeavingApplicationReason(ZAdLogic.LEAVING_APPLICATION_REASON.PAUSE_FOR_AD);
        };
            
        Load();
        UnityEngine.Debug.Log("ZRewardAdChannelAdmob:Init, Load rewarded Video");

        return true;
    }

    public override void Dispose()
    {
    }

    void ImplLoadRewardAd()
    {

        UnityEngine.Debug.Log("ZRewardAdManager:ReloadAd, Load Reward by id: "+m_adUnit.adPartner+":"+m_adUnit.adUnitId);
        AdRequest request = new AdRequest.Builder().AddTestDevice("SIMULATOR").Build();
        // Set before the request is made, so a result raised at once clears it.
        m_bIsLoading = true;
        RewardBasedVideoAd.Instance.LoadAd(request, m_adUnit.adUnitId);
    }
    public override bool Load()
    {
        if (!m_bInited)
        {
            UnityEngine.Debug.Log("ZRewardAdManager:LoadReward, Not yet initialized");
            return false;
        }

        if (m_bIsLoading)
        {
            UnityEngine.Debug.Log("Is already loading, skip the load");
            return false;
        }

        m_iReloadCount = 0;
        ImplLoadRewardAd();
        return true;
    }

	public override bool Show()
	{
        if (!IsReady())
        {
            UnityEngine.Debug.LogError("ZRewardAdManager:ShowRewarded, failed to show rewarded, because ad is not ready");
            // With nothing loaded, a show attempt starts a load and still returns false.
            Load();
            return false;
        }
        RewardBasedVideoAd.Instance.Show();
        return true;
	}

    public override bool IsReady()
    {
        // Readiness comes from the shared SDK instance, not from this channel's ad unit.
        return RewardBasedVideoAd.Instance.IsLoaded();
    }
}
