/*
 * Handles importing a gallery picture as a new paintable level. Opening an import is gated by
 * purchase, debugMode and the import count. ReadImage asks the platform layer to read the picture
 * into ReadImagePath while a waiting dialog shows. The SDK's ReadImageDone callback hides that
 * dialog and opens the transfer dialog. ImportImageSave then stores the converted texture as a
 * level file and announces it.
 */
using UnityEngine;
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

// Event listeners
public class ZImportImageLogic : ZLogicBase
{
    public static bool debugMode;

    public static string ReadImagePath
    {
        get
        {
            return Application.persistentDataPath + "/gallery_temp.png";
        }
    }

    protected override void registerEvents()
    {
        ZGameEventComponent ec = GetEventComp();

        ec.Listen<GameEvents.ImportImageOpen>(delegate (GameEvents.ImportImageOpen evt)
        {
            // Without a purchase or debugMode no picture is read: a user with no imports yet gets
            // the guide dialog, and everyone else gets the locked dialog.
            if (Singleton<ZGameRuntime>.Instance.userData.AlreadyPurchased || debugMode)
            {
                ReadImage(evt.sourceRt);
            }
            else
            {
                int importCount = Singleton<ZGameRuntime>.Instance.userData.GetImportImageCount();
                if (importCount <= 0)
                {
                    Singleton<ZUIManager>.Instance.PushDialog("Main_Import_Guide_Dialog");
                }
                else
                {
                    Singleton<ZUIManager>.Instance.PushDialog("Main_Import_Locked_Dialog");
                }
            }
        });

        ec.Listen<GameEvents.ImportImage>(delegate (GameEvents.ImportImage evt)
        {
            // ImportImage reads the picture with no purchase check.
            ReadImage(evt.sourceRt);
        });

        ec.Listen<GameEvents.ImportImageSave>(delegate (GameEvents.ImportImageSave evt)
        {
            int imageId = SaveLevel(evt.texture2D);
            if (evt.enterPaint)
            {
                GetEventComp().Send(GameEvents.EnterLevel.Create(imageId));
            }
            Singleton<ZTrackingManager>.Instance.LogPicUpload();
        });

        ec.Listen<SDKManagerEvents.SDKManagerCB>(delegate (SDKManagerEvents.SDKManagerCB evt)
        {
            if (evt.cbType == SDKManagerEvents.CBType.ZenSDK_ReadImageDone)
            {
                string result = evt.cbStr;
                // The callback string "0" means success; any other value is treated as failure.
                OnLoadImageDone(result == "0");
            }
        });
    }

    private void ReadImage(RectTransform rt)
    {
        Vector3[] corners = new Vector3[4];
        rt.GetWorldCorners(corners);
        float screenWidth = Screen.width;
        float screenHeight = Screen.height;
        ZMainWaitingDialog.ShowWaiting(null);
        // Passes the target rect as screen fractions, with y measured from the top. Corners 0 and
        // 2 give left and right, and 1 - y flips bottom and top. For example, on a 1000x2000
        // screen a rect from (100,400) to (900,1600) gives 0.1, 0.9, 0.8, 0.2.
        ZPlatformUtils.Instance.ReadGalleryImage(ReadImagePath,
            corners[0].x / screenWidth,
            corners[2].x / screenWidth,
            1f - corners[0].y / screenHeight,
            1f - corners[1].y / screenHeight);
    }

    private void OnLoadImageDone(bool success)
    {
        ZMainWaitingDialog.HideWaiting();
        if (!success)
        {
            Debug.Log("Load image error!");
            return;
        }
        if (!File.Exists(ReadImagePath))
        {
            Debug.Log("Load image not exist!");
            return;
        }

        int importCount = Singleton<ZGameRuntime>.Instance.userData.GetImportImageCount();
        // At 10000 or more imports, an error message replaces the transfer dialog.
        if (importCount >= 10000)
        {
            ZCommonMessageDialog dlg = ZCommonMessageDialog.Show(false, null);
            dlg.messageLabel.text = GameUtils.Localization("TID_CODE_IMPORT_ERROR");
        }
        else
        {
            Singleton<ZUIManager>.Instance.PushDialog("Main_Import_Transfer_Dialog");
        }
    }

    private int SaveLevel(Texture2D tex)
    {
        ZPixelLevel.LevelData levelData = new ZPixelLevel.LevelData();
        levelData.InitWithTexture(tex);
        levelData.uuid = DateTime.Now.ToString("yyyyMMddHHmmss");

        string dir = Singleton<ZPixelLevelManager>.Instance.ImportLevelPath;
        if (!Directory.Exists(dir))
        {
            Directory.CreateDirectory(dir);
        }

        // AddImportImage runs before the file is written, and the index it returns decides the
        // image id and so the file name <id>.bytes.
        int index = Singleton<ZGameRuntime>.Instance.userData.AddImportImage();
        int imageId = Singleton<ZPixelLevelManager>.Instance.GetImportIdByIndex(index);
        string path = dir + "/" + imageId + ".bytes";

        BinaryFormatter bf = new BinaryFormatter();
        using (FileStream fs = File.Create(path))
        {
            bf.Serialize(fs, levelData);
            fs.Flush();
        }

        Singleton<ZImageListManager>.Instance.LoadNewImportedImage(imageId);
        Singleton<ZGameRuntime>.Instance.userData.SetPaintedImage(imageId);
        GetEventComp().Send(GameEvents.PaintedImageAdded.Create(imageId));
        return imageId;
    }
}
