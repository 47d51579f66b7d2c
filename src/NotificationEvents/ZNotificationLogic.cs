/*
 * Builds local notifications when the app is paused or quits, or when the test event fires, and
 * clears them when the app resumes. ScheduleNotifications calls ToSchedule, which rebuilds
 * NotificationList from scratch. It first adds midday and evening common reminders for the next
 * two days and thins them so that none falls within an hour of the one before. It then adds eight
 * daily evening reminders from day two, plus one that repeats daily from day ten. GenFinal numbers
 * the kept entries into NotificationListFinal, which is logged and passed to the platform
 * scheduler. Texts are picked at random from fixed localization keys and translated when each
 * entry is built.
 */
using UnityEngine;
using System.Collections.Generic;

namespace NotificationEvents{
	public class NotificationTest : ZGameEventBase<NotificationTest>
	{
		public NotificationTest() {
		}
	}

	public class NotificationInfo : ZGameEventBase<NotificationInfo>
	{
		public NotificationInfo() {
		}
	}

}
public class ZNotificationLogic : ZLogicBase
{
	public enum SEQ_ID {
		COMMON = 1,
		LONG_TIME = 2,
	}

	public int id;
	public SEQ_ID seqId;//序号，为了清除本地通知
	public int endTime;//通知在标准时区的时间
	public int seconds;//时间,秒
	public string title;//标题
	public string text; //"内容"
	public int intervalSeconds;//规则 间隔秒数，一次性为 0

	const int One_Day_Seconds = 86400;
	const int One_Hour_Seconds = 3600;

	private string [] Common_TidA = new string[]{"TID_NOTIFICATION_COMMON_1", "TID_NOTIFICATION_COMMON_2", "TID_NOTIFICATION_COMMON_3"};
	private string [] Common_TidB = new string[]{"TID_NOTIFICATION_COMMON_4", "TID_NOTIFICATION_COMMON_5", "TID_NOTIFICATION_COMMON_6"};
	private string [] LongTime_Tid = new string[] { "TID_NOTIFICATION_AWAKE_1", "TID_NOTIFICATION_AWAKE_2", "TID_NOTIFICATION_AWAKE_3" };

	/// <summary>
	/// A single notification. seconds is the delay from the local time at construction to endTime,
	/// so an endTime 7200 seconds ahead gives 7200. intervalSeconds 0 means it fires once.
	/// </summary>
	public class sNotification
	{
		public int id;
		public SEQ_ID seqId;//序号，为了清除本地通知
		public int endTime;//通知在标准时区的时间
		public int seconds;//时间,秒
		public string title;//标题
		public string text; //"内容"
		public int intervalSeconds;//规则 间隔秒数，一次性为 0
		public string extra;

		public sNotification(int id, SEQ_ID seqId, int endTime, string title, string text, int intervalSeconds) {
			int serverTime = ZTimeUtils.GetLocalNowTime();
			this.id = id;
			this.seqId = seqId;
			this.endTime = endTime;
			this.seconds = endTime - serverTime;
			this.title = title;
			this.text = text;
			this.intervalSeconds = intervalSeconds;
			this.extra = "{id : 1}";
		}

		public sNotification(int id, SEQ_ID seqId, int endTime, string title, string text) {
			int serverTime = ZTimeUtils.GetLocalNowTime();
			this.id = id;
			this.seqId = seqId;
			this.endTime = endTime;
			this.seconds = endTime - serverTime;
			this.title = title;
			this.text = text;
			this.intervalSeconds = 0;
			this.extra = "{id : 1}";
		}
	}

	/// <summary>
	/// NotificationList is the working set that ToSchedule rebuilds. NotificationListFinal holds
	/// the same objects after GenFinal numbers them, and it is the list the platform receives.
	/// </summary>
	public List<sNotification> NotificationList = new List<sNotification>();
	public List<sNotification> NotificationListFinal = new List<sNotification>();

	void Start()
	{}

	/// <summary>
	/// Quitting and the test event both schedule notifications. The GameStart handler does nothing.
	/// </summary>
	protected override void registerEvents() {
		ZGameEventComponent ec = GetEventComp();
		ec.Listen<GameEvents.GameQuit>((evt) => {
			ScheduleNotifications();
		});

		ec.Listen<NotificationEvents.NotificationTest>((evt) => {
			ScheduleNotifications();
		});
		ec.Listen<GameEvents.GameStart>((evt) => {
		});

	}

	/// <summary>
	/// Going to the background schedules the current set. Coming back calls ClearNotifications on
	/// the platform.
	/// </summary>
	void OnApplicationPause(bool isPaused)
	{
		if (isPaused) {
			ScheduleNotifications();
		} else {
			ZPlatformUtils.Instance.ClearNotifications();
		}
	}

