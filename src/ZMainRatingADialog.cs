/*
 * First step of the rating prompt. Declining stores 0 under the per-user "Rating_HaveRated" key
 * and closes; accepting swaps this dialog for the second-step dialog.
 */
using UnityEngine;
using UnityEngine.UI;

public class ZMainRatingADialog : ZGameDialogBase
{
	public Button notReally;
	public Text notReallyText;

	public Button loveIt;
	public Text loveItText;

	public Text context;

	void Start()
	{
		ZLocalizeLabel.SetText(notReallyText, "TID_UI_NOT_REALLY");
		ZLocalizeLabel.SetText(loveItText, "TID_UI_LOVE_IT");
		ZLocalizeLabel.SetText(context, "TID_UI_RATING_DESC_1");
	}


	public void OnNotReally()
	{
		var key = Singleton<ZGameRuntime>.Instance.userData.GetUserId() + "Rating_HaveRated";
		PlayerPrefs.SetInt(key, 0);
		OnClose();
	}

	public void OnLoveIt()
	{
		// The B dialog is pushed in the pop callback, so it opens only after this one has closed.
		Singleton<ZUIManager>.Instance.PopDialog("Main_Rating_A_Dialog", ()=> 
		{
			Singleton<ZUIManager>.Instance.PushDialog("Main_Rating_B_Dialog");
		});
	}

}
