/*
 * Starts the game. Awake sets the frame rate and clears notifications. Start sets up singletons
 * and tracking providers, then builds a queue of loading actions: tables for the current test
 * group, dynamic config, localization, settings, user, subscription and IAP data, the prompt
 * layer, one task per logic component, and a final tracking task. In the Main scene a coroutine
 * runs one action per frame and updates the login dialog's progress bar. In any other scene all
 * actions run at once. When the queue is empty, every registered logic object is activated, the
 * login dialog is removed, and GameStart is sent.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using System;

public class ZGameRuntime : ZGameRuntimeBase<ZGameRuntime>
{
	/// <summary>
	/// These stay null until the queued data-loading task has run.
	/// </summary>
	private ZUserData _userData;
	private ZUserIAPData _userIapData;

	public ZUserData userData {
		get {
			return _userData;
		}
	}

	public ZUserIAPData userIAPData {
		get {
			return _userIapData;
		}
	}

	public ZUserSubscriptionData userSubscriptionData;

	[HideInInspector]
	public ZMainLoginDialog loginDialog;

	public Canvas canvas;

	/// <summary>
	/// Each logic type gets its own task, so in the Main scene they are added across separate
	/// frames. They are activated only in _OnLoadingFinished. A HashSet drops duplicate types, but
	/// its enumeration order is not guaranteed to match insertion order.
	/// </summary>
	private void AddLogicTasks(System.Collections.Generic.Queue<Action> tasks) {

		System.Collections.Generic.HashSet<Type> logicUsed = new System.Collections.Generic.HashSet<Type>();

		logicUsed.Add(typeof(ZGameLogic));
		logicUsed.Add(typeof(ZPurchaseLogic));
		logicUsed.Add(typeof(ZShareLogic));

		logicUsed.Add(typeof(ZUserDataLogic));
		logicUsed.Add(typeof(ZAdLogic));
		logicUsed.Add(typeof(ZLoginLogic));

		logicUsed.Add(typeof(ZRatingLogic));

		logicUsed.Add(typeof(ZNotificationLogic));

		logicUsed.Add(typeof(ZPaintLogic));
		logicUsed.Add(typeof(ZImportImageLogic));
		logicUsed.Add(typeof(ZEventLogic));
		logicUsed.Add(typeof(ZHolidayLogic));
		logicUsed.Add(typeof(ZAudioLogic));

		foreach(Type logic in logicUsed) {
			// In C# 5 and later each iteration has its own logic variable, so each lambda adds a
			// different type.
			tasks.Enqueue(()=>{
				AddLogicInactive(logic);
			});
		}
	}

	void Awake() {
		if(Application.isEditor) {
			Application.runInBackground = true;
		}
		Application.targetFrameRate = 60;
		// 每次启动时先移除所有still在通知栏的消息
		ZPlatformUtils.Instance.ClearNotifications();
	}

	// Use this for initialization
	void Start () {
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		Singleton<ZMainThreadRunner>.Instance.Init();
		Singleton<ZABTestManager>.Instance.Init();

		if(Application.isEditor) {
			Singleton<ZSocialManagerFB>.Instance.Init();
			Singleton<ZTrackingManager>.Instance.RegisterProvider<ZTrackingProviderDebug>();
		} else {
			// Outside the editor, the Facebook tracking provider is notified once Facebook init
			// succeeds. On failure, or if registration returned null, only an error is logged.
			ZTrackingProviderFB fbTracking = Singleton<ZTrackingManager>.Instance.RegisterProvider<ZTrackingProviderFB>();
			Singleton<ZSocialManagerFB>.Instance.Init((success)=>{
				if(success && fbTracking != null) {
					fbTracking.OnFacebookInited();
				} else {
					Debug.LogError("Facebook init failed");
				}
			});
			Singleton<ZTrackingManager>.Instance.RegisterProvider<ZTrackingProviderAdjust>();
			Singleton<ZTrackingManager>.Instance.RegisterProvider<ZTrackingProviderLoggly>();
		}
		Singleton<ZTrackingManager>.Instance.LogFreshEvent("fresh_app_launch");
		Scene curScene = SceneManager.GetActiveScene();
		if(curScene.name == "Main") {
			CreateLoginDialog();
		}
		System.Collections.Generic.Queue<Action> tasks = new System.Collections.Generic.Queue<Action>();
		// The table folder depends on the group. For example, group B gives "Tables/B/".
		string tablePath = "Tables/" + Singleton<ZABTestManager>.Instance.GetGroup() + "/";
		ZTableManager.Instance.AddLoadTableTasks(tablePath, tasks);
		Singleton<ZABTestManager>.Instance.AddDynCfgTask(tasks);

		// This task is queued after the table and dynamic config tasks because ZImageListManager
		// is initialised from the loaded image table and the new user data. Load failures are
		// logged and loading goes on.
		tasks.Enqueue(()=>{
			Singleton<ZLocalizationManager>.Instance.Init();
			Singleton<ZGameSettings>.Instance.Init();
			_userData = new ZUserData();
			if(!_userData.LoadFromFile()) {
				Debug.LogError("Failed to load user data from file when initializing");
			}


			userSubscriptionData = new ZUserSubscriptionData();
			if(!userSubscriptionData.Load()) {
				Debug.LogError("Failed to load user subscription data from file when initializing");
			}

			_userIapData = new ZUserIAPData();
			if(!_userIapData.Load()) {
				Debug.LogError("Failed to load user iap data from file when initializing");
			} else {
				Debug.Log( string.Format("User IAP Data loaded, total {0} iap records exist", _userIapData.Count));
			}

			if(!Singleton<ZImageListManager>.Instance.Init(ZTableManager.Instance.GetImage(), _userData)) {
				Debug.LogError("Failed to init imagelistmanager, game will not run correctly");
			}
		});

		tasks.Enqueue(()=>{
			Singleton<ZUIManager>.Instance.LoadPrefabToFront("Dialogs/Common_Prompt_Layer");
		});

		// Logic tasks come after the data task, so the user data and tables are ready when each
		// logic is added.
		AddLogicTasks(tasks);

		tasks.Enqueue(()=>{
			Singleton<ZTrackingManager>.Instance.LogFreshEvent("fresh_loading_sucess");
			Singleton<ZTrackingManager>.Instance.LogFreshUserEvent("loading_sucess");
			Singleton<ZTrackingManager>.Instance.LogLogin();
		});

		Singleton<ZTrackingManager>.Instance.LogFreshEvent("fresh_start_loading");
		Singleton<ZTrackingManager>.Instance.LogFreshUserEvent("start_loading");
		if(SceneManager.GetActiveScene().name == "Main") {
			StartCoroutine(_Loading(tasks));
		} else {
			_LoadingImmediately(tasks);
		}
	}

	void _LoadingImmediately(System.Collections.Generic.Queue<Action> tasks) {
		float totalCount = tasks.Count;
		while(tasks.Count > 0) {
			tasks.Dequeue()();
		}
		_OnLoadingFinished();
	}

	/// <summary>
	/// Progress is the fraction of tasks done. With 20 tasks, after the fifth one 15/20 = 0.75
	/// remain, so the bar shows 0.25. Each frame runs one task and then waits for the end of the
	/// frame.
	/// </summary>
	IEnumerator _Loading(System.Collections.Generic.Queue<Action> tasks) {
		float totalCount = tasks.Count;
		while(tasks.Count > 0) {
			tasks.Dequeue()();
            float percent = tasks.Count / totalCount;
			if(loginDialog != null) {
				loginDialog.SetLoadingProgress(1f - percent);
			}
			yield return new WaitForEndOfFrame();
		}
		_OnLoadingFinished();
	}

	public void CreateLoginDialog() {
		ZGameDialogBase dialog = Singleton<ZUIManager>.Instance.PushDialog("Main_Login_Dialog");
		loginDialog = dialog.GetComponent<ZMainLoginDialog>();
	}

	public void DestroyLoginDialog() {
		if(loginDialog != null) {
			Singleton<ZUIManager>.Instance.PopDialog(loginDialog);
			loginDialog = null;
		}
	}

	/// <summary>
	/// Logics are activated before GameStart is sent, so they are active when it arrives.
	/// </summary>
	void _OnLoadingFinished() {
		foreach(var p in _logics) {
			p.Value.gameObject.SetActive(true);
		}
		DestroyLoginDialog();

		GetEventComp().Send<GameEvents.GameStart>();
	}

	public ZGameDialogBase ShowPromptPurchaseDialog() {
		return Singleton<ZUIManager>.Instance.PushDialog("Main_Prompt_Purchase");
	}

	public void RateApp() {
		// The leaving reason is set before the rating page is opened.
		ZAdLogic.SetLeavingApplicationReason(ZAdLogic.LEAVING_APPLICATION_REASON.PAUSE_FOR_RATING);
		ZPlatformUtils.Instance.RateApp(ZGameConfig.AppId);
	}

	void OnApplicationQuit() {
	}
}
