// Stand-in for the Google Mobile Ads plug-in (GoogleMobileAds.Api, AdMob): ad requests, banner,
// interstitial and rewarded video. No network: a load answers "loaded" on a later frame; showing
// an interstitial closes it on a later frame; a rewarded video rewards, then closes.
using System;
using System.Collections.Generic;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        internal static string appId;

        public static void Initialize(string appId)
        {
            MobileAds.appId = appId;
        }
    }

    public class AdRequest
    {
        private readonly List<string> _testDevices;

        private AdRequest(List<string> testDevices)
        {
            _testDevices = testDevices;
        }

        public class Builder
        {
            private readonly List<string> _testDevices = new List<string>();

            public Builder AddTestDevice(string deviceId)
            {
                _testDevices.Add(deviceId);
                return this;
            }

            public AdRequest Build()
            {
                return new AdRequest(new List<string>(_testDevices));
            }
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    /// <summary>
    /// The reward a rewarded video grants when watched to the end.
    /// </summary>
    public class Reward : EventArgs
    {
        public string Type { get; set; }
        public double Amount { get; set; }
    }

    public class AdSize
    {
        public AdSize(int width, int height)
        {
            Width = width;
            Height = height;
        }

        internal int Width { get; private set; }
        internal int Height { get; private set; }
    }

    public enum AdPosition
    {
        Bottom,
    }

    /// <summary>
    /// A banner at a screen edge. Nothing is drawn, so Show and Hide have nothing to change.
    /// </summary>
    public class BannerView
    {
        private readonly string _adUnitId;
        private bool _destroyed;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
            _adUnitId = adUnitId;
        }

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        public void LoadAd(AdRequest request)
        {
            if (_destroyed)
            {
                return;
            }
            StandIn.Post(() =>
            {
                if (!_destroyed)
                {
                    OnAdLoaded?.Invoke(this, EventArgs.Empty);
                }
            });
        }

        public void Show()
        {
            UnityEngine.Debug.Log("[admob] banner " + _adUnitId + " shown");
        }

        public void Hide()
        {
            UnityEngine.Debug.Log("[admob] banner " + _adUnitId + " hidden");
        }

        public void Destroy()
        {
            _destroyed = true;
        }
    }

    public class InterstitialAd
    {
        private readonly string _adUnitId;
        private bool _destroyed;
        private bool _loaded;

        public InterstitialAd(string adUnitId)
        {
            _adUnitId = adUnitId;
        }

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        public void LoadAd(AdRequest request)
        {
            if (_destroyed)
            {
                return;
            }
            StandIn.Post(() =>
            {
                if (_destroyed)
                {
                    return;
                }
                _loaded = true;
                OnAdLoaded?.Invoke(this, EventArgs.Empty);
            });
        }

        public bool IsLoaded()
        {
            return _loaded && !_destroyed;
        }

        /// <summary>
        /// Shows a loaded ad; the user closes it on a later frame. The ad is used up by showing.
        /// </summary>
        public void Show()
        {
            if (!IsLoaded())
            {
                return;
            }
            _loaded = false;
            UnityEngine.Debug.Log("[admob] interstitial " + _adUnitId + " shown");
            StandIn.Post(() =>
            {
                if (!_destroyed)
                {
                    OnAdClosed?.Invoke(this, EventArgs.Empty);
                }
            });
        }

        public void Destroy()
        {
            _destroyed = true;
            _loaded = false;
        }
    }

    /// <summary>
    /// The SDK's single rewarded-video object; it holds one loaded ad at a time.
    /// </summary>
    public class RewardBasedVideoAd
    {
        private static readonly RewardBasedVideoAd s_instance = new RewardBasedVideoAd();

        private string _loadedAdUnitId;

        private RewardBasedVideoAd()
        {
        }

        public static RewardBasedVideoAd Instance
        {
            get { return s_instance; }
        }

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        public void LoadAd(AdRequest request, string adUnitId)
        {
            StandIn.Post(() =>
            {
                _loadedAdUnitId = adUnitId;
                OnAdLoaded?.Invoke(this, EventArgs.Empty);
            });
        }

        public bool IsLoaded()
        {
            return _loadedAdUnitId != null;
        }

        /// <summary>
        /// Plays the loaded video to the end: on a later frame the user is rewarded, then the ad
        /// closes. The ad is used up by showing.
        /// </summary>
        public void Show()
        {
            if (!IsLoaded())
            {
                return;
            }
            UnityEngine.Debug.Log("[admob] rewarded video " + _loadedAdUnitId + " shown");
            _loadedAdUnitId = null;
            StandIn.Post(() =>
            {
                OnAdRewarded?.Invoke(this, new Reward { Type = "reward", Amount = 1 });
                OnAdClosed?.Invoke(this, EventArgs.Empty);
            });
        }
    }
}
