/*
 * Draws one picture cell of an image list and handles its buttons. SetItemData binds the cell to a
 * list, an entry and that entry's index; most click handlers and two listeners re-read the entry
 * from the list by index. Listeners set up in Awake redraw parts of the cell when a video unlocks
 * its picture, when levels are refreshed, when a purchase is verified, or when purchase marks
 * should appear. Clicks open dialogs or send events that the pages and other cells act on.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using SuperScrollView;

public class ZMainListViewItem : ZComponentBase
{
    public RawImage mIcon;
    public Image mStarIcon;
    public Image mFindSimilarIcon;
    public Image mNeedPurchaseIcon;
    public Image mIsNewIcon;
    public Image mVideoIcon;
    public Image mDeleteIcon;
    public Image mFinishIcon;
    /// <summary>
    /// SetItemData fills these debug labels and shows them only in alpha and beta builds.
    /// </summary>
    public Text levelId; //test
    public Text orderId; //test

    /// <summary>
    /// These are all set by SetItemData. Until then the list and entry are null and the index is
    /// -1, which the listeners check before doing anything.
    /// </summary>
    ZImageLevelList mImageLevelList;
    ZImageLevelEntry mImageLevelEntry;
    int mItemDataIndex = -1;

    void Awake()
    {
        GetEventComp().Listen<GameEvents.VideoLevelUnlocked>(delegate (GameEvents.VideoLevelUnlocked evt)
        {
            if (mImageLevelList == null)
            {
                return;
            }
            // The entry is looked up again by index, so the cell acts on whatever the list now
            // holds at its slot.
            ZImageLevelEntry tmp = mImageLevelList.GetItemDataByIndex(mItemDataIndex);
            if (tmp == null)
            {
                return;
            }
            // Only the cell showing the unlocked picture redraws.
            if (evt.id != tmp.imageId)
            {
                return;
            }
            SetItemData(mImageLevelList, tmp, mItemDataIndex, false);
        });
        GetEventComp().Listen<PixelLevelEvents.RefreshLevelItem>(delegate (PixelLevelEvents.RefreshLevelItem evt)
        {
            if(mImageLevelEntry == null)
            {
                return;
            }
            // This listener uses the stored entry directly and updates just the finished mark and
            // preview texture.
            var level = Singleton<ZPixelLevelManager>.Instance.GetOrCreatePixelLevelById(mImageLevelEntry.imageId);
            mFinishIcon.gameObject.SetActive(level.LevelFinished());
            mIcon.texture = level.GetPreviewTexture();
        });
        GetEventComp().Listen<GameEvents.IAP_PurchaseVerified>(delegate (GameEvents.IAP_PurchaseVerified evt) {
            if(mImageLevelList == null)
            {
                return;
            }

            ZImageLevelEntry tmp = mImageLevelList.GetItemDataByIndex(mItemDataIndex);
            if (tmp == null)
            {
                return;
            }

            // After a purchase, only cells whose entry no longer needs a purchase redraw; cells
            // that are still locked keep their look.
            if(tmp.IsNeedPurchaseToPlay)
            {
                return;
            }
            SetItemData(mImageLevelList, tmp, mItemDataIndex, false);
        });

        GetEventComp().Listen<GameEvents.NeedShowPurchase>(delegate (GameEvents.NeedShowPurchase evt)
        {
            if(mImageLevelEntry == null || mNeedPurchaseIcon == null)
            {
                return;
            }
            // The purchase mark follows the entry's current flag, so one cell sending this event
            // updates every listening cell.
            mNeedPurchaseIcon.gameObject.SetActive(mImageLevelEntry.IsNeedShowPurchaseMark);
        });
    }

    public void Init()
    {
        // Called once per pooled row through ZMainListViewLine.Init, so handlers are attached once
        // and SetItemData only changes the data they read.
        ClickEventListener.Get(mStarIcon.gameObject).SetClickEventHandler(OnStarClicked);
        ClickEventListener.Get(mFindSimilarIcon.gameObject).SetClickEventHandler(OnFindSimilar);
        ClickEventListener.Get(mNeedPurchaseIcon.gameObject).SetClickEventHandler(OnNeedPurchaseClicked);
        ClickEventListener.Get(mVideoIcon.gameObject).SetClickEventHandler(OnVideoClicked);
        ClickEventListener.Get(mDeleteIcon.gameObject).SetClickEventHandler(OnDeleteClicked);
        ClickEventListener.Get(gameObject).SetClickEventHandler(OnItemClicked);
    }

    void OnDeleteClicked(GameObject obj)
    {
        if (mImageLevelEntry == null)
        {
            return;
        }
        // Deleting needs a confirmation dialog, and only the choice with index 1 goes ahead. The
        // entry is read from mImageLevelEntry when the choice is made, not when the dialog opens.
        ZCommonMessageDialog comfirmDialogImage = ZCommonMessageDialog.Show(true, (int index) => {
            if(index == 1)
            {
                // The picture is first removed from user data and its file deleted. The image
                // lists are then rebuilt from the table and that user data before the refresh
                // events go out, so cells and pages re-read lists that no longer hold it.
                Singleton<ZGameRuntime>.Instance.userData.RemoveImage(mImageLevelEntry.imageId);
                Singleton<ZPixelLevelManager>.Instance.DeleteFile(mImageLevelEntry.imageId);

                Singleton<ZImageListManager>.Instance.Init(
                ZTableManager.Instance.GetImage(),
                Singleton<ZGameRuntime>.Instance.userData);
                GetEventComp().Send(ZGameEventBase<PixelLevelEvents.RefreshLevelItem>.Create());
                GetEventComp().Send(ZGameEventBase<GameEvents.RefreshImagePageItems>.Create());
            }
        });
        ZLocalizeLabel.SetText(comfirmDialogImage.messageLabel, "TID_CODE_DELETE_PICTURE_DESC");
        ZLocalizeLabel.SetText(comfirmDialogImage.buttonLeftLabel, "TID_UI_NO");
        ZLocalizeLabel.SetText(comfirmDialogImage.buttonRightLabel, "TID_UI_Yes");
    }
    public void OnVideoClicked(GameObject obj)
    {
        // Opens the video dialog for this picture with the common description key.
        ZImageLevelEntry mEntry = mImageLevelList.GetItemDataByIndex(mItemDataIndex);
        if (mEntry == null)
        {
            return;
        }

        var videoDialog = Singleton<ZUIManager>.Instance.PushDialog("Main_Video_Dialog") as ZMainVideoDialog;
        var levelData = Singleton<ZPixelLevelManager>.Instance.GetOrCreatePixelLevelById(mEntry.imageId);
        videoDialog.Init(levelData, "TID_CODE_VIDEO_DESC_COMMON");
    }

    void OnNeedPurchaseClicked(GameObject obj)
    {
        ZImageLevelEntry mEntry = mImageLevelList.GetItemDataByIndex(mItemDataIndex);
        if (mEntry == null)
        {
            return;
        }
        // Users who have already purchased get no purchase prompt from the mark.
        if(Singleton<ZGameRuntime>.Instance.userData.AlreadyPurchased)
        {
            return;
        }
        
        // The prompt dialog receives the entry so it shows this picture's purchase offer.
        var dialog = Singleton<ZUIManager>.Instance.PushDialog("Main_Prompt_Purchase") as ZMainPromptPurchase;
        dialog.Init(mEntry);
    }

    void OnFindSimilar(GameObject obj)
    {
        ZImageLevelEntry mEntry = mImageLevelList.GetItemDataByIndex(mItemDataIndex);
        if (mEntry == null)
        {
            return;
        }
        Debug.Log("OnFindSimilar for" + mEntry.imageId + " clicked");

        // Sends the list and this cell's index; the page holding that same list reorders similar
        // pictures after it.
        GetEventComp().Send(
            GameEvents.ReorderSameGroupImageItems.Create(mImageLevelList, mItemDataIndex));
    }

    void OnItemClicked(GameObject obj)
    {
        ZImageLevelEntry mEntry = mImageLevelList.GetItemDataByIndex(mItemDataIndex);
        if (mEntry == null)
        {
            return;
        }

        // Clicking a locked picture whose mark is not showing broadcasts NeedShowPurchase, so
        // every cell updates its mark. The click event itself is still sent after that.
        if (Singleton<ZPixelLevelManager>.Instance.AllDeblock
            == false
            && mEntry.IsNeedShowPurchaseMark
            && mNeedPurchaseIcon.gameObject.activeInHierarchy == false)
        {
            GetEventComp().Send(ZGameEventBase<GameEvents.NeedShowPurchase>.Create());
        }

        Debug.Log("Item" + mEntry.imageId + " clicked" + "  " + mItemDataIndex);
        GetEventComp().Send(GameEvents.GameItemClicked.Create(mEntry));
    }


    void OnStarClicked(GameObject obj)
    {
        ZImageLevelEntry mEntry = mImageLevelList.GetItemDataByIndex(mItemDataIndex);
        if(mEntry == null)
        {
            return;
        }
        Debug.Log("Star of" + mEntry.imageId + " clicked");
    }

    /// <summary>
    /// Binds the cell and sets every icon from the entry and its pixel level. It is called when a
    /// row is built and again from the listeners with showAnim false.
    /// </summary>
    public void SetItemData(ZImageLevelList imageLevelList, ZImageLevelEntry imageLevelEntry, int itemIndex, bool showAnim, int animIndex = 0)
    {
        mImageLevelList = imageLevelList;
        mImageLevelEntry = imageLevelEntry;
        mItemDataIndex = itemIndex;

        var imageLevelData = Singleton<ZPixelLevelManager>.Instance.GetOrCreatePixelLevelById(imageLevelEntry.imageId);

        if (ZGameConfig.BuildEnv == "alpha" || ZGameConfig.BuildEnv == "beta")
        {
            levelId.text = imageLevelData.LevelId;
            orderId.text = imageLevelEntry.GetOrder().ToString();
            levelId.gameObject.SetActive(true);
            orderId.gameObject.SetActive(true);
        }
        else
        {
            levelId.gameObject.SetActive(false);
            orderId.gameObject.SetActive(false);
        }

        if (imageLevelData != null && imageLevelData.IsValid())
        {
            mIcon.texture = imageLevelData.GetPreviewTexture();
            SetRawImageMaskSize(imageLevelData);
        }

        // The purchase mark, new badge and finished mark follow the entry and level state each
        // time the cell is bound.
        mNeedPurchaseIcon.gameObject.SetActive(mImageLevelEntry.IsNeedShowPurchaseMark);
        mIsNewIcon.gameObject.SetActive(mImageLevelEntry.IsNew);
        mFinishIcon.gameObject.SetActive(imageLevelData.LevelFinished());

        // Cells in the completed-pictures list show only the delete button; other lists show
        // find-similar and, for video-gated pictures, the video button.
        if (mImageLevelList.IsCompletedImageList)
        {
            mDeleteIcon.gameObject.SetActive(true);
            mVideoIcon.gameObject.SetActive(false);
            mFindSimilarIcon.gameObject.SetActive(false);
        }
        else
        {
            mDeleteIcon.gameObject.SetActive(false);
            mVideoIcon.gameObject.SetActive(mImageLevelEntry.IsWatchVideoToPlay);
            mFindSimilarIcon.gameObject.SetActive(true);
        }

        if (showAnim)
        {
            transform.localScale = new Vector3(0, 0, 1);
            // The cell starts at zero scale, and its appear animation starts 0.05 seconds per
            // animIndex later; animIndex 4 waits 0.2 seconds. Without showAnim the scale is
            // restored to full, since pooled cells may still be at zero.
            GameUtils.Delay(this, 0.05f * animIndex, () => {
                PlayAnimation("Item_appear", null);
            });
        }
        else
        {
            transform.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// level数据对应的mask大小：40 -- 90 对应 210 -- 288
    /// </summary>
    private void SetRawImageMaskSize(ZPixelLevel level)
    {
        // Width and height are each clamped to 40 to 90 before mapping, so a level 120 wide maps
        // as 90.
        int tmpWidth;
        if (level.Width < 40)
        {
            tmpWidth = 40;
        }
        else if (level.Width > 90)
        {
            tmpWidth = 90;
        }
        else
        {
            tmpWidth = level.Width;
        }

        int tmpHeight;
        if (level.Height < 40)
        {
            tmpHeight = 40;
        }
        else if (level.Height > 90)
        {
            tmpHeight = 90;
        }
        else
        {
            tmpHeight = level.Height;
        }

        // This is integer arithmetic, so the step truncates: width 65 gives 78*25/50 = 39 and a
        // mask of 249, width 41 gives 211, and the ends are 210 and 288.
        float maskWidth = 210 + 78 * (tmpWidth - 40) / 50;
        float maskHeight = 210 + 78 * (tmpHeight - 40) / 50;

        // The size goes on the icon's parent, which acts as the mask around the preview.
        mIcon.transform.parent.GetComponent<RectTransform>().sizeDelta = new Vector2(maskWidth, maskHeight);
    }
}
