/*
 * Every button closes the dialog. Retry resends the weekly purchase with the FIRST_GUIDE
 * condition, and Restore sends a restore-purchase request.
 */
using UnityEngine;
using UnityEngine.UI;


public class ZMainWelcomeFailedDialog : ZGameDialogBase {
	
	// Use this for initialization
	void Start () {
	
	}

	public void OnCancel()
	{
		CloseDialog ();
	}

	public void OnRetry()
	{
		CloseDialog ();
		GetEventComp ().Send (GameEvents.IAP_Purchase.Create(ZPurchaseLogic.PRODUCT_UNLIMITACCESS_1WEEK_ID,ZPurchaseLogic.PurchaseCondition.FIRST_GUIDE));
	}

	public void OnRestore()
	{
		CloseDialog ();
		GetEventComp ().Send (ZGameEventBase<GameEvents.IAP_RestorePurchase>.Create());
	}
	
}
