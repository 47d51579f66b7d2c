/*
 * Runs the built host through HostRun with typed command lines and reads back what it prints. Each
 * `screen` prints a dialog stack after "dialogs: " and the grid after "mesh: ", and Mesh turns
 * that grid into a colour per cell. Tap and Cell turn cell coordinates into screen points for the
 * two zoom levels used. Started spends one run so later runs begin at the home list. Runs on the
 * same HostRun share its data folder, so saved progress, booster counts and seen guides carry
 * over. LevelFileTests and PaintRuleTests call the engine in this process instead, and share the
 * engine collection so xUnit never runs them at the same time.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using Xunit;

// J11-J17: the painting screen, opened from the home list on picture 1001 (16x16; colours by cell count:
// brush 2 = 88 cells shown as "1", brush 3 = 32 as "2", brush 1 = 18 as "3"), as a user taps it.
public class PaintTests
{
    const string Item = "click UIManager/Main_Home_New_Dialog(Clone)/Pages/Main/contentNode/List/Viewport/Content/ItemPrefab1(Clone)/Left";
    const string View = "UIManager/Main_PaintView_Dialog(Clone)";
    const string Scroll = View + "/Scroll";
    /// <summary>
    /// Without a #n suffix the path names the first brush button; #2 and #3 name the next ones.
    /// </summary>
    const string Brush = View + "/OpPanel/Brushes/Content/ItemBrushButtonPrefab(Clone)";
    const string Bucket = View + "/OpPanel/Boosters/Booster(Clone)";
    const string GuideOk = "click UIManager/Main_New_User_Guide(Clone)/OK";
    /// <summary>
    /// At zoom 1 the grid is 16 cells of 45 px from (0,344), 720 px square, so (360,704) is its
    /// middle; 16 × 0.08 = 1.28 and 45 × 1.28 = 57.6.
    /// </summary>
    const string Zoom = "tap " + Scroll + " 360 704"; // a tap when zoomed out zooms to 1.28 around the middle
    /// <summary>
    /// The paints of the buttons shown as 1, 2 and 3, which the tests find on 88, 32 and 18 cells.
    /// </summary>
    const string Green = "4ccc4cff", Blue = "3399e6ff", Yellow = "f2d933ff";
    /// <summary>
    /// The 18 cells of the colour shown as 3; tapping all of them finishes that colour.
    /// </summary>
    static readonly (int, int)[] Ones = { (0, 0), (0, 7), (0, 14), (1, 6), (1, 13), (2, 12), (6, 1), (6, 15), (7, 0),
                                          (7, 14), (12, 2), (13, 1), (13, 15), (14, 0), (14, 7), (14, 14), (15, 6), (15, 13) };

    /// <summary>A tap on a cell (or at a fraction of it) once the view is zoomed to 1.28 (57.6 px cells) or pinched to 1.06 (47.7 px).</summary>
    static string Tap(double x, double y, bool pinched = false)
    {
        // The offsets keep the grid's middle at (360,704): -100.8 = 360 − 8 × 57.6 and 243.2 = 704
        // − 8 × 57.6, and likewise -21.6 and 322.4 with 47.7 px cells.
        double cell = pinched ? 47.7 : 57.6, ox = pinched ? -21.6 : -100.8, oy = pinched ? 322.4 : 243.2;
        // Invariant culture keeps a dot as the decimal mark, and 0.# keeps at most one place;
        // Tap(2.8, 4.5, true) sends x = -21.6 + 2.8 × 47.7 ≈ 112.
        return string.Format(CultureInfo.InvariantCulture, "tap {0} {1:0.#} {2:0.#}", Scroll, ox + x * cell, oy + y * cell);
    }

    /// <summary>
    /// Half a cell is added so the tap lands in the cell's centre, not on its corner; Cell(4, 4)
    /// zoomed gives 158.4, 502.4.
    /// </summary>
    static string Cell(int x, int y, bool pinched = false) { return Tap(x + 0.5, y + 0.5, pinched); }

    /// <summary>The mesh of the n-th `screen` (from 0; -1 = last): the colour of each cell, [x, y].</summary>
    static string[,] Mesh(string output, int n = -1)
    {
        // Skip(1) drops the text before the first "mesh: ", so n = 0 is the first screen and
        // negative n counts from the end.
        string[] screens = output.Split("mesh: ").Skip(1).ToArray();
        string[] lines = screens[n < 0 ? screens.Length + n : n].Split('\n');
        // Only the width before 'x' is read, and the grid is taken as square, w × w.
        int w = int.Parse(lines[0].Split('x')[0]);
        // Each legend token is split as its first character, the symbol used in the rows, and the
        // text from index 2, its colour; the character at index 1 is skipped.
        Dictionary<char, string> legend = lines.First(l => l.StartsWith("mesh colours: ")).Substring(14).Split(' ').ToDictionary(p => p[0], p => p.Substring(2));
        // Each row line has a five-character prefix before its symbols, one per column.
        string[] rows = lines.Skip(1).Take(w).Select(l => l.Substring(5)).ToArray();
        string[,] cells = new string[w, w];
        for (int x = 0; x < w; x++)
            for (int y = 0; y < w; y++) cells[x, y] = legend[rows[w - 1 - y][x]];
        return cells;
    }

    static int Count(string[,] mesh, string colour) { return mesh.Cast<string>().Count(c => c == colour); }

    static HostRun Started()
    {
        HostRun host = new HostRun();
        host.Run("quit"); // the first start shows the one-time welcome offer
        return host;
    }

    [Fact]
    public void OpenBuildsOneQuadPerCellAndPaletteButtonsInOrderOfCellCount()
    {
        // Screens: 0 is before zooming, 1 is zoomed in with the first button selected, 2 comes
        // after button #2 and 3 after button #3. The Mesh indices 1 to 3 below rely on this order.
        string output = Started().Run(Item, GuideOk, "screen", Zoom, "screen", "click " + Brush + "#2/Button", "screen", "click " + Brush + "#3/Button", "screen");
        Assert.Contains("Item1001 clicked", output);
        Assert.Contains("mesh: 16x16 cells of 45 px from 0,344", output);
        Assert.Contains("mesh: 16x16 cells of 57.6 px from -100.8,243.2", output);
        Assert.Contains(Brush + "/Button/Text text=\"1\"", output);
        Assert.Contains(Brush + "#3/Button/Text text=\"3\"", output);
        // zoomed in, the cells of the selected colour stand out: button 1 has the most cells, 3 the fewest
        const string marked = "b2b2b280";
        // Each button highlights exactly its own cells: 88, 32 and 18 marked cells match the cell
        // counts of colours 1, 2 and 3.
        Assert.Equal(new[] { 88, 32, 18 }, new[] { 1, 2, 3 }.Select(i => Count(Mesh(output, i), marked)));
    }

    [Fact]
    public void BrushButtonMarksItselfAndTheEraserClearsPaintedCells()
    {
        string output = Started().Run(Item, GuideOk, Zoom, Cell(4, 4), Cell(5, 4), "click " + Brush + "#2/Button", "screen",
            "click " + View + "/OpPanel/Erase", Cell(4, 4), "screen");
        // Takes only the output before the eraser click, while button #2 was the last one chosen.
        string chosen = output.Substring(0, output.IndexOf("> click " + View + "/OpPanel/Erase"));
        // A Selected line that ends right after the path, without "[image off]", is the visible
        // mark; the first button's mark is off.
        Assert.Contains(Brush + "#2/Selected\n", chosen);
        Assert.Contains(Brush + "/Selected [image off]", chosen);
        // Screen 0 comes before button #2 is chosen, so (4,4) holds the first colour's paint.
        Assert.Equal(Green, Mesh(output, 0)[4, 4]);
        string[,] erased = Mesh(output);
        Assert.NotEqual(Green, erased[4, 4]);
        // The eraser clears only the tapped cell, so its neighbour keeps its paint.
        Assert.Equal(Green, erased[5, 4]);
        // Choosing the eraser has also turned off button #2's mark.
        Assert.Contains(Brush + "#2/Selected [image off]", output.Substring(output.LastIndexOf("dialogs: ")));
    }

    [Fact]
    public void TapPaintsTheCellOfTheCurrentColourAndFinishesColours()
    {
        // Pinching to 1.06 gives 47.7 px cells, so every tap here uses the pinched offsets; (8,8)
        // belongs to colour 2, not the selected colour 1.
        List<string> cmds = new List<string> { Item, GuideOk, "pinch 360 704 1.06", Cell(4, 4, true), Tap(2.8, 4.5, true), Cell(8, 8, true), "screen",
            "click " + Brush + "#3/Button" };
        cmds.AddRange(Ones.Select(c => Cell(c.Item1, c.Item2, true)));
        cmds.Add("screen");
        string output = Started().Run(cmds.ToArray());
        string[,] mesh = Mesh(output, 0);
        Assert.Equal(Green, mesh[4, 4]);
        Assert.Equal(Green, mesh[3, 4]); // the tap fell in white cell (2,4), 0.2 cell from (3,4)
        // Only the first six hex digits are compared, showing that (2,4) stays white.
        Assert.Equal("ffffff", mesh[2, 4].Substring(0, 6));
        Assert.StartsWith("4ccc4c", mesh[8, 8]); // a cell of another colour shows the wrong paint, faded
        Assert.NotEqual(Green, mesh[8, 8]);
        // All 18 cells in Ones took colour 3's paint, which finishes that colour and marks only
        // button #3 as finished.
        Assert.Equal(18, Count(Mesh(output), Yellow));
        string last = output.Substring(output.LastIndexOf("dialogs: "));
        Assert.Contains(Brush + "#3/Finished", last);
        Assert.DoesNotContain(Brush + "/Finished", last);
        Assert.DoesNotContain(Brush + "#2/Finished", last);
    }

    [Fact]
    public void ZoomByTapAndPinchHoldPaintsUnderTheMagnifierAndDragsOn()
    {
        // The hold at 158.4, 502.4 is cell (4,4) at zoom 1.28. The drag covers cells 3 to 9 of row
        // 11: (100.8 + 100.8) / 57.6 = 3.5, (446.4 + 100.8) / 57.6 = 9.5, and (905.6 − 243.2) /
        // 57.6 = 11.5.
        string output = Started().Run(Item, GuideOk, "pinch 360 704 1.5", "screen", "pinch 360 704 0.5", "screen", Zoom, "screen",
            "hold " + Scroll + " 158.4 502.4 1", string.Format("drag {0} 100.8 905.6 446.4 905.6 1", Scroll), "screen");
        // 45 × 1.5 = 67.5, so the first pinch scales by its full factor.
        Assert.Contains("mesh: 16x16 cells of 67.5 px", output);
        // Pinching by 0.5 from 67.5 px does not reach 33.75 px; the grid goes back to 45 px at its
        // starting place.
        Assert.Contains("mesh: 16x16 cells of 45 px from 0,344", output.Substring(output.IndexOf("> pinch 360 704 0.5")));
        string[,] mesh = Mesh(output);
        Assert.Equal(Green, mesh[4, 4]);
        for (int x = 3; x <= 9; x++) Assert.Equal(Green, mesh[x, 11]);
        // One held cell plus seven dragged cells give eight painted cells and no others.
        Assert.Equal(8, Count(mesh, Green));
    }

    [Fact]
    public void ProgressIsSavedAndRestoredAndBackReturnsHome()
    {
        HostRun host = Started();
        // Escape after the wait closes the painting and returns to the home list.
        Assert.Contains("dialogs: Main_Home_New_Dialog\n", host.Run(Item, GuideOk, Zoom, Cell(4, 4), "wait 1.5", "key escape", "screen"));
        // A second run on the same data folder reopens the picture, and only the one painted cell
        // comes back.
        string[,] reopened = Mesh(host.Run(Item, "screen"));
        Assert.Equal(Green, reopened[4, 4]);
        Assert.Equal(1, Count(reopened, Green));
        using FileStream fs = File.OpenRead(Path.Combine(host.DataDir, "1001.bytes"));
        // The save file starts with a four-byte Int32 version, read with BitConverter, before the
        // BinaryFormatter payload; Deserialize then reads on from that position.
        byte[] version = new byte[4];
        fs.ReadExactly(version);
        Assert.Equal(100, BitConverter.ToInt32(version));
#pragma warning disable SYSLIB0011
        PixelSave save = (PixelSave)new BinaryFormatter().Deserialize(fs);
#pragma warning restore SYSLIB0011
        // The cell index is 4 × 16 + 4 = 68; history holds the single paint, and image holds brush
        // 2 at that index.
        Assert.Equal(new[] { 4 * 16 + 4 }, save.history);
        Assert.Equal((short)2, save.image[4 * 16 + 4]);
    }

    [Fact]
    public void OkReplaysThePaintingIntoTheFinishDialogAndGuidesShowOnce()
    {
        HostRun host = Started();
        List<string> cmds = new List<string> { Item, "screen", GuideOk, "click " + View + "/OK", "screen", Zoom };
        // Range(3, 5) yields x = 3 to 7, five cells of row 4; the sixth paint, at (8,4), is
        // followed by the second guide.
        cmds.AddRange(Enumerable.Range(3, 5).Select(x => Cell(x, 4)));
        cmds.Add("screen");
        cmds.AddRange(new[] { Cell(8, 4), "screen", GuideOk, "pinch 360 704 0.5", "click " + View + "/OK", "screen", "key escape", "screen" });
        string output = host.Run(cmds.ToArray());
        // Splitting on "dialogs: " gives one entry per screen, each starting with its stack line.
        string[] screens = output.Split("dialogs: ").Skip(1).ToArray();
        Assert.StartsWith("Main_Home_New_Dialog > Main_PaintView_Dialog > Main_New_User_Guide\n", screens[0]);
        Assert.Contains("Tap a number below", screens[0]);
        Assert.StartsWith("Main_Home_New_Dialog > Main_PaintView_Dialog\n", screens[1]); // OK with nothing painted
        Assert.StartsWith("Main_Home_New_Dialog > Main_PaintView_Dialog\n", screens[2]); // five taps
        Assert.StartsWith("Main_Home_New_Dialog > Main_PaintView_Dialog > Main_New_User_Guide\n", screens[3]);
        Assert.Contains("Pinch with two fingers", screens[3]);
        Assert.StartsWith("Main_Home_New_Dialog > Main_PaintView_Dialog > Main_PaintFinish_Dialog\n", screens[4]);
        Assert.Contains("history play finished", output);
        string[,] replayed = Mesh(output, 4);
        Assert.Equal(6, Count(replayed, Green)); // painted cells in their colours, the rest grey
        Assert.Equal("c8c8c8ff", replayed[9, 4]);
        Assert.StartsWith("Main_Home_New_Dialog > Main_PaintView_Dialog\n", screens[5]); // unfinished: back to painting

        // A new run on the same data folder does not push the guide again, so the fact that it was
        // seen is stored.
        Assert.DoesNotContain("Push: Main_New_User_Guide", host.Run(Item, "screen"));
    }

    [Fact]
    public void BoostersPaintTheirCellsAndAVideoGivesOneMore()
    {
        HostRun host = Started();
        // The bucket starts at 3 and is used on (8,8) and (4,4); #2 is used on (7,1) and the
        // bucket on (7,14). At 0 the bucket opens the subscription dialog, whose Close leads to
        // the video offer.
        string output = host.Run(Item, GuideOk, Zoom, "screen", "click " + Bucket, "screen", GuideOk, Cell(8, 8), Cell(4, 4), "screen",
            "click " + Bucket + "#2", GuideOk, Cell(7, 1), "click " + Bucket, Cell(7, 14), "screen", "click " + Bucket, "screen",
            "click UIManager/Main_Booster_Subscription_Dialog(Clone)/Close", "screen",
            "click UIManager/Main_Booster_RewardVideo_Dialog(Clone)/Watch", "screen");
        string[] screens = output.Split("dialogs: ").Skip(1).ToArray();
        Assert.Contains(Bucket + "/Count/Text text=\"3\"", screens[0]);
        Assert.Contains(Bucket + "#2/Count/Text text=\"3\"", screens[0]);
        Assert.Contains("Bucket: tap a cell to fill the whole area of its colour.", screens[1]);
        Assert.Contains(Bucket + "/Count/Text text=\"1\"", screens[2]);
        // The two bucket taps filled whole colour areas: 32 cells of colour 2 from (8,8) and 88
        // cells of colour 1 from (4,4), finishing both colours.
        string[,] filled = Mesh(output, 2);
        Assert.Equal(32, Count(filled, Blue));
        Assert.Equal(88, Count(filled, Green));
        Assert.Contains(Brush + "/Finished", screens[2]);
        Assert.Contains(Brush + "#2/Finished", screens[2]);
        Assert.Contains(Bucket + "#2/Count/Text text=\"2\"", screens[3]);
        Assert.Equal(3, Count(Mesh(output, 3), Yellow)); // the bomb painted (6,1) and (7,0) around (7,1), the bucket (7,14)
        Assert.Contains(Bucket + "/Count/Text text=\"0\"", screens[3]);
        Assert.StartsWith("Main_Home_New_Dialog > Main_PaintView_Dialog > Main_Booster_Subscription_Dialog\n", screens[4]);
        Assert.StartsWith("Main_Home_New_Dialog > Main_PaintView_Dialog > Main_Booster_RewardVideo_Dialog\n", screens[5]);
        Assert.Contains("Remain text=\"Videos left today: 2\"", screens[5]);
        Assert.Contains(Bucket + "/Count/Text text=\"1\"", screens[6]);

        // The charge earned by the video is still there in a new run.
        Assert.Contains(Bucket + "/Count/Text text=\"1\"", host.Run(Item, "screen"));
    }

    [Fact]
    public void BoosterVideosStopAtTheDailyNumber()
    {
        const string close = "click UIManager/Main_Booster_Subscription_Dialog(Clone)/Close", watch = "click UIManager/Main_Booster_RewardVideo_Dialog(Clone)/Watch";
        // Three bucket taps use up its 3 charges. Each later charge comes from a watched video and
        // is spent at once on a colour 3 cell, first (6,15) and then (7,0).
        string output = Started().Run(Item, GuideOk, Zoom, "click " + Bucket, GuideOk, Cell(8, 8), Cell(4, 4), Cell(7, 14),
            "click " + Bucket, close, watch, Cell(6, 15), "click " + Bucket, close, "screen", watch, Cell(7, 0), "click " + Bucket, close, "screen");
        string[] screens = output.Split("dialogs: ").Skip(1).ToArray();
        Assert.Contains("Remain text=\"Videos left today: 1\"", screens[0]);
        Assert.StartsWith("Main_Home_New_Dialog > Main_PaintView_Dialog\n", screens[1]); // video_ads_exchange_num 2 used up
        Assert.Contains(Bucket + "/Count/Text text=\"0\"", screens[1]);
        Assert.DoesNotContain(Bucket + "/Video", screens[1]);
    }

    [Fact]
    public void EraserTapAboveTheTopRightCellFindsNoCell()
    {
        // At 1.06 the grid spans y 322.4 to 1085.6, and (1100 − 322.4) / 47.7 ≈ 16.3 is one row
        // past the last index, 15, while x 700 lies in column 15.
        string output = Started().Run(Item, GuideOk, "pinch 360 704 1.06", "click " + View + "/OpPanel/Erase", "tap " + Scroll + " 700 1100", "screen");
        // The point must be dropped without an index error, and the screen must still print the
        // grid.
        Assert.DoesNotContain("out of range", output);
        Assert.Contains("mesh: 16x16", output);
    }
}

// The level files J13 rests on, in this process.
[Collection("engine")]
public class LevelFileTests
{
    [Fact]
    public void EveryListedLevelIsWideEnoughThatAFirstTapZoomsIn()
    {
        ZTableManager.Instance.LoadTables("Tables/0/");
        // AutoScale is width × 0.08: a width of 14 gives 1.12, above 1.05, while 13 gives only
        // 1.04.
        foreach (ZTableImage.Entry e in ZTableManager.Instance.GetImage().entries)
            Assert.True(ZPixelLevel.CreateFromFile(e.Id.ToString()).Width >= 14, e.Id + ": AutoScale (width x 0.08) must pass NearMinScale 1.05");
    }
}

// The cell rules J11-J17 rest on, in this process, on pictures made as an import makes them.
[Collection("engine")]
public class PaintRuleTests
{
    /// <summary>
    /// One temporary data folder is shared by all tests of this class, and distinct level ids keep
    /// their files apart.
    /// </summary>
    static readonly string Dir = Path.Combine(Path.GetTempPath(), "pixel-test-" + Guid.NewGuid().ToString("N"));

    /// <summary>A w x h picture of one colour, or of a colour a cell, saved as the import id and loaded.</summary>
    static ZPixelLevel Level(int id, int w, int h, bool oneColour)
    {
        // The per-cell colour (x/4, y/4, 0.5) differs for every cell of the small pictures used
        // here.
        UnityEngine.Texture2D tex = new UnityEngine.Texture2D(w, h);
        for (int x = 0; x < w; x++)
            for (int y = 0; y < h; y++) tex.SetPixel(x, y, oneColour ? UnityEngine.Color.red : new UnityEngine.Color(x / 4f, y / 4f, 0.5f));
        ZPixelLevel.LevelData data = new ZPixelLevel.LevelData();
        // The level data is written with BinaryFormatter under ImportLevelPath as <id>.bytes, so
        // CreateFromFile finds it by id.
        data.InitWithTexture(tex);
        Directory.CreateDirectory(ZPixelLevelManager.Instance.ImportLevelPath);
        using (FileStream fs = File.Create(ZPixelLevelManager.Instance.ImportLevelPath + "/" + id + ".bytes"))
#pragma warning disable SYSLIB0011
            new BinaryFormatter().Serialize(fs, data);
#pragma warning restore SYSLIB0011
        return ZPixelLevel.CreateFromFile(id.ToString());
    }

    [Fact]
    public void WideAndTallPicturesKeepEveryCellAndTheBucketFillsThemWhole()
    {
        PurchaseEngineTests.InDataDir(Dir, () =>
        {
            foreach ((int w, int h) in new[] { (3, 2), (2, 3) })
            {
                // Ids 29003 and 29002 are used for the many-colour pictures and 29013 and 29012
                // for the one-colour ones, so no file is reused.
                ZPixelLevel level = Level(29000 + w, w, h, false);
                // Columns are read left to right, each by rising y: for (3,2), cell (2,1) expects
                // 2 × 2 + 1 + 1 = 6.
                for (int x = 0; x < w; x++)
                    for (int y = 0; y < h; y++) Assert.Equal(x * h + y + 1, level.GetBrush(x, y)); // colours numbered in the order read
                // On a one-colour picture, the rings the bucket returns from (0,0) add up to every
                // cell, 6 for both 3×2 and 2×3.
                Assert.Equal(w * h, ZPixelPickUtil.GetBucketPixels(Level(29010 + w, w, h, true), new PixelIndex(0, 0)).Sum(ring => ring.Length));
            }
        });
    }

    [Fact]
    public void PaintingAPaintedCellAgainCountsItOnceAndInvertedColoursStayBelowOne()
    {
        PurchaseEngineTests.InDataDir(Dir, () =>
        {
            ZTableManager.Instance.LoadTables("Tables/0/");
            ZImageListManager.Instance.Init(ZTableManager.Instance.GetImage(), new ZUserData());
            ZPixelLevel level = Level(29020, 2, 2, true);
            // Init(null) starts the level with no saved cells.
            level.Init(null);
            // The same cell is painted twice and then erased; if the repeat were counted twice,
            // the level would still look started afterwards.
            ZPixelLevelManager.Instance.UserPaint(level, 0, 0);
            ZPixelLevelManager.Instance.UserPaint(level, 0, 0);
            level.CurrentBrush = 0;
            ZPixelLevelManager.Instance.UserPaint(level, 0, 0); // the eraser
            Assert.True(level.LevelNoStart());
        });
        // Invert(false) gives 1 − value/255 per channel: 255 → 0, 51 → 0.8 and 0 → 1.
        UnityEngine.Color c = new SerializableColor { r = 255, g = 51, b = 0 }.Invert(false);
        Assert.Equal(new[] { 0f, 0.8f, 1f }, new[] { c.r, c.g, c.b });
    }

    [Fact]
    public void AScreenshotWhileThePaintingIsHiddenLeavesTheFinishedPulseOn()
    {
        PurchaseEngineTests.InDataDir(Dir, () =>
        {
            ZPixelLevel level = Level(29030, 2, 2, true);
            level.Init(new Dictionary<int, short> { { 0, 1 }, { 1, 1 }, { 2, 1 }, { 3, 1 } }); // finished
            // The main camera and a ZGameScene with its ZGridMesh are built by hand for the
            // screenshot.
            UnityEngine.GameObject camera = new UnityEngine.GameObject("Main Camera") { tag = "MainCamera" };
            camera.AddComponent<UnityEngine.Camera>();
            UnityEngine.GameObject sceneGo = new UnityEngine.GameObject("ZGameScene");
            sceneGo.AddComponent<ZGridMesh>();
            ZGameScene scene = sceneGo.AddComponent<ZGameScene>();
            scene.Init(level);
            scene.CopyShape(new UnityEngine.GameObject("rect").GetComponent<UnityEngine.RectTransform>());
            scene.ChangeisIncrement = true;
            // The finished pulse is on and the scene is then hidden; the screenshot returns an
            // empty path, and _increment, read through reflection, must still be true.
            scene.gameObject.SetActive(false);
            Assert.Equal("", ZScreenshotCamera.Instance.TakeScreenshot(1, "shot.png", "screenshot"));
            Assert.True((bool)typeof(ZGameScene).GetField("_increment", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(scene));
            // The camera is switched off so that later tests in this process no longer find it as
            // the main camera.
            camera.SetActive(false);
        });
    }
}
