/*
 * Holds one row of event list items. Init grows the row by cloning its first item until it holds
 * itemCount entries, then hooks up clicks on the first itemCount items.
 */
using System.Collections.Generic;
using UnityEngine;

public class ZMainEventListViewLine : MonoBehaviour
{
    public List<ZMainEventListViewItem> mItemList;

    public void Init(int itemCount)
    {
        while (mItemList.Count < itemCount)
        {
            // Needs at least one item in mItemList to clone; surplus items beyond itemCount are
            // neither removed nor initialised.
            ZMainEventListViewItem first = mItemList[0];
            GameObject new_item = Instantiate(first.gameObject) as GameObject;
            new_item.transform.parent = first.gameObject.transform.parent;
            // Resets the clone's local transform after reparenting so it matches a fresh child.
            new_item.transform.localScale = Vector3.one;
            new_item.transform.localPosition = Vector3.zero;
            new_item.transform.localEulerAngles = Vector3.zero;
            ZMainEventListViewItem newItem = new_item.GetComponent<ZMainEventListViewItem>();
            mItemList.Add(newItem);
        }
        for (int i = 0; i < itemCount; ++i)
        {
            mItemList[i].Init();
        }
    }
}
