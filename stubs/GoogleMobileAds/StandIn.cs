// Stand-in for the Google Mobile Ads plug-in (namespace GoogleMobileAds): the queue that delivers
// the ads' callbacks on a later frame, as the SDK answers asynchronously.
using System;
using System.Collections.Generic;

namespace GoogleMobileAds
{
    internal static class StandIn
    {
        /// <summary>Queues an SDK callback for the next frame.</summary>
        internal static void Post(Action callback)
        {
            UnityEngine.EngineLoop.Post(callback);
        }
    }
}
