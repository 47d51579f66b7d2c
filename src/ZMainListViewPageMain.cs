/*
 * Main image list page with two copies of a tag menu: one inline, and one pinned on top that shows
 * only once the list scrolls past the feature area. On Events_InDuration the tags are rebuilt from
 * the group table, sorted by Order, with the current image event's tab first if there is one.
 * Picking a tag in either menu syncs the other, updates the image filter and zeroes the saved
 * offset. RecordMainContentPosition saves the offset, and InitSubClass restores it.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using SuperScrollView;

public class ZMainListViewPageMain : ZMainListViewPage
{
    public SelectTagMenuDialog mSelectTagMenu;
    public SelectTagMenuDialog mTopSelectTagMenu;
    static public readonly string MAIN_MENU_STATE_PREFS_KEY = "main_menu_state_prefs_key";
    static public readonly string MAIN_CONTENT_POSY_PREFS_KEY = "main_content_posy_prefs_key";

    private void Awake() {
    }

    protected override void ListenOnEvents() {
        mSelectTagMenu.MenuStateFunc += SelectMenuState;
        mTopSelectTagMenu.MenuStateFunc += SelectMenuState;
        base.ListenOnEvents();
        GetEventComp().Listen<GameEvents.RecordMainContentPosition>((evt) => {
            PlayerPrefs.SetFloat(MAIN_CONTENT_POSY_PREFS_KEY, mLoopListView.ScrollRect.content.anchoredPosition.y);
        });
        GetEventComp().Listen<GameEvents.Events_InDuration>((evt) => {
            // The shared group table list is sorted in place, so its other readers also see it by
            // Order.
            ZTableManager.Instance.GetGroup().entries.Sort(CompareOrder);
            List<ZTableGroup.Entry> groupInfos = ZTableManager.Instance.GetGroup().entries;
            List<MenuStateData> states = new List<MenuStateData>();
            //找到当前的活动，如果有活动，把活动tab显示出来
            if (evt.events.GetCurrentImageEvent() != null) {
                MenuStateData t = new MenuStateData(true, evt.events.GetCurrentImageEvent().id);
                states.Add(t);
            }
            foreach (ZTableGroup.Entry e in groupInfos) {
                MenuStateData t = new MenuStateData(false, e.Id);
                states.Add(t);
            }
            
            mSelectTagMenu.Init(false, states);
            mTopSelectTagMenu.Init(true, states);
        });
    }

    /// <summary>
    /// Ascending by Order; List.Sort is unstable, so entries with equal Order may swap.
    /// </summary>
    int CompareOrder(ZTableGroup.Entry a, ZTableGroup.Entry b) {
        if (a.Order > b.Order) {
            return 1;
        }else if (a.Order < b.Order) {
            return -1;
        }
        return 0;
    }

    /// <summary>
    /// A pick in one menu refreshes the other so both show the same state.
    /// </summary>
    private void SelectMenuState(bool isTop, int menuState) {
        if (isTop) {
            mSelectTagMenu.Refersh(menuState);
        }
        else {
            mTopSelectTagMenu.Refersh(menuState);
        }
        Singleton<ZImageListManager>.Instance.SetPageMenuState(ZImageListManager.ALL_IMAGE_INDEX, menuState);

        //回到顶部
        float posY = mLoopListView.ScrollRect.content.anchoredPosition.y;
        // If scrolled past the feature area, the content moves back to that height so the newly
        // filtered images start in view.
        if (posY > mFeaturePageViewHeight) {
            ReSetContentPosition(mFeaturePageViewHeight);
        }
        Refresh(true);
        PlayerPrefs.SetInt(MAIN_MENU_STATE_PREFS_KEY, menuState);
        PlayerPrefs.SetFloat(MAIN_CONTENT_POSY_PREFS_KEY, 0);
    }



    protected override void InitSubClass()
    {
        float posY = PlayerPrefs.GetFloat(MAIN_CONTENT_POSY_PREFS_KEY, 0);
        // A saved offset inside the feature area resets to the top; 0, negative values and offsets
        // past the area are kept.
        if (posY > 0 && posY < mFeaturePageViewHeight) {
            posY = 0;
        }
        mLoopListView.ScrollRect.content.localPosition = new Vector3(0, posY, 0);


        ItemPrefabConfData itemPrefabConfData = mLoopListView.GetItemPrefabConfData("ItemPrefab1");
        if (null == itemPrefabConfData) {
            Debug.LogError("GetItemPrefabConfData (" + "ItemPrefab1" + ") is null");
            return;
        }
        // The threshold is the prefab height doubled plus padding; the top button appears only
        // when the restored offset exceeds the top item height plus this.
        float singleItemHeight = itemPrefabConfData.mItemPrefab.GetComponent<RectTransform>().sizeDelta.y * 2f + itemPrefabConfData.mPadding;

        if (posY > mTopItemHeight+ singleItemHeight) {
            mTopButtonObj.gameObject.SetActive(true);
        }


        UpdateGroupMenu();
    }

    public override void OnScrollValueChanged() {
        base.OnScrollValueChanged();
        UpdateGroupMenu();
    }

    void UpdateGroupMenu() {
        bool lastState = mTopSelectTagMenu.gameObject.activeSelf;
        bool currentState = mLoopListView.ScrollRect.content.anchoredPosition.y > mFeaturePageViewHeight;
        //数值变化
        if (lastState == false) {
            if (currentState) {
                mTopSelectTagMenu.content.localPosition = mSelectTagMenu.content.localPosition;
            }
        }
        if (lastState == true) {
            if (currentState == false) {
                mSelectTagMenu.content.localPosition = mTopSelectTagMenu.content.localPosition;
            }
        }
        mTopSelectTagMenu.gameObject.SetActive(currentState);
    }
}
