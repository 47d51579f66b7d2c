/*
 * Full-screen grid for the current holiday image event. After ShowDialog pushes it, SetData looks
 * up the event entry, fills the title, days-left text and banner sprite, and feeds the event's
 * image list into a recycling LoopListView2 with two or three images per row. The vertical scroll
 * offset is saved to PlayerPrefs on back and on RecordMainContentPosition, and SetData restores
 * it. Start resizes the viewport for banner visibility and closes the dialog once no image event
 * is current.
 */
using UnityEngine;
using UnityEngine.UI;
using SuperScrollView;
using DG.Tweening;

public class ZMainHolidayEventDialog : ZGameDialogBase
{
    public RectTransform Rect;
    public RectTransform mViewPort;
    static private string MAIN_Holiday_POSY_PREFS_KEY = "main_holiday_posy_prefs_key";
    public LoopListView2 mLoopListView;
    public Text titleDesc;
    public Text leftDayDesc;
    public Image bannerImage;

    private ZImageLevelList mImageLevelList;
    private ZTableEvent.Entry mEntry;
    
    private Vector2 mAdoffset;
    private float mViewportHeigth;

    int mItemCountPerRow = 2;
    private int mListItemTotalCount = 0;
    private float screenWidth;
    private float mItemWidth;
    private float mItemHeigth;
    private void Awake() {
        isIgnoreMask = true;
    }

    void Start() {
        // This captures the designed viewport height before any banner change; HandleBanner always
        // works from it, so repeated banner toggles never shrink the viewport cumulatively.
        mViewportHeigth = mViewPort.sizeDelta.y;
        // Banner space is 42 units, or 60 on an iPhone X layout, passed through ConvertAdSize.
        int addY = 42;
        if (IsIphoneX())
        {
            addY += 18;
        }
        mAdoffset = new Vector2(0, ZPlatformUtils.Instance.ConvertAdSize(addY));
        mAdoffset.x = 0;
        // The banner may already be up before this dialog starts, so the layout is adjusted here
        // instead of waiting for the next BannerState event.
        if (Singleton<ZBannerAdManager>.Instance.IsBannerShowing())
        {
            HandleBanner(true);
        }
        var eventComp = GetEventComp();
        eventComp.Listen<GameEvents.BannerState>(evt => {
            HandleBanner(evt.show);
        });
        eventComp.Listen<GameEvents.Events_InDuration>((evt) => {
            // The event period has ended once the collection has no current image event, so the
            // dialog closes.
            ZEventTask task = evt.events.GetCurrentImageEvent();
            if (task == null) {
                OnClose();
                return;
            }
        });
        eventComp.Listen<GameEvents.RecordMainContentPosition>((evt) => {
            PlayerPrefs.SetFloat(MAIN_Holiday_POSY_PREFS_KEY, mLoopListView.ScrollRect.content.localPosition.y);
        });
    }

    protected override bool HasBannerAd() {
        return true;
    }

    public static ZMainHolidayEventDialog ShowDialog() {
        ZMainHolidayEventDialog dialog = Singleton<ZUIManager>.Instance.PushDialog("Main_Holiday_Event_Dialog") as ZMainHolidayEventDialog;
        return dialog;
    }

    public void SetData(int eventId) {
        screenWidth = Rect.rect.width;
        // A width of exactly 720 keeps two items per row, and the grid resizing in
        // OnGetItemByIndex applies only above 720, with three per row.
        if (screenWidth > 720) {
            mItemCountPerRow = 3;
        }
        else {
            mItemCountPerRow = 2;
        }
        // Item width divides the screen into three columns; e.g. a width of 900 gives 900/3-20 =
        // 280, and row height 283.
        mItemWidth = screenWidth / 3 - 20;
        mItemHeigth = mItemWidth+3;

        mEntry = ZTableManager.Instance.GetEventByID(eventId);
        mImageLevelList = Singleton<ZImageListManager>.Instance.GetImageEventList(mEntry.ImagePicSource);
        ZLocalizeLabel.SetText(titleDesc, mEntry.ImageBannerDesc);
        string timelestTxt = Singleton<ZLocalizationManager>.Instance.Translate("TID_CODE_EVENT_TIME_LEFT");
        var task = Singleton<ZGameRuntime>.Instance.GetLogic<ZEventLogic>().GetEventsCollection().GetCurrentImageEvent();
        // Clamped to at least 1, so a final partial day, or any zero or negative result, reads as
        // 1.
        int leftDays = Mathf.Max(task.EndDays(), 1);
        leftDayDesc.text = string.Format(timelestTxt, leftDays);
        bannerImage.overrideSprite = Resources.Load(mEntry.ImageBanner, typeof(Sprite)) as Sprite;


        mListItemTotalCount = mImageLevelList.Count;
        // The row count is the ceiling of images over per-row count; e.g. 7 images at 3 per row
        // gives 2 full rows plus 1, making 3 rows.
        int count = mListItemTotalCount / mItemCountPerRow;
        if (mListItemTotalCount % mItemCountPerRow>0) {
            count += 1;
        }
        mLoopListView.InitListView(count, OnGetItemByIndex);

        float posY = PlayerPrefs.GetFloat(MAIN_Holiday_POSY_PREFS_KEY, 0);
        // The start row is the saved offset over row height (e.g. 850 / 283 gives row 3). The
        // content is then set to the exact saved offset to keep the remainder within that row.
        int startItemIndex = (int)(posY / mItemHeigth);
        mLoopListView.MovePanelToItemIndex(startItemIndex, 0);
        mLoopListView.ScrollRect.content.localPosition = new Vector3(0, posY, 0);
    }

