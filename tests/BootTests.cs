/*
 * Runs the host as a user would, checking the boot path to the home dialog, the back key with its
 * quit dialog, the language chosen from the system or from a saved setting, and the A/B group and
 * server tables kept across starts. Several tests run "quit" once to get past the first start,
 * then check a second run that reads the prefs and data that the first one wrote.
 */
using System.IO;
using System.Text.Json;
using Xunit;

// J1-J4: boot, back key and quit, language, A/B group and server tables; each through the host as a user runs it.
public class BootTests
{
    /// <summary>
    /// Path of the quit dialog raised by the back key on home.
    /// </summary>
    const string Quit = "UIManager/Main_AndroidQuit_Dialog(Clone)";

    [Fact]
    public void BootLoadsEverythingAndShowsHome()
    {
        string output = new HostRun().Run("screen");
        Assert.StartsWith("Main_Home_New_Dialog", HostRun.LastStack(output));
        // Each boot step has to be printed somewhere in the output of a single start.
        foreach (string step in new[] { "Push: Main_Login_Dialog", "fresh_app_launch", "start_loading", "loading_sucess", "destroy login dialog" })
            Assert.Contains(step, output);
        Assert.Contains("UIManager/Common_Prompt_Layer(Clone)", output);
    }

    [Fact]
    public void BackKeyAsksToQuitNoClosesYesQuits()
    {
        HostRun host = new HostRun();
        host.Run("quit"); // the first start shows the one-time welcome offer
        // Back opens the quit dialog and No closes it. Back opens it again, and Yes ends the host,
        // so the final "screen" never runs.
        string output = host.Run("key escape", "screen", "click " + Quit + "/No", "screen", "key escape", "click " + Quit + "/Yes", "screen");
        Assert.Contains("dialogs: Main_Home_New_Dialog > Main_AndroidQuit_Dialog", output);
        Assert.Contains("dialogs: Main_Home_New_Dialog\n", output);
        Assert.Contains("[notification] id : 1,", output);
        // The "\r" characters are removed so that the check does not depend on the line endings
        // the host writes.
        Assert.EndsWith("host: quit\n", output.Replace("\r", ""));
        Assert.Equal(2, output.Split("dialogs: ").Length - 1); // the screen after Yes is never run
    }

    [Fact]
    public void SystemLanguagePicksTheColumnAndASavedLanguageWins()
    {
        HostRun host = new HostRun();
        // The system language is passed through the environment. The first start stores its prefs,
        // and the second shows the quit text from the Korean column.
        host.Env["UNITY_SYSTEM_LANGUAGE"] = "Korean";
        host.Run("quit");
        Assert.Contains(Quit + "/Text text=\"게임을 종료할까요?\"", host.Run("key escape", "screen"));

        string prefs = Path.Combine(host.DataDir, "playerprefs.json");
        // The closing brace of the prefs JSON is stripped and "settings.lang":"EN" is added as one
        // more key. This works only while the file ends in "}".
        File.WriteAllText(prefs, File.ReadAllText(prefs).TrimEnd('}') + ",\"settings.lang\":\"EN\"}");
        // The system language is still Korean, yet the saved EN setting wins.
        Assert.Contains(Quit + "/Text text=\"Do you want to quit the game?\"", host.Run("key escape", "screen"));
    }

    [Fact]
    public void GroupIsKeptAndANewerServerConfigOverridesTablesOnTheNextStart()
    {
        HostRun host = new HostRun();
        string content = Path.Combine(host.DataDir, "server.json");
        host.Env["STANDIN_LOGIN_CONTENT"] = content;
        Directory.CreateDirectory(host.DataDir);
        string strings = File.ReadAllText("Resources/Tables/0/string.json");
        // Serve writes a server response with the given dynVersion and a string table whose quit
        // text is replaced.
        void Serve(int version, string quitText) => File.WriteAllText(content,
            "{\"dynVersion\":" + version + ",\"config\":{\"string\":" + strings.Replace("Do you want to quit the game?", quitText) + "}}");

        Serve(2, "Leave already?");
        // The first start reports dynVersion 0, so the version-2 config it receives is saved for
        // the next start.
        string first = host.Run("quit");
        // The A/B group the first start stored under "local.group" must be sent again unchanged on
        // later starts.
        int group = JsonDocument.Parse(File.ReadAllText(Path.Combine(host.DataDir, "playerprefs.json"))).RootElement.GetProperty("local.group").GetInt32();
        Assert.Contains("\"group\":" + group + ",\"dynVersion\":0", first);

        // The response keeps version 2 but changes the text; since that version is already held,
        // this content is not expected to replace the saved one.
        Serve(2, "Not this one");
        string second = host.Run("key escape", "screen");
        Assert.Contains("\"group\":" + group + ",\"dynVersion\":2", second);
        // The quit text comes from the version-2 config saved by the first start, and a third
        // start still shows it.
        Assert.Contains(Quit + "/Text text=\"Leave already?\"", second);
        Assert.Contains(Quit + "/Text text=\"Leave already?\"", host.Run("key escape", "screen"));
    }
}
