/*
 * Page of the user's painted images, filtered by tag buttons whose GameObject names parse as
 * integer menu states. InitSubClass maps each state to its "choose" highlight child and each
 * button index to its state. Choosing a different state moves the highlight, sets the
 * painted-image filter, resets scrolling to 0 and refreshes the list.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using SuperScrollView;

public class ZMainListViewPageMine : ZMainListViewPage
{

    public GameObject[] tagObjs;
    private Dictionary<int, GameObject> chooseObjs = new Dictionary<int, GameObject>();
    private Dictionary<int, int> indexMenuStateDic = new Dictionary<int, int>();
    private int currentMenuState;
    private int currentIndex;
    

    protected override void InitSubClass() {
        for (int i = 0; i < tagObjs.Length; i++) {
            GameObject go = tagObjs[i];
            // A non-integer name makes int.Parse throw, and a repeated state makes Dictionary.Add
            // throw, so tag names must be unique integers.
            int menuState = int.Parse(go.name);
            GameObject chooseObj = GameUtils.FindChildRecursive(go.transform, "choose").gameObject;
            chooseObjs.Add(menuState, chooseObj);

            indexMenuStateDic.Add(i, menuState);
        }
    }

    public void OnSlecetMenu(GameObject obj) {
        int menuState = int.Parse(obj.name);
        if (currentMenuState == menuState) {
            return;
        }
        currentMenuState = menuState;
        SetChoose();
        SetIndex();
        RefreshMenu();
    }

    void RefreshMenu() {
        Singleton<ZImageListManager>.Instance.SetPageMenuState(ZImageListManager.PAINTED_IMAGE_INDEX, currentMenuState);
        ReSetContentPosition(0);
        Refresh(true);
    }

    private void SetChoose() {
        foreach (var item in chooseObjs) {
            bool selected = item.Key == currentMenuState;
            item.Value.SetActive(selected);
        }
    }

    private void SetIndex() {
        foreach (var item in indexMenuStateDic) {
            if (item.Value == currentMenuState) {
                currentIndex = item.Key;
                break;
            }
        }
    }
}