    /// <summary>
    /// Hidden while the home or paint screen covers it; the paint screen also hides the status bar,
    /// which OnBack shows again.
    /// </summary>
    public override void OnLoseTop(string newTopPrefab) {
        base.OnLoseTop(newTopPrefab);
        if (newTopPrefab == "Main_Home_New_Dialog") {
            gameObject.SetActive(false);
        }
        else if (newTopPrefab == "Main_PaintView_Dialog") {
            StatusBarManager.Show(false);
            gameObject.SetActive(false);
        }
    }

    public override void OnBecomeTop() {
        base.OnBecomeTop();
        gameObject.SetActive(true);
    }

    public void OnBack() {
        StatusBarManager.Show(true);
        CloseDialog();
        PlayerPrefs.SetFloat(MAIN_Holiday_POSY_PREFS_KEY, mLoopListView.ScrollRect.content.localPosition.y);
    }

    /// <summary>
    /// The index is a row number, and slot i shows image index*perRow+i. E.g. row 2 at 3 per row
    /// covers images 6, 7 and 8. Slots past the image count or without data are hidden.
    /// </summary>
    LoopListViewItem2 OnGetItemByIndex(LoopListView2 listView, int index) {
        if (index < 0) {
            return null;
        }

        var item = listView.NewListViewItem("ItemPrefab1");
        var itemScript = item.GetComponent<ZMainEventListViewLine>();

        // Pooled rows get this setup once. On wide screens the cells, the 21-unit left padding and
        // the row size are set from the computed item width and height.
        if (item.IsInitHandlerCalled == false) {
            item.IsInitHandlerCalled = true;
            itemScript.Init(mItemCountPerRow);
            if (screenWidth > 720) {
                var gridLayoutGroup = item.GetComponent<GridLayoutGroup>();
                gridLayoutGroup.cellSize = new Vector2(mItemWidth, mItemWidth);
                gridLayoutGroup.padding = new RectOffset(21, 0, 0,0);
                var line = item.GetComponent<RectTransform>();
                line.sizeDelta = new Vector2(screenWidth, mItemHeigth);
            }
        }

        for (int i = 0; i < mItemCountPerRow; i++) {
            if (screenWidth > 720) {
                itemScript.mItemList[i].SetMaskImageWigth(mItemWidth);
            }
            int itemIndex = index * mItemCountPerRow + i;
            if (itemIndex >= mListItemTotalCount) {
                itemScript.mItemList[i].gameObject.SetActive(false);
                continue;
            }
            var imgEntry = mImageLevelList.GetItemDataByIndex(itemIndex);
            if (imgEntry != null) {
                itemScript.mItemList[i].gameObject.SetActive(true);
                itemScript.mItemList[i].SetItemData(mImageLevelList, imgEntry, itemIndex, mEntry.Id);
            }
            else {
                itemScript.mItemList[i].gameObject.SetActive(false);
            }
        }
        return item;
    }

    public void OnClickShowDesc() {
        ZMainHolidayEventDescDialog dialog = Singleton<ZUIManager>.Instance.PushDialog("Main_Holiday_Event_Desc_Dialog") as ZMainHolidayEventDescDialog;
        dialog.Init(mEntry.Id);
    }

    void HandleBanner(bool show) {
        if (show) {
            // While a banner shows, the viewport is the captured height minus the ad offset;
            // otherwise it returns to that height.
            mViewPort.sizeDelta = new Vector2(0, mViewportHeigth - mAdoffset.y);
        }
        else {
            mViewPort.sizeDelta = new Vector2(0, mViewportHeigth);
        }
    }
}
