/*
 * Renders the game grid offscreen into PNG files. TakeScreenshot shows a partial history, fits
 * this camera to the grid, renders into the camera's target texture and reads it back. It then
 * saves the image and restores the live replay view. MakeMovie calls TakeScreenshot repeatedly to
 * write numbered frames into the video folder. It adds a held final frame and logo frames, then
 * passes the sequence to ZPlatformUtils.MakeVideo. The object stays inactive except while it
 * renders.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class ZScreenshotCamera : Singleton<ZScreenshotCamera> {

    public static readonly string VIDEO_FOLDER = "video";
    public static readonly string SCREENSHOT_FOLDER = "screenshot";

    public GameObject _mark;
    private Camera _camera;

	// Use this for initialization
	void Awake() {
        _camera = GetComponent<Camera>();
        // Inactive by default, so the camera renders only during the explicit Render call in
        // TakeScreenshot.
        gameObject.SetActive(false);
	}

    void FitToGameScene()
    {
        ZGameScene gameScene = Singleton<ZGameScene>.Instance;
        Vector2 mapSize = gameScene.GetMapSize();
        Camera mainCam = Camera.main;
        // The size is the main camera's half-width, and the aspect follows the map's cell ratio.
        // Centering on the grid rect frames the level.
        _camera.orthographicSize = mainCam.orthographicSize * mainCam.aspect;
        _camera.aspect = mapSize.x / mapSize.y;
        Vector3 camPos = gameScene.GetCenterPosition();
        camPos.z = mainCam.transform.position.z;
        _camera.transform.position = camPos;
    }

    public string TakeScreenshot(float ratio, string fileName, string saveFolder, bool hasMark = true)
    {
        // Returns an empty path when the scene object is inactive; MakeMovie checks for this
        // before copying the last frame.
        if (!Singleton<ZGameScene>.Instance.gameObject.activeSelf)
        {
            return string.Empty;
        }

        /** for current image masking. 2015年9月7日 */
        ZGameScene.Instance.ChangeisIncrement = false;

        ZGameScene.Instance.PaintHistory(ratio);

        FitToGameScene();

        _mark.SetActive(hasMark);

        gameObject.SetActive(true);
        _camera.Render();

        // ReadPixels reads from RenderTexture.active, so the target texture is made active only
        // for the read and the previous one is restored. The camera needs a target texture
        // assigned.
        RenderTexture preRT = RenderTexture.active;
        RenderTexture rt = _camera.targetTexture;
        RenderTexture.active = rt;
        Texture2D screenshot = new Texture2D(rt.width, rt.height, TextureFormat.RGB24, false);
        screenshot.ReadPixels(new Rect(0, 0, rt.width, rt.height), 0, 0);
        RenderTexture.active = preRT;

        string imagePath = SaveToFile(DefaultSaveRoot + "/" + saveFolder, fileName, screenshot);

        Destroy(screenshot);

        gameObject.SetActive(false);

        // Puts the replay's revealed set back on the mesh and then re-enables the pulse that was
        // turned off before rendering.
        ZGameScene.Instance.PaintPlayingHistory();

        ZGameScene.Instance.ChangeisIncrement = true;

        return imagePath;
    }

    public string DefaultSaveRoot
    {
        get
        {
            return Application.persistentDataPath;
        }
    }

    public string ScreenshotPath
    {
        get
        {
            return DefaultSaveRoot + "/" + SCREENSHOT_FOLDER;
        }
    }

    public string VideoPath
    {
        get
        {
            return DefaultSaveRoot + "/" + VIDEO_FOLDER;
        }
    }

    public string LogoFramePath
    {
        get {
            return Application.streamingAssetsPath + "/frames"; 
        }
    }
    /** 制作视频 2015年9月7日 */
    public string MakeMovie()
    {
        // An existing video folder is emptied; if it does not exist, SaveToFile creates it on the
        // first write.
        if (System.IO.Directory.Exists(VideoPath))
        {
            System.IO.Directory.Delete(VideoPath, true);
            System.IO.Directory.CreateDirectory(VideoPath);
        }

        // get frame count of 12fps 最低12FPS
        int frameCnt = Mathf.Min(Mathf.Max(1, ZGameScene.Instance.GetFrameCountOfFPS(12)), 48);

        int index = 1;
        for (int i = 0; i < frameCnt; ++i)
        {
            // Ratios run from 0 to (n−1)/n. The full picture is added afterwards at 1.0. For
            // example, 72 estimated frames are capped to 48.
            TakeScreenshot(((float)i) / frameCnt, "video_" + (index++) + ".png", ZScreenshotCamera.VIDEO_FOLDER, false);
        }

        string lastPng = TakeScreenshot(1.0f, "video_" + (index++) + ".png", ZScreenshotCamera.VIDEO_FOLDER, false);

        // Six copies of the final frame hold the finished picture before the logo frames.
        for (int i = 0; i < 6 && lastPng != string.Empty; ++i)
        {
            System.IO.File.Copy(lastPng, VideoPath + "/video_" + (index++) + ".png", true);
        }

        try
        {
            for (int i = 0; i < 2; ++i)
            {
                for (int j = 1; j <= 7;++j)
                {
                    // Logo frames ani0001 to ani0007 are copied twice. index advances only when a
                    // copy succeeds, so the numbering MakeVideo receives has no gaps. An exception
                    // ends the logo copies, and the video uses the frames written so far.
                    if (ZPlatformUtils.Instance.CopyStreamingFile(LogoFramePath + "/ani" + j.ToString().PadLeft(4, '0') + ".png", VideoPath + "/video_" + index + ".png"))
                    {
                        index++;
                    }
                }
            }
        }
        catch (System.Exception)
        {
        }      

        string videoName = System.IO.Path.GetRandomFileName() + ".mp4";
        // Frames video_1 to video_(index−1) are passed in, and the random file name is returned to
        // the caller.
        ZPlatformUtils.Instance.MakeVideo(VideoPath, "video_", 1, index - 1, videoName);

        return videoName;
    }

    string SaveToFile(string imageSavePath, string fileName, Texture2D texture)
    {
        byte[] bytes = texture.EncodeToPNG();
        if (!System.IO.Directory.Exists(imageSavePath))
        {
            System.IO.Directory.CreateDirectory(imageSavePath);
        }
        string imageFilename = imageSavePath + "/" + fileName;
        // Create truncates, so a shorter PNG written over a longer file leaves no old bytes.
        System.IO.FileStream file = System.IO.File.Open(imageFilename, System.IO.FileMode.Create);
        System.IO.BinaryWriter writer = new System.IO.BinaryWriter(file);
        writer.Write(bytes);
        file.Close();
        return imageFilename;
    }
}
