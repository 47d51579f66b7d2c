/*
 * Connects share and save requests to the screenshot camera and platform utilities. Image events
 * take a screenshot and pass its path on at once. Video takes two steps: ZSaveVideo records an
 * intent and starts recording, and the later MakeVideoDone callback delivers the result and is
 * routed by that intent. Callback strings carry a status code, a colon and a message, with code
 * "0" meaning success.
 */
using UnityEngine;

public class ZShareLogic : ZLogicBase
{
    /// <summary>
    /// NONE means no video is in progress; any other value is the pending request.
    /// </summary>
    private VideoIntent videoIntent;

    protected override void registerEvents()
    {
        ZGameEventComponent com = GetEventComp();

        com.Listen<SDKManagerEvents.SDKManagerCB>(delegate(SDKManagerEvents.SDKManagerCB evt)
        {
            if (evt.cbType == SDKManagerEvents.CBType.ZenSDK_NativeShareDone)
            {
                string resp = evt.cbStr;
                // Splits at the first colon only, so the message may itself contain colons:
                // "0:done" gives success with message "done", and a string with no colon counts as
                // failure with an empty message.
                int idx = resp.IndexOf(":");
                if (idx < 0)
                {
                    OnShareDone(false, string.Empty);
                    return;
                }
                string code = resp.Substring(0, idx);
                string msg = resp.Substring(idx + 1);
                OnShareDone(code == "0", msg);
            }
            else if (evt.cbType == SDKManagerEvents.CBType.ZenSDK_MakeVideoDone)
            {
                string resp = evt.cbStr;
                int idx = resp.IndexOf(":");
                if (idx < 0)
                {
                    videoIntent = VideoIntent.NONE;
                    return;
                }
                bool success = resp.Substring(0, idx) == "0";
                string msg = resp.Substring(idx + 1);
                if (success)
                {
                    // On success the message is the file name, so "0:clip.mp4" yields VideoPath +
                    // "/clip.mp4".
                    string path = Singleton<ZScreenshotCamera>.Instance.VideoPath + "/" + msg;
                    switch (videoIntent)
                    {
                        case VideoIntent.SAVE:
                            ZPlatformUtils.Instance.SaveVideo(path);
                            break;
                        case VideoIntent.INSTAGRAM:
                            ZPlatformUtils.Instance.InstagramVideo(path);
                            break;
                        case VideoIntent.SHARE:
                            ZPlatformUtils.Instance.NativeShareVideo(Singleton<ZLocalizationManager>.Instance.Translate("TID_CODE_SHARE_TITLE"),
                                Singleton<ZLocalizationManager>.Instance.Translate("TID_CODE_SHARE_DESC"), 
                                ZGameConfig.ShareURL + "/" + ZPlatformUtils.Instance.GetSystemLanguage(), path);
                            break;
                    }
                }
                else
                {
                    UnityEngine.Debug.Log("Save Video Error");
                }
                // Reset after success and failure alike, so the next ZSaveVideo request can start.
                videoIntent = VideoIntent.NONE;
            }
        });

        com.Listen<GameEvents.ZSaveVideo>(delegate(GameEvents.ZSaveVideo evt)
        {
            // A request that arrives while another video is pending is dropped, not queued.
            if (videoIntent == VideoIntent.NONE)
            {
                videoIntent = evt.intent;
                Singleton<ZScreenshotCamera>.Instance.MakeMovie();
            }
        });

        com.Listen<GameEvents.ZSaveImage>(delegate(GameEvents.ZSaveImage evt)
        {
            // A random file name makes each saved image a new file, whereas the fixed share names
            // below are overwritten on every share.
            string imgFile = System.IO.Path.GetRandomFileName() + ".png";

            string path = Singleton<ZScreenshotCamera>.Instance.TakeScreenshot(1.0f, imgFile, ZScreenshotCamera.SCREENSHOT_FOLDER, true);
            ZPlatformUtils.Instance.SaveImage(path);
        });

        com.Listen<GameEvents.ZInstagemShareImage>(delegate(GameEvents.ZInstagemShareImage evt)
        {
            string imgFile = "instagram_share.png";
            string path = Singleton<ZScreenshotCamera>.Instance.TakeScreenshot(1.0f, imgFile, ZScreenshotCamera.SCREENSHOT_FOLDER, true);
            ZPlatformUtils.Instance.InstagramImage(path);
        });

        com.Listen<GameEvents.ZNativeShareImage>(delegate(GameEvents.ZNativeShareImage evt)
        {
            string imgFile = "native_share.png";
            string path = Singleton<ZScreenshotCamera>.Instance.TakeScreenshot(1.0f, imgFile, ZScreenshotCamera.SCREENSHOT_FOLDER, true);
            ZPlatformUtils.Instance.NativeShareImage(Singleton<ZLocalizationManager>.Instance.Translate("TID_CODE_SHARE_TITLE"),
                Singleton<ZLocalizationManager>.Instance.Translate("TID_CODE_SHARE_DESC"), 
                ZGameConfig.ShareURL + "/" + ZPlatformUtils.Instance.GetSystemLanguage(), path);
        });

    }

    private void OnShareDone(bool success, string msg)
    {
        Debug.Log("share done! " + success + "  " + msg);
    }

    public enum VideoIntent
    {
        NONE,
        SAVE,
        INSTAGRAM,
        SHARE
    }
}
