/*
 * Fills one carousel page for a seasonal image event: Init binds the event's banner image and
 * description and shows how many days are left, and the button sends an OpenHoliday event with the
 * stored id.
 */
using UnityEngine;
using UnityEngine.UI;

public class ZFeatureFestival : ZFeatureViewItem
{
	public Image bgImg;
	public Text descTxt;
    public Text leftTxt;

	private int eventId;

	public ZFeatureFestival()
	{
		_type = FeatureType.FESTIVAL;
	}

	public void Init(int id)
	{
		eventId = id;

		var evt = ZTableManager.Instance.GetEventByID(id);
		GameUtils.SetResourceByPath(bgImg, evt.ImageBanner, false);
		ZLocalizeLabel.SetText(descTxt, evt.ImageBannerDesc);

		string template = ZLocalizationManager.Instance.Translate("TID_CODE_EVENT_TIME_LEFT");
		var imageEvent = ZGameRuntime.Instance.GetLogic<ZEventLogic>().GetEventsCollection().GetCurrentImageEvent();
		// Uses the current image event's EndDays rather than the event looked up by id, and never
		// shows fewer than 1 day (0 left still reads 1).
		int left = Mathf.Max(imageEvent.EndDays(), 1);
		leftTxt.text = string.Format(template, left);
	}

	/// <summary>
	/// Raises the click button event.
	/// </summary>
	public void OnClickButton()
	{
		GetEventComp().Send(GameEvents.OpenHoliday.Create(eventId));
	}
}
