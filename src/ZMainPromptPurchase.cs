/*
 * Dialog offering the one-week unlimited-access product. It shows the localized price and free
 * days, sends purchase and restore requests as events, and closes itself once a purchase is
 * verified. The InitBy* methods set the source tag that OnBuy1Week sends along with the purchase.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ZMainPromptPurchase : ZPurchaseDialogBase
{

	public Text _buttonTxt;
	public Text _purchasePrice;
	/// <summary>
	/// Purchase source sent with IAP_SetEnv: "game" for a picture, or the InitBy* source.
	/// </summary>
	string _envSource = "game";
	// Use this for initialization
	void Start ()
	{
		GetEventComp ().Listen<GameEvents.IAP_PurchaseVerified> (delegate(GameEvents.IAP_PurchaseVerified evt) {
			CloseDialog ();
		});

		// The localized price may not be known until the store finishes initializing, so the label
		// is refreshed then as well as in Start.
		GetEventComp().Listen<GameEvents.IAP_PurchaseInitialized>(delegate (GameEvents.IAP_PurchaseInitialized evt)
		{
			UpdatePrice();
		});

		this.UpdatePrice();
		// The free-day count comes from the store table entry for the weekly product.
		ZLocalizeLabel.SetText(_buttonTxt,"TID_CODE_BUY_1WEEK", ZTableManager.Instance.GetIapStoreByID(ZPurchaseLogic.PRODUCT_UNLIMITACCESS_1WEEK_ID).SubscriptionFreeDays);
	}

    private void UpdatePrice()
	{
		ZLocalizeLabel.SetText(_purchasePrice, "TID_CODE_BUY_1WEEK_EXTRAINFO", Singleton<ZIAPManager>.Instance.GetLocalizedPriceById(ZPurchaseLogic.PRODUCT_UNLIMITACCESS_1WEEK_ID));
	}

	public void OnShowPurchaseDetail()
	{
		CloseDialog ();
		// Closes this dialog first, then opens the detailed view for the same level entry.
		var dlg = Singleton<ZUIManager>.Instance.PushDialog ("Main_Detailed_Purchase") as ZMainDetailedPurchase;
		dlg.Init (levelEntry);

	}

	public void OnPurchaseFreeTry()
	{
	}

	public void OnBuy1Week()
	{
		GetEventComp().Send(GameEvents.IAP_Purchase.Create(
					ZPurchaseLogic.PRODUCT_UNLIMITACCESS_1WEEK_ID, ZPurchaseLogic.PurchaseCondition.COMMON));
		// Sent right after the purchase request; the image id is 0 when no level entry is set.
		GetEventComp().Send(GameEvents.IAP_SetEnv.Create(_envSource, levelEntry != null ? levelEntry.imageId : 0));
	}

	public void InitByNoAds()
	{
		_envSource = "noads";
	}

	public void InitByBooster(string boosterId)
	{
		_envSource = "booster";
	}

	public void InitByEvent()
	{
		_envSource = "event";
	}

	public void OnRestorePurchase()
	{
		GetEventComp().Send(ZGameEventBase<GameEvents.IAP_RestorePurchase>.Create());
	}

	public void OnTermsAndPricacy()
	{
		var dlg = Singleton<ZUIManager>.Instance.PushDialog("Main_Privacy_Policy") as ZMainPrivacyPolicy;
		dlg.Init(ZMainPrivacyPolicy.ContentType.TERMS_OF_PRIVACY);
	}

	public void OnHelp()
	{
		var dlg = Singleton<ZUIManager>.Instance.PushDialog("Main_Privacy_Policy") as ZMainPrivacyPolicy;
		dlg.Init(ZMainPrivacyPolicy.ContentType.HELP);
	}

    public override void OnPush(System.Action callback)
    {
        base.OnPush(callback);
    }

}
