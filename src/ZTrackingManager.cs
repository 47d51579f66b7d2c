/*
 * Fans each analytics call out to every registered provider, in the order they were registered.
 * Providers are created and initialised by RegisterProvider, and the Log helpers build each
 * event's parameters, mostly through LogEvent. The fresh events are sent at most once per name,
 * guarded by flags in PlayerPrefs, and asset load timing pairs a start call with a loaded call by
 * id.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 用来同时管理各个第三方SDK.
/// 主要针对安装后就初始化的SDK.
/// </summary>
public class ZTrackingManager : Singleton<ZTrackingManager> {
	private List<IZTrackingProvider> _providers = new List<IZTrackingProvider>();
	/// <summary>
	/// Creates the provider with its parameterless constructor and calls Init before adding it, so
	/// only providers registered before a log call receive it.
	/// </summary>
	public T RegisterProvider<T>() where T : IZTrackingProvider, new() {
		var provider = new T();
		provider.Init();
		_providers.Add(provider);
		return (T)provider;
	}
		
	public void LogPurchase(float dollar, string productId, string transactionId)
	{
		for (int i = 0; i < _providers.Count; i++) {
			_providers[i].LogPurchase(dollar, productId, transactionId);
		}
	}

	public void LogEvent(string name, float valueToSum, Dictionary<string, object> dict)
	{
		for (int i = 0; i < _providers.Count; i++) {
			_providers[i].LogEvent(name, valueToSum, dict);
		}
	}

	public void LogFreshEvent(string name, Dictionary<string, object> dict = null)
	{
		// The flag key is per name, so each name is sent once per stored preferences; the user and
		// level variants use their own key prefixes.
		var key1 = "tracking.fresh." + name;
		if (PlayerPrefs.GetInt(key1,0) == 1) {
			return;
		}
		// The flag is stored before sending, so any later call with this name returns at the check
		// above.
		PlayerPrefs.SetInt(key1,1);
		Debug.Log("tracking.fresh. " + name);
		for (int i = 0; i < _providers.Count; i++) {
			_providers[i].LogEvent(name, 0, dict);
		}
	}

    private Dictionary<int, float> assetLoadBegin = new Dictionary<int, float>();

    /// <summary>
    /// Logs the load start: asset_load. 图片图使用.
    /// </summary>
    /// <param name="id">Identifier.</param>
    public void LogAssetLoadStart(int id) {
        // A second start for the same id overwrites the earlier time.
        if (assetLoadBegin.ContainsKey(id)) {
            assetLoadBegin[id] = Time.realtimeSinceStartup;
        } else {
            assetLoadBegin.Add(id, Time.realtimeSinceStartup);
        }
    }

    public void LogAssetLoaded(int id) {
        var now = Time.realtimeSinceStartup;
        // Without a start for this id nothing is logged; the start is kept, so a repeat call
        // measures from the same time. A start at 10.5 s and a load at 12.0 s log 1.5 seconds, as
        // both valueToSum and the duration parameter.
        if (assetLoadBegin.TryGetValue(id, out float lastime)) {
            var ti = now - lastime;
            LogEvent("asset_load", ti, new Dictionary<string, object>(){ { "tour_id", id}, { "duration", ti} });
        }

        //asset_load{“tour_id”, “duration”}.(单位秒)
    }

	/// <summary>
	/// The latency goes in both as the summed value and as a parameter.
	/// </summary>
	public void LogServerLatency(int latency) {
		//发往多少毫秒后收到服务器响应	
		LogEvent("server_latency", latency, new Dictionary<string, object>(){ { "latency", latency} });
	}

	public void LogAdInterstitial(string slot, int result) {
		//ad_slot表示插页广告的位置，比如byby_end/0009/2 ，result是0忽略1成功
		LogEvent("interstitial_show", 0f, new Dictionary<string, object>(){ { "ad_slot", slot} , { "result", result} });
	}
	public void LogAdBanner(int result) {
		//banner_show{“result”}. result是0忽略1成功
		LogEvent("banner_show", 0f, new Dictionary<string, object>(){ { "result", result} });
	}
	public void LogAdRewardVideo(int result) {
		// reward_video_show{“result"}, result是0忽略1奖励
		LogEvent("reward_video_show", 0f, new Dictionary<string, object>(){ { "result", result} });
	}

	public void LogPicUpload() {
		//pic_upload: a gallery picture was saved as a new level
		LogEvent("pic_upload", 0f, new Dictionary<string, object>(){ { "import_num", Singleton<ZGameRuntime>.Instance.userData.GetImportImageCount() } });
	}

	public void LogIapClick(string slot, int productId, string source) {
		//iap_click{"slot", "productId", "source"}: a buy button was tapped
		LogEvent("iap_click", 0f, new Dictionary<string, object>(){ { "slot", slot }, { "productId", productId }, { "source", source } });
	}

	/// <summary>
	/// On Android the device id Unity reports, which is the ANDROID_ID; empty elsewhere.
	/// </summary>
	public string GetAndroidId() {
		if (Application.platform == RuntimePlatform.Android) {
			return SystemInfo.deviceUniqueIdentifier;
		}
		return string.Empty;
	}

	public void LogDialog(string dialogName) {
		//通用的打开窗口的打点接口
		//dialog{“name"}
		LogEvent("dialog", 0f, new Dictionary<string, object>(){ { "name", dialogName } });
	}

	public void LogLogin() {
		for (int i = 0; i < _providers.Count; i++) {
			// Calls the providers directly with a new dictionary per provider; iap_status is
			// "week" once the IAP user data reports a purchase, else "non".
			_providers[i].LogEvent("game_start", 0f, new Dictionary<string, object>(){ 
				{ "completed_num", Singleton<ZGameRuntime>.Instance.userData.AccumulateFinishedImageCount() },
				{ "play_times", Singleton<ZGameRuntime>.Instance.userData.TryPaintCount() },
                { "iap_status", Singleton<ZGameRuntime>.Instance.userIAPData.AlreadyPurchased ? "week" : "non" }

            });
		}
	}
		
	public void LogPlayLevel(ZTableImage.Entry image, int time, int paintCount, bool isFinished) {
		for (int i = 0; i < _providers.Count; i++) {
			// result is 1 for a finished level and 0 otherwise; paid mode, group and id come from
			// the image table row.
			_providers[i].LogEvent("play_level", 0f, new Dictionary<string, object>(){ 
				{ "completed_num", Singleton<ZGameRuntime>.Instance.userData.AccumulateFinishedImageCount() },
				{ "paid_mode", image.PaidMode },
				{ "picture_group", image.Group },
				{ "picture_id", image.Id },
				{ "playtime", time},
				{ "pane_num", paintCount},
				{ "result", isFinished ? 1 : 0}
			});
		}
    }

	public void LogFreshUserEvent(string name)
	{
		var key1 = "tracking.fresh.user." + name;
		if (PlayerPrefs.GetInt(key1,0) == 1) {
			return;
		}
		PlayerPrefs.SetInt(key1,1);
		
		// The group comes from ZABTestManager.GetGroup, which assigns and saves one if none is
		// set; this one dictionary goes to every provider.
		var dict = new Dictionary<string, object>(){
			{"group", Singleton<ZABTestManager>.Instance.GetGroup()},
			{"name", name}
		};
		for (int i = 0; i < _providers.Count; i++) {
			_providers[i].LogEvent("fresh_user", 0, dict);
		}
	}

	public void LogFreshLevelEvent(string name)
	{
		var key1 = "tracking.fresh.level." + name;
		if (PlayerPrefs.GetInt(key1,0) == 1) {
			return;
		}
		PlayerPrefs.SetInt(key1,1);
		var dict = new Dictionary<string, object>(){
			{"group", Singleton<ZABTestManager>.Instance.GetGroup()},
			{"name", name}
		};
		for (int i = 0; i < _providers.Count; i++) {
			_providers[i].LogEvent("fresh_level", 0, dict);
		}
	}


	public void LogIAP(int triggerPic, string slot, string source, string productId, string transactionId, float price, int duration) {
		//trigger_pic, slot, source, productId, price, duration, transactionId:
		// trigger，只在source是video/noads时有效
		//slot的取值["byby_veip", "byby_viap", "byby_list", "byby_end"], 
		//source的取值["home_icon", "settings", "toppic", "video", "noads"]
		LogEvent("iap", 0f, new Dictionary<string, object>(){ 
			{ "completed_num", Singleton<ZGameRuntime>.Instance.userData.AccumulateFinishedImageCount() },

			{ "picture_id", triggerPic},
			{ "slot", slot},
			{ "source", source},
			{ "productId", productId},
			{ "price", price},
			{ "duration", duration},
			{ "transactionId", transactionId} 
		});
	}
}
