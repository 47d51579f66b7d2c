/*
 * Import guide: OnSelect sends ImportImage with the button's rect. The dialog closes on back, or
 * when the SDK reports ReadImageDone with result string "0".
 */
using UnityEngine;

public class ZMainImportGuideDialog : ZGameDialogBase
{
    public RectTransform buttonRt;

    private void Start()
    {
        GetEventComp().Listen<SDKManagerEvents.SDKManagerCB>(evt => {
            if (evt.cbType == SDKManagerEvents.CBType.ZenSDK_ReadImageDone)
            {
                if (evt.cbStr == "0")
                    CloseDialog();
            }
        });
    }

    public void OnBackHome()
    {
        CloseDialog();
    }

    public void OnSelect()
    {
        GetEventComp().Send(GameEvents.ImportImage.Create(buttonRt));
    }
}
