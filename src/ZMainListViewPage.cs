/*
 * Fills one vertical picture list inside the home pager, two pictures per list row, from the
 * ZImageListManager list chosen by page index. Init binds the list, sizes it in rows and registers
 * listeners; OnGetItemByIndex then binds each row's two cells on demand. Drags that begin mostly
 * sideways are passed up to the parent ScrollRect so the pager can turn pages, while other drags
 * scroll this list. Listeners refresh the rows when pictures change, reorder them for find-similar
 * with a staggered appear animation, or grow the row count when a painted picture is added.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using SuperScrollView;

public class ZMainListViewPage : ZComponentBase
{
    /// <summary>
    /// A drag counts as sideways when |dx| minus |dy| exceeds this. For example, dx 12 and dy 4
    /// gives 8 and passes, while dx 6 and dy 3 gives 3 and stays vertical.
    /// </summary>
    public static readonly float HORIZON_MOVE_THREHOLD = 5f;

    /// <summary>
    /// Each list row holds this many cells, so row counts round up: 5 pictures make 3 rows.
    /// </summary>
    const int mItemCountPerRow = 2;
    public LoopListView2 mLoopListView;
    public GameObject mEmptyPlaceholder;
    int mListItemTotalCount;
    ZImageLevelList mImageLevelList;
    /// <summary>
    /// The animation flag is on only during one reorder refresh. mAnimIndex counts cells bound
    /// since the last reset and sets each cell's delay, and only cells after the start index
    /// animate.
    /// </summary>
    bool mShowCreateAnim = false;
    int mAnimIndex = 0;
    int mShowCreateAnimStartIndex = 0;
    int _pageIndex = 0;
    /// <summary>
    /// Set at drag start and kept until drag end, so a whole gesture goes to either the pager or
    /// this list.
    /// </summary>
    bool mIsHorizenDraging = false;
    /// <summary>
    /// Heights set in the prefab: the feature area above the list and the top item; the top
    /// button shows once the list is scrolled past mTopItemHeight.
    /// </summary>
    public float mFeaturePageViewHeight;
    public float mTopItemHeight;
    public GameObject mTopButtonObj;
    /// <summary>
    /// NaN means the list's original bottom offset has not been captured yet.
    /// </summary>
    float mListBottom = float.NaN;

    public void Init(int pageIndex)
    {
        _pageIndex = pageIndex;
        // Any other page index only logs and returns, leaving the list, listeners and scroll hooks
        // unset.
        if (pageIndex != ZImageListManager.ALL_IMAGE_INDEX && pageIndex != ZImageListManager.PAINTED_IMAGE_INDEX)
        {
            Debug.Log("Init listview page with invalid page index: " + pageIndex);
            return;
        }
        mImageLevelList = Singleton<ZImageListManager>.Instance.GetImageList(pageIndex);
        mListItemTotalCount = mImageLevelList.Count;
        mEmptyPlaceholder.SetActive(mListItemTotalCount <= 0);

        // The row count is the picture count divided by two, rounded up: 7 pictures give 3, plus 1
        // for the leftover, so 4 rows.
        int count = mListItemTotalCount / mItemCountPerRow;
        if(mListItemTotalCount % mItemCountPerRow > 0)
        {
            count++;
        }
        mAnimIndex = 0;
        // These parent-drag hooks let this list hand sideways drags to the pager.
        mLoopListView.mOnParentBeginDragAction = OnBeginDrag;
        mLoopListView.mOnParentDragAction = OnDraging;
        mLoopListView.mOnParentEndDragAction = OnEndDrag;
        mLoopListView.InitListView(count, OnGetItemByIndex);
        var rectTransform = GetComponent<RectTransform>();
        // Every scroll change updates the top button's visibility.
        mLoopListView.ScrollRect.onValueChanged.AddListener((pos) => OnScrollValueChanged());
        ListenOnEvents();
        InitSubClass();
    }

    /// <summary>
    /// Set-up of a page subclass, run at the end of Init.
    /// </summary>
    protected virtual void InitSubClass()
    {
    }

    public virtual void OnScrollValueChanged()
    {
        if (mTopButtonObj != null)
        {
            mTopButtonObj.SetActive(mLoopListView.ScrollRect.content.anchoredPosition.y > mTopItemHeight);
        }
    }

    public void ReSetContentPosition(float posY)
    {
        // Movement is stopped first so leftover scroll inertia cannot move the content away from
        // posY.
        mLoopListView.ScrollRect.StopMovement();
        mLoopListView.ScrollRect.content.anchoredPosition = new Vector2(mLoopListView.ScrollRect.content.anchoredPosition.x, posY);
    }

    /// <summary>
    /// Raises the bottom of the list by the banner height while a banner shows, as the home
    /// dialog does with its bottom bar.
    /// </summary>
    public void HandleBanner(bool show)
    {
        RectTransform listRect = mLoopListView.GetComponent<RectTransform>();
        // The original bottom is captured once, so repeated calls offset from it rather than
        // stacking banner heights.
        if (float.IsNaN(mListBottom))
        {
            mListBottom = listRect.offsetMin.y;
        }
        // The banner height is 60 on iPhone X and 42 elsewhere, passed through the platform's
        // ad-size conversion.
        float adHeight = ZPlatformUtils.Instance.ConvertAdSize(ZGameDialogBase.IsIphoneX() ? 60 : 42);
        listRect.offsetMin = new Vector2(listRect.offsetMin.x, show ? mListBottom + adHeight : mListBottom);
    }

    protected void Refresh(bool resetCount = false)
    {
        // The list is fetched again by page index rather than reusing the cached reference, so a
        // list rebuilt after a delete is picked up.
        mImageLevelList = Singleton<ZImageListManager>.Instance.GetImageList(_pageIndex);
        mListItemTotalCount = mImageLevelList.Count;
        mEmptyPlaceholder.SetActive(mListItemTotalCount <= 0);
        // Unless resetCount is set, the row count is not reset here, so a changed picture count
        // only changes which cells are hidden in the existing rows.
        if (resetCount)
        {
            SetListItemTotalCount(mListItemTotalCount);
            return;
        }
        mLoopListView.RefreshAllShownItem();
    }


    protected virtual void ListenOnEvents()
    {
        GetEventComp().Listen<GameEvents.RefreshImagePageItems>(delegate (GameEvents.RefreshImagePageItems evt)
        {
            // A general refresh keeps the row count and only redraws the shown rows.
            Refresh();
        });
        GetEventComp().Listen<GameEvents.ReorderSameGroupImageItems>(delegate (GameEvents.ReorderSameGroupImageItems evt)
        {
            // Only the page showing the list that sent the event reorders.
            if (mImageLevelList != evt.ImageLevelList)
            {
                return;
            }
            // Up to 8 similar pictures are reordered after the clicked one, and nothing is redrawn
            // when none moved.
            if(mImageLevelList.ReorderSimilarImages(evt.ReorderStartIndex, 8) > 0)
            {
                mAnimIndex = 0;
                // The flag is set only around the refresh, so only the rows rebuilt in that call
                // see it and later binds show no animation.
                mShowCreateAnim = true;
                mShowCreateAnimStartIndex = evt.ReorderStartIndex;
                mLoopListView.RefreshAllShownItem();
                mShowCreateAnim = false;
            }
        });
        GetEventComp().Listen<GameEvents.PaintedImageAdded>(delegate (GameEvents.PaintedImageAdded evt)
        {
            // A painted picture changes the picture count, so the row count is recomputed and
            // applied before redrawing.
            mListItemTotalCount = mImageLevelList.Count;
            int rowCount = mListItemTotalCount / mItemCountPerRow;
            if (mListItemTotalCount % mItemCountPerRow > 0)
            {
                rowCount++;
            }
            mLoopListView.SetListItemCount(rowCount);
            mLoopListView.RefreshAllShownItem();
        });
    }

    bool OnBeginDrag(PointerEventData eventData)
    {
        // A drag with no horizontal movement at its start is never treated as sideways.
        if(eventData.delta.x != 0)
        {
            if((Mathf.Abs(eventData.delta.x) - Mathf.Abs(eventData.delta.y)) > HORIZON_MOVE_THREHOLD)
            {
                mIsHorizenDraging = true;
            }
            else
            {
                mIsHorizenDraging = false;
            }
        }
        else
        {
            mIsHorizenDraging = false;
        }
        if(mIsHorizenDraging)
        {
            // The parent ScrollRect's own drag handler is invoked by message, which lets the pager
            // follow the gesture.
            GetComponentInParent<ScrollRect>().SendMessage("OnBeginDrag", eventData);
        }
        Debug.Log("ZMainListViewPage : OnBeginDrag , mIsHorizenDraging: " + mIsHorizenDraging);

        // Returns whether the gesture was handed to the parent.
        return mIsHorizenDraging;
    }

    bool OnDraging(PointerEventData eventData)
    {
        if (mIsHorizenDraging)
        {
            GetComponentInParent<ScrollRect>().SendMessage("OnDrag", eventData);
        }
        Debug.Log("ZMainListViewPage : OnDraging, mIsHorizenDraging : " + mIsHorizenDraging);
        return mIsHorizenDraging;
    }

    bool OnEndDrag(PointerEventData eventData)
    {
        if (mIsHorizenDraging)
        {
            GetComponentInParent<ScrollRect>().SendMessage("OnEndDrag", eventData);
            // The flag is cleared at every drag end, so the next gesture is judged afresh.
            mIsHorizenDraging = false;
            return true;
        }
        Debug.Log("ZMainListViewPage : OnEndDrag, mIsHorizenDraging : " + mIsHorizenDraging);
        mIsHorizenDraging = false;
        return false;
    }

    LoopListViewItem2 OnGetItemByIndex(LoopListView2 listView, int index)
    {
        // There is no upper bound check here; cells past the picture count are hidden below.
        if (index < 0)
        {
            return null;
        }
        LoopListViewItem2 item = listView.NewListViewItem("ItemPrefab1");
        ZMainListViewLine itemScript = item.GetComponent<ZMainListViewLine>();
        // Row set-up runs once per pooled row, while the cell data is rebound on every call.
        if (item.IsInitHandlerCalled == false)
        {
            item.IsInitHandlerCalled = true;
            itemScript.Init();
        }
        for(int i = 0; i < mItemCountPerRow; ++i)
        {
            // Row r shows pictures 2r and 2r+1. With 5 pictures, row 2 shows picture 4 and hides
            // its second cell.
            int itemDataIndex = index * mItemCountPerRow + i;
            if (itemDataIndex >= mListItemTotalCount)
            {
                itemScript.mItemList[i].gameObject.SetActive(false);
                continue;
            }
            ZImageLevelEntry entry = mImageLevelList.GetItemDataByIndex(itemDataIndex);
            if (entry == null)
            {
                itemScript.mItemList[i].gameObject.SetActive(false);
                continue;
            }
            itemScript.mItemList[i].gameObject.SetActive(true);
            // mAnimIndex grows for every bound cell, so animated cells further down start later.
            // The clicked cell at the start index itself does not animate.
            itemScript.mItemList[i].SetItemData(mImageLevelList, entry, itemDataIndex, mShowCreateAnim && mShowCreateAnimStartIndex < itemDataIndex, mAnimIndex++);
        }
        return item;
    }

    void SetListItemTotalCount(int count)
    {
        mListItemTotalCount = count;
        // The count is clamped to 0 through the list size before rows are derived, so a negative
        // or oversized count cannot make rows without pictures.
        if (mListItemTotalCount < 0)
        {
            mListItemTotalCount = 0;
        }
        if (mListItemTotalCount > mImageLevelList.Count)
        {
            mListItemTotalCount = mImageLevelList.Count;
        }
        int pageCount = mListItemTotalCount / mItemCountPerRow;
        if (mListItemTotalCount % mItemCountPerRow > 0)
        {
            pageCount++;
        }
        mLoopListView.SetListItemCount(pageCount, false);
        mLoopListView.RefreshAllShownItem();
    }

}
