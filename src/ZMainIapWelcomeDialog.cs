/*
 * Shows the first-run weekly plan offer. Listeners close the dialog once a purchase is verified or
 * fails, and re-run UpdatePrice when the store finishes initializing. UpdatePrice also runs once
 * at Start with whatever price is known then. OnBuy1Week sends the purchase event and then an
 * environment event tagged "welcome". Opening and closing the dialog log fresh-user tracking
 * events.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ZMainIapWelcomeDialog : ZGameDialogBase
{
    public virtual void Start()
    {
        GetEventComp().Listen<GameEvents.IAP_PurchaseVerified>((GameEvents.IAP_PurchaseVerified evt) => {
            CloseDialog();
        });
        GetEventComp().Listen<GameEvents.IAP_PurchaseFailed>((GameEvents.IAP_PurchaseFailed evt) => {
            CloseDialog();
        });

        GetEventComp().Listen<GameEvents.IAP_PurchaseInitialized>((GameEvents.IAP_PurchaseInitialized evt) => {
            UpdatePrice();
        });
        UpdatePrice();

        // The buy button text is filled with the free-day count from the week product's store
        // table entry.
        ZLocalizeLabel.SetText(_buttonTxt, "TID_CODE_BUY_1WEEK", ZTableManager.Instance.GetIapStoreByID(ZPurchaseLogic.PRODUCT_UNLIMITACCESS_1WEEK_ID).SubscriptionFreeDays);
        Singleton<ZTrackingManager>.Instance.LogFreshUserEvent("open_iap_welcome");
    }

    private void UpdatePrice()
    {
        var localizedPrice = Singleton<ZIAPManager>.Instance.GetLocalizedPriceById(ZPurchaseLogic.PRODUCT_UNLIMITACCESS_1WEEK_ID);
        // The plain price line always shows the store's localized week price.
        ZLocalizeLabel.SetText(_purchasePrice, "TID_CODE_BUY_1WEEK_EXTRAINFO", localizedPrice);

        if (_salePrice != null && _limitPrice != null)
        {
            // Both sale labels start hidden and stay hidden unless the table gives a sale above 0
            // and a number can be read from the price.
            _salePrice.gameObject.SetActive(false);
            _limitPrice.gameObject.SetActive(false);

            var iapStore = ZTableManager.Instance.GetIapStoreByID(ZPurchaseLogic.PRODUCT_UNLIMITACCESS_1WEEK_ID);
            if (iapStore != null && iapStore.Sale > 0)
            {
                // Commas become dots so the pattern and the invariant-culture parse read
                // decimal-comma prices; for example, "4,99" becomes "4.99".
                localizedPrice = localizedPrice.Replace(",", ".");
                Match matchedResult = Regex.Match(localizedPrice, @"\d+\.?\d*");
                if (matchedResult.Success)
                {
                    _salePrice.gameObject.SetActive(true);
                    _limitPrice.gameObject.SetActive(true);
                    string price = matchedResult.Value;
                    float originPrice = float.Parse(price, CultureInfo.InvariantCulture);
                    // The crossed-out price is derived from the real price as a share of it. Price
                    // 4.99 with Sale 50 gives 4.99*100/50 = 9.98, rounded up to 10, minus 0.01 =
                    // 9.99.
                    string salePrice = GameUtils.ToLocalizedString(Mathf.CeilToInt(originPrice * 100 / iapStore.Sale) - 0.01f, "F2");
                    // Only the matched number is swapped, so the currency sign and layout of the
                    // localized price stay in the crossed-out label.
                    string discountPrice = localizedPrice.Replace(price, salePrice);
                    _salePrice.text = discountPrice;
                    // The off label gets 100 minus Sale, so a Sale of 50 shows 50.
                    ZLocalizeLabel.SetText(_limitPrice, "TID_CODE_SALE_OFF", 100- iapStore.Sale);
                }
            }
        }
    }

    public void OnBuy1Week()
    {
        GetEventComp().Send(GameEvents.IAP_Purchase.Create(ZPurchaseLogic.PRODUCT_UNLIMITACCESS_1WEEK_ID, ZPurchaseLogic.PurchaseCondition.FIRST_GUIDE));
        GetEventComp().Send(GameEvents.IAP_SetEnv.Create("welcome", 0));
    }

    public void OnTermsAndPricacy()
    {
        var dialog = Singleton<ZUIManager>.Instance.PushDialog("Main_Privacy_Policy") as ZMainPrivacyPolicy;

        dialog.Init(ZMainPrivacyPolicy.ContentType.TERMS_OF_PRIVACY);
    }

    public void OnHelp()
    {
        var dialog = Singleton<ZUIManager>.Instance.PushDialog("Main_Privacy_Policy") as ZMainPrivacyPolicy;

        dialog.Init(ZMainPrivacyPolicy.ContentType.HELP);
    }

    public override void OnPush(System.Action callback)
    {
        base.OnPush(callback);
    }

    public override void CloseDialog()
    {
        base.CloseDialog();
        // Closing is logged after the base close has run, for every close path, including the
        // purchase listeners.
        Singleton<ZTrackingManager>.Instance.LogFreshUserEvent("close_iap_welcome");
    }

    public void OnRestorePurchase()
    {
        GetEventComp().Send(ZGameEventBase<GameEvents.IAP_RestorePurchase>.Create());
    }

    public Text _purchasePrice;
    public Text _salePrice;
    public Text _limitPrice;
    public Text _buttonTxt;
}
