/*
 * Turns high-level game events into UI dialogs and app actions. A quit request pushes a confirm
 * dialog. Game start pushes the home dialog, then sends GameToHome and a purchase-welcome request
 * with false. Item clicks and level entry open the paint view, and every dialog push is logged for
 * tracking. Update passes the Escape key, which Unity also reports for the Android back button, to
 * the UI manager's back handling.
 */
using UnityEngine;

public class ZGameLogic : ZLogicBase
{
	protected override void registerEvents()
	{
		ZGameEventComponent ec = GetEventComp();

		ec.Listen<GameEvents.GameAskForQuit>((evt) =>
			{
				Singleton<ZUIManager>.Instance.PushDialog("Main_AndroidQuit_Dialog");
			});

		ec.Listen<GameEvents.GameStart>((evt) =>
			{
				Singleton<ZUIManager>.Instance.PushDialog("Main_Home_New_Dialog");
				GetEventComp().Send(GameEvents.GameToHome.Create());
				GetEventComp().Send(GameEvents.IAP_TryShowPurchaseWelcome.Create(false));
			});
		ec.Listen<GameEvents.GameItemClicked>((evt) =>
			{
				// When AllDeblock is set, the purchase and video gate is skipped. Otherwise, an
				// image that needs a purchase or a video gets the purchase prompt instead of the
				// paint view.
				if (Singleton<ZPixelLevelManager>.Instance.AllDeblock)
				{
					var dialog = Singleton<ZUIManager>.Instance.PushDialog("Main_PaintView_Dialog") as ZMainPaintViewDialog;
					dialog.InitWithId(evt.ImageLevelEntry.imageId);
				}
				else if (evt.ImageLevelEntry.IsNeedPurchaseToPlay || evt.ImageLevelEntry.IsWatchVideoToPlay)
				{
					var dialog  = Singleton<ZUIManager>.Instance.PushDialog("Main_Prompt_Purchase") as ZMainPromptPurchase;
					dialog.Init (evt.ImageLevelEntry);
				}
				else
				{
					var dialog = Singleton<ZUIManager>.Instance.PushDialog("Main_PaintView_Dialog") as ZMainPaintViewDialog;
					dialog.InitWithId(evt.ImageLevelEntry.imageId);
				}
			});
		ec.Listen<GameEvents.EnterLevel>((evt) =>
			{
				var dialog = Singleton<ZUIManager>.Instance.PushDialog("Main_PaintView_Dialog") as ZMainPaintViewDialog;
				dialog.InitWithId(evt.levelId);
			});


		ec.Listen<GameEvents.GameQuit>((evt) =>
			{
				Application.Quit();
			});

		ec.Listen<ZUIEvents.DialogPush>((evt) => 
			{
				Singleton<ZTrackingManager>.Instance.LogDialog(evt.dialogName);
			});
	}

	private void Update()
	{
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			Singleton<ZUIManager>.Instance.OnBackKey();
		}
	}

}
