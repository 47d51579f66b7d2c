/*
 * Runs the home dialog through the host: tabs, back key, the GDPR notice, and the picture list
 * shown two cells to a row with badges, its saved scroll position and its tag filter. It also
 * covers opening free, paid and video pictures, the find-similar reorder, My works with deleting,
 * and the feature carousel. The helpers turn the printed screen dumps into lists: Screens and Last
 * cut the output at each "> screen", Cells parses a list's cells into "id size badges" strings,
 * and Dots draws the carousel dots. In-process classes at the end check the reorder on every
 * shuffle seed and the tag menu built from the tables.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

// J5-J10: the home screen, its picture lists and its carousel, through the host as a user runs it.
public class HomeTests
{
    /// <summary>
    /// MC is the content of the main list; each ItemPrefab1(Clone) under it is one row of two
    /// cells, Left and Right.
    /// </summary>
    const string H = "UIManager/Main_Home_New_Dialog(Clone)";
    const string MC = H + "/Pages/Main/contentNode/List/Viewport/Content";
    const string Row = MC + "/ItemPrefab1(Clone)";
    const string Features = MC + "/Header/Features";
    const string Tag = MC + "/Header/TagMenu/Content/";

    /// <summary>An alpha build shows each cell's level id; its first start (with the welcome offer) is done.</summary>
    static HostRun Started()
    {
        HostRun host = new HostRun();
        // The alpha build environment makes every cell print its LevelId, which Cells relies on.
        host.Env["ZGAME_BUILD_ENV"] = "alpha";
        host.Run("quit");
        return host;
    }

    /// <summary>
    /// The text before the first "&gt; screen" comes from earlier commands, so it is dropped.
    /// </summary>
    static string[] Screens(string output) => output.Split("> screen\n").Skip(1).ToArray();

    static string Last(string output) => Screens(output).Last();

    /// <summary>The cells of a screen in order: level id, then the preview size and the badges shown.</summary>
    static List<string> Cells(string screen, string row = Row)
    {
        List<string> cells = new List<string>();
        foreach (string line in screen.Split('\n'))
        {
            // Group 3 holds everything after Left/Right and group 4 the part after its slash. A
            // line with no such part is the cell's own line.
            Match m = Regex.Match(line, "^" + Regex.Escape(row) + "(#\\d+)?/(Left|Right)(/(.*))?$");
            if (!m.Success) continue;
            string part = m.Groups[4].Value;
            // A cell's own line starts a new entry. LevelId is put at the front, the icon's
            // texture size after it ("Mask/Icon texture=" is 18 characters), and any other child
            // name as a badge, except Mask*, OrderId and Star. For example, the lines Left,
            // Left/Mask/Icon texture=16x16, Left/LevelId text="1001" and Left/New give "1001 16x16
            // New".
            if (!m.Groups[3].Success) cells.Add("");
            else if (part.StartsWith("LevelId text=")) cells[^1] = part.Split('"')[1] + cells[^1];
            else if (part.StartsWith("Mask/Icon texture=")) cells[^1] += " " + part.Substring(18);
            else if (!part.StartsWith("Mask") && !part.StartsWith("OrderId") && part != "Star") cells[^1] += " " + part;
        }
        return cells;
    }

    static string[] Ids(string screen, string row = Row) => Cells(screen, row).Select(c => c.Split(' ')[0]).ToArray();

    /// <summary>The carousel dots: * for the page shown, - for the others.</summary>
    static string Dots(string screen)
    {
        StringBuilder dots = new StringBuilder();
        bool yes = false;
        foreach (string line in screen.Split('\n').Where(l => l.StartsWith(Features + "/Dots/")))
        {
            // A "/yes" line appends "*". A "/no" line appends "-" unless it comes straight after a
            // "/yes". For example, yes, no, no, no gives "*--".
            if (line.EndsWith("/yes")) { dots.Append('*'); yes = true; }
            else if (line.EndsWith("/no")) { if (!yes) dots.Append('-'); yes = false; }
        }
        return dots.ToString();
    }

    [Fact]
    public void TabsSwitchPagesAndBackReturnsToTheLibraryThenAsksToQuit()
    {
        // The screens are: the Mine page, home after one back key, and the quit dialog after a
        // second back key.
        string[] s = Screens(Started().Run("click " + H + "/Bottom/Mine", "screen", "key escape", "screen", "key escape", "screen"));
        Assert.Contains(H + "/Pages/Mine/contentNode/Empty/Text text=\"No works yet. Pick a picture and start painting!\"", s[0]);
        Assert.DoesNotContain(H + "/Pages/Main/contentNode\n", s[0]);
        Assert.DoesNotContain(H + "/Bottom/All/yes", s[0]);
        Assert.Contains(H + "/Bottom/Mine/yes", s[0]);
        Assert.Contains(H + "/Pages/Main/contentNode\n", s[1]);
        Assert.DoesNotContain(H + "/Pages/Mine/contentNode\n", s[1]);
        Assert.Contains(H + "/Bottom/All/yes", s[1]);
        Assert.DoesNotContain(H + "/Bottom/Mine/yes", s[1]);
        Assert.StartsWith("dialogs: Main_Home_New_Dialog > Main_AndroidQuit_Dialog\n", s[2]);
    }

    [Fact]
    public void GdprNoticeShowsOnlyForAnEuCountry()
    {
        // The notice depends only on the device country: "de" gets it and "US" does not.
        foreach ((string country, bool shown) in new[] { ("de", true), ("US", false) })
        {
            HostRun host = new HostRun();
            host.Env["UNITY_PLATFORM"] = "Android";
            host.Env["STANDIN_DEVICE_COUNTRY"] = country;
            string output = host.Run("quit");
            Assert.Contains("GDPR >> GetCountryCode:" + country, output);
            Assert.Equal(shown, output.Contains("device: privacy notice Important news https://res.example/privacy/policy.html"));
        }
    }

    [Fact]
    public void ListShowsPicturesTwoARowWithBadgesKeepsItsPlaceAndATagFiltersIt()
    {
        HostRun host = Started();
        // The only screen is the first one, taken before the drag. The drag sets the scroll
        // position that the next run restores.
        string output = host.Run("screen", "drag " + H + "/Pages/Main/contentNode/List 360 300 360 1000", "click " + H + "/Bottom/Mine");
        List<string> cells = Cells(Last(output));
        // Two cells to a row, read row by row: 1001 and 1003 fill the first row.
        Assert.Equal(new[] { "1001", "1003", "1004", "1007", "1002", "1005", "1008", "1006" }, cells.Select(c => c.Split(' ')[0]));
        Assert.Equal("1001 16x16 Similar New", cells[0]); // is_new 1 in the image table
        Assert.Equal("1003 14x14 Similar Purchase Video", cells[1]);
        Assert.Equal("1002 14x14 Similar Purchase", cells[4]);
        Assert.Contains(Tag + "1/Image sprite=tag_animals", output);

        // the scroll position is kept for the next start; scrolled past the carousel the tags stick at the top
        string restored = Last(host.Run("screen"));
        Assert.Contains("1009", Ids(restored)); // the last picture: the event's pictures (1010-1015) are not listed
        Assert.DoesNotContain(Ids(restored), id => id.StartsWith("101"));
        Assert.DoesNotContain("1001", Ids(restored));
        string topTag = H + "/Pages/Main/contentNode/TopTagMenu/Content/3/Text text=\"Food\"";
        Assert.Contains(topTag, restored);
        Assert.DoesNotContain(topTag, output);

        host.Run("click " + Tag + "3/Button");
        string food = Last(host.Run("screen"));
        // The food tag keeps only 1007-1009.
        Assert.Equal(new[] { "1007", "1008", "1009" }, Ids(food));
        Assert.Contains(Tag + "3/choose/chooseText text=\"Food\"", food);
        Assert.DoesNotContain(Tag + "0/choose", food);
    }

    [Fact]
    public void FreeOpensThePaintViewPaidAsksToBuyAndVideoOffersTheVideo()
    {
        HostRun host = Started();
        string free = host.Run("click " + Row + "/Left", "screen");
        Assert.Contains("Item1001 clicked", free);
        Assert.StartsWith("Main_Home_New_Dialog > Main_PaintView_Dialog", HostRun.LastStack(free));

        // Opens the video dialog for 1003, backs out, then filters by the food tag, where the
        // first row's right cell is 1008, a paid picture.
        string[] s = Screens(host.Run("click " + Row + "/Right/Video", "screen", "key escape", "click " + Tag + "3/Button", "click " + Row + "/Right", "screen"));
        Assert.StartsWith("dialogs: Main_Home_New_Dialog > Main_Video_Dialog\n", s[0]);
        Assert.Contains("UIManager/Main_Video_Dialog(Clone)/Preview texture=14x14", s[0]);
        Assert.Contains("UIManager/Main_Video_Dialog(Clone)/Desc text=\"Watch a short video to unlock this picture.\"", s[0]);
        Assert.StartsWith("dialogs: Main_Home_New_Dialog > Main_Prompt_Purchase\n", s[1]);
        Assert.Equal(new[] { "1007", "1008", "1009" }, Ids(s[1]));
        // The click is logged for 1008, and the purchase prompt is pushed right after it.
        Assert.Contains("Item1008 clicked  1\nPush: Main_Prompt_Purchase", host.Run("click " + Row + "/Right"));
    }

    [Fact]
    public void FindSimilarMovesTheSameGroupRightAfterTheClickedPicture()
    {
        string[] ids = Ids(Last(Started().Run("click " + Row + "/Left/Similar", "screen")));
        Assert.Equal("1001", ids[0]);
        // The two same-group pictures come straight after 1001 in an order that may vary, so both
        // the group and the rest are compared sorted.
        Assert.Equal(new[] { "1002", "1003" }, ids.Skip(1).Take(2).OrderBy(i => i));
        Assert.Equal(new[] { "1004", "1005", "1006", "1007", "1008" }, ids.Skip(3).OrderBy(i => i));
    }

    const string Canvas = "UIManager/Main_PaintView_Dialog(Clone)/Scroll/Viewport/Content";
    const string MineRow = H + "/Pages/Mine/contentNode/List/Viewport/Content/ItemPrefab1(Clone)";
    const string Message = "UIManager/Common_Message_Dialog(Clone)";

    /// <summary>Opens a picture, taps the middle (which zooms in) and looks where the cells of the chosen number,
    /// the highlighted grey ones, are; then opens it again and paints one of them.</summary>
    static void Paint(HostRun host, string cell)
    {
        string screen = Last(host.Run("click " + cell, "click UIManager/Main_New_User_Guide(Clone)/OK", "tap " + Canvas + " 360 704", "screen"));
        // The mesh header gives the cell size in px, then the x and y of the grid origin: g[0],
        // g[1] and g[2].
        float[] g = Regex.Match(screen, "mesh: \\d+x\\d+ cells of ([\\d.]+) px from ([-\\d.]+),([-\\d.]+)").Groups.Values.Skip(1)
            .Select(v => float.Parse(v.Value, CultureInfo.InvariantCulture)).ToArray();
        // Each "mesh <letters>" line is one row of the grid, one letter per cell.
        string[] rows = screen.Split('\n').Where(l => Regex.IsMatch(l, "^mesh [a-z]+$")).Select(l => l.Substring(5)).ToArray();
        // The highlighted colour is picked as three equal channel bytes followed by 80. Its letter
        // marks the cells of the chosen number.
        char mark = Regex.Match(screen, "mesh colours: .*?(\\w)=(\\w\\w)\\2\\2(80)").Groups[1].Value[0];
        int row = Array.FindIndex(rows, r => r.Contains(mark)), col = rows[row].IndexOf(mark);
        // Cell centre: x = origin + size × (col + 0.5). Rows print top first while y counts
        // upward, so the row is flipped: with 16 rows, row 0 is 15.5 cells above the origin.
        string at = string.Format(CultureInfo.InvariantCulture, "{0} {1}", g[1] + g[0] * (col + 0.5f), g[2] + g[0] * (rows.Length - row - 0.5f));
        // The tap has to hit the same zoom as the one measured, so the picture is reopened and
        // zoomed again before painting.
        host.Run("click " + cell, "tap " + Canvas + " 360 704", "tap " + Canvas + " " + at, "wait 2");
    }

    [Fact]
    public void MyWorksListsPaintedPicturesNewestFirstAndDeleteAsksThenRemovesTheSave()
    {
        HostRun host = Started();
        Paint(host, Row + "/Left");
        Paint(host, Row + "#2/Left");
        string tags = H + "/Pages/Mine/contentNode/Tags/";
        // On the Mine page the run selects tag -2 then tag 0, asks to delete and answers No, then
        // deletes again and answers Yes, taking a screen after each step.
        string[] s = Screens(host.Run("click " + H + "/Bottom/Mine", "click " + tags + "-2", "screen", "click " + tags + "0", "screen", "click " + MineRow + "/Left/Delete", "screen",
            "click " + Message + "/Two/Left", "screen", "click " + MineRow + "/Left/Delete", "click " + Message + "/Two/Right", "screen"));
        Assert.Empty(Cells(s[0], MineRow)); // none is finished
        Assert.Contains(tags + "-2/choose", s[0]);
        // Newest first: 1004 was painted after 1001.
        Assert.Equal(new[] { "1004 16x16 Delete", "1001 16x16 New Delete" }, Cells(s[1], MineRow));
        Assert.StartsWith("dialogs: Main_Home_New_Dialog > Common_Message_Dialog\n", s[2]);
        Assert.Contains(Message + "/Message text=\"Delete this picture? Your progress will be lost.\"", s[2]);
        Assert.Contains(Message + "/Two/Left/Text text=\"No\"", s[2]);
        Assert.Contains(Message + "/Two/Right/Text text=\"Yes\"", s[2]);
        Assert.Equal(new[] { "1004", "1001" }, Ids(s[3], MineRow));
        Assert.Equal(new[] { "1001" }, Ids(s[4], MineRow));
        // Yes removes the picture's save file from the data directory, and a new start no longer
        // lists it.
        Assert.False(File.Exists(Path.Combine(host.DataDir, "1004.bytes")));
        Assert.True(File.Exists(Path.Combine(host.DataDir, "1001.bytes")));
        Assert.Equal(new[] { "1001" }, Ids(Last(host.Run("click " + H + "/Bottom/Mine", "screen")), MineRow));
    }

    [Fact]
    public void CarouselShowsTheFeaturesAdvancesByItselfMovesOnADragAndDropsTheFestivalAfterTheEvent()
    {
        HostRun host = Started();
        // The carousel is dragged one page left, then after "wait 5" it advances by itself to the
        // third page.
        string[] s = Screens(host.Run("screen", "drag " + Features + " 600 1100 300 1100", "screen", "wait 5", "screen"));
        Assert.Contains(Features + "/Content/Festival(Clone)/Desc text=\"Winter holiday pictures\"", s[0]);
        Assert.Matches(Features.Replace("(", "\\(").Replace(")", "\\)") + "/Content/Festival\\(Clone\\)/Left text=\"\\d+ days left\"", s[0]);
        Assert.Equal("*--", Dots(s[0]));
        Assert.Equal("-*-", Dots(s[1]));
        Assert.Contains(Features + "/Content/Video(Clone)/Icon texture=", s[1]);
        Assert.Equal("--*", Dots(s[2]));
        Assert.Contains(Features + "/Content/Import(Clone)/Text text=\"Turn your photos into pixel art\"", s[2]);

        // a server event table whose event is over: no festival page and no event tab from the next start
        string events = File.ReadAllText("Resources/Tables/0/event.json").Replace("20271231", "20261130");
        string content = Path.Combine(host.DataDir, "server.json");
        File.WriteAllText(content, "{\"dynVersion\":2,\"config\":{\"event\":" + events + "}}");
        host.Env["STANDIN_LOGIN_CONTENT"] = content;
        // Saving the server tables takes effect only on the next start, so this run just quits.
        host.Run("quit");
        string after = Last(host.Run("screen"));
        Assert.DoesNotContain("Festival(Clone)", after);
        Assert.DoesNotContain("text=\"Winter\"", after);
        // Without the festival page only two carousel pages are left.
        Assert.Equal("*-", Dots(after));
    }
}

// The reorder J8 rests on, for every order its shuffle may pick.
[Collection("engine")]
public class FindSimilarTests
{
    static ZImageLevelList List(params int[] groups)
    {
        ZTableImage table = new ZTableImage();
        // Each group number becomes one image, with id 1001 + its index and order equal to its
        // index.
        table.LoadTable("[" + string.Join(",", groups.Select((g, i) => "{\"id\":" + (1001 + i) + ",\"order\":" + i + ",\"group\":" + g + "}")) + "]");
        return new ZImageLevelList(table.entries.Select(e => new ZImageLevelEntry(e, false)).ToList());
    }

    [Fact]
    public void SameGroupPicturesFollowTheTappedOneUpToTheCountAndNoneAfterItMovesNothing()
    {
        // The reorder shuffles with Unity's Random, so every seed from 0 to 19 is tried.
        for (int seed = 0; seed < 20; seed++)
        {
            UnityEngine.Random.InitState(seed);
            // Tapped index 0 is group 1, and groups at indexes 1, 4 and 6 are also group 1, so all
            // 3 move up. The rest are 1003, 1006 (group 2) and 1004, 1008 (group 3).
            ZImageLevelList list = List(1, 1, 2, 3, 1, 2, 1, 3);
            Assert.Equal(3, list.ReorderSimilarImages(0, 8));
            Assert.Equal(new[] { 1, 1, 1, 1 }, list.ImageListEntries.Take(4).Select(e => e.Group));
            Assert.Equal(new[] { 1003, 1004, 1006, 1008 }, list.ImageListEntries.Skip(4).Select(e => e.imageId).OrderBy(i => i));

            list = List(1, 2, 1, 3, 1, 1);
            // Three other group-1 pictures exist, but a count of 2 moves only two.
            Assert.Equal(2, list.ReorderSimilarImages(0, 2));
            Assert.Equal(new[] { 1, 1, 1 }, list.ImageListEntries.Take(3).Select(e => e.Group));
            // Index 5 is the last entry, so no picture follows it and nothing moves.
            Assert.Equal(0, list.ReorderSimilarImages(5, 8));
        }
    }
}

// The tag menu and the art the tables name, in this process.
[Collection("engine")]
public class TagMenuTests
{
    [Fact]
    public void EveryIconAndBannerTheTablesNameLoads()
    {
        ZTableManager.Instance.LoadTables("Tables/0/");
        // Group icons and each event's banner and icon must all resolve to sprites under
        // Resources.
        foreach (string path in ZTableManager.Instance.GetGroup().entries.Select(g => g.Icon)
                     .Concat(ZTableManager.Instance.GetEvent().entries.SelectMany(e => new[] { e.ImageBanner, e.ImageIcon })))
            Assert.True(UnityEngine.Resources.Load(path, typeof(UnityEngine.Sprite)) != null, path);
    }

    [Fact]
    public void AHiddenTopMenuRebuildsItsItemsWhenTheEventEnds()
    {
        ZTableManager.Instance.LoadTables("Tables/0/");
        UnityEngine.GameObject home = UnityEngine.Resources.Load<UnityEngine.GameObject>("Dialogs/Main_Home_New_Dialog");
        UnityEngine.GameObject top = UnityEngine.Object.Instantiate(home.transform.Find("Pages/Main/contentNode/TopTagMenu").gameObject);
        // The Init calls below run while the object is inactive.
        top.SetActive(false); // scrolled to the top: ZMainListViewPageMain hides it
        SelectTagMenuDialog menu = top.GetComponent<SelectTagMenuDialog>();
        List<MenuStateData> groups = ZTableManager.Instance.GetGroup().entries.Select(g => new MenuStateData(false, g.Id)).ToList();
        menu.Init(true, groups);
        Assert.Equal(4, menu.content.childCount);
        Assert.NotNull(menu.content.GetChild(3).GetComponentInChildren<SuperScrollView.ClickEventListener>(true));
        // an event starts: its tab comes first, and the menu places the chosen "all" tab as the second, not the first
        menu.Init(true, groups.Prepend(new MenuStateData(true, ZTableManager.Instance.GetEvent().entries[0].Id)).ToList());
        // The second Init is checked by the content's x position of -240.
        Assert.Equal(-240, menu.content.localPosition.x);
        UnityEngine.Object.Destroy(top);
    }
}
