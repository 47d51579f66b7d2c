// Stand-in for Loggly, the log service the game's tracking posts to: on 127.0.0.1 it takes the
// form posts sent to /inputs/<token>/tag/<tag>/, keeps them (StandInServer.Received) and prints each
// as one line "loggly <tag>: field=value ..." with the form fields decoded.
using System;
using System.Linq;
using System.Net;

namespace StandIn.Servers
{
    public static class LogglyServer
    {
        public static StandInServer Start()
        {
            return new StandInServer((path, body) =>
            {
                int i = path.IndexOf("/tag/", StringComparison.Ordinal);
                string tag = i < 0 ? "" : path.Substring(i + 5).Trim('/');
                var fields = body.Split('&', StringSplitOptions.RemoveEmptyEntries)
                    .Select(f => f.Split('=', 2)).Select(kv => WebUtility.UrlDecode(kv[0]) + "=" + WebUtility.UrlDecode(kv.Length > 1 ? kv[1] : ""));
                Console.WriteLine("loggly " + tag + ": " + string.Join(" ", fields));
                return "{\"response\":\"ok\"}";
            });
        }
    }
}
