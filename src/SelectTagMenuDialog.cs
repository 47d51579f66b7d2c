/*
 * Horizontal tag bar that lists image groups and holiday events as buttons inside a scrollable
 * content strip. Init rebuilds every item from a MenuStateData list and records, for group items,
 * the highlight object and the list position belonging to each group id. It then highlights the
 * saved menu state and scrolls to it. Group clicks change that state and report it through
 * MenuStateFunc, while event clicks send OpenHoliday. Item ids travel as GameObject names and are
 * parsed back on click.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using SuperScrollView;

public class MenuStateData
{
    public bool	IsEvent;
    public int 		ID;
    public MenuStateData(bool isEvent,int id)
    {
        IsEvent = isEvent;
        ID = id;
    }
}
public class SelectTagMenuDialog : ZComponentBase{

	public delegate void SetMenuState(bool isTop, int state);

    public Transform content;

    public GameObject itemPrefab;

    public float itemWidth = 100;

    public SetMenuState MenuStateFunc;

    int currentMenuState = 0;
    int currentIndex = 0;
    float minPosX = 0;
    bool  mIsTop;

    /// <summary>
    /// Both maps are filled only for group items, keyed by group id and by list position
    /// respectively; event items never get a highlight or an index.
    /// </summary>
    Dictionary<int, GameObject> chooseObjs = new Dictionary<int, GameObject>();
    Dictionary<int, int> indexMenuStateDic = new Dictionary<int, int>();
    List<GameObject> itemList = new List<GameObject>();

	public void Init(bool isTop, List<MenuStateData> list)
	{
        // Destroys the previous build first, so repeated Init calls do not stack items.
        while (itemList.Count > 0)
        {
            GameObject item = itemList[0];
            itemList.Remove(item);
            GameObject.DestroyImmediate(item);
        }
        chooseObjs.Clear();
        indexMenuStateDic.Clear();
        mIsTop = isTop;
        itemPrefab.SetActive(false);
        // Sets the lowest content x, which lets the last item reach the right edge. For example, a
        // 500-wide bar with itemWidth 100 and 8 items gives -300, while 4 items give 100, which is
        // clamped to 0, so short lists never scroll.
        minPosX = transform.GetComponent<RectTransform>().rect.width - itemWidth * list.Count;
        if (minPosX > 0)
        {
            minPosX = 0;
        }
        currentMenuState = PlayerPrefs.GetInt(ZMainListViewPageMain.MAIN_MENU_STATE_PREFS_KEY, 0);

        for (int i=0; i<list.Count; ++i)
        {
            GameObject newObj = Instantiate(itemPrefab);
            newObj.SetActive(true);
            newObj.transform.SetParent(content);
            newObj.transform.localScale = Vector3.one;
            // Each item is centred in its own itemWidth slot: with the default width, item 0 sits
            // at 50 and item 1 at 150.
            newObj.transform.localPosition = new Vector3(i * itemWidth + itemWidth / 2, 0, 0);

            MenuStateData data = list[i];
            if (data.IsEvent)
            {
                SetEventItemData(newObj, data, i);
            }
            else
            {
                ZTableGroup.Entry entry = ZTableManager.Instance.GetGroupByID(data.ID);
                SetItemData(newObj, entry, i);
            }
            
            itemList.Add(newObj);
        }
        content.GetComponent<RectTransform>().sizeDelta = new Vector2(itemWidth* list.Count, 140);

        // SetIndex has to run before SetPosition, because SetPosition scrolls to currentIndex.
        SetChoose();
        SetIndex();
        SetPosition();
	}

    private void SetItemData(GameObject obj, ZTableGroup.Entry entry, int index)
    {
        // The name holds the group id, and OnClickMenu reads it back from the button's parent, so
        // the button must be a direct child of the item root.
        obj.name = "" + entry.Id;
        int menuState = entry.Id;
        GameObject chooseObj = GameUtils.FindChildRecursive(obj.transform, "choose").gameObject;
        Text chooseText = GameUtils.FindChildRecursive(obj.transform, "chooseText").GetComponent<Text>();
        Text tagText = GameUtils.FindChildRecursive(obj.transform, "Text").GetComponent<Text>();
        Image tagImage = GameUtils.FindChildRecursive(obj.transform, "Image").GetComponent<Image>();
        SetText(tagText, menuState);
        SetText(chooseText, menuState);
        SetImage(tagImage, menuState);
        chooseObjs[menuState] = chooseObj;
        indexMenuStateDic[index] = menuState;

        Button btn = obj.GetComponentInChildren<Button>(true);
        ClickEventListener.Get(btn.gameObject).SetClickEventHandler(OnClickMenu);
    }

    private void SetEventItemData(GameObject obj, MenuStateData data, int index)
    {
        obj.name = "" + data.ID;
        Text tagText = GameUtils.FindChildRecursive(obj.transform, "Text").GetComponent<Text>();
        Image tagImage = GameUtils.FindChildRecursive(obj.transform, "Image").GetComponent<Image>();
        ZTableEvent.Entry entry = ZTableManager.Instance.GetEventByID(data.ID);
        // With no table entry, the item stays visible but keeps the template's texts and gets no
        // click handler.
        if (entry == null)
        {
            Debug.LogError("EventItem entry " + data.ID + "is empty");
            return;
        }
        ZLocalizeLabel.SetText(tagText, entry.ImageIconTitle);
        tagImage.overrideSprite = Resources.Load(entry.ImageIcon, typeof(Sprite)) as Sprite;

        Button btn = obj.GetComponentInChildren<Button>(true);
        ClickEventListener.Get(btn.gameObject).SetClickEventHandler(OnClickEvent);
    }

	public void OnClickMenu(GameObject obj)
	{
        int menuState = Int32.Parse(obj.transform.parent.name);
        // Clicking the tag that is already selected does nothing, so neither the callback nor the
        // save runs.
        if (menuState == currentMenuState)
        {
            return;
        }

        currentMenuState = menuState;
        if (MenuStateFunc != null)
        {
            MenuStateFunc(mIsTop, currentMenuState);
        }

        SetChoose();
        SetIndex();
        Singleton<ZGameRuntime>.Instance.userData.SaveToFile();
    }

    public void OnClickEvent(GameObject obj)
    {
        int id = Int32.Parse(obj.transform.parent.name);
        GetEventComp().Send(GameEvents.OpenHoliday.Create(id));
    }

    void SetText(Text text, int state)
    {
        string des = string.Empty;
        des = Singleton<ZImageListManager>.Instance.GetTagMenuNmae(state);
        ZLocalizeLabel.SetText(text, des);
    }

    void SetImage(Image image, int state)
    {
        string imgaeName = string.Empty;
        imgaeName = Singleton<ZImageListManager>.Instance.GetTagMenuImageNmae(state);
        image.overrideSprite = Resources.Load(imgaeName, typeof(Sprite)) as Sprite;
    }

    void SetChoose()
    {
        foreach (KeyValuePair<int, GameObject> pair in chooseObjs)
        {
            bool isDisplayChoose = pair.Key == currentMenuState;
            pair.Value.SetActive(isDisplayChoose);
        }
    }

    void SetIndex()
    {
        // Finds the list position of the current state; if no group item has that id, currentIndex
        // keeps its previous value.
        foreach (KeyValuePair<int, int> pair in indexMenuStateDic)
        {
            if (pair.Value == currentMenuState)
            {
                currentIndex = pair.Key;
                break;
            }
        }
    }
    void SetPosition()
    {
        float width;
        Rect rect = transform.GetComponent<RectTransform>().rect;
        width = rect.width;

        // itemCount is the index offset that keeps the chosen item as the last fully visible one.
        // With width 500 and itemWidth 100 it is 4, so currentIndex 6 gives posX -200 and item 6
        // then spans 400 to 500. currentIndex 2 gives 200, which is clamped to 0.
        int itemCount = (int)width / (int)itemWidth - 1;
        float posX = -itemWidth * (currentIndex - itemCount);
        posX = Mathf.Min(posX, 0);
        posX = Mathf.Max(posX, minPosX);

        content.localPosition = new Vector3(posX, content.localPosition.y, 0);
    }

    /// <summary>
    /// Sets the state from outside without calling MenuStateFunc and without scrolling.
    /// </summary>
    public void Refersh(int menuState)
    {
        currentMenuState = menuState;
        SetChoose();
        SetIndex();
        Singleton<ZGameRuntime>.Instance.userData.SaveToFile();
    }
}
