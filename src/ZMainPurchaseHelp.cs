/*
 * Help dialog that formats a localized template with the weekly product's local price and can open
 * the privacy policy dialog.
 */
using UnityEngine;
using UnityEngine.UI;


public class ZMainPurchaseHelp : ZGameDialogBase
{
	public Text mPurchaseHelpDesc;
	// Use this for initialization
	void Start ()
	{
		mPurchaseHelpDesc.text = string.Format( Singleton<ZLocalizationManager>.Instance.Translate("TID_UI_PURCHASE_HELP_DESC"),
			Singleton<ZIAPManager>.Instance.GetLocalizedPriceById( ZPurchaseLogic.PRODUCT_UNLIMITACCESS_1WEEK_ID));
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	public void OnPrivacyPolicy()
	{
		Singleton<ZUIManager>.Instance.PushDialog("Main_Privacy_Policy");
	}

}
