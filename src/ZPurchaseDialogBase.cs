/*
 * Base for purchase dialogs that keeps the image entry they were opened for; on close, an entry
 * that can be played by watching a video opens the video dialog for its level.
 */
using UnityEngine;
using UnityEngine.UI;

public class ZPurchaseDialogBase : ZGameDialogBase
{
    protected ZImageListEntry levelEntry;
    public void Init(ZImageListEntry entry)
    {
        levelEntry = entry;
    }

    public override void OnClose()
    {
        base.OnClose();
        if (levelEntry != null)
        {
            if (levelEntry.IsWatchVideoToPlay)
            {
                var dialog = Singleton<ZUIManager>.Instance.PushDialog("Main_Video_Dialog") as ZMainVideoDialog;
                var orig_level = Singleton<ZPixelLevelManager>.Instance.GetOrCreatePixelLevelById(levelEntry.imageId);
                dialog.Init(orig_level, "TID_CODE_VIDEO_DESC_IAP");
            }
        }
    }
}
