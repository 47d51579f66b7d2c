/*
 * Checks the winter event through the host as a user meets it: the festival page and the event
 * tab, the grid of pictures with a cover for each state, the purchase prompt, unlocking by reward
 * video, and the countdown that carries on across restarts. Saved progress is rewritten in place
 * to move time forward. HolidayDateTests then checks in-process, against small event tables, which
 * event is running today and when it ends.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

// J21: the winter event of the tables (20261201-20271231, 6 pictures 1010-1015, unlock_cd 3600 s) as a user meets it.
public class HolidayTests
{
    /// <summary>
    /// Home is the header of the home list; Festival is the carousel page of the event, and Tab is
    /// the event tab in the tag menu.
    /// </summary>
    const string Home = "UIManager/Main_Home_New_Dialog(Clone)/Pages/Main/contentNode/List/Viewport/Content/Header/";
    const string Festival = Home + "Features/Content/Festival(Clone)";
    const string Tab = Home + "TagMenu/Content/2/Button";
    const string Dialog = "UIManager/Main_Holiday_Event_Dialog(Clone)/";

    /// <summary>The n-th picture of the holiday grid (two a row); its cover is at Cell(n) + Cover.</summary>
    static string Cell(int n) { return Dialog + "List/Viewport/Content/ItemPrefab1(Clone)" + (n < 2 ? "" : "#" + (n / 2 + 1)) + (n % 2 == 0 ? "/Item" : "/Item(Clone)"); }
    /// <summary>
    /// The cover shown over a picture that is not yet open. Cell maps index n to its row and side:
    /// for example n = 3 gives "ItemPrefab1(Clone)#2/Item(Clone)", and n = 5 gives
    /// "#3/Item(Clone)".
    /// </summary>
    const string Cover = "/Cover/Event_Image_Cover(Clone)";

    /// <summary>
    /// Unlike the ad tests' helper, this one takes everything from the last echo of the command to
    /// the end of the output.
    /// </summary>
    static string After(string output, string command) { return output.Substring(output.LastIndexOf("> " + command, StringComparison.Ordinal)); }

    [Fact]
    public void TheRunningEventShowsItsPicturesByStateAndTheyOpenByVideoOrAskForAPurchase()
    {
        HostRun host = new HostRun();
        host.Run("quit");
        string V = "UIManager/Main_PaintView_Dialog(Clone)";
        // Opens the grid and its details, tries to buy picture 5, then turns picture 3 with a
        // video, opens it, dismisses the guide, zooms in, picks the second brush and paints one
        // cell.
        string output = host.Run("screen", "click " + Festival, "screen", "click " + Dialog + "Details", "screen", "key escape",
            "click " + Cell(5), "click UIManager/Main_Holiday_Event_Lock_Dialog(Clone)/Purchase", "screen", "key escape",
            "click " + Cell(3), "click UIManager/Main_Holiday_Event_Turn_Dialog(Clone)/Watch", "screen", "click " + Cell(3),
            "click UIManager/Main_New_User_Guide(Clone)/OK", "tap " + V + "/Scroll 360 704",
            "click " + V + "/OpPanel/Brushes/Content/ItemBrushButtonPrefab(Clone)#2/Button", "tap " + V + "/Scroll 331.6 675.2", "screen");
        // The event ends at the start of the day after time_end 20271231, so the days left are
        // counted to 2028-01-01.
        Assert.Contains(Festival + "/Left text=\"" + (new DateTime(2028, 1, 1) - DateTime.Now.Date).Days + " days left\"", output);
        Assert.Contains(Home + "TagMenu/Content/2/Text text=\"Winter\"", output);

        string grid = After(output, "click " + Festival);
        Assert.Contains(Dialog + "Title text=\"Winter holiday pictures\"", grid);
        Assert.Contains(Dialog + "Banner sprite=winter_banner", grid);
        // IndexOf from position 1 finds the next echoed click, which keeps the check to the screen
        // right after the grid opened. Cells 0-2 have no cover, so they are open.
        for (int n = 0; n < 3; n++) Assert.DoesNotContain(Cell(n) + Cover + "/", grid.Substring(0, grid.IndexOf("> click", 1)));
        Assert.Contains(Cell(3) + Cover + "/WaitForOpen/Video", grid);
        // Cell 4 counts down from the 3600 s unlock_cd and may already have lost a few seconds.
        Assert.Matches(Regex.Escape(Cell(4) + Cover + "/Lock/Counting/Cooldown text=\"") + "(01:00:00|00:59:5\\d)\"", grid);
        Assert.Contains(Cell(5) + Cover + "/Lock/Normal", grid);

        Assert.Contains("Main_Holiday_Event_Desc_Dialog(Clone)/Desc text=\"A new winter picture unlocks every 1 hours.", output);
        Assert.Contains("Main_Holiday_Event_Desc_Dialog(Clone)/Enter/Text text=\"Unlock all pictures\"", output);
        Assert.Contains("dialogs: Main_Home_New_Dialog > Main_Holiday_Event_Dialog > Main_Prompt_Purchase", output);
        Assert.Contains("[admob] rewarded video", output);
        string turned = After(output, "click UIManager/Main_Holiday_Event_Turn_Dialog(Clone)/Watch");
        // Watching the video opens cell 3 at once, so its WaitForOpen cover is gone on the next
        // screen.
        Assert.DoesNotContain(Cell(3) + Cover + "/WaitForOpen", turned.Substring(0, turned.IndexOf("> click", 1))); // opened at once
        Assert.Contains("Item1013 clicked", output);
        // A colour that the paint view printed after the tap shows that the picture opened by
        // video can be painted.
        Assert.Matches("mesh colours: .*=f2d933ff", After(output, "screen")); // the turned picture paints

        // A new start reaches the grid through the event tab instead of the carousel.
        string again = host.Run("click " + Tab, "screen");
        Assert.Equal("Main_Home_New_Dialog > Main_Holiday_Event_Dialog", HostRun.LastStack(again));
        Assert.DoesNotContain(Cell(3) + Cover + "/", again); // turned: open after a restart
        Assert.DoesNotContain("Cooldown text=\"01:00:00\"", again); // the countdown goes on, not restarted
        Assert.Contains(Cell(4) + Cover + "/Lock/Counting", again);
        // reached only through the event, a painted picture is still in My works
        string mine = host.Run("key escape", "click UIManager/Main_Home_New_Dialog(Clone)/Bottom/Mine", "screen");
        // The painted event picture is listed in My works with its 16x16 preview.
        Assert.Contains("Pages/Mine/contentNode/List/Viewport/Content/ItemPrefab1(Clone)/Left/Mask/Icon texture=16x16", mine);
    }

    /// <summary>The saved event progress set to a countdown started that many seconds ago, 4 unlocked and 3 opened.</summary>
    static void StartedAgo(HostRun host, int seconds)
    {
        // InDataDir runs the block with the host's data directory in use, so ZUserData loads and
        // saves that player's file.
        PurchaseEngineTests.InDataDir(host.DataDir, () =>
        {
            ZUserData user = new ZUserData();
            Assert.True(user.LoadFromFile());
            MemoryStream ms = new MemoryStream();
            BinaryWriter bw = new BinaryWriter(ms);
            // The values are written in the order festivalEvent.Load reads them: the summary's
            // countdown start as local now minus seconds, 4 unlocked, 3 opened, and the three
            // opened ids.
            foreach (int i in new[] { 2, ZTimeUtils.GetLocalNowTime() - seconds, 4, 3, 1010, 1011, 1012 }) bw.Write(i);
            bw.Write(false);
            ms.Position = 0;
            user.festivalEvent.Load(5, new BinaryReader(ms));
            Assert.True(user.SaveToFile());
        });
    }

    [Fact]
    public void EveryUnlockCdOneMorePictureUnlocksAndTheNextCountsDownTheRest()
    {
        HostRun host = new HostRun();
        host.Run("quit");
        // 5400 s is 1.5 periods of 3600 s: one more picture unlocks (cell 4 waits for its video),
        // and cell 5 shows the remaining 1800 s as 00:30:00 or a few seconds less.
        StartedAgo(host, 5400); // one and a half periods
        string output = host.Run("click " + Festival, "screen");
        Assert.Contains(Cell(4) + Cover + "/WaitForOpen/Video", output);
        Assert.Matches(Regex.Escape(Cell(5) + Cover + "/Lock/Counting/Cooldown text=\"") + "00:(29:[0-5]\\d|30:00)\"", output);

        // 10800 s covers three periods, while only two locked pictures remain (cells 4 and 5), so
        // both unlock and no countdown is shown.
        StartedAgo(host, 3 * 3600); // more periods than pictures left: all unlocked, nothing counts
        output = host.Run("click " + Festival, "screen");
        Assert.Contains(Cell(5) + Cover + "/WaitForOpen/Video", output);
        Assert.DoesNotContain("/Lock", output.Substring(output.IndexOf("> screen")));
    }
}

// The date window J21 rests on: an event runs from time_start 00:00 until the day after time_end.
[Collection("engine")]
public class HolidayDateTests
{
    static string Row(int id, int image, DateTime start, DateTime end)
    {
        // Dates are written as yyyyMMdd numbers, the same form time_start and time_end use in the
        // table.
        return "{\"id\":" + id + ",\"time_start\":" + start.ToString("yyyyMMdd") + ",\"time_end\":" + end.ToString("yyyyMMdd") + ",\"is_image_event\":" + image + "}";
    }

    [Fact]
    public void OnlyAnEventWhoseDaysIncludeTodayRunsAndOnlyAnImageEventShowsPictures()
    {
        DateTime today = DateTime.Now.Date;
        try
        {
            // Three image events: one ended yesterday, one starts tomorrow, and one runs today
            // only. Only the last is current.
            ZTableManager.Instance.LoadOneTable("event", "[" + Row(1, 1, today.AddDays(-9), today.AddDays(-1)) + ","
                + Row(2, 1, today.AddDays(1), today.AddDays(9)) + "," + Row(3, 1, today, today) + "]");
            ZEventCollection events = new ZEventCollection();
            Assert.Equal(3, events.GetCurrentImageEvent().id);
            Assert.Equal(today, events.GetCurrentImageEvent().startTime);
            // The end time is the day after time_end, so a one-day event ends tomorrow at 00:00
            // and has EndDays 1.
            Assert.Equal(today.AddDays(1), events.GetCurrentImageEvent().endTime);
            Assert.Equal(1, events.GetCurrentImageEvent().EndDays());
            Assert.False(events.CheckNextDay());

            ZTableManager.Instance.LoadOneTable("event", "[" + Row(1, 1, today.AddDays(-9), today.AddDays(-1)) + "]");
            Assert.Null(new ZEventCollection().GetInDurationEvent());

            // A non-image event that began yesterday and ends at time_end today + 3 runs until
            // today + 4, so EndDays is 4, yet it is never the current image event.
            ZTableManager.Instance.LoadOneTable("event", "[" + Row(4, 0, today.AddDays(-1), today.AddDays(3)) + "]");
            events = new ZEventCollection();
            Assert.Equal(4, events.GetInDurationEvent().id);
            Assert.Equal(4, events.GetInDurationEvent().EndDays());
            Assert.Null(events.GetCurrentImageEvent());
        }
        finally { ZTableManager.Instance.LoadOneTable("event", File.ReadAllText("Resources/Tables/0/event.json")); }
    }
}
