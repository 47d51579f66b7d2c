/*
 * On the IAP button, closes itself and opens the purchase prompt.
 */
using UnityEngine;
using DG.Tweening;

public class ZMainImportLockedDialog : ZGameDialogBase
{
    public void OnDoIAP()
    {
        CloseDialog();
        Singleton<ZGameRuntime>.Instance.ShowPromptPurchaseDialog();
    }
}
