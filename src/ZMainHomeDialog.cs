/*
 * Runs a two-page horizontal pager on the home screen, with a row of dots that marks the current
 * page and can be clicked to move. Each page is a pooled list item that gets
 * ZMainListViewPage.Init once. Start wires the dots first, then hooks the drag and snap callbacks
 * and builds the list, so the dot list is already filled when a snap change calls UpdateAllDots.
 * OnEndDrag picks the snap target from release speed and page position. A dot click moves one
 * page, and the back key returns to page 0 or asks to quit.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using SuperScrollView;
using UnityEngine.EventSystems;

/// <summary>
/// One pager dot. Its root takes clicks, and UpdateAllDots shows the big child on the current
/// page's dot and the small child on every other dot.
/// </summary>
public class DotElem
{
    public GameObject mDotElemRoot;
    public GameObject mDotSmall;
    public GameObject mDotBig;
}

public class ZMainHomeDialog : ZGameDialogBase
{
    public override void OnLoseTop(string newTopPrefab)
    {
        base.OnLoseTop(newTopPrefab);
        // The status bar is hidden whenever another dialog takes the top, but the home object
        // itself is switched off only under the paint view. OnBecomeTop switches it back on.
        StatusBarManager.Show(false);
        if(newTopPrefab == "Main_PaintView_Dialog")
        {
            gameObject.SetActive(false);
        }
    }

    public override void OnBecomeTop()
    {
        base.OnBecomeTop();
        gameObject.SetActive(true);
    }

    private int mPageCount = 2;
    public LoopListView2 mLoopListView;
    public Transform mDotsRootObj;
    private List<DotElem> mDotElemList = new List<DotElem>();

    void Awake()
    {
        if (IsIphoneX())
        {
            // On iPhone X the dialog moves 44 units down and the status bar is shown; OnLoseTop
            // hides the bar again.
            transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -44);
            StatusBarManager.Show(true);
        }
    }
    void Start()
    {
        InitDots();
        LoopListViewInitParam initParam = LoopListViewInitParam.CopyDefaultInitParam();
        // A threshold far above any real scroll speed lets the view snap right after release,
        // leaving the choice of page to OnEndDrag.
        initParam.mSnapVecThreshold = 99999;
        mLoopListView.mOnBeginDragAction = OnBeginDrag;
        mLoopListView.mOnDragingAction = OnDraging;
        mLoopListView.mOnEndDragAction = OnEndDrag;
        mLoopListView.mOnSnapNearestChanged = OnSnapNearestChanged;
        mLoopListView.InitListView(mPageCount, OnGetItemByIndex, initParam);
    }

    void InitDots()
    {
        // Each child of mDotsRootObj becomes a dot in child order, so child i steers page i. Each
        // child needs children named dotSmall and dotBig, or Find returns null and reading
        // gameObject throws.
        int count = mDotsRootObj.childCount;
        for (int i = 0; i < count; ++i)
        {
            Transform dotTransform = mDotsRootObj.GetChild(i);
            DotElem dotElem = new DotElem();
            dotElem.mDotElemRoot = dotTransform.gameObject;
            dotElem.mDotSmall = dotTransform.Find("dotSmall").gameObject;
            dotElem.mDotBig = dotTransform.Find("dotBig").gameObject;
            ClickEventListener btn = ClickEventListener.Get(dotElem.mDotElemRoot);
            // The handler needs its own copy of the index, because a lambda capturing the for-loop
            // variable i would see its final value, count, on every click.
            int index = i;
            btn.SetClickEventHandler((GameObject obj) =>
            {
                OnDotClicked(index);
            });
            mDotElemList.Add(dotElem);
        }
    }

    /// <summary>
    /// 点击了一个dot
    /// </summary>
    /// <param name="index"></param>
    void OnDotClicked(int index)
    {
        // A dot click is ignored while the nearest page is unknown or out of range, and when it
        // names the current page.
        int cur = mLoopListView.CurSnapNearestItemIndex;
        if(cur < 0 || cur >= mPageCount)
        {
            return;
        }
        if(index == cur)
        {
            return;
        }
        // Moves only one page toward the clicked dot. From page 0, dot 1 targets page 1, and a dot
        // 3 would also target only page 1.
        if(index > cur)
        {
            mLoopListView.SetSnapTargetItemIndex(cur + 1);
        }
        else
        {
            mLoopListView.SetSnapTargetItemIndex(cur - 1);
        }

    }

    /// <summary>
    /// 更新所有dot
    /// </summary>
    void UpdateAllDots()
    {
        int cur = mLoopListView.CurSnapNearestItemIndex;
        if(cur < 0 || cur >= mPageCount)
        {
            return;
        }
        // There can be more pages than dots; a current page with no matching dot leaves all dots
        // as they are.
        int count = mDotElemList.Count;
        if(cur >= count)
        {
            return;
        }
        for(int i = 0; i < count; ++i)
        {
            DotElem elem = mDotElemList[i];
            // Only the current page's dot shows its big form.
            if(i != cur)
            {
                elem.mDotSmall.SetActive(true);
                elem.mDotBig.SetActive(false);
            }
            else
            {
                elem.mDotSmall.SetActive(false);
                elem.mDotBig.SetActive(true);
            }
        }
    }

    /// <summary>
    /// 当前最靠近的item改变时会触发这个函数，可以更新dots
    /// </summary>
    /// <param name="listView"></param>
    /// <param name="item"></param>
    void OnSnapNearestChanged(LoopListView2 listView, LoopListViewItem2 item)
    {
        UpdateAllDots();
    }

    LoopListViewItem2 OnGetItemByIndex(LoopListView2 listView, int pageIndex)
    {
        // Indexes outside 0 to mPageCount-1 get no item, which ends the pager after mPageCount
        // pages.
        if (pageIndex < 0 || pageIndex >= mPageCount)
        {
            return null;
        }
        LoopListViewItem2 item = listView.NewListViewItem("ItemPrefab_ListPage");
        ZMainListViewPage component = item.GetComponent<ZMainListViewPage>();
        // Init runs only the first time this pooled item is handed out, so a reused item keeps the
        // page index it was first given.
        if (item.IsInitHandlerCalled == false)
        {
            item.IsInitHandlerCalled = true;
            component.Init(pageIndex);
        }
        return item;
    }

    void OnBeginDrag(PointerEventData eventData)
    {
    }

    void OnDraging(PointerEventData eventData)
    {
    }

    void OnEndDrag(PointerEventData eventData)
    {
        float moveDistance = 0;
        // The horizontal release speed decides whether the drag was a flick.
        Vector2 vec = mLoopListView.ScrollRect.velocity;
        moveDistance = vec.x;
        int nearestIndex = mLoopListView.CurSnapNearestItemIndex;
        LoopListViewItem2 item = mLoopListView.GetShownItemByItemIndex(nearestIndex);
        // With no shown item at the nearest index there is no page to measure, so pending snap
        // data is dropped.
        if (item == null)
        {
            mLoopListView.ClearSnapData();
            return;
        }
        // A slow release, under 50 in either direction, settles back onto the nearest page.
        if (Mathf.Abs(moveDistance) < 50)
        {
            mLoopListView.SetSnapTargetItemIndex(nearestIndex);
            return;
        }
        // The nearest page's left-top corner in the viewport decides the target. For example,
        // corner x at 120 with speed +300 targets the page before it, and the same corner with
        // speed -300 stays on the nearest page.
        Vector3 itemPos = mLoopListView.GetItemCornerPosInViewPort(item, ItemCornerEnum.LeftTop);
        if (itemPos.x > 0)
        {
            if (moveDistance > 0)
            {
                mLoopListView.SetSnapTargetItemIndex(nearestIndex - 1);
            }
            else
            {
                mLoopListView.SetSnapTargetItemIndex(nearestIndex);
            }
        }
        else if (itemPos.x < 0)
        {
            if (moveDistance > 0)
            {
                mLoopListView.SetSnapTargetItemIndex(nearestIndex);
            }
            else
            {
                mLoopListView.SetSnapTargetItemIndex(nearestIndex + 1);
            }
        }
        else
        {
            // With the corner exactly at 0, the flick direction alone chooses the previous or next
            // page.
            if (moveDistance > 0)
            {
                mLoopListView.SetSnapTargetItemIndex(nearestIndex - 1);
            }
            else
            {
                mLoopListView.SetSnapTargetItemIndex(nearestIndex + 1);
            }
        }
    }

    protected override bool HasBannerAd()
    {
        return true;
    }

    public override void OnBackKey()
    {
        // The back key on the first page sends the quit prompt event; on any other page it snaps
        // back to page 0.
        if(mLoopListView.CurSnapNearestItemIndex == 0)
        {
            // 呼出询问是否退出游戏
            GetEventComp().Send(ZGameEventBase<GameEvents.GameAskForQuit>.Create());
        }
        else
        {
            //跳转到首页
            mLoopListView.SetSnapTargetItemIndex(0);
        }
    }
}