	/// <summary>
	/// ToSchedule must rebuild and number the final list before it is logged and sent.
	/// </summary>
	void ScheduleNotifications() {
		ToSchedule();
		Dump();
		ZPlatformUtils.Instance.ScheduleNotifications(NotificationListFinal);
	}

	void Dump() {
		foreach (var notify in NotificationListFinal) {
			// Hours are seconds divided by 3600 as a float, so 5400 seconds logs 1.5.
			Debug.Log(string.Format("[notification] id : {0}, seq : {1}, endTime : {2}, hours : {3}, title : {4}, text : {5}, intervalSeconds : {6}", 
				notify.id, (int)notify.seqId, notify.endTime, notify.seconds / (float)One_Hour_Seconds, notify.title, notify.text, notify.intervalSeconds));
		}
	}

	void ToSchedule() {
		ResetState();

		// Days 0 and 1 each get a 12:00 and a 20:00 common reminder, which makes at most four
		// entries before filtering.
		for (int i = 0; i < 2; ++i) {
			//Common
			int endTime = ZTimeUtils.GetLocalAfterDayHourTime(i, 12, 0 ,0);
			string tid = Common_TidA[Random.Range(0, Common_TidA.Length)];
			AddNotifyList(SEQ_ID.COMMON, endTime, tid);

			endTime = ZTimeUtils.GetLocalAfterDayHourTime(i, 20, 0 ,0);
			tid = Common_TidB[Random.Range(0, Common_TidB.Length)];
			AddNotifyList(SEQ_ID.COMMON, endTime, tid);
		}
		// Only the common reminders go through the one-hour filter. The long-time ones are added
		// afterwards and are checked only by AddNotifyList.
		FilterOneHour();


		//Long Time
		for (int i = 0; i < 8; ++i) {
			int endTime = ZTimeUtils.GetLocalAfterDayHourTime(i + 2, 20, 0 ,0);
			string tid = LongTime_Tid[Random.Range(0, LongTime_Tid.Length)];
			AddNotifyList (SEQ_ID.LONG_TIME, endTime, tid);
			//Long Time Repeat
			if (i == 7) {
				int repeatEndTime = ZTimeUtils.GetLocalAfterDayHourTime(10, 20, 0 ,0);
				string repeatTid = LongTime_Tid[Random.Range(0, LongTime_Tid.Length)];
				AddNotifyList(SEQ_ID.LONG_TIME, repeatEndTime, repeatTid, One_Day_Seconds);
			}
		}
		GenFinal();
	}

	/// <summary>
	/// Ids run 1..n in list order. AddNotifyList gives every entry id 1, so this step is what makes
	/// the ids distinct.
	/// </summary>
	void GenFinal() {
		int id = 1;
		NotificationListFinal.Clear();
		foreach (var notify in NotificationList) {
			notify.id = id;
			NotificationListFinal.Add(notify);
			id++;
		}
	}

	void ResetState() {
		NotificationList.Clear();
	}

	/// <summary>
	/// Sorts by endTime ascending. It then drops the later entry of the first adjacent pair that is
	/// less than an hour apart and rescans, until a full pass removes nothing. Example: times 0,
	/// 1800 and 3600 lose 1800, and then 0 and 3600 are exactly an hour apart, so both stay.
	/// </summary>
	void FilterOneHour() {
		NotificationList.Sort(
			delegate(sNotification A, sNotification B) {
				int ret = A.endTime - B.endTime;
				return ret;
			}
		);

		bool flag = true;
		while (flag) {
			bool do_flag = false;
			for (int i = 1; i < NotificationList.Count; ++i) {
				int interval = NotificationList[i].endTime - NotificationList[i - 1].endTime;
				if (interval < One_Hour_Seconds)
				{
					NotificationList.RemoveAt(i);
					do_flag = true;
					break;
				}
			}
			flag = do_flag;
		}
	}

	/// <summary>
	/// Returns false, adding nothing, for a time less than an hour from now or a time already in
	/// the list. Accepted entries get a placeholder id of 1, the product name as title and the
	/// translated key as text.
	/// </summary>
	bool AddNotifyList(SEQ_ID seqId, int endTime, string tid, int interval = 0)
	{
		if (endTime < ZTimeUtils.GetLocalNowTime() + One_Hour_Seconds)
			return false;

		sNotification find = NotificationList.Find(n => n.endTime == endTime);
		if (find != null) {
			return false;
		}

		sNotification notification = new sNotification(1, seqId, endTime, Application.productName, Singleton<ZLocalizationManager>.Instance.Translate(tid), interval);
		NotificationList.Add(notification);
		return true;
	}
}
