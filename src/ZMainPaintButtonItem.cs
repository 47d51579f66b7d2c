/*
 * One brush button in a scrolling palette list. Init loads the level palette and draws the button.
 * A click broadcasts BrushSelected with this item's palette index. Every item listens for that
 * event to mark itself selected or not, and for ColorFinished to show its finish mark.
 */
using UnityEngine;
using SuperScrollView;
using UnityEngine.UI;

public class ZMainPaintButtonItem :  ZComponentBase
{
	public Button brushButton;
	public Text brushText;
	public GameObject selectedMark;
	public GameObject finishMark;
	SerializableColor[] mPallete;
	int mPaleteeIndex;

	void Start () 
	{
		GetEventComp().Listen<GameEvents.BrushSelected>((evt)=>{
			// Compares the broadcast index with its own, so the clicked item is drawn full size
			// and the others shrink.
			this.SetSelected(evt.PalleteColorIdx == this.mPaleteeIndex);
		});
		GetEventComp().Listen<PixelLevelEvents.ColorFinished>((evt)=>{
			if(evt.brush == this.mPaleteeIndex)
			{
				finishMark.SetActive(evt.finished);
				if(evt.finished)
				{
					brushButton.transform.localScale = Vector3.one * 0.82f;
					brushButton.transform.localScale = Vector3.one;
				}
			}
		});
	}

	public void SetSelected(bool selected)
	{
		if(selected)
		{
			brushButton.transform.localScale = Vector3.one;
			selectedMark.GetComponent<Image>().enabled = true;
		}
		else
		{
			brushButton.transform.localScale = Vector3.one * 0.82f;
			selectedMark.GetComponent<Image>().enabled = false;
		}
	}
	
	/// <summary>
	/// The palette must be loaded before SetButtonData, because that method indexes mPallete.
	/// </summary>
	public void Init(ZPixelLevel level, int paleteeIndex,int displayIndex, bool selected)
	{
		mPallete = level.GetPalette();
		finishMark.SetActive(level.ColorFinished((short) paleteeIndex));
		SetButtonData(paleteeIndex, displayIndex);
		SetSelected(selected);
		ClickEventListener.Get(brushButton.gameObject).SetClickEventHandler(OnBrushButtonClicked);
	}

	public void SetButtonData(int paleteeIndex,int displayIndex)
	{
		mPaleteeIndex = paleteeIndex;
		SerializableColor color = mPallete[paleteeIndex];
		brushButton.image.color = color.RGBA();
		int sum = color.r + color.g + color.b;
		brushText.text = displayIndex.ToString();
		// The label uses the inverted button color so the number stays readable on top of the
		// fill.
		brushText.color = color.Invert(true);
	}

	void OnBrushButtonClicked(GameObject obj)
	{
        GetEventComp().Send(GameEvents.BrushSelected.Create((short)mPaleteeIndex));
	}
}
