/*
 * Home screen whose bottom menu switches between the list pages in PageList. Start runs the GDPR
 * check and listens for banner state and paint entry. It then calls Init, which initializes each
 * page with its index, shows the selected page and computes the banner offset. Switching menus or
 * importing saves user data and broadcasts RecordMainContentPosition so pages can store their
 * scroll offsets. Back on any other menu returns to menu 0; on menu 0 it asks to quit.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using SuperScrollView;

public class ZMainHomeNewDialog : ZGameDialogBase
{
    public ZMainListViewPageMain pageMain;
    public ZMainListViewPageMine pageMine;
    public RectTransform mBottomButtonRect;
    public RectTransform mImportButton;
    private Vector2 mAdoffset;
    private float mBottomRectHeight;

    /// <summary>
    /// bottomButtonTrans and PageList are matched by index in RefreshMenu, so PageList needs at
    /// least as many entries.
    /// </summary>
    public Transform[] bottomButtonTrans;
    public ZMainListViewPage[] PageList;

    private int menuPageIndex = 0;

    private void Awake()
    {
        StatusBarManager.Show(true);
    }

    void Start() {
        CheckGdpr();
        var eventComp = GetEventComp();
        eventComp.Listen<GameEvents.BannerState>(evt => {
            HandleBanner(evt.show);
        });

        eventComp.Listen<GameEvents.AfterEnterPaint>((evt) => {
            StatusBarManager.Show(false);
            gameObject.SetActive(false);
        });

        Init();
    }

    void CheckGdpr()
    {
        // Any nonzero stored value skips the prompt entirely.
        int gdpr = PlayerPrefs.GetInt("colorbox_gdpr", 0);
        if(gdpr != 0)
        {
            return;
        }

        string countryCode = ZPlatformUtils.Instance.GetCountryCode();
        Debug.LogFormat("GDPR >> GetCountryCode:{0}", countryCode);
        if (countryCode != null)
        {
            // Codes are compared upper-cased against EUR_COUNTRY. The first match shows the system
            // GDPR prompt with localized texts and stops, and a null code skips the prompt.
            foreach (var item in ZGameConfig.EUR_COUNTRY)
            {
                if (item == countryCode.ToUpper())
                {
                    string title = Singleton<ZLocalizationManager>.Instance.Translate("TID_UI_IMPORTANT_NEWS");
                    string msg = Singleton<ZLocalizationManager>.Instance.Translate("TID_UI_PRIVACY_UPDATA");
                    string ok = Singleton<ZLocalizationManager>.Instance.Translate("TID_UI_PRIVACY_POLICY_URL");
                    string quit = Singleton<ZLocalizationManager>.Instance.Translate("TID_UI_ACCEPT");
                    string url = "https://res.example/privacy/policy.html";
                    ZPlatformUtils.Instance.ShowSystemGdpr(title, msg, ok, url, quit, null);
                    Debug.LogErrorFormat("OTA >> nation return:{0}", item);
                    return;
                }
            }
        }
    }

    public override void OnLoseTop(string newTopPrefab)
    {
        base.OnLoseTop(newTopPrefab);
        // The home screen hides under the paint view or the holiday event list; OnBecomeTop shows
        // it again.
        if (newTopPrefab == "Main_PaintView_Dialog")
        {
            StatusBarManager.Show(false);
            gameObject.SetActive(false);
        }
        else if (newTopPrefab == "Main_Holiday_Event_Dialog")
        {
            gameObject.SetActive(false);
        }
    }

    public override void OnBecomeTop()
    {
        base.OnBecomeTop();
        gameObject.SetActive(true);
    }

    public void OnImport()
    {
        //进入东西图标之前记录下当前普通图片列表的位置
        Singleton<ZGameRuntime>.Instance.userData.SaveToFile();
        GetEventComp().Send(GameEvents.RecordMainContentPosition.Create());
        GetEventComp().Send(GameEvents.ImportImageOpen.Create(mImportButton));
    }

    public void OnClickMenu(int index)
    {
        // Re-clicking the current menu returns early, so nothing is saved or broadcast.
        if (index == menuPageIndex)
        {
            return;
        }
        menuPageIndex = index;
        RefreshMenu();
        Singleton<ZGameRuntime>.Instance.userData.SaveToFile();
        GetEventComp().Send(GameEvents.RecordMainContentPosition.Create());
    }

    public void RefreshMenu()
    {
        for(int i = 0; i< bottomButtonTrans.Length;i++)
        {
            bool isOn = (i == menuPageIndex);
            Transform trans = bottomButtonTrans[i];
            GameUtils.FindChildRecursive(trans, "yes").gameObject.SetActive(isOn);
            GameUtils.FindChildRecursive(trans, "no").gameObject.SetActive(!isOn);
            
            // Pages stay active, but only the selected page's contentNode is visible.
            GameUtils.FindChildRecursive(PageList[i].transform, "contentNode").gameObject.SetActive(isOn);
        }
    }

    void HandleBanner(bool show) {

        // Each page adjusts first; the bottom bar then grows by the ad offset while a banner shows
        // and returns to its captured height otherwise.
        for (int i = 0; i < PageList.Length; i++) {
            PageList[i].HandleBanner(show);
        }
        if (show) {
            mBottomButtonRect.sizeDelta = new Vector2(0, mBottomRectHeight + mAdoffset.y);
        }
        else {
            mBottomButtonRect.sizeDelta = new Vector2(0, mBottomRectHeight);
        }
    }

    public void Init()
    {
        for (int i = 0; i < PageList.Length; i++)
        {
            PageList[i].Init(i);
        }

        RefreshMenu();
        // HandleBanner always works from this captured height, so banner toggles never accumulate.
        mBottomRectHeight = mBottomButtonRect.sizeDelta.y;

        int addY = 42;
        if (IsIphoneX()) {
            addY += 18;
        }
        mAdoffset = new Vector2(0, ZPlatformUtils.Instance.ConvertAdSize(addY));
        // The offset (42, or 60 on iPhone X, through ConvertAdSize) goes through the bar's
        // InverseTransformVector, so sizeDelta changes in the bar's local units.
        mAdoffset = mBottomButtonRect.InverseTransformVector(mAdoffset);
    }

    protected override bool HasBannerAd() {
        return true;
    }

    public override void OnBackKey() {
        if (menuPageIndex == 0) {
            GetEventComp().Send(ZGameEventBase<GameEvents.GameAskForQuit>.Create());
        }
        else {
            OnClickMenu(0);
        }
    }
}
