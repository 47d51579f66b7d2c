/*
 * Shows one of three text pages in a dialog: terms, privacy policy or help. Init picks the
 * localised title and body and shows the button row only for help. The help body fills a
 * platform-specific template with the weekly subscription's localized price and free days, and is
 * filled again when IAP reports it has initialised. Opening and closing are logged.
 */
using UnityEngine;
using UnityEngine.UI;

public class ZMainPrivacyPolicy : ZGameDialogBase
{
    public enum ContentType
    {
        TERMS_OF_PRIVACY,
        PRIVACY_POLICY,
        HELP
    }
    [SerializeField]
    public Text _titleTxt;
    [SerializeField]
    public Text _contentTxt;
    public GameObject _buttons;
    public Scrollbar _scrollBar;

    private ContentType _currentType;

    // Use this for initialization
    void Start()
    {
        GetEventComp().Listen<GameEvents.IAP_PurchaseInitialized>(evt =>
                {
                    UpdateHelpContent();
                });
        Singleton<ZTrackingManager>.Instance.LogFreshUserEvent("open_info");
    }

    public void Init(ContentType type)
    {
        _currentType = type;
        switch (type)
        {
            case ContentType.HELP:
                _buttons.SetActive(true);
                ZLocalizeLabel.SetText(_titleTxt, "TID_CODE_HELP");
                UpdateHelpContent();
                break;
            case ContentType.PRIVACY_POLICY:
                _buttons.SetActive(false);
                ZLocalizeLabel.SetText(_titleTxt, "TID_CODE_PRIVACY_POLICY");
                ZLocalizeLabel.SetText(_contentTxt, "TID_CODE_PRIVACY_POLICY_DESC");
                break;
            case ContentType.TERMS_OF_PRIVACY:
                _buttons.SetActive(false);
                ZLocalizeLabel.SetText(_titleTxt, "TID_CODE_TERMS_OF_PRIVACY");
                ZLocalizeLabel.SetText(_contentTxt, "TID_CODE_TERMS_OF_PRIVACY_DESC");
                break;
        }
        _scrollBar.value = 1;
    }

    /// <summary>
    /// Changes nothing unless the help page is open, so the IAP listener does nothing for the other
    /// pages; the template gets the price as {0} and the free days as {1}.
    /// </summary>
    private void UpdateHelpContent()
    {
        if (_currentType == ContentType.HELP)
        {
            string price = Singleton<ZIAPManager>.Instance.GetLocalizedPriceById(ZPurchaseLogic.PRODUCT_UNLIMITACCESS_1WEEK_ID);
            int subDate = ZTableManager.Instance.GetIapStoreByID(ZPurchaseLogic.PRODUCT_UNLIMITACCESS_1WEEK_ID).SubscriptionFreeDays;
            if (Application.platform == RuntimePlatform.Android)
            {
                _contentTxt.text = string.Format(Singleton<ZLocalizationManager>.Instance.Translate("TID_CODE_PURCHASE_HELP_DESC_ANDROID"), price, subDate);
            }
            else
            {
                _contentTxt.text = string.Format(Singleton<ZLocalizationManager>.Instance.Translate("TID_CODE_PURCHASE_HELP_DESC_IOS"), price, subDate);
            }
        }
    }

    public void OnPrivacyPolicy()
    {
        Application.OpenURL(ZGameConfig.PrivacyPolicyUrl);
    }

    public void OnTermsAndService()
    {
        Application.OpenURL(ZGameConfig.TermsOfUsUrl);
    }

    public void OnContinue()
    {
        CloseDialog();
    }

    /// <summary>
    /// OnContinue also closes through here, so close_info is logged after the base close.
    /// </summary>
    public override void CloseDialog()
    {
        base.CloseDialog();
        Singleton<ZTrackingManager>.Instance.LogFreshUserEvent("close_info");
    }
}
