// Stand-in for the Vungle plug-in (global namespace: class Vungle, AdFinishedEventArgs): rewarded
// video through static events. No network: init answers onInitializeEvent on a later frame and
// the placements it names become playable; loadAd makes a placement playable on a later frame;
// playAd plays it to the end (started, then finished with a completed view).
using System;
using System.Collections.Generic;

public class AdFinishedEventArgs : EventArgs
{
    public bool IsCompletedView { get; set; }
    public double TimeWatched { get; set; }
    public bool WasCallToActionClicked { get; set; }
}

public class Vungle
{
    // Every stand-in video runs this long and is watched to the end.
    private const double VideoSeconds = 15.0;

    private static readonly HashSet<string> s_placements = new HashSet<string>();
    private static readonly HashSet<string> s_playable = new HashSet<string>();
    private static string s_appId;
    private static bool s_initialized;

    public static event Action onInitializeEvent;
    public static event Action<string> onAdStartedEvent;
    public static event Action<string, AdFinishedEventArgs> onAdFinishedEvent;
    public static event Action<string, bool> adPlayableEvent;

    /// <summary>
    /// Starts the SDK for the given placements. On a later frame it reports initialised, and on
    /// the frame after each placement reports playable.
    /// </summary>
    public static void init(string appId, string[] placements)
    {
        s_appId = appId;
        if (placements != null)
        {
            foreach (string placement in placements)
            {
                s_placements.Add(placement);
            }
        }
        Post(() =>
        {
            s_initialized = true;
            onInitializeEvent?.Invoke();
            foreach (string placement in s_placements)
            {
                loadAd(placement);
            }
        });
    }

    /// <summary>
    /// Loads a placement named at init; it reports playable on a later frame. Unknown placements
    /// are ignored.
    /// </summary>
    public static void loadAd(string placementId)
    {
        Post(() =>
        {
            if (!s_initialized || !s_placements.Contains(placementId) || s_playable.Contains(placementId))
            {
                return;
            }
            s_playable.Add(placementId);
            adPlayableEvent?.Invoke(placementId, true);
        });
    }

    public static bool isAdvertAvailable(string placementId)
    {
        return s_playable.Contains(placementId);
    }

    /// <summary>
    /// Plays a playable placement to the end on a later frame; the placement must be loaded
    /// again before the next play. A placement that is not playable does nothing.
    /// </summary>
    public static void playAd(string placementId)
    {
        if (!s_playable.Remove(placementId))
        {
            return;
        }
        UnityEngine.Debug.Log("[vungle] rewarded video " + placementId + " shown");
        Post(() =>
        {
            onAdStartedEvent?.Invoke(placementId);
            adPlayableEvent?.Invoke(placementId, false);
            AdFinishedEventArgs finished = new AdFinishedEventArgs
            {
                IsCompletedView = true,
                TimeWatched = VideoSeconds,
                WasCallToActionClicked = false,
            };
            onAdFinishedEvent?.Invoke(placementId, finished);
        });
    }

    /// <summary>
    /// The app goes to the background; the stand-in plays nothing that would need pausing.
    /// </summary>
    public static void onPause()
    {
    }

    public static void onResume()
    {
    }

    /// <summary>Queues an SDK callback for the next frame.</summary>
    private static void Post(Action callback)
    {
        UnityEngine.EngineLoop.Post(callback);
    }
}
