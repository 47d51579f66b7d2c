// Stand-in for Facebook Audience Network (namespace AudienceNetwork): interstitial ads with the
// SDK's delegate callbacks, and AdSettings. No network: a load answers "did load" on a later
// frame, and a shown ad is closed by the user on a later frame. (RewardData of this namespace is
// in src/AudienceNetwork/.)
using System;
using System.Collections.Generic;

namespace AudienceNetwork
{
    public delegate void FBInterstitialAdBridgeCallback();

    public delegate void FBInterstitialAdBridgeErrorCallback(string error);

    internal static class StandIn
    {
        /// <summary>Queues an SDK callback for the next frame.</summary>
        internal static void Post(Action callback)
        {
            UnityEngine.EngineLoop.Post(callback);
        }
    }

    public static class AdSettings
    {
        private static readonly List<string> s_testDevices = new List<string>();

        public static void AddTestDevice(string deviceIdHash)
        {
            if (!s_testDevices.Contains(deviceIdHash))
            {
                s_testDevices.Add(deviceIdHash);
            }
        }
    }

    public class InterstitialAd : IDisposable
    {
        private readonly string _placementId;
        private bool _loaded;
        private bool _disposed;

        public InterstitialAd(string placementId)
        {
            _placementId = placementId;
        }

        public FBInterstitialAdBridgeCallback InterstitialAdDidLoad { get; set; }
        public FBInterstitialAdBridgeCallback InterstitialAdDidClose { get; set; }
        public FBInterstitialAdBridgeCallback InterstitialAdDidClick { get; set; }
        public FBInterstitialAdBridgeErrorCallback InterstitialAdDidFailWithError { get; set; }

        public void LoadAd()
        {
            if (_disposed)
            {
                throw new ObjectDisposedException("InterstitialAd");
            }
            StandIn.Post(() =>
            {
                if (_disposed)
                {
                    return;
                }
                _loaded = true;
                InterstitialAdDidLoad?.Invoke();
            });
        }

        /// <summary>
        /// True while a loaded ad waits to be shown.
        /// </summary>
        public bool IsValid()
        {
            return _loaded && !_disposed;
        }

        /// <summary>
        /// Shows a loaded ad and answers true; the user closes it on a later frame. Without a
        /// loaded ad it answers false.
        /// </summary>
        public bool Show()
        {
            if (!IsValid())
            {
                return false;
            }
            _loaded = false;
            UnityEngine.Debug.Log("[facebook] interstitial " + _placementId + " shown");
            StandIn.Post(() =>
            {
                if (!_disposed)
                {
                    InterstitialAdDidClose?.Invoke();
                }
            });
            return true;
        }

        public void Dispose()
        {
            _disposed = true;
            _loaded = false;
        }
    }
}
