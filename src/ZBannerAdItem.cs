/*
 * Manages one Google Mobile Ads banner for a ZAdUnit through a small state machine. Init creates a
 * bottom-anchored view and hooks its callbacks, and Load or Show requests an ad. The load
 * callbacks then set the state to CACHED or NOFILL. Failed loads retry automatically, and Dispose
 * unhooks and destroys the view and resets state so Init can run again.
 */
using UnityEngine;
using GoogleMobileAds.Api;
using System;


public class ZBannerAdItem : IDisposable
{
    /// <summary>
    /// Load resets the count to 0. Failures raise it to 1 and 2, each followed by a reload, and the
    /// third failure reaches 3 and stops, so one Load makes at most three attempts.
    /// </summary>
    public static readonly int LOAD_FAILED_RETRY_LIMIT = 3;

    private BannerView m_bView = null;
    private ZenBannerAdState m_adState;
    private ZAdUnit m_adUnit;
    private int m_iRetryCount;

    public event EventHandler<ZenBannerAdLoadedEventArgs> OnAdLoaded;
    public event Action OnAdShow;
    public event Action OnAdHide;

    public bool Enabled { get; set; }

    public ZenBannerAdState AdState { get { return m_adState; } }

    public ZAdUnit AdUnit { get { return m_adUnit; } }

    public ZBannerAdItem()
    {
        Enabled = true;
        m_adState = ZenBannerAdState.INITIAL;
        m_iRetryCount = 0;
    }

    private void HandleAdFailedToLoad(object sender, AdFailedToLoadEventArgs e)
    {
        Debug.Log( string.Format("ZenBannerAdItem:HandleAdFailedToLoad, BannerAd {0}:{1} load failed with message: {2}", 
                    m_adUnit.adPartner, m_adUnit.adUnitId, e.Message));
        m_adState = ZenBannerAdState.NOFILL;
        if ( (++m_iRetryCount) < LOAD_FAILED_RETRY_LIMIT )
        {
            Reload();
        }
    }

    private void HandleAdLoaded(object sender, EventArgs e)
    {
        Debug.Log( string.Format("ZenBannerAdItem:HandleAdLoaded, BannerAd {0}:{1} load succeed", 
                m_adUnit.adPartner, m_adUnit.adUnitId));
        m_adState = ZenBannerAdState.CACHED;
        m_iRetryCount = 0;

        // Args wrap this item, so listeners can tell which banner loaded.
        if ( OnAdLoaded!=null ) OnAdLoaded(sender, new ZenBannerAdLoadedEventArgs(this));
    }

    /// <summary>
    /// Any previous view is destroyed first. Init only creates the view; nothing loads until Load
    /// or Show.
    /// </summary>
    public bool Init(ZAdUnit adUnit)
    {
        Dispose();

        m_adUnit = adUnit;
        m_bView = new BannerView(adUnit.adUnitId, new AdSize(-1, 42), AdPosition.Bottom);
        m_iRetryCount = 0;

        // Register event handler
        m_bView.OnAdLoaded += HandleAdLoaded;
        m_bView.OnAdFailedToLoad += HandleAdFailedToLoad;
        m_bView.OnAdLeavingApplication += M_bView_OnAdLeavingApplication;

        return true;
    }

    /// <summary>
    /// Records PAUSE_FOR_AD as the leaving-application reason when the banner takes the user out of
    /// the app.
    /// </summary>
    private void M_bView_OnAdLeavingApplication(object sender, EventArgs e)
    {
        ZAdLogic.SetLeavingApplicationReason(ZAdLogic.LEAVING_APPLICATION_REASON.PAUSE_FOR_AD);
    }

    /// <summary>
    /// Resets Enabled, state and retry count even when there is no view.
    /// </summary>
    public void Dispose()
    {
        if (m_bView != null)
        {
            m_bView.OnAdLoaded -= HandleAdLoaded;
            m_bView.OnAdFailedToLoad -= HandleAdFailedToLoad;
            m_bView.OnAdLeavingApplication -= M_bView_OnAdLeavingApplication;
            m_bView.Destroy();
            m_bView = null;
        }

        Enabled = true;
        m_adState = ZenBannerAdState.INITIAL;
        m_iRetryCount = 0;
    }

    /// <summary>
    /// Refuses when an ad is already CACHED; otherwise it restarts the retry budget.
    /// </summary>
    public bool Load()
    {
        if (m_adState == ZenBannerAdState.CACHED)
        {
            Debug.LogError("ZBannerAdItem:Load, Shoud not load a banner ad if it is already cached");
            return false;
        }

        m_iRetryCount = 0;

        this.Reload();

        return true;
    }

    bool Reload()
    {
        // Create an ad request.
        AdRequest request = new AdRequest.Builder().AddTestDevice("SIMULATOR").Build();

        // If Init has not run, m_bView is null; the resulting exception is caught here, logged,
        // and false is returned.
        try
        {
            m_bView.LoadAd(request);
            return true;
        }
        catch (System.Exception ex)
        {
            Debug.LogError(ex.Message);
            return false;
        }
    }

    public bool IsLoaded()
    {
        return AdState == ZenBannerAdState.CACHED;
    }

    /// <summary>
    /// When nothing is cached, this starts a load and returns false, so callers must call Show
    /// again after OnAdLoaded. It returns true when cached, even without a view.
    /// </summary>
    public bool Show()
    {
        if ( AdState != ZenBannerAdState.CACHED )
        {
            Debug.Log(string.Format("ZenBannerAdItem:Show, Can not show ad, AdState is {0}, Load Ad", AdState));
            Load();
            return false;
        }

        if (m_bView != null)
        {
            m_bView.Show();
            if (OnAdShow != null) OnAdShow();
        }
        return true;
    }

    /// <summary>
    /// Hiding leaves AdState unchanged, so a later Show can redisplay the cached ad.
    /// </summary>
    public bool Hide()
    {
        if (m_bView != null)
        {
            m_bView.Hide();
            if (OnAdHide != null) OnAdHide();
        }
        return true;
    }
}
