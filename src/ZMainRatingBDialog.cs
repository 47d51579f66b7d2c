/*
 * Second step of the rating prompt. Both buttons store the per-user "Rating_HaveRated" flag (0 for
 * no thanks, 1 for sure) and close. Agreeing also broadcasts a RateApp event and calls the
 * runtime's RateApp.
 */
using UnityEngine;
using UnityEngine.UI;

public class ZMainRatingBDialog : ZGameDialogBase
{
	public Button noThanks;
	public Text noThanksText;

	public Button sure;
	public Text sureText;

	public Text context;

	void Start()
	{
		ZLocalizeLabel.SetText(noThanksText, "TID_UI_NO_THANKS");
		ZLocalizeLabel.SetText(sureText, "TID_UI_SURE");
		ZLocalizeLabel.SetText(context, "TID_UI_RATING_DESC_2");
	}

	public void OnNoThanks()
	{
		var key = Singleton<ZGameRuntime>.Instance.userData.GetUserId() + "Rating_HaveRated";
		PlayerPrefs.SetInt(key, 0);
	
		OnClose();
	}

	public void OnSure()
	{
		var key = Singleton<ZGameRuntime>.Instance.userData.GetUserId() + "Rating_HaveRated";
		PlayerPrefs.SetInt(key, 1);
		GetEventComp().Send(ZGameEventBase<GameEvents.RateApp>.Create());
		Singleton<ZGameRuntime>.Instance.RateApp();
		OnClose();
	}
}
