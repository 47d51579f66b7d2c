/*
 * Drives the host through HostRun for the rating dialogs, reminders, tracking, login, sounds and
 * quitting. It reads the printed lines and the playerprefs.json each run leaves in its data
 * folder. FinishLevel is the command list that completes picture 1001 at zoom 1.28, and Player
 * marks a run as Android through UNITY_PLATFORM. SetPrefs edits stored settings between runs of
 * one host, so the next start reads them. ServerTimeTests and LogglyTests call the engine in this
 * process instead.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;
using Xunit;

// J31-J36: rating, notifications, tracking, login, sounds and the Android player, through the host as a user runs it.
public class PlatformTests
{
    const string Quit = "UIManager/Main_AndroidQuit_Dialog(Clone)", RateA = "UIManager/Main_Rating_A_Dialog(Clone)", RateB = "UIManager/Main_Rating_B_Dialog(Clone)";
    const string View = "UIManager/Main_PaintView_Dialog(Clone)", GuideOk = "click UIManager/Main_New_User_Guide(Clone)/OK";

    /// <summary>Picture 1001 from the home list, zoomed in: the bucket fills colours 1 and 2, then the 18 cells of colour 3 are tapped.</summary>
    static readonly string[] FinishLevel = new[] {
        "click UIManager/Main_Home_New_Dialog(Clone)/Pages/Main/contentNode/List/Viewport/Content/ItemPrefab1(Clone)/Left", GuideOk,
        "tap " + View + "/Scroll 360 704", "click " + View + "/OpPanel/Boosters/Booster(Clone)", GuideOk, Cell(8, 8), Cell(4, 4),
        "click " + View + "/OpPanel/Brushes/Content/ItemBrushButtonPrefab(Clone)#3/Button" }
        .Concat(new[] { (0, 0), (0, 7), (0, 14), (1, 6), (1, 13), (2, 12), (6, 1), (6, 15), (7, 0), (7, 14), (12, 2), (13, 1), (13, 15),
            (14, 0), (14, 7), (14, 14), (15, 6), (15, 13) }.Select(c => Cell(c.Item1, c.Item2))).ToArray();

    /// <summary>
    /// This is the same arithmetic as the zoomed taps: cell (8,8) maps to -100.8 + 8.5 × 57.6 =
    /// 388.8 and 243.2 + 489.6 = 732.8.
    /// </summary>
    static string Cell(int x, int y) => string.Format(CultureInfo.InvariantCulture, "tap {0}/Scroll {1:0.#} {2:0.#}", View, -100.8 + (x + 0.5) * 57.6, 243.2 + (y + 0.5) * 57.6);

    static HostRun Player()
    {
        HostRun host = new HostRun();
        host.Env["UNITY_PLATFORM"] = "Android";
        return host;
    }

    /// <summary>
    /// Reads the prefs that the last run left in the data folder.
    /// </summary>
    static JsonObject Prefs(HostRun host) => JsonNode.Parse(File.ReadAllText(Path.Combine(host.DataDir, "playerprefs.json"))).AsObject();

    /// <summary>
    /// Only the given keys are overwritten and the rest are kept, so the next Run starts with these
    /// values.
    /// </summary>
    static void SetPrefs(HostRun host, params (string key, JsonNode value)[] values)
    {
        JsonObject prefs = Prefs(host);
        foreach (var (key, value) in values) prefs[key] = value;
        File.WriteAllText(Path.Combine(host.DataDir, "playerprefs.json"), prefs.ToJsonString());
    }

    [Fact]
    public void FinishingALevelAsksForARatingAndSureOpensTheStorePage()
    {
        HostRun host = new HostRun();
        host.Run("quit");
        // LoveIt on the first rating dialog leads to the second one, and Sure there opens the
        // store page and ends the dialogs.
        string output = host.Run(FinishLevel.Concat(new[] { "screen", "click " + RateA + "/LoveIt", "screen", "click " + RateB + "/Sure", "screen" }).ToArray());
        string[] screens = output.Split("dialogs: ").Skip(1).ToArray();
        Assert.EndsWith(" > Main_Rating_A_Dialog", screens[0].Split('\n')[0]);
        Assert.Contains(RateA + "/Text text=\"Do you enjoy painting with us?\"", screens[0]);
        Assert.EndsWith(" > Main_Rating_B_Dialog", screens[1].Split('\n')[0]);
        Assert.Contains(RateB + "/Sure/Text text=\"Sure\"", screens[1]);
        Assert.Contains("OpenURL: com.example.pixelapp", output);
        Assert.DoesNotContain("Main_Rating", screens[2].Split('\n')[0]);
        Assert.Equal(1, (int)Prefs(host)["Rating_HaveRated"]);
    }

    [Fact]
    public void RatingShowsOnANewBuildOrWhenNotRatedAfterTheCooldownAndRemembersTheAnswer()
    {
        // Soon is a far future time, so the cooldown is still running; Long is time 0, so the
        // cooldown is long over. Rating_LastVersion 0 differs from the build number 1.
        const string Soon = "9999999999", Long = "0";
        (int version, int rated, string time, bool shows)[] cases = { (1, 0, Soon, false), (1, 0, Long, true), (1, 1, Long, false), (0, 1, Soon, true) };
        // Each case has its own HostRun and data folder, so the cases can run in parallel;
        // AsOrdered keeps outputs[i] matched to cases[i].
        string[] outputs = cases.AsParallel().AsOrdered().Select(c =>
        {
            HostRun host = new HostRun();
            host.Run("quit");
            SetPrefs(host, ("Rating_LastVersion", c.version), ("Rating_HaveRated", c.rated), ("Rating_LastTime", c.time));
            // Version 0 answers LoveIt and then NoThanks, and the others answer NotReally; none of
            // these opens the store.
            string answer = c.version == 0 ? "click " + RateA + "/LoveIt\nclick " + RateB + "/NoThanks" : "click " + RateA + "/NotReally";
            string output = host.Run(FinishLevel.Concat(answer.Split('\n')).Append("screen").ToArray());
            JsonObject prefs = Prefs(host);
            // The stored values are appended so the checks below read them from the same string.
            return output + "\nprefs " + prefs["Rating_LastVersion"] + " " + prefs["Rating_HaveRated"] + " " + prefs["Rating_LastTime"];
        }).ToArray();
        for (int i = 0; i < cases.Length; i++)
        {
            Assert.Equal(cases[i].shows, outputs[i].Contains("Push: Main_Rating_A_Dialog"));
            Assert.DoesNotContain("Main_Rating", HostRun.LastStack(outputs[i]));
            // 7 is the length of "\nprefs ".
            string[] prefs = outputs[i].Substring(outputs[i].LastIndexOf("\nprefs ") + 7).Split(' ');
            // A shown dialog stores version 1 and rated 0 and renews the time; when no dialog
            // shows, all three values stay as they were set.
            Assert.Equal(cases[i].shows ? "1" : cases[i].version.ToString(), prefs[0]);
            Assert.Equal(cases[i].shows ? "0" : cases[i].rated.ToString(), prefs[1]);
            Assert.Equal(cases[i].shows, prefs[2] != cases[i].time);
        }
        Assert.DoesNotContain("OpenURL", string.Concat(outputs));
    }

    static string[] Lines(string output, string start) => output.Split('\n').Where(l => l.StartsWith(start)).ToArray();

    [Fact]
    public void PauseSchedulesTheRemindersOnTheDeviceAndResumeClearsThem()
    {
        HostRun host = Player();
        host.Run("quit");
        // Pause and resume are sent to an Android player whose first start is already done.
        string output = host.Run("pause", "resume");
        string[] planned = Lines(output, "[notification]");
        Assert.Contains("device: " + planned.Length + " notifications scheduled", output);
        Assert.Contains("device: notifications cleared", output.Substring(output.IndexOf("> resume")));
        // today and tomorrow at 12:00 and 20:00 an hour ahead at least, days 2-9 at 20:00, then a daily one from day 10
        Assert.Equal(9, planned.Count(l => l.Contains(", seq : 2,")));
        // The last reminder repeats every 86400 seconds, one day.
        Assert.EndsWith("intervalSeconds : 86400", planned.Last().TrimEnd());
        // Every reminder is at least an hour away.
        Assert.All(planned, l => Assert.True(float.Parse(l.Split("hours : ")[1].Split(',')[0]) >= 1f, l));
        // The ids run 1, 2, 3 and so on with no gaps, one per planned line.
        Assert.Equal(Enumerable.Range(1, planned.Length).Select(i => "[notification] id : " + i + ","), planned.Select(l => l.Substring(0, l.IndexOf(',') + 1)));
    }

    [Fact]
    public void EditorTracksToTheDebugProviderAndThePlayerToFacebookAdjustAndLoggly()
    {
        // Without UNITY_PLATFORM the host runs as the editor.
        string editor = new HostRun().Run("quit");
        Assert.Contains("Init tracking provider debug", editor);
        Assert.DoesNotContain("loggly", editor);
        Assert.DoesNotContain("Facebook tracking", editor);

        HostRun host = Player();
        string player = host.Run("wait 1");
        foreach (string p in new[] { "FB", "Adjust", "Loggly" }) Assert.Contains("Init tracking provider " + p + "\n", player);
        // events before Facebook's init are kept and sent once it is done
        Assert.True(player.IndexOf("facebook init: True") < player.IndexOf("Facebook tracking: fresh_app_launch"));
        string udid = File.ReadAllText(Path.Combine(host.DataDir, "device_udid"));
        // Exactly one game_start line reaches Loggly, and both its client and build fields carry
        // the stored device id.
        string start = Assert.Single(Lines(player, "loggly GameAnaly:"), l => l.Contains("{\"type\":\"game_start\""));
        Assert.Contains("client={\"clientId\":\"" + udid + "\",\"platform\":\"Android\",\"nation\":\"US\",\"language\":\"English\"", start);
        Assert.Contains("build={\"environment\":\"production\",\"deviceId\":\"" + udid + "\",\"buildNo\":1", start);
        // The data field is itself a JSON string, hence the escaped quotes; a fresh player has
        // zero completions, zero plays and iap_status non.
        Assert.Contains("\"data\":\"{\\\"valueToSum\\\":\\\"0\\\",\\\"completed_num\\\":\\\"0\\\",\\\"play_times\\\":\\\"0\\\",\\\"iap_status\\\":\\\"non\\\"}\"", start);
        // Loggly takes only its own list of events
        Assert.Contains("Facebook tracking: dialog", player);
        Assert.DoesNotContain("{\"type\":\"dialog\"", player);
    }

    [Fact]
    public void LoginPostsTheClientAndItsReplyRebuildsThePlayersAdTable()
    {
        HostRun host = Player();
        // The data folder is created before the first run so the reply file can sit in it.
        Directory.CreateDirectory(host.DataDir);
        string login = Path.Combine(host.DataDir, "login.json");
        File.WriteAllText(login, "{\"dynVersion\":0,\"ads\":[{\"id\":1,\"platform\":\"Android\",\"ad_type\":\"banner\",\"partner\":\"admob\",\"unit\":\"srv-android\",\"reference_ecpm\":1}]}");
        // The environment variable names this file, and the assertions below expect its single
        // banner unit, srv-android, so the run takes its login reply from it.
        host.Env["STANDIN_LOGIN_CONTENT"] = login;
        string output = host.Run("quit");
        string udid = File.ReadAllText(Path.Combine(host.DataDir, "device_udid"));
        int group = JsonDocument.Parse(File.ReadAllText(Path.Combine(host.DataDir, "playerprefs.json"))).RootElement.GetProperty("local.group").GetInt32();
        // The request body carries the device id, the group stored in the prefs, dynVersion 0, the
        // lowercased platform and nativeVersion 6.
        Assert.Contains("login server: {\"content\":{\"clientId\":\"" + udid + "\",\"group\":" + group + ",\"dynVersion\":0,\"platform\":\"android\",\"nativeVersion\":6}}", output);
        // The banner table is rebuilt after the login, holding the one unit from the reply.
        Assert.Contains("BannerAdManager with 1 banner ad units", output.Substring(output.IndexOf("login server:")));
        Assert.Contains("BannerAd admob:srv-android load succeed", output);

        File.WriteAllText(login, "oops"); // a reply that does not parse leaves the table as it was
        output = host.Run("quit");
        Assert.Contains("Login response parse error", output);
        // On this second run the unit from the earlier reply is still the one loaded.
        Assert.Contains("BannerAd admob:srv-android load succeed", output);
    }

    [Fact]
    public void LobbyMusicAndButtonSoundsPlayAndFollowTheSoundAndMusicSettings()
    {
        HostRun host = new HostRun();
        host.Run("quit");
        // Escape on the home list opens the quit dialog, and No closes it, so a button sound
        // plays.
        string output = host.Run("screen", "key escape", "click " + Quit + "/No", "screen");
        Assert.Contains("sounds: bgm_lobby playing loop, sfx_home\n", output);
        Assert.Contains("sounds: bgm_lobby playing loop, sfx_home, sfx_button\n", output);

        // Sound 0 mutes only the effects, while music 1 keeps the lobby track playing.
        SetPrefs(host, ("settings.sound", 0), ("settings.music", 1));
        Assert.Contains("sounds: bgm_lobby playing loop, sfx_home muted, sfx_button muted\n", host.Run("key escape", "click " + Quit + "/No", "screen"));
        SetPrefs(host, ("settings.sound", 1), ("settings.music", 0));
        // Music 0 mutes the lobby track, while the home effect still plays.
        Assert.Contains("sounds: bgm_lobby playing loop muted, sfx_home\n", host.Run("screen"));
    }

    [Fact]
    public void AndroidPlayerPaintsRatesInTheStoreAndQuitsInTheDeviceLanguage()
    {
        HostRun host = Player();
        // The device language is Korean, so the quit dialog's text is checked in Korean.
        host.Env["UNITY_SYSTEM_LANGUAGE"] = "Korean";
        host.Run("quit");
        // After rating in the store, the escapes lead back to the home list, a further escape
        // opens the quit dialog, and Yes quits.
        string output = host.Run(FinishLevel.Concat(new[] { "click " + RateA + "/LoveIt", "click " + RateB + "/Sure",
            "key escape", "key escape", "screen", "key escape", "screen", "click " + Quit + "/Yes" }).ToArray());
        // 23 skips the 22-character marker and the character after it, so clearing the
        // notifications must be the very next output.
        Assert.StartsWith("device: notifications cleared", output.Substring(output.IndexOf("platform utils android") + 23));
        Assert.Contains("Push: Main_Rating_A_Dialog", output);
        Assert.Contains("device: store page market://details?id=com.example.pixelapp", output);
        Assert.Contains("dialogs: Main_Home_New_Dialog\n", output);
        Assert.Contains(Quit + "/Text text=\"게임을 종료할까요?\"", output);
        // Quitting schedules the reminders again.
        Assert.Contains("notifications scheduled", output.Substring(output.IndexOf("/Yes")));
        // Carriage returns are dropped so the check holds with either line ending.
        Assert.EndsWith("host: quit\n", output.Replace("\r", ""));
    }
}

// The clock J31's rating cooldown rests on.
public class ServerTimeTests
{
    [Fact]
    public void ServerTimeRunsOnFromTheSyncedTime()
    {
        // InRange allows one second for the time passed since the sync.
        ZTimeUtils.SyncServerTime(1700000000);
        Assert.InRange(ZTimeUtils.ServerTime, 1700000000, 1700000001);
    }
}

// The Loggly provider of J33 in this process: user data in place, its posts sent nowhere.
[Collection("engine")]
public class LogglyTests
{
    [Fact]
    public void AnEventWithANullValueIsStillPosted()
    {
        // The current singleton instance is saved here and put back in finally, so later tests see
        // the runtime they had.
        FieldInfo runtime = typeof(Singleton<ZGameRuntime>).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static);
        object old = runtime.GetValue(null);
        UnityEngine.GameObject go = new UnityEngine.GameObject("ZGameRuntime");
        go.SetActive(false);
        // The new runtime stays inactive, so none of its Unity callbacks run, and gets a fresh
        // ZUserData through its private _userData field.
        typeof(ZGameRuntime).GetField("_userData", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(go.AddComponent<ZGameRuntime>(), new ZUserData());
        // Points the provider's address at port 1 on the loopback address.
        Environment.SetEnvironmentVariable("UNITY_URL_REWRITE", "http://logs-01.loggly.com/=>http://127.0.0.1:1/");
        // The test passes if LogEvent returns without throwing on the null transactionId.
        try { new ZTrackingProviderLoggly().LogEvent("iap", 0f, new Dictionary<string, object> { { "transactionId", null } }); }
        finally
        {
            // Clearing the variable in finally keeps the rewrite away from other tests in this
            // process.
            Environment.SetEnvironmentVariable("UNITY_URL_REWRITE", null);
            runtime.SetValue(null, old);
        }
    }
}
