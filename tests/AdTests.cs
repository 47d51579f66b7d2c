/*
 * Drives the game's host process through HostRun with typed commands and checks what it prints
 * about ads: the ad config built from tables and merged with floor prices, the server config saved
 * at login and used on the next start, the reward video that unlocks a picture, the banner that
 * follows the dialog on top, and interstitials held back for new users and within cooldowns. Every
 * test starts a fresh HostRun, and several run "quit" first so that a setting written to the data
 * directory or playerprefs takes effect on the following start. Outputs are cut into per-command
 * pieces by splitting at the echoed "> command" lines.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

// J27-J30: ad config, banner, interstitials and reward video, through the host as a user runs it.
public class AdTests
{
    [Fact]
    public void ConfigFromTableIsReRankedByMediationAndRebuiltByLoginForTheNextStart()
    {
        HostRun host = new HostRun();
        Directory.CreateDirectory(host.DataDir);
        // floors.json is written into the data directory and handed to the host through
        // STANDIN_AD_FLOORS; login.json is used further down for the server config.
        string floors = Path.Combine(host.DataDir, "floors.json"), login = Path.Combine(host.DataDir, "login.json");
        // Each ad type gets its own floor list: one fullscreen row at ecpm 9.5, no banner rows,
        // and one video_interstitial row at 11.
        File.WriteAllText(floors, "{\"fullscreen\":[{\"ecpm\":9.5,\"partner\":\"admob\",\"unit\":\"ca-app-pub-3940256099942544/1033173712\"}],"
            + "\"banner\":[],\"video_interstitial\":[{\"ecpm\":11,\"partner\":\"vungle\",\"unit\":\"REWARDED-EDITOR-0001\"}]}");
        host.Env["STANDIN_AD_FLOORS"] = floors;
        string first = host.Run("quit");
        Assert.Contains("BannerAdManager with 2 banner ad units", first); // the Editor rows of ad_config
        Assert.Contains("interAdManager succeed with adunit count: 2", first);
        Assert.Contains("rewardAdManager succeed with adunits: 3", first);
        // Each adjusted list prints in falling ecpm: the fullscreen floor (9.5) lands above the
        // table's interstitial unit (8), so the interstitial count of 2 is one table row plus one
        // floor.
        Assert.Contains("adjusted ad units ca-app-pub-3940256099942544/1033173712:9.5\nadjusted ad units editor_fan_interstitial_1001:8\n", first);
        // The reward list gets the video_interstitial floor: 12, then the floor at 11, then 10,
        // which is why the reward count is 3.
        Assert.Contains("adjusted ad units ca-app-pub-3940256099942544/5224354917:12\nadjusted ad units REWARDED-EDITOR-0001:11\nadjusted ad units rewardedVideo:10\n", first);

        // Server ads for dynVersion 0: an Editor banner, an Editor interstitial and an Android
        // banner; only rows for the running platform (Editor) are expected to be used.
        File.WriteAllText(login, "{\"dynVersion\":0,\"ads\":["
            + "{\"id\":1,\"platform\":\"Editor\",\"ad_type\":\"banner\",\"partner\":\"admob\",\"unit\":\"srv-banner\",\"reference_ecpm\":1.5},"
            + "{\"id\":2,\"platform\":\"Editor\",\"ad_type\":\"interstitial\",\"partner\":\"admob\",\"unit\":\"srv-inter\",\"reference_ecpm\":7},"
            + "{\"id\":3,\"platform\":\"Android\",\"ad_type\":\"banner\",\"partner\":\"admob\",\"unit\":\"srv-android\",\"reference_ecpm\":1}]}");
        host.Env["STANDIN_LOGIN_CONTENT"] = login;
        // In the same start the login config replaces the table rows, so the banner count falls
        // from 2 to 1.
        string second = host.Run("quit");
        Assert.Contains("BannerAdManager with 1 banner ad units", second);
        Assert.Contains("BannerAd admob:srv-banner load succeed", second);
        // The server ads are persisted under the "ad.remoteconfig" key of playerprefs.json, which
        // the third run relies on.
        Assert.Contains("ad.remoteconfig", File.ReadAllText(Path.Combine(host.DataDir, "playerprefs.json")));

        // Without login content the third start has only the saved config: one banner and one
        // interstitial (srv-inter).
        host.Env.Remove("STANDIN_LOGIN_CONTENT");
        string third = host.Run("quit");
        Assert.Contains("BannerAd admob:srv-banner load succeed", third);
        Assert.Contains("interAdManager succeed with adunit count: 1", third);
        // The Android row is filtered out both when the config arrives and when it is read back
        // from prefs.
        Assert.DoesNotContain("srv-android", second + third);
    }

    /// <summary>
    /// Row is the first row of the home list; "/Left" and "/Right" pick its two cells. Watch is the
    /// play button of the video dialog.
    /// </summary>
    const string Row = "UIManager/Main_Home_New_Dialog(Clone)/Pages/Main/contentNode/List/Viewport/Content/ItemPrefab1(Clone)";
    const string Watch = "UIManager/Main_Video_Dialog(Clone)/Watch";

    /// <summary>
    /// Splitting on the part gives one piece more than there are matches: "a/Video\nb/Video\n"
    /// splits into 3 pieces, so the count is 2.
    /// </summary>
    static int Count(string text, string part) => text.Split(part).Length - 1;

    [Fact]
    public void WatchingTheVideoUnlocksThePictureAndOpensIt()
    {
        HostRun host = new HostRun();
        string before = host.Run("screen");
        // The video badge of the first row's right cell opens the video dialog, and Watch plays
        // the reward video.
        string output = host.Run("click " + Row + "/Right/Video", "click " + Watch, "screen");
        Assert.Contains("[admob] rewarded video ca-app-pub-3940256099942544/5224354917 shown", output);
        Assert.StartsWith("Main_Home_New_Dialog > Main_PaintView_Dialog", HostRun.LastStack(output)); // with the new-user guide on top
        // A separate run lists one "/Video" line fewer than before, so the unlock outlasts the
        // process and the cell loses its video badge.
        Assert.Equal(Count(before, "/Video\n") - 1, Count(host.Run("screen"), "/Video\n"));
    }

    [Fact]
    public void NoVideoReadyShowsTheMessage()
    {
        HostRun host = new HostRun();
        string login = Path.Combine(host.DataDir, "login.json");
        Directory.CreateDirectory(host.DataDir);
        // The only server ad row is a banner, so no reward video unit is configured once this
        // config is saved.
        File.WriteAllText(login, "{\"dynVersion\":0,\"ads\":[{\"id\":1,\"platform\":\"Editor\",\"ad_type\":\"banner\",\"partner\":\"admob\",\"unit\":\"b\",\"reference_ecpm\":1}]}");
        host.Env["STANDIN_LOGIN_CONTENT"] = login;
        host.Run("quit"); // the saved config has no reward video units from the next start on
        string output = host.Run("click " + Row + "/Right/Video", "click " + Watch, "screen");
        // With no video ready, Watch raises a message dialog over home instead of opening the
        // paint view.
        Assert.Equal("Main_Home_New_Dialog > Common_Message_Dialog", HostRun.LastStack(output));
        Assert.Contains("Common_Message_Dialog(Clone)/Message text=\"No video is available right now. Please try again later.\"", output);
        Assert.DoesNotContain("rewarded video", output);
    }

    /// <summary>
    /// Scroll is the paint view's canvas. PaintThree taps it first at 360,704 and then at
    /// 158.4,502.4. Only the first picture dismisses the new-user guide; the later ones run "wait
    /// 0" in that slot.
    /// </summary>
    const string Scroll = "UIManager/Main_PaintView_Dialog(Clone)/Scroll";

    /// <summary>One cell painted in each free picture (1001, 1004, 1007), each left by the back key: the user is no longer new.</summary>
    static readonly string[] PaintThree = new[] { "/Left", "#2/Left", "#2/Right" }.SelectMany((item, i) => new[] {
        "click " + Row + item, i == 0 ? "click UIManager/Main_New_User_Guide(Clone)/OK" : "wait 0",
        "tap " + Scroll + " 360 704", "tap " + Scroll + " 158.4 502.4", "key escape" }).ToArray();

    /// <summary>What the host printed for the n-th (from 1) typed command of that text.</summary>
    static string After(string output, string command, int n = 1)
    {
        // parts[n] is the text after the n-th echo of the command, and cutting it at the next "\n>
        // " drops everything from the following command on. A command echoed fewer than n times
        // throws here and fails the test.
        string[] parts = output.Split("> " + command + "\n");
        return parts[n].Split("\n> ")[0];
    }

    /// <summary>
    /// The interstitial line printed whenever the interstitial manager shows an ad.
    /// </summary>
    const string Inter = "[facebook] interstitial editor_fan_interstitial_1001 shown";

    [Fact]
    public void BannerShowsOnDialogsThatHaveItAndHidesOnOthers()
    {
        HostRun host = new HostRun();
        // The first start, with its one-time welcome offer, is done before the run that is
        // checked.
        host.Run("quit");
        // After the three pictures the run opens the video dialog, backs out of it, and opens the
        // first picture again.
        string output = host.Run(PaintThree.Concat(new[] { "click " + Row + "/Right/Video", "key escape", "click " + Row + "/Left" }).ToArray());
        const string shown = "[admob] banner ca-app-pub-3940256099942544/6300978111 shown", hidden = "[admob] banner ca-app-pub-3940256099942544/6300978111 hidden";
        // Everything before the third picture is opened belongs to the new-user time, in which no
        // banner is shown.
        Assert.DoesNotContain(shown, output.Substring(0, output.IndexOf("> click " + Row + "#2/Right"))); // a new user sees none
        Assert.Contains(shown, After(output, "key escape", 3)); // home on top again, with three pictures painted
        // The video dialog hides the banner; the fourth back key returns to home and shows it
        // again.
        Assert.Contains(hidden, After(output, "click " + Row + "/Right/Video"));
        Assert.Contains(shown, After(output, "key escape", 4));
        Assert.DoesNotContain(hidden, After(output, "click " + Row + "/Left", 2)); // the painting screen keeps it
    }

    [Fact]
    public void InterstitialsAtLevelStartBackToMenuAndReturnGame()
    {
        HostRun host = new HostRun();
        Directory.CreateDirectory(host.DataDir);
        string login = Path.Combine(host.DataDir, "login.json");
        string gameConfig = File.ReadAllText("Resources/Tables/0/game_config.json");
        // Both cooldowns in a copy of the game_config table are set to 0; "$1" keeps the matched
        // key name.
        gameConfig = Regex.Replace(gameConfig, "\"(interstitial_cooldown|return_game_ads_cool_down)\": *\\d+", "\"$1\": 0");
        File.WriteAllText(login, "{\"dynVersion\":1,\"config\":{\"game_config\":" + gameConfig + "}}");
        host.Env["STANDIN_LOGIN_CONTENT"] = login;
        host.Run("quit"); // the server's cooldowns of 0 hold from the next start
        // After painting three pictures the run fires the three placements in turn: opening a
        // picture (level_start), the back key (backto_menu), then pause and resume (return_game).
        string output = host.Run(PaintThree.Concat(new[] { "click " + Row + "/Left", "key escape", "pause", "resume" }).ToArray());
        Assert.Contains(Inter, After(output, "click " + Row + "/Left", 2)); // level_start
        Assert.Contains(Inter, After(output, "key escape", 4)); // backto_menu
        // Any partner may serve return_game, so only the "] interstitial <unit> shown" shape is
        // checked.
        Assert.Matches(@"\] interstitial \S+ shown", After(output, "resume")); // return_game
    }

    [Fact]
    public void NoInterstitialForANewUserNorWithinTheCooldowns()
    {
        HostRun host = new HostRun();
        host.Run("quit");
        string output = host.Run(PaintThree.Concat(new[] { "click " + Row + "/Left", "pause", "resume" }).ToArray());
        // LastIndexOf finds the third back key, the one that leaves the third painted picture, so
        // newUser is the whole new-user time.
        string newUser = output.Substring(0, output.LastIndexOf("> key escape"));
        Assert.Equal(6, Regex.Matches(newUser, "interstitial is not enabled").Count); // login, level_start x3, backto_menu x2
        // A new user is refused before any cooldown check is made, so no "too often" message
        // appears either.
        Assert.DoesNotContain("Show ad too often", newUser);
        Assert.DoesNotContain("] interstitial", newUser);
        Assert.Contains(Inter, After(output, "key escape", 3)); // the third painted picture ends the new-user time
        Assert.Contains("Show ad too often", After(output, "click " + Row + "/Left", 2)); // interstitial_cooldown 30 s
        Assert.Contains("No ad for the paused time", After(output, "resume")); // return_game_ads_cool_down 30 s
    }
}
