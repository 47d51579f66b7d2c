/*
 * Opens the purchase prompt set up for removing ads, then pops this dialog off the UI stack.
 */
using UnityEngine;
using DG.Tweening;

public class ZMainNoAdsDialog : ZGameDialogBase
{
    public void OnPurchase()
    {
        var dialog = Singleton<ZGameRuntime>.Instance.ShowPromptPurchaseDialog() as ZMainPromptPurchase;
        dialog.InitByNoAds();
        Singleton<ZUIManager>.Instance.PopDialog(this);
    }
}
