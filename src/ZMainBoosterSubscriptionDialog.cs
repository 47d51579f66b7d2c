/*
 * Booster offer for users without a subscription. OnSubscription replaces this dialog with a
 * purchase prompt set up for the booster. Closing instead opens the reward-video dialog when there
 * is no active subscription, the booster id is set and a video can still be watched for it.
 */
using UnityEngine;
using UnityEngine.UI;


public class ZMainBoosterSubscriptionDialog : ZGameDialogBase
{

	private string _boosterId;

	public void Init(string boosterId)
	{
		_boosterId = boosterId;
	}

	/// <summary>
	/// Raises the subscription event.
	/// </summary>
	public void OnSubscription()
	{
		// Popping the dialog directly rather than calling OnClose skips the reward-video fallback
		// in OnClose.
		ZUIManager.Instance.PopDialog(this);

		ZMainPromptPurchase dialog = ZGameRuntime.Instance.ShowPromptPurchaseDialog() as ZMainPromptPurchase;
		dialog.InitByBooster(_boosterId);
	}

	/// <summary>
	/// Raises the close event.
	/// </summary>
	public override void OnClose()
	{
		base.OnClose();
		if(!ZGameRuntime.Instance.userSubscriptionData.HasActiveSubscription()
			&& !string.IsNullOrEmpty(_boosterId)
			&& ZPaintHelper.CanWatchBoosterVideo(_boosterId))
		{
			ZMainBoosterRewardVideoDialog dialog = ZUIManager.Instance.PushDialog("Main_Booster_RewardVideo_Dialog") as ZMainBoosterRewardVideoDialog;
			dialog.Init(_boosterId);
		}
	}
}
