// Stand-in for the Facebook SDK for Unity (Facebook.Unity): FB.Init/ActivateApp/LogAppEvent,
// login, Graph API and app requests. Init succeeds on a later frame; app events are recorded in
// StandIn.LoggedEvents; login, Graph API calls and app requests reach no network and answer, on a
// later frame, with an error result.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod
    {
        GET,
    }

    public interface IResult
    {
        string Error { get; }
        IDictionary<string, object> ResultDictionary { get; }
    }

    /// <summary>
    /// Test hooks and the callback queue of the Facebook stand-in.
    /// </summary>
    public static class StandIn
    {
        private static readonly List<string> s_loggedEvents = new List<string>();

        /// <summary>
        /// The app events sent to Facebook, oldest first, one line each: the event name, then
        /// the value to sum if any, then the parameters as {key=value, ...} if any. ActivateApp
        /// logs the SDK's activation event, fb_mobile_activate_app.
        /// </summary>
        public static IReadOnlyList<string> LoggedEvents
        {
            get { lock (s_loggedEvents) return s_loggedEvents.ToArray(); }
        }

        internal static void RecordEvent(string line)
        {
            lock (s_loggedEvents) s_loggedEvents.Add(line);
        }

        /// <summary>Queues an SDK callback for the next frame.</summary>
        internal static void Post(Action callback)
        {
            UnityEngine.EngineLoop.Post(callback);
        }
    }

    /// <summary>
    /// A result carrying only an error: nothing here reaches Facebook's servers.
    /// </summary>
    internal sealed class ErrorResult : IResult
    {
        internal ErrorResult(string error)
        {
            Error = error;
            ResultDictionary = new Dictionary<string, object>();
        }

        public string Error { get; private set; }
        public IDictionary<string, object> ResultDictionary { get; private set; }
    }

    public static class FB
    {
        private const string NoNetwork = "Facebook is not reachable: no network connection";
        private const string NotInitialized = "The Facebook SDK is not initialised: call FB.Init() and wait for its callback";

        public static bool IsInitialized { get; private set; }

        /// <summary>
        /// Nobody can log in without a network.
        /// </summary>
        public static bool IsLoggedIn
        {
            get { return false; }
        }

        /// <summary>
        /// Starts the SDK; on a later frame IsInitialized turns true and onInitComplete runs.
        /// The SDK never covers the game, so onHideUnity is not called.
        /// </summary>
        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity)
        {
            StandIn.Post(() =>
            {
                IsInitialized = true;
                onInitComplete?.Invoke();
            });
        }

        public static void ActivateApp()
        {
            RequireInit();
            StandIn.RecordEvent("fb_mobile_activate_app");
        }

        public static void LogAppEvent(string logEvent, float? valueToSum, Dictionary<string, object> parameters)
        {
            RequireInit();
            if (string.IsNullOrEmpty(logEvent))
            {
                throw new ArgumentException("The event name is empty", "logEvent");
            }

            StringBuilder line = new StringBuilder(logEvent);
            if (valueToSum.HasValue)
            {
                line.Append(' ').Append(valueToSum.Value.ToString(CultureInfo.InvariantCulture));
            }
            if (parameters != null && parameters.Count > 0)
            {
                line.Append(" {");
                bool first = true;
                foreach (KeyValuePair<string, object> parameter in parameters)
                {
                    if (!first)
                    {
                        line.Append(", ");
                    }
                    first = false;
                    line.Append(parameter.Key).Append('=').Append(Convert.ToString(parameter.Value, CultureInfo.InvariantCulture));
                }
                line.Append('}');
            }
            StandIn.RecordEvent(line.ToString());
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<IResult> callback)
        {
            AnswerWithError(callback);
        }

        public static void LogOut()
        {
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IResult> callback, IDictionary<string, string> formData)
        {
            AnswerWithError(callback);
        }

        public static void AppRequest(string message, IEnumerable<string> to, IEnumerable<object> filters, IEnumerable<string> excludeIds,
            int? maxRecipients, string data, string title, FacebookDelegate<IResult> callback)
        {
            AnswerWithError(callback);
        }

        private static void RequireInit()
        {
            if (!IsInitialized)
            {
                throw new InvalidOperationException(NotInitialized);
            }
        }

        private static void AnswerWithError(FacebookDelegate<IResult> callback)
        {
            string error = IsInitialized ? NoNetwork : NotInitialized;
            if (callback != null)
            {
                StandIn.Post(() => callback(new ErrorResult(error)));
            }
        }
    }
}
