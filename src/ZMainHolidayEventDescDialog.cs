using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Dialog that describes the holiday event, with a subscription offer for non-subscribers.
/// </summary>
public class ZMainHolidayEventDescDialog : ZGameDialogBase
{

    /// <summary>
    /// The title UI object.
    /// </summary>
    public Text title;
    /// <summary>
    /// The desc UI object.
    /// </summary>
    public Text desc;
    /// <summary>
    /// The enter UI object.
    /// </summary>
    public Text enter;

    /// <summary>
    /// The purchase UI object.
    /// </summary>
    public GameObject purchaseObj;

    /// <summary>
    /// Init the specified eventId.
    /// </summary>
    /// <param name="eventId">Event identifier.</param>
    public void Init(int eventId)
    {
        var eventEntry = ZTableManager.Instance.GetEventByID(eventId);

        ZLocalizeLabel.SetText(title, eventEntry.ImageTitle);

        string formatString = ZLocalizationManager.Instance.Translate(eventEntry.ImageDesc);

        // The description template gets the unlock cooldown in whole hours, because the integer
        // division truncates. Example: 7200 seconds becomes 2.
        desc.text = string.Format(formatString, eventEntry.UnlockCd / 3600);

        // Subscribers see a plain confirm button and no purchase offer.
        if (ZGameRuntime.Instance.userSubscriptionData.HasActiveSubscription())
        {
            enter.text = ZLocalizationManager.Instance.Translate("TID_UI_CONFIRM");
            purchaseObj.SetActive(false);
        }
        else
        {
            enter.text = ZLocalizationManager.Instance.Translate("TID_UI_TURN_ALL_PIC");
            purchaseObj.SetActive(true);
        }
    }

    /// <summary>
    /// Raises the click purchase event.
    /// </summary>
    public void OnClickPurchase()
    {
        // The purchase prompt is skipped if a subscription became active while this dialog was
        // open.
        if (ZGameRuntime.Instance.userSubscriptionData.HasActiveSubscription() == false)
        {
            var dialog = ZGameRuntime.Instance.ShowPromptPurchaseDialog() as ZMainPromptPurchase;
            dialog.InitByEvent();
        }

        OnClose();
    }

    public void OnBack()
    {
        CloseDialog();
    }
    
    /// <summary>
    /// START this instance.
    /// </summary>
    void Start()
    {
        GetEventComp().Listen<GameEvents.Events_InDuration>(evt =>
        {
            // Closes itself once the image event has ended, so it never describes an event that no
            // longer exists.
            if (evt.events.GetCurrentImageEvent() == null)
            {
                OnClose();
            }
        });
    }
}
