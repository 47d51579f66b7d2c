/*
 * Tests saving images, making and sharing videos, and importing photos through host runs, on the
 * Android player unless a platform is given. Started boots a host once, so later runs on it start
 * from its existing data folder. Finished paints a picture up to the finish dialog. Tests then
 * check the screen dumps split by Screens and the files left in DataDir: screenshots, video
 * frames, DCIM copies and imports. Two tests run Android and Editor hosts in parallel.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// J18-J20: save image, video/Instagram/share and photo import, as a user runs them (Android player unless said).
public class ShareImportTests
{
    const string Home = "UIManager/Main_Home_New_Dialog(Clone)", View = "UIManager/Main_PaintView_Dialog(Clone)";
    const string Finish = "UIManager/Main_PaintFinish_Dialog(Clone)", Transfer = "UIManager/Main_Import_Transfer_Dialog(Clone)";
    /// <summary>
    /// GuideOk dismisses the new-user guide that appears when a picture opens.
    /// </summary>
    const string GuideOk = "click UIManager/Main_New_User_Guide(Clone)/OK", Import = "click " + Home + "/Bottom/Import";
    const string MineItem = Home + "/Pages/Mine/contentNode/List/Viewport/Content/ItemPrefab1(Clone)/Left";

    /// <summary>Picture 1001 from the home list, one cell painted, OK: the replay runs into the finish dialog.</summary>
    static readonly string[] Finished = { "click " + Home + "/Pages/Main/contentNode/List/Viewport/Content/ItemPrefab1(Clone)/Left", GuideOk,
        "tap " + View + "/Scroll 360 704", "tap " + View + "/Scroll 158.4 502.4", "pinch 360 704 0.5", "click " + View + "/OK", "wait 7" };

    /// <summary>
    /// The platform is set before the first run. A run with only "quit" boots and leaves the data
    /// folder for the next run.
    /// </summary>
    static HostRun Started(string platform = "Android")
    {
        HostRun host = new HostRun();
        host.Env["UNITY_PLATFORM"] = platform;
        host.Run("quit");
        return host;
    }

    /// <summary>
    /// Skip(1) drops the log before the first dump, so index 0 is the first screen dump.
    /// </summary>
    static string[] Screens(string output) => output.Split("dialogs: ").Skip(1).ToArray();

    /// <summary>
    /// LoadImage resizes the 1x1 texture to the PNG's size. The assertion fails if the bytes do not
    /// decode.
    /// </summary>
    static Texture2D Png(string file)
    {
        Texture2D t = new Texture2D(1, 1);
        Assert.True(t.LoadImage(File.ReadAllBytes(file)));
        return t;
    }

    /// <summary>A 72x128 photo: red and blue halves above, green below.</summary>
    static string Photo(HostRun host)
    {
        Texture2D t = new Texture2D(72, 128);
        for (int y = 0; y < 128; y++)
            for (int x = 0; x < 72; x++) t.SetPixel(x, y, y < 64 ? new Color(0, 1, 0) : x < 36 ? new Color(1, 0, 0) : new Color(0, 0, 1));
        string file = Path.Combine(host.DataDir, "photo.png");
        File.WriteAllBytes(file, t.EncodeToPNG());
        return file;
    }

    [Fact]
    public void SaveImageKeepsAScreenshotOfTheCameraSizeAndTheReplyShowsTheFinishBanner()
    {
        HostRun host = Started();
        string output = host.Run(Finished.Concat(new[] { "screen", "click " + Finish + "/SaveImage", "screen" }).ToArray());
        // Exactly one screenshot is saved. The same file name must also appear under
        // DCIM/ColorBox.
        string shot = Assert.Single(Directory.GetFiles(Path.Combine(host.DataDir, "screenshot")));
        Texture2D png = Png(shot);
        Assert.Equal((512, 512), (png.width, png.height));
        Assert.True(File.Exists(Path.Combine(host.DataDir, "DCIM", "ColorBox", Path.GetFileName(shot))));
        Assert.Contains("[SaveImageDone] get cb 0", output);
        string[] screens = Screens(output);
        // The finish banner appears only after the save reply.
        Assert.DoesNotContain("Common_Prompt_Layer(Clone)/Finish", screens[0]);
        Assert.Contains("UIManager/Common_Prompt_Layer(Clone)/Finish\n", screens[1]);
        // the screenshot paints the whole history and puts the replay's mesh back
        string Mesh(string s) => s.Substring(s.IndexOf("mesh: "), s.IndexOf("end of screen") - s.IndexOf("mesh: "));
        Assert.Equal(Mesh(screens[0]), Mesh(screens[1]));
    }

    [Fact]
    public void VideoFramesMakeAVideoThatIsSavedPostedToInstagramAndSharedOneRequestAfterAnother()
    {
        HostRun host = Started();
        string output = host.Run(Finished.Concat(new[] { "click " + Finish + "/SaveVideo", "click " + Finish + "/Instagram", "click " + Finish + "/Share" }).ToArray());
        string dir = Path.Combine(host.DataDir, "video");
        // Frames video_1 to video_22. Both lists are sorted because GetFiles returns no set order.
        string[] frames = Enumerable.Range(1, 22).Select(i => "video_" + i + ".png").ToArray();
        Assert.Equal(frames.OrderBy(f => f), Directory.GetFiles(dir, "*.png").Select(Path.GetFileName).OrderBy(f => f));
        Assert.Equal(512, Png(Path.Combine(dir, "video_1.png")).width);
        // Split count minus one counts occurrences: three videos were made, one per request.
        Assert.Equal(3, output.Split("made of 22 frames").Length - 1);
        // Substring(25) drops the 25-character prefix "[MakeVideoDone] get cb 0:", leaving the
        // video file name.
        string[] videos = output.Split('\n').Where(l => l.StartsWith("[MakeVideoDone] get cb 0:")).Select(l => l.Substring(25).Trim()).ToArray();
        Assert.Equal(3, videos.Length);
        Assert.Contains("device: kept " + videos[0] + " in DCIM/ColorBox", output);
        Assert.True(File.Exists(Path.Combine(host.DataDir, "DCIM", "ColorBox", videos[0])));
        Assert.Contains("device: instagram video " + dir + "/" + videos[1], output);
        Assert.Contains("device: share video " + dir + "/" + videos[2] + " \"Pixel Color\" \"Look at the picture I painted!\"", output);
        // The video file lists its frame names, one per line, so the shared video holds all 22 in
        // order.
        Assert.Equal(frames, File.ReadAllLines(Path.Combine(dir, videos[2])));
    }

    [Fact]
    public void FirstImportIsPixelatedSavedOpenedAndListedAndTheNextOneAsksForAPurchase()
    {
        HostRun host = Started();
        // gallery sets the photo to pick. Select carries it into the transfer dialog, and the
        // slider tap changes its size. OK saves the import and opens it, then Back returns and
        // Mine lists it.
        string output = host.Run("gallery " + Photo(host), Import, "screen", "click UIManager/Main_Import_Guide_Dialog(Clone)/Select", "screen",
            "tap " + Transfer + "/Slider 660 240", "screen", "click " + Transfer + "/OK", "screen", GuideOk, "click " + View + "/Back",
            "click " + Home + "/Bottom/Mine", "screen");
        string[] screens = Screens(output);
        Assert.StartsWith("Main_Home_New_Dialog > Main_Import_Guide_Dialog\n", screens[0]);
        // the 600x600 select frame in the middle of the screen cuts the photo laid over the screen
        Texture2D cut = Png(Path.Combine(host.DataDir, "gallery_temp.png"));
        Assert.Equal((60, 60), (cut.width, cut.height));
        Assert.StartsWith("Main_Home_New_Dialog > Main_Import_Transfer_Dialog\n", screens[1]);
        // The preview grows from 64x64 to 100x100 after the slider tap, and the saved import keeps
        // 100x100 cells.
        Assert.Contains(Transfer + "/Preview texture=64x64", screens[1]);
        Assert.Contains(Transfer + "/Preview texture=100x100", screens[2]);
        // The import is saved under id 20000, the same id the later "Item20000 clicked" log
        // reports.
        Assert.True(File.Exists(Path.Combine(host.DataDir, "import", "20000.bytes")));
        Assert.StartsWith("Main_Home_New_Dialog > Main_PaintView_Dialog", screens[3]);
        Assert.Contains("mesh: 100x100 cells", screens[3]);
        Assert.Contains("Facebook tracking: pic_upload", output);
        Assert.Contains(MineItem + "/Mask/Icon texture=100x100", screens[4]);
        Assert.DoesNotContain("Exception", output);

        // after a restart the import is still in My works and opens; a second import needs a purchase
        output = host.Run("click " + Home + "/Bottom/Mine", "click " + MineItem, "screen", "click " + View + "/Back", Import, "screen",
            "click UIManager/Main_Import_Locked_Dialog(Clone)/Unlock", "screen");
        screens = Screens(output);
        Assert.Contains("Item20000 clicked", output);
        Assert.Contains("mesh: 100x100 cells", screens[0]);
        Assert.StartsWith("Main_Home_New_Dialog > Main_Import_Locked_Dialog\n", screens[1]);
        Assert.Contains("Subscribe to import more photos.", screens[1]);
        Assert.StartsWith("Main_Home_New_Dialog > Main_Prompt_Purchase\n", screens[2]);
    }

    [Fact]
    public void NoPictureOrAFailedReplyClosesTheWaitingOverlayAndGoesNoFurther()
    {
        // AsOrdered keeps results in input order, so outputs[0] is Android and outputs[1] is
        // Editor. Each Started builds its own host and folder.
        string[] outputs = new[] { "Android", "Editor" }.AsParallel().AsOrdered()
            .Select(p => Started(p).Run(Import, "click UIManager/Main_Import_Guide_Dialog(Clone)/Select", "screen")).ToArray();
        Assert.Contains("device: no gallery picture picked", outputs[0]);
        Assert.Contains("Load image error!", outputs[0]);
        Assert.Equal("Main_Home_New_Dialog > Main_Import_Guide_Dialog", HostRun.LastStack(outputs[0]));
        // the Editor has no gallery: it takes the picture at the path, here none
        Assert.Contains("Load image not exist!", outputs[1]);
        Assert.Equal("Main_Home_New_Dialog", HostRun.LastStack(outputs[1]));
        // Only the last dump, after the final "dialogs: ", is checked for the overlay.
        Assert.All(outputs, o => Assert.DoesNotContain("Main_Waiting_Dialog(Clone)", o.Substring(o.LastIndexOf("dialogs: "))));
        Assert.All(outputs, o => Assert.DoesNotContain("Push: Main_Import_Transfer_Dialog", o));
    }

    [Fact]
    public void AFailedVideoEndsTheRequestSoTheNextOneIsServed()
    {
        string[] outputs = new[] { "Android", "Editor" }.AsParallel().AsOrdered().Select(p =>
        {
            HostRun host = Started(p);
            // Pointing streaming assets at the data folder leaves no logo frames to load.
            host.Env["UNITY_STREAMING_ASSETS"] = host.DataDir; // no logo frames
            return host.Run(Finished.Concat(new[] { "click " + Finish + "/SaveVideo", "click " + Finish + "/Share" }).ToArray());
        }).ToArray();
        Assert.Equal(2, outputs[0].Split("made of 8 frames").Length - 1); // the painting's frames alone, with no gap where the logo was
        // The Editor's video maker answers "not supported" to both requests, so the second request
        // is still served after the first fails.
        Assert.Equal(2, outputs[1].Split("[MakeVideoDone] get cb 1:not supported").Length - 1);
        Assert.Equal(2, outputs[1].Split("Save Video Error").Length - 1);
        Assert.DoesNotContain("device: kept", outputs[1]);
    }
}
