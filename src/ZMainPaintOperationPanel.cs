/*
 * Fills a recycling list with one brush button per palette color, leaving out entry 0, so the item
 * count is palette length minus one.
 */
using UnityEngine;
using SuperScrollView;

public class ZMainPaintOperationPanel : ZComponentBase
{
	public LoopListView2 mLoopListView;
	ZPixelLevel mLevel;

	public bool Init(ZPixelLevel pixLevel)
	{		
		mLevel = pixLevel;
		//prefer no color0 brush button

		mLoopListView.InitListView(mLevel.GetPalette().Length -1, OnGetItemByIndex, null);	
		return true;
	}

	LoopListViewItem2 OnGetItemByIndex(LoopListView2 listView, int index)
	{ 
		if (index < 0)
		{
			return null;
		}	
		// Offsets by one to skip entry 0; for example, list index 0 gets the logic palette index
		// for 1 and is labeled 1.
		int paleteeIndex = mLevel.GetLogicPaleteeIndex(index + 1);
		LoopListViewItem2 item = listView.NewListViewItem("ItemBrushButtonPrefab");		
		ZMainPaintButtonItem itemScript = item.GetComponent<ZMainPaintButtonItem>();
		itemScript.Init(mLevel, paleteeIndex, index + 1, paleteeIndex == mLevel.CurrentBrush);
		itemScript.SetButtonData(paleteeIndex, index + 1);
        return item;
    }
    void Start ()
	{
	}

	void Update ()
	{
		
	}
}
