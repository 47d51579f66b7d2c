// The host: does Unity's part for the game. It builds the Main scene's objects in code, runs frames
// with the engine stand-in's fixed step, and reads one command a line from standard input
// (shared/DESIGN.md, "The host"). Nothing here is a feature of the game.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using StandIn.Servers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// Root that Find resolves paths from and that PrintScreen walks; it is null until
    /// BuildMainScene has run, so no command works before then.
    /// </summary>
    static Canvas _canvas;

    public static int Main(string[] args)
    {
        // Every thread uses the invariant culture, so "0.5" in a command parses the same on any
        // machine and numbers in the output always print with a dot.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        // The servers start before anything touches ZGameConfig, because its static readonly
        // fields read the environment variables once, on first use, and fall back to loopback
        // defaults when a variable is unset.
        StartServers();
        BuildMainScene();
        // Three seconds of frames let the game finish starting up before the first command is
        // read.
        EngineLoop.RunSeconds(3f);
        string line;
        // The loop ends at end of input, when the game itself asked to quit, or when Run returns
        // false.
        while (!EngineLoop.QuitRequested && (line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0) continue;
            // Each command is echoed with "> " before its own output, so a transcript shows which
            // output belongs to which line.
            Console.WriteLine("> " + line);
            try
            {
                if (!Run(line)) break;
            }
            catch (Exception e)
            {
                // A missing argument, a bad number or an unknown path lands here as one "! " line,
                // and the loop goes on with the next command.
                Console.WriteLine("! " + e.Message);
            }
            // One second of frames runs after every command, failed ones too, so its effects
            // settle before the next line is read.
            EngineLoop.RunSeconds(1f);
        }
        // Application.Quit is called here only when the game has not already asked to quit.
        if (!EngineLoop.QuitRequested) Application.Quit();
        Console.WriteLine("host: quit");
        return 0;
    }

    /// <summary>The stand-in servers on 127.0.0.1 (the game's address settings point at them) and the device stand-in.</summary>
    static void StartServers()
    {
        Environment.SetEnvironmentVariable("ZGAME_LOGIN_URL", LoginServer.Start().Url + "login");
        Environment.SetEnvironmentVariable("ZGAME_IAP_VERIFY_URL", IapVerifyServer.Start().Url + "iap");
        // The game posts to Loggly's fixed address; the web layer sends it to the Loggly stand-in.
        Environment.SetEnvironmentVariable("UNITY_URL_REWRITE", "http://logs-01.loggly.com/=>" + LogglyServer.Start().Url);
        StandIn.Device.AndroidDevice.Register();
        Environment.SetEnvironmentVariable("ZGAME_AD_CONFIG_URL", AdConfigServer.Start().Url + "adconfig");
    }

    /// <summary>The Main scene: the objects the game expects to find, with their fields set before they wake.</summary>
    static void BuildMainScene()
    {
        // Each object is created inactive so its components' fields can be set before they wake;
        // the loop at the end activates them in a fixed order.
        GameObject cameraGo = Inactive("Main Camera");
        cameraGo.tag = "MainCamera";
        Camera mainCamera = cameraGo.AddComponent<Camera>();
        mainCamera.orthographic = true;
        mainCamera.orthographicSize = 10f;
        cameraGo.transform.position = new Vector3(0, 0, -10);

        GameObject canvasGo = Inactive("Canvas");
        _canvas = canvasGo.AddComponent<Canvas>();
        ((RectTransform)canvasGo.transform).sizeDelta = new Vector2(Screen.width, Screen.height); // as Unity drives a root canvas
        canvasGo.AddComponent<EventSystem>();
        GameObject uiGo = Inactive("UIManager");
        uiGo.transform.SetParent(canvasGo.transform, false);
        // The UI manager's rect is stretched before its component is added, so it already fills
        // the canvas when it wakes.
        Stretch(uiGo);
        uiGo.AddComponent<ZUIManager>();

        GameObject runtimeGo = Inactive("ZGameRuntime");
        // The canvas reference is set while the object is still inactive, so the runtime has it
        // when it wakes.
        runtimeGo.AddComponent<ZGameRuntime>().canvas = _canvas;

        GameObject sceneGo = Inactive("ZGameScene");
        sceneGo.AddComponent<MeshFilter>();
        sceneGo.AddComponent<MeshRenderer>();
        sceneGo.AddComponent<ZGridMesh>();
        ZGameScene gameScene = sceneGo.AddComponent<ZGameScene>();
        GameObject glassGo = Inactive("Glass");
        glassGo.transform.SetParent(sceneGo.transform, false);
        glassGo.AddComponent<Camera>().orthographic = true;
        ZMagnifyingGlass glass = glassGo.AddComponent<ZMagnifyingGlass>();
        glass.theGameScene = gameScene;
        glass.glassShader = Shader.Find("Glass");
        gameScene.glass = glass;
        // Activating the glass here only sets its own flag; it stays inactive in the hierarchy
        // until its parent, the scene object, is activated.
        glassGo.SetActive(true);

        GameObject shotGo = Inactive("ZScreenshotCamera");
        Camera shotCamera = shotGo.AddComponent<Camera>();
        shotCamera.orthographic = true;
        shotCamera.targetTexture = new RenderTexture(512, 512, 24);
        GameObject mark = new GameObject("Mark");
        mark.transform.SetParent(shotGo.transform, false);
        shotGo.AddComponent<ZScreenshotCamera>()._mark = mark;

        GameObject sdkGo = Inactive("ZSDKManager");
        sdkGo.AddComponent<ZSDKManager>();

        // Objects wake in this order: camera, canvas, UI manager, runtime, scene, screenshot
        // camera, then SDK manager.
        foreach (GameObject go in new[] { cameraGo, canvasGo, uiGo, runtimeGo, sceneGo, shotGo, sdkGo }) go.SetActive(true);
    }

    static GameObject Inactive(string name)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        return go;
    }

    static void Stretch(GameObject go)
    {
        RectTransform rt = (RectTransform)go.transform;
        rt.anchorMin = Vector2.zero;
        rt.anchorMax = Vector2.one;
        // Anchors at the parent's corners with a zero size delta make the rect exactly fill its
        // parent.
        rt.sizeDelta = Vector2.zero;
    }

    /// <summary>Paths as `screen` prints them: "Name#n" is the n-th active child of that name.</summary>
    static GameObject Find(string path)
    {
        Transform t = _canvas.transform;
        foreach (string part in path.Split('/'))
        {
            // "Button#2" gives hash 6, n 2 and name "Button"; "Button" gives hash -1 and n 0. A
            // part starting with '#', or one whose suffix is not a number, is used whole as the
            // name.
            int hash = part.LastIndexOf('#'), n = 0;
            string name = hash > 0 && int.TryParse(part.Substring(hash + 1), out n) ? part.Substring(0, hash) : part;
            // Only active children of that name count, as in Named; n of 0 or 1 takes the first, n
            // 3 skips two. Once a step finds nothing, t stays null for the rest of the path.
            t = t == null ? null : t.Cast<Transform>().Where(c => c.name == name && c.gameObject.activeSelf).Skip(Math.Max(n, 1) - 1).FirstOrDefault();
        }
        // The final check also rejects objects that are under an inactive ancestor.
        if (t == null || !t.gameObject.activeInHierarchy) throw new Exception("no active object at " + path);
        return t.gameObject;
    }

    /// <summary>A child's name in paths: its name, with "#n" for the n-th active sibling of that name (n from 2).</summary>
    static string Named(Transform c)
    {
        // Counts active same-named siblings before c, so the first gets no suffix and the third
        // becomes "Name#3", which Find turns back into the same child.
        int n = c.parent.Cast<Transform>().TakeWhile(s => s != c).Count(s => s.name == c.name && s.gameObject.activeSelf);
        return n == 0 ? c.name : c.name + "#" + (n + 1);
    }

    /// <summary>
    /// A malformed number throws FormatException, which the main loop prints as an error line.
    /// </summary>
    static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    static bool Run(string line)
    {
        // a[0] always exists because Main skips blank lines and passes the line trimmed.
        string[] a = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (a[0])
        {
            case "screen": PrintScreen(); break;
            case "click": Say(PointerInput.Click(Find(a[1]))); break;
            case "tap": Say(PointerInput.Tap(Find(a[1]), new Vector2(F(a[2]), F(a[3])))); break;
            // The drag goes from the first point to the second in 10 steps; the optional seventh
            // word is passed as the last argument, else 0.
            case "drag": Say(PointerInput.Drag(Find(a[1]), new Vector2(F(a[2]), F(a[3])), new Vector2(F(a[4]), F(a[5])), 10, a.Length > 6 ? F(a[6]) : 0)); break;
            case "hold": Say(PointerInput.Hold(Find(a[1]), new Vector2(F(a[2]), F(a[3])), F(a[4]))); break;
            case "pinch": Pinch(new Vector2(F(a[1]), F(a[2])), F(a[3])); break;
            case "key":
                if (a[1] != "escape") throw new Exception("only 'key escape'");
                Input.FeedKeyDown(KeyCode.Escape);
                // One frame runs right after the key is fed, so the game's update sees the key
                // down.
                EngineLoop.Frame();
                break;
            case "wait": EngineLoop.RunSeconds(F(a[1])); break;
            case "pause": EngineLoop.Broadcast("OnApplicationPause", true); break;
            case "resume": EngineLoop.Broadcast("OnApplicationPause", false); break;
            // The path is made absolute, so a relative one is taken from the host's working
            // directory.
            case "gallery": StandIn.Device.AndroidDevice.GalleryPicture = System.IO.Path.GetFullPath(a[1]); break;
            // Returning false ends the main loop; Main then skips its own quit call if this one
            // has set QuitRequested.
            case "quit": Application.Quit(); return false;
            default: throw new Exception("unknown command " + a[0]);
        }
        return true;
    }

    static void Say(bool delivered)
    {
        if (!delivered) Console.WriteLine("! nothing took the pointer");
    }

    /// <summary>Two fingers moving apart (scale above 1) or together around a point, over 20 frames.</summary>
    static void Pinch(Vector2 center, float scale)
    {
        // The fingers sit at center plus or minus half, and half goes linearly from 100 to 100
        // times scale. With scale 2, frame 10 has half 150 and prev 145, so each finger moves 5 px
        // outward.
        const int steps = 20;
        const float start = 100f;
        // The loop runs 21 frames: Began, 19 Moved, then Ended. On frame 0 prev equals half, so
        // the first delta is zero.
        for (int i = 0; i <= steps; i++)
        {
            float half = start * (1 + (scale - 1) * i / steps);
            float prev = start * (1 + (scale - 1) * Math.Max(0, i - 1) / steps);
            TouchPhase phase = i == 0 ? TouchPhase.Began : i == steps ? TouchPhase.Ended : TouchPhase.Moved;
            Input.FeedTouches(
                new Touch { fingerId = 0, position = center - new Vector2(half, 0), deltaPosition = new Vector2(prev - half, 0), phase = phase },
                new Touch { fingerId = 1, position = center + new Vector2(half, 0), deltaPosition = new Vector2(half - prev, 0), phase = phase });
            EngineLoop.Frame();
        }
        // Feeding no touches leaves later frames without fingers.
        Input.FeedTouches();
    }

    static void PrintScreen()
    {
        ZUIManager ui = Singleton<ZUIManager>.Instance;
        // Shown dialogs are listed in the child order of the UI content transform, joined by " >
        // ".
        var stack = ui.contentTrans.Cast<Transform>().Select(t => t.GetComponent<ZGameDialogBase>())
            .Where(d => d != null && ui.IsDialogShow(d)).Select(d => d.dialogName);
        Console.WriteLine("dialogs: " + string.Join(" > ", stack));
        foreach (Transform child in _canvas.transform) Print(child, child.name);
        // Only audio sources that have a clip are listed, with their playing, loop and mute flags.
        var sounds = EngineLoop.RootObjects.SelectMany(r => r.GetComponentsInChildren<AudioSource>()).Where(s => s.clip != null)
            .Select(s => s.clip.name + (s.isPlaying ? " playing" : "") + (s.loop ? " loop" : "") + (s.mute ? " muted" : ""));
        Console.WriteLine("sounds: " + string.Join(", ", sounds));
        PrintMesh();
        Console.WriteLine("end of screen");
    }

    /// <summary>The painting's grid mesh while it shows: where its cells sit on screen, then one letter a cell
    /// (top row first) naming the cell's vertex colour in the legend.</summary>
    static void PrintMesh()
    {
        ZGameScene scene = UnityEngine.Object.FindObjectOfType<ZGameScene>();
        // Nothing is printed when there is no scene object or it is not active in the hierarchy.
        Mesh mesh = scene == null || !scene.gameObject.activeInHierarchy ? null : scene.GetComponent<MeshFilter>().mesh;
        if (mesh == null) return;
        int w = (int)scene.GetMapSize().x, h = (int)scene.GetMapSize().y;
        Vector3 origin = Camera.main.WorldToScreenPoint(scene.transform.position);
        // One local unit along x is measured on screen and taken as the width of a cell in pixels.
        float cell = Camera.main.WorldToScreenPoint(scene.transform.TransformPoint(Vector3.right)).x - origin.x;
        Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "mesh: {0}x{1} cells of {2:0.#} px from {3:0.#},{4:0.#}", w, h, cell, origin.x, origin.y));
        Color32[] colors = mesh.colors32;
        var legend = new System.Collections.Generic.List<string>();
        // Rows go from the top row (y = h-1) down, so the output reads as the picture looks.
        for (int y = h - 1; y >= 0; y--)
        {
            StringBuilder row = new StringBuilder("mesh ");
            for (int x = 0; x < w; x++)
            {
                // Each cell has four vertices and its first vertex's colour stands for the cell;
                // with w 10, cell (2,1) reads vertex 48.
                Color32 c = colors[(y * w + x) * 4];
                string hex = c.r.ToString("x2") + c.g.ToString("x2") + c.b.ToString("x2") + c.a.ToString("x2");
                if (!legend.Contains(hex)) legend.Add(hex);
                // Letters are given in order of first appearance: the first colour seen is 'a',
                // the next new one 'b'.
                row.Append((char)('a' + legend.IndexOf(hex)));
            }
            Console.WriteLine(row.ToString());
        }
        Console.WriteLine("mesh colours: " + string.Join(" ", legend.Select((hex, i) => (char)('a' + i) + "=" + hex)));
    }

    static void Print(Transform t, string path)
    {
        // An inactive object and its whole subtree are left out, in line with Find, which only
        // resolves active objects.
        if (!t.gameObject.activeSelf) return;
        StringBuilder sb = new StringBuilder(path);
        Text text = t.GetComponent<Text>();
        if (text != null && text.enabled) sb.Append(" text=\"").Append(text.text).Append('"');
        Slider slider = t.GetComponent<Slider>();
        if (slider != null) sb.Append(" value=").Append(slider.value.ToString("0.###", CultureInfo.InvariantCulture));
        RawImage raw = t.GetComponent<RawImage>();
        if (raw != null && raw.texture != null) sb.Append(" texture=").Append(raw.texture.width).Append('x').Append(raw.texture.height);
        Image image = t.GetComponent<Image>();
        if (image != null && image.overrideSprite != null) sb.Append(" sprite=").Append(image.overrideSprite.name);
        Button button = t.GetComponent<Button>();
        if (button != null) sb.Append(button.interactable ? " [button]" : " [button off]");
        if (image != null && !image.enabled) sb.Append(" [image off]");
        Console.WriteLine(sb.ToString());
        // Each child's path part comes from Named, so any printed path can be pasted into click,
        // tap, drag or hold.
        foreach (Transform c in t) Print(c, path + "/" + Named(c));
    }
}
