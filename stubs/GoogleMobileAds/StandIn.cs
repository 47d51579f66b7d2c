// Stand-in for the Google Mobile Ads plug-in (namespace GoogleMobileAds): the queue that delivers
// the ads' callbacks on a later frame, as the SDK answers asynchronously.
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;

namespace GoogleMobileAds
{
    internal static class StandIn
    {
        private static readonly List<Action> s_pending = new List<Action>();

        /// <summary>
        /// Queues an SDK callback; it runs at the next RunPending (the next frame).
        /// </summary>
        internal static void Post(Action callback)
        {
            lock (s_pending) s_pending.Add(callback);
        }

        /// <summary>
        /// Runs the callbacks queued before this call. Callbacks they queue wait for the next call.
        /// The engine calls this once a frame.
        /// </summary>
        internal static void RunPending()
        {
            Action[] run;
            lock (s_pending)
            {
                run = s_pending.ToArray();
                s_pending.Clear();
            }
            // A callback that throws does not stop the others; the first failure is rethrown after
            // they all ran, so the engine reports it.
            List<Exception> failures = null;
            foreach (Action callback in run)
            {
                try
                {
                    callback();
                }
                catch (Exception e)
                {
                    if (failures == null)
                    {
                        failures = new List<Exception>();
                    }
                    failures.Add(e);
                }
            }
            if (failures != null)
            {
                ExceptionDispatchInfo.Capture(failures[0]).Throw();
            }
        }
    }
}
