/*
 * Dialog tied to one image entry with two options: buy through the event-configured purchase
 * prompt, or watch a rewarded video. Init must run before OnWatch, because the video event carries
 * that entry's imageId with the TURN_IMAGE reason. Like the lock dialog, it closes when no image
 * event is current.
 */
using UnityEngine;
using UnityEngine.UI;
using SuperScrollView;
using DG.Tweening;

public class ZMainHolidayEventTurnDialog : ZGameDialogBase
{
    ZImageListEntry mImageListEntry;
    public void Init(ZImageListEntry imageLevelEntry) {
        mImageListEntry = imageLevelEntry;
    }
    
    public void OnClickPurchase() {
        var dialog = Singleton<ZGameRuntime>.Instance.ShowPromptPurchaseDialog() as ZMainPromptPurchase;
        dialog.InitByEvent();
        OnClose();
    }

    public void OnWatch() {
        GetEventComp().Send(GameEvents.ZAdShowRewardVideoEvent.Create(false, ZAdLogic.ShowVideoReason.TURN_IMAGE, mImageListEntry.imageId));
        OnClose();
    }
    
    public void OnBack() {
        CloseDialog();
    }

    private void Start() {
        GetEventComp().Listen<GameEvents.Events_InDuration>((evt) => {
            ZEventTask task = evt.events.GetCurrentImageEvent();
            if (task == null) {
                OnClose();
                return;
            }
        });
    }
}
