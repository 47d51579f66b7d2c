// Stand-in for the phone side of the game's Java plug-in `com.elsadex.core.Utils` (the device): it
// answers the static calls ZPlatformUtilsAndroid makes through AndroidJavaClass. A Java method is a
// static method of the same name and argument types in this partial class (another file may add
// more); a method it lacks throws NoSuchMethodError as Java would. Actions are printed as
// "device: ..."; replies go, as on a phone, by SendMessage to the object named ZSDKManager on a
// later frame. The device's country is the setting STANDIN_DEVICE_COUNTRY (default US); its
// language follows UNITY_SYSTEM_LANGUAGE.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;

namespace StandIn.Device
{
    public static partial class AndroidDevice
    {
        public const string ClassName = "com.elsadex.core.Utils";

        /// <summary>A local notification the device holds: id, seconds from scheduling, title, text, repeat interval (0 = once).</summary>
        public class Notification
        {
            public int id, seconds, interval;
            public string title, text;
        }

        /// <summary>The notifications scheduled now (the last batch begun and ended), in order.</summary>
        public static readonly List<Notification> Scheduled = new List<Notification>();
        /// <summary>Store pages, mails and shares the device opened, newest last.</summary>
        public static readonly List<string> Opened = new List<string>();

        private static List<Notification> _batch;

        public static void Register() { AndroidJavaClass.RegisterDevice(ClassName, Call); }

        private static object Call(string member, object[] args)
        {
            MethodInfo m = typeof(AndroidDevice).GetMethod(member, BindingFlags.Static | BindingFlags.NonPublic);
            if (m == null) throw new AndroidJavaException("java.lang.NoSuchMethodError: " + ClassName + "." + member);
            try { return m.Invoke(null, args); }
            catch (TargetInvocationException e) { throw e.InnerException; }
        }

        /// <summary>The device answers the game: ZSDKManager.method(param) on a later frame.</summary>
        private static void Reply(string method, string param)
        {
            EngineLoop.Post(() => GameObject.Find("ZSDKManager")?.SendMessage(method, param));
        }

        private static void Open(string what)
        {
            lock (Opened) Opened.Add(what);
            Console.WriteLine("device: " + what);
        }

        private static string Setting(string name, string fallback)
        {
            string v = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(v) ? fallback : v;
        }

        // The first id the app offers is kept in the device's storage and given back ever after.
        private static string getUDID(string offered)
        {
            string file = Path.Combine(Application.persistentDataPath, "device_udid");
            if (!File.Exists(file)) File.WriteAllText(file, offered);
            return File.ReadAllText(file);
        }

        private static string getCountryCode() { return Setting("STANDIN_DEVICE_COUNTRY", "US"); }

        private static readonly Dictionary<string, string> _isoLanguages = new Dictionary<string, string>
        {
            { "Chinese", "zh" }, { "ChineseSimplified", "zh" }, { "ChineseTraditional", "zh" }, { "German", "de" },
            { "Spanish", "es" }, { "Portuguese", "pt" }, { "Swedish", "sv" }, { "Turkish", "tr" }, { "Ukrainian", "uk" },
        };

        // Java's Locale language: the two-letter ISO code of the system language.
        private static string getLanguage()
        {
            string name = Application.systemLanguage.ToString();
            return _isoLanguages.TryGetValue(name, out string iso) ? iso : name.Substring(0, 2).ToLowerInvariant();
        }

        private static string getDeviceName() { return "StandIn Phone"; }

        private static string getOSVersion() { return "10"; }

        // dp to pixels at the screen's density (a 360 dp wide screen).
        private static int ConvertAdSize(int dp) { return (int)Math.Round(dp * Screen.width / 360f); }

        private static void sendEmail(string title, string body, string address) { Open("mail to " + address + ": " + title); }

        private static void rateApp(string appId) { Open("store page market://details?id=" + appId); }

        private static void showGdpr(string title, string msg, string ok, string url, string quit) { Open("privacy notice " + title + " " + url); }

        private static void beginScheduleNotification() { _batch = new List<Notification>(); }

        private static void addNotification(int id, int seconds, string title, string text)
        {
            addRepeatNotification(id, seconds, title, text, 0);
        }

        private static void addRepeatNotification(int id, int seconds, string title, string text, int interval)
        {
            _batch.Add(new Notification { id = id, seconds = seconds, title = title, text = text, interval = interval });
        }

        private static void endScheduleNotification()
        {
            lock (Scheduled) { Scheduled.Clear(); Scheduled.AddRange(_batch); }
            Console.WriteLine("device: " + _batch.Count + " notifications scheduled, next in " + (_batch.Count > 0 ? _batch[0].seconds : 0)
                + " s, " + _batch.FindAll(n => n.interval > 0).Count + " repeating");
            _batch = null;
        }

        private static void unScheduleNotification()
        {
            lock (Scheduled) Scheduled.Clear();
            Console.WriteLine("device: notifications cleared");
        }

        private static void share(string title, string content, string url)
        {
            Open("share " + title + " " + url);
            Reply("ZenSDK_NativeShareDone", "0:");
        }

        private static void shareImage(string title, string content, string url, string image)
        {
            Open("share image " + image);
            Reply("ZenSDK_NativeShareDone", "0:" + Path.GetFileName(image));
        }

        private static void shareVideo(string title, string content, string url, string video)
        {
            Open("share video " + video + " \"" + title + "\" \"" + content + "\" " + url);
            Reply("ZenSDK_NativeShareDone", "0:" + Path.GetFileName(video));
        }

        private static bool instagramInstalled() { return true; }

        private static void shareImageToInstagram(string image) { Open("instagram image " + image); }

        private static void shareVideoToInstagram(string video) { Open("instagram video " + video); }

        // Files of the app package (StreamingAssets) copied out to dst.
        private static bool copyStreamingFile(string src, string dst)
        {
            try { File.Copy(src, dst, true); return true; }
            catch (Exception) { return false; }
        }
    }
}
