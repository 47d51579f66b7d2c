/*
 * Welcome purchase dialog that labels two buy buttons with the localized store prices of the
 * one-month and one-year unlimited-access products. It also labels each discount badge with a
 * value taken from that product's store-table Sale. Each buy handler sends a purchase event tagged
 * with the WELCOME condition and logs the click for tracking. The second class adds nothing to the
 * base dialog.
 */
using UnityEngine;
using UnityEngine.UI;

public class ZMainIapWelcomeDialogWMY : ZMainIapWelcomeDialog
{
    public Text _buttonTextBuy1Month;
    public Text _buttonTextBuy1Year;
    public Text _discountTextBuy1Month;
    public Text _discountTextBuy1Year;

    public override void Start()
    {
        base.Start();

        ZLocalizeLabel.SetText(_buttonTextBuy1Month, "TID_CODE_BUY_1MONTH",
            Singleton<ZIAP.ZIAPManager>.Instance.GetLocalizedPriceById(ZPurchaseLogic.PRODUCT_UNLIMITACCESS_1MONTH_ID));
        ZLocalizeLabel.SetText(_buttonTextBuy1Year, "TID_CODE_BUY_1YEAR",
            Singleton<ZIAP.ZIAPManager>.Instance.GetLocalizedPriceById(ZPurchaseLogic.PRODUCT_UNLIMITACCESS_1YEAR_ID));
        // The discount shown is 100 minus the table's Sale value; e.g. a Sale of 70 formats the
        // label with 30.
        ZLocalizeLabel.SetText(_discountTextBuy1Month, "TID_CODE_DISCOUNT",
            100- ZTableManager.Instance.GetIapStore().GetEntryByID(ZPurchaseLogic.PRODUCT_UNLIMITACCESS_1MONTH_ID).Sale);
        ZLocalizeLabel.SetText(_discountTextBuy1Year, "TID_CODE_DISCOUNT",
            100 - ZTableManager.Instance.GetIapStore().GetEntryByID(ZPurchaseLogic.PRODUCT_UNLIMITACCESS_1YEAR_ID).Sale);
    }

    public void OnBuy1Month()
    {
        // The purchase is requested as an event rather than run here, so the IAP_Purchase listener
        // performs the transaction.
        GetEventComp().Send(GameEvents.IAP_Purchase.Create(ZPurchaseLogic.PRODUCT_UNLIMITACCESS_1MONTH_ID, ZPurchaseLogic.PurchaseCondition.WELCOME));
        Singleton<ZTrackingManager>.Instance.LogIapClick(null, ZPurchaseLogic.PRODUCT_UNLIMITACCESS_1MONTH_ID, "welcome");
    }

    public void OnBuy1Year()
    {
        GetEventComp().Send(GameEvents.IAP_Purchase.Create(ZPurchaseLogic.PRODUCT_UNLIMITACCESS_1YEAR_ID, ZPurchaseLogic.PurchaseCondition.WELCOME));
        Singleton<ZTrackingManager>.Instance.LogIapClick(null, ZPurchaseLogic.PRODUCT_UNLIMITACCESS_1YEAR_ID, "welcome");
    }
}

public class ZMainIapWelcomeInfoDialog : ZMainIapWelcomeDialog
{
}
