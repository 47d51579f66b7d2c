/*
 * Guide dialog showing localized text. Closing it logs a tracking event only for guide id 1, after
 * the base close runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class ZNewUserGuideDialog : ZGameDialogBase {

	public Text desc;
	private int guideId;

	public void Init(string tid, int guideId) {
		desc.text = GameUtils.Localization (tid);
		this.guideId = guideId;
	}


	public override void CloseDialog() {
		base.CloseDialog ();
		if(guideId == 1) {
			Singleton<ZTrackingManager>.Instance.LogFreshUserEvent("close_guide_1");
		}
	}
}
