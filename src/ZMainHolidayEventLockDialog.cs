/*
 * Locked holiday-event dialog: its purchase button opens the prompt-purchase dialog set up for the
 * event and closes this one. It also closes itself when an Events_InDuration event reports no
 * current image event.
 */
using UnityEngine;
using UnityEngine.UI;
using SuperScrollView;
using DG.Tweening;

public class ZMainHolidayEventLockDialog : ZGameDialogBase
{
    public void OnClickPurchase() {
        
        var dialog = Singleton<ZGameRuntime>.Instance.ShowPromptPurchaseDialog() as ZMainPromptPurchase;
        dialog.InitByEvent();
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
