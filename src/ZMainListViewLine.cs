/*
 * Holds one row's picture cells and runs each cell's Init to attach its click handlers.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using SuperScrollView;

public class ZMainListViewLine : MonoBehaviour
{
    public ZMainListViewItem[] mItemList;

    public void Init()
    {
        foreach(ZMainListViewItem item in mItemList)
        {
            item.Init();
        }
    }
}
