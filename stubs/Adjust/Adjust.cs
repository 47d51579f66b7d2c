// Stand-in for the Adjust SDK for Unity (com.adjust.sdk): Adjust.start, trackEvent, getAdid and
// the config/event types the game builds. Nothing is sent anywhere: start is kept, tracked events
// are recorded in StandIn.TrackedEvents, and the device's Adjust id is a local one in Adjust's
// format (32 lower-case hex digits), fixed for the life of the process.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace com.adjust.sdk
{
    public enum AdjustEnvironment
    {
        Production,
    }

    public enum AdjustLogLevel
    {
        Debug,
    }

    public class AdjustConfig
    {
        public AdjustConfig(string appToken, AdjustEnvironment environment, bool allowSuppressLogLevel)
        {
            this.appToken = appToken;
            this.environment = environment;
            this.allowSuppressLogLevel = allowSuppressLogLevel;
        }

        internal string appToken { get; private set; }
        internal AdjustEnvironment environment { get; private set; }
        internal bool allowSuppressLogLevel { get; private set; }
        internal AdjustLogLevel? logLevel { get; private set; }

        public void setLogLevel(AdjustLogLevel logLevel)
        {
            this.logLevel = logLevel;
        }
    }

    public class AdjustEvent
    {
        public AdjustEvent(string eventToken)
        {
            this.eventToken = eventToken;
        }

        internal string eventToken { get; private set; }
        internal double? revenue { get; private set; }
        internal string currency { get; private set; }
        internal string transactionId { get; private set; }

        public void setRevenue(double amount, string currency)
        {
            revenue = amount;
            this.currency = currency;
        }

        public void setTransactionId(string transactionId)
        {
            this.transactionId = transactionId;
        }
    }

    /// <summary>
    /// Test hooks of the Adjust stand-in.
    /// </summary>
    public static class StandIn
    {
        private static readonly List<string> s_trackedEvents = new List<string>();

        /// <summary>
        /// The events passed to Adjust.trackEvent, oldest first, one line each: the event token,
        /// then "revenue=AMOUNT CURRENCY" and "transaction=ID" when set.
        /// </summary>
        public static IReadOnlyList<string> TrackedEvents
        {
            get { lock (s_trackedEvents) return s_trackedEvents.ToArray(); }
        }

        internal static void Record(string line)
        {
            lock (s_trackedEvents) s_trackedEvents.Add(line);
        }
    }

    public class Adjust
    {
        private static readonly string s_adid = Guid.NewGuid().ToString("N");
        private static AdjustConfig s_config;

        /// <summary>
        /// Starts the SDK with the config; a second start is ignored, as the SDK does.
        /// </summary>
        public static void start(AdjustConfig adjustConfig)
        {
            if (adjustConfig == null)
            {
                throw new ArgumentNullException("adjustConfig");
            }
            if (s_config == null)
            {
                s_config = adjustConfig;
            }
        }

        public static void trackEvent(AdjustEvent adjustEvent)
        {
            if (adjustEvent == null)
            {
                throw new ArgumentNullException("adjustEvent");
            }

            StringBuilder line = new StringBuilder(adjustEvent.eventToken ?? string.Empty);
            if (adjustEvent.revenue.HasValue)
            {
                line.Append(" revenue=").Append(adjustEvent.revenue.Value.ToString(CultureInfo.InvariantCulture))
                    .Append(' ').Append(adjustEvent.currency);
            }
            if (!string.IsNullOrEmpty(adjustEvent.transactionId))
            {
                line.Append(" transaction=").Append(adjustEvent.transactionId);
            }
            StandIn.Record(line.ToString());
        }

        public static string getAdid()
        {
            return s_adid;
        }

        /// <summary>No Google Play services here: the advertising id answers empty.</summary>
        public static void getGoogleAdId(Action<string> onDeviceIdsRead)
        {
            onDeviceIdsRead(string.Empty);
        }
    }
}
