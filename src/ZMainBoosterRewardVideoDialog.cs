/*
 * Offers a free booster in exchange for a reward video. Init shows the booster icon (its Icon name
 * plus "_video") and the remaining watch count, and OnWatch requests a FREE_BOOSTER reward video
 * for that booster, then closes.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Z main booster reward video dialog.
/// </summary>
public class ZMainBoosterRewardVideoDialog : ZGameDialogBase {

    public Image boosterImg;
	public Text remainTxt;

	private string _boosterId;

	public void Init(string boosterId)
	{
		_boosterId = boosterId;

		ZTableBooster.Entry entry = ZTableManager.Instance.GetBoosterByID(boosterId);
		GameUtils.SetResourceByPath(boosterImg, "Icons/" + entry.Icon + "_video", false);

		int canWatch = ZPaintHelper.GetRemainVideoTime(boosterId);
        ZLocalizeLabel.SetText(remainTxt, "TID_CODE_VIDEO_REMAINING_NUM", canWatch);
	}

	public void OnWatch()
	{
		GetEventComp().Send(GameEvents.ZAdShowRewardVideoEvent.Create(false, ZAdLogic.ShowVideoReason.FREE_BOOSTER, _boosterId));
        OnClose();
	}
}
