// Stand-in for Unity Ads (UnityEngine.Advertisements): Advertisement with its placements,
// ShowOptions, ShowResult and PlacementState. No network: after Initialize, placements become
// ready on a later frame; Show plays the ad, and on a later frame reports ShowResult.Finished
// through the result callback; the placement is ready again on the frame after that.
using System;
using System.Collections.Generic;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished,
    }

    public enum PlacementState
    {
        Ready,
        NotAvailable,
        Waiting,
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    internal static class StandIn
    {
        /// <summary>Queues an SDK callback for the next frame.</summary>
        internal static void Post(Action callback)
        {
            UnityEngine.EngineLoop.Post(callback);
        }
    }

    public static class Advertisement
    {
        private static bool s_initializing;
        private static bool s_initialized;
        private static bool s_testMode;
        private static string s_gameId;
        // Placements being refilled after a show; every other placement is ready once initialised.
        private static readonly HashSet<string> s_refilling = new HashSet<string>();

        public static bool isSupported
        {
            get { return true; }
        }

        public static bool isShowing { get; private set; }

        public static void Initialize(string gameId, bool testMode)
        {
            if (s_initializing || s_initialized)
            {
                return;
            }
            s_initializing = true;
            s_gameId = gameId;
            s_testMode = testMode;
            StandIn.Post(() =>
            {
                s_initializing = false;
                s_initialized = true;
            });
        }

        /// <summary>
        /// True when the default placement can show an ad now: initialised, and no ad is playing
        /// or being refilled.
        /// </summary>
        public static bool IsReady()
        {
            return s_initialized && !isShowing && s_refilling.Count == 0;
        }

        public static bool IsReady(string placementId)
        {
            return GetPlacementState(placementId) == PlacementState.Ready;
        }

        public static PlacementState GetPlacementState(string placementId)
        {
            if (!s_initialized)
            {
                return PlacementState.NotAvailable;
            }
            if (isShowing || s_refilling.Contains(placementId))
            {
                return PlacementState.Waiting;
            }
            return PlacementState.Ready;
        }

        /// <summary>
        /// Plays the placement's ad to the end. A placement that is not ready reports
        /// ShowResult.Failed on a later frame.
        /// </summary>
        public static void Show(string placementId, ShowOptions showOptions)
        {
            Action<ShowResult> callback = showOptions != null ? showOptions.resultCallback : null;
            if (!IsReady(placementId))
            {
                StandIn.Post(() => callback?.Invoke(ShowResult.Failed));
                return;
            }

            isShowing = true;
            Debug.Log("[unity] rewarded video " + placementId + " shown");
            s_refilling.Add(placementId);
            StandIn.Post(() =>
            {
                isShowing = false;
                callback?.Invoke(ShowResult.Finished);
                StandIn.Post(() => s_refilling.Remove(placementId));
            });
        }
    }
}
