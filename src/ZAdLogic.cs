using UnityEngine;
using System.Collections.Generic;
using System;

using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using GoogleMobileAds;

public class ZAdLogic : ZLogicBase
{
	public static readonly string INTER_SLOT_RETURNGAME = "return_game";
	public static readonly string INTER_SLOT_LEVEL_START = "level_start";
	public static readonly string INTER_SLOT_BACK_TO_MENU = "backto_menu";
	public static readonly string INTER_SLOT_LOGIN = "login";
	private static LEAVING_APPLICATION_REASON ms_PauseReason = LEAVING_APPLICATION_REASON.PAUSE_FOR_UNKNOWN;
	private DateTime m_lastPauseTime;
	private DateTime m_lastAdFinishTime;
	private static bool ms_DebugEnable;
	private bool m_bLoginInterFired;

	object m_VideoBindData;
	ShowVideoReason m_VideoReason;

	public ZAdLogic()
	{
		m_lastPauseTime = DateTime.Now;
	}

	static public void SetLeavingApplicationReason(LEAVING_APPLICATION_REASON reason)
	{
		ms_PauseReason = reason;
	}

	static public void ClearLeavingApplicationReason(LEAVING_APPLICATION_REASON reason)
	{
		if(ms_PauseReason == reason)
		{
			ms_PauseReason = LEAVING_APPLICATION_REASON.PAUSE_FOR_UNKNOWN;
		}
	}

	static public void SetDebugEnableAd(bool bDebugEnable)
	{
		ms_DebugEnable = bDebugEnable;
	}

	static public bool GetDebugEnableAd()
	{
		return ms_DebugEnable;
	}

    void OnApplicationPause(bool paused)
    {
        Singleton<ZRewardAdManager>.Instance.OnApplicationPause(paused);

		#if !(UNITY_EDITOR || DEVELOPMENT_BUILD)
        ZTableGameConfig.Entry gameConfig = ZTableUtil.GameConfig();
        if (gameConfig == null)
        {
            return;
        }
        if (paused)
        {
            this.m_lastPauseTime = DateTime.Now;
        }
        else
        {
            if (ms_PauseReason != LEAVING_APPLICATION_REASON.PAUSE_FOR_UNKNOWN)
            {
                ms_PauseReason = LEAVING_APPLICATION_REASON.PAUSE_FOR_UNKNOWN;
                return;
            }
			SHOW_AD_RESULT result = ShowReturnGameInterstitial(gameConfig);
			Singleton<ZTrackingManager>.Instance.LogAdInterstitial(INTER_SLOT_RETURNGAME, Convert.ToInt32(result));
        }
		#endif
    }

		private SHOW_AD_RESULT ShowReturnGameInterstitial(ZTableGameConfig.Entry gameConfig)
		{
			double pauseTimeInSeconds = (DateTime.Now - m_lastPauseTime).TotalSeconds;
			if (pauseTimeInSeconds < gameConfig.ReturnGameAdsCoolDown)
			{
				Debug.Log(string.Format("No ad for the paused time {0} seconds is not long enough compared to cooldown time: {1} seconds",
					pauseTimeInSeconds, gameConfig.ReturnGameAdsCoolDown));
				return SHOW_AD_RESULT.SAR_CONDITIONNOTMATCH;
			}
			
			return ShowInterstitial(false);
		}


	public static bool IsInPurchaseToRemoveAdsMode()
	{
		return (ZTableUtil.GameConfig().PurchaseRemoveAds == 1);
	}

	public static bool ShouldGuideUserToPurchaseToRemoveAd()
	{
		return false;
	}

	static private DateTime GetLastShowGuideUserToPurchaseToRemoveAdTime()
	{
		string lastShowGuideUserToPurchaseToRemoveAdTime = PlayerPrefs.GetString(ZAdConstant.AD_LAST_GUIDE_PURCHASE_TO_REMOVE_AD_TIME, string.Empty);
		if (lastShowGuideUserToPurchaseToRemoveAdTime.Length == 0)
		{
			return DateTime.MinValue;
		}
		return DateTime.FromBinary(long.Parse(lastShowGuideUserToPurchaseToRemoveAdTime));
	}

	static private void RecordShowGuidePurchaseToRemoveAdTime()
	{
		PlayerPrefs.SetString(ZAdConstant.AD_LAST_GUIDE_PURCHASE_TO_REMOVE_AD_TIME, DateTime.Now.ToBinary().ToString());
	}

	public static bool IsAdEabled()
	{
		return !Singleton<ZGameRuntime>.Instance.userData.AlreadyPurchased;
	}

	static private bool IsBannerEnabled()
	{
		if(GetDebugEnableAd())
		{
			return true;
		}

		if (!IsAdEabled())
		{
			return false;
		}
		ZUserData userData = Singleton<ZGameRuntime>.Instance.userData;
		//IO fix, if on the first or second run, the finished image has already save to the level manager. the FinishedImageCount will be 0
		//FinishedImageCount is 0, but, PaintedImageCount is not zero...
		if (userData.FinishedImageCount() < 1 && userData.PaintedImageCount() < 3)
		{
			return false;
		}
		return true;
	}

	public bool IsInterstitialEnabled()
	{
		if(GetDebugEnableAd())
		{
			return true;
		}

        if (!IsAdEabled())
        {
            Debug.Log("Ad is not enabled");
            return false;
        }

        double secondsFromlastShowAd = (DateTime.Now - this.m_lastAdFinishTime).TotalSeconds;
        double cooldownPeriod = ZTableUtil.GameConfig().InterstitialCooldown;
        if (secondsFromlastShowAd < cooldownPeriod)
        {
            Debug.Log("Show ad too often");
            return false;
        }

		ZUserData userData = Singleton<ZGameRuntime>.Instance.userData;
		//IO fix, if on the first or second run, the finished image has already save to the level manager. the FinishedImageCount will be 0
		//FinishedImageCount is 0, but, PaintedImageCount is not zero...
		if (userData.FinishedImageCount() < 1 && userData.PaintedImageCount() < 3)
		{
			return false;
		}

		return true;
	}

	public bool IsRewardAdVisible()
	{
		if(GetDebugEnableAd())
		{
			return Singleton<ZRewardAdManager>.Instance.IsReady();
		}

		if (!IsAdEabled())
		{
			return false;
		}

		return Singleton<ZRewardAdManager>.Instance.IsReady();
	}

	private bool CreateAdManagersWithConfig(ZAdConfig remoteConfig)
	{
		//init banner
		if (!InitBannerAd(remoteConfig.bannerEntries))
		{
			Debug.LogError("Failed to init banner ads");
			return false;
		}

		//init fullscreen
		if (!InitInterAd(remoteConfig.fullscreenEntries))
		{
			Debug.LogError("Failed to init inter ads");
			return false;
		}

		//init reward video
		if (!InitRewardAd(remoteConfig.rewardEntries))
		{
			Debug.LogError("Failed to init reward ads");
			return false;
		}

		Debug.Log("ZAdLogic:Init succeed");
		return true;
	}

	protected override void registerEvents()
	{
		ZGameEventComponent ec = GetEventComp();
		ec.Listen<GameEvents.GameStart>((evt) =>
			{
					if (m_bLoginInterFired)
						return;

					Debug.Log("Not a Reconnect Login, as a first time login, fire an ad");
					ec.Send(GameEvents.ZAdShowInterEvent.Create(INTER_SLOT_LOGIN));
					m_bLoginInterFired = true;
			});

		ec.Listen<GameEvents.ZAdShowInterEvent>((evt) =>
			{
				SHOW_AD_RESULT result = ShowInterstitial(evt.ForceShow);
				Singleton<ZTrackingManager>.Instance.LogAdInterstitial(evt.AdSlot, Convert.ToInt32(result));
			});

		ec.Listen<GameEvents.ZAdShowBannerEvent>((evt) =>
			{
				SHOW_AD_RESULT result = ShowBanner(evt.ForceShow);
				Singleton<ZTrackingManager>.Instance.LogAdBanner(Convert.ToInt32(result));
			});

		ec.Listen<GameEvents.ZAdHideBannerEvent>((evt) =>
			{
				HideBanner(evt.ForceShow);
			});

		ec.Listen<GameEvents.ZAdShowRewardVideoEvent>((evt) =>
			{
				m_VideoBindData = evt.data;
				m_VideoReason = evt.reason;

				SHOW_AD_RESULT result = ShowRewardVideo(evt.ForceShow);
                if(result != SHOW_AD_RESULT.SAR_OK)
                {
                    ZCommonMessageDialog dlg = ZCommonMessageDialog.Show(false);
                    dlg.messageLabel.text = GameUtils.Localization("TID_CODE_NO_VIDEO_DESC");
                    dlg.buttonOneLabel.text = GameUtils.Localization("TID_UI_OK");
                }

				Singleton<ZTrackingManager>.Instance.LogAdRewardVideo(Convert.ToInt32(result));
			});

		ec.Listen<GameEvents.ZAdInterClosedEvent>((evt) =>
			{
				this.ShowGuidePurchaseToRemoveAd ();
				this.m_lastAdFinishTime = DateTime.Now;
			});

		ec.Listen<GameEvents.ZAdConfigAdjusted>((evt) =>
			{
				Singleton<ZInterAdManager>.Instance.AdjustAdUnitPositions(evt.adjustedConfig.fullscreenEntries);
				Singleton<ZRewardAdManager>.Instance.AdjustAdUnitPositions(evt.adjustedConfig.rewardEntries);
			});

		ec.Listen<GameEvents.ZAdConfigReBuilt>((evt) =>
			{
				this.CreateAdManagersWithConfig(evt.rebuiltConfig);
			});
	}

	void Start()
	{
		ZTableGameConfig.Entry gameConfig = ZTableUtil.GameConfig();
		if(gameConfig == null)
		{
			Debug.LogError("ZAdLogic:Init, Failed to get game config from game table");
			return;
		}
		
		if (!Singleton<ZAdConfigManager>.Instance.Init())
		{
			Debug.LogError("ZAdLogic:Init, Failed to initizlize ZAdConfigManager");
			return;
		}
		ZAdConfig remoteConfig = Singleton<ZAdConfigManager>.Instance.GetActiveConfig();
		
		string appId = ZAdConstant.ADMOB_APP_ID_ANDROID;
		GoogleMobileAds.Api.MobileAds.Initialize(appId);

		this.CreateAdManagersWithConfig(remoteConfig);
	}

	private bool InitBannerAd(List<ZAdUnit> bannerAdUnits)
	{
		if (!Singleton<ZBannerAdManager>.Instance.Init(bannerAdUnits))
		{
			Debug.Log("ZAdManager:InitBannerAd, Failed to initialize BannerAdManager");
			return false;
		}

		Debug.Log("ZAdManager:InitBannerAd, initialize BannerAdManager succeed");
		return true;
	}

	private bool InitInterAd(List<ZAdUnit> interAdUnits)
	{
		if (!Singleton<ZInterAdManager>.Instance.Init(interAdUnits, this))
		{
			Debug.Log("ZAdManager:InitInterAd, Failed to initialize inter ad manager");
			return false;
		}

		Debug.Log("ZAdManager:InitInterAd, initialize interAdManager succeed with adunit count: " + interAdUnits.Count);
		return true;
	}

	EventHandler<EventArgs> m_RewardAdClosed;
	EventHandler<ZRewardAdResult> m_RewardAdRewarded;
	EventHandler<EventArgs> m_RewardAdLoaded;
	private bool InitRewardAd(List<ZAdUnit> rewardAdUnits)
	{
		if(m_RewardAdClosed == null || m_RewardAdRewarded == null || m_RewardAdLoaded == null)
		{
			m_RewardAdClosed = (sender, e) =>
			{
				m_lastAdFinishTime = DateTime.Now;
				GetEventComp().Send(GameEvents.ZRewardAdClosed.Create());
			};

			m_RewardAdRewarded = (sender, e) =>
			{
				this.m_lastAdFinishTime = DateTime.Now;
				GetEventComp().Send(GameEvents.ZRewardAdFinishWithReward.Create(m_VideoBindData, m_VideoReason));
				m_VideoBindData = null;
			};

			m_RewardAdLoaded = (sender, e) =>
			{
				GetEventComp().Send(GameEvents.ZRewardAdLoaded.Create());
			};
		}

		ZRewardAdManager rewardAdManager = Singleton<ZRewardAdManager>.Instance;
		rewardAdManager.OnAdClosed -= m_RewardAdClosed;
		rewardAdManager.OnAdRewarded -= m_RewardAdRewarded;
		rewardAdManager.OnAdLoaded -= m_RewardAdLoaded;
		if (!rewardAdManager.Init(rewardAdUnits))
		{
			Debug.Log("ZAdManager:InitRewardAd, Failed to initialize reward ad manager");
			return false;
		}
		rewardAdManager.OnAdClosed += m_RewardAdClosed;
		rewardAdManager.OnAdRewarded += m_RewardAdRewarded;
		rewardAdManager.OnAdLoaded += m_RewardAdLoaded;

		Debug.Log("ZAdManager:InitRewardAd, initialize rewardAdManager succeed with adunits: " + rewardAdUnits.Count);
		return true;
	}

	public bool IsInterstitialReady()
	{
		return Singleton<ZInterAdManager>.Instance.IsReady();
	}

	

	public enum LEAVING_APPLICATION_REASON
	{
		PAUSE_FOR_RATING,
		PAUSE_FOR_FBLOGIN,
		PAUSE_FOR_AD,
		PAUSE_FOR_IAP,
		PAUSE_FOR_CONTACTUS,
		PAUSE_FOR_UNKNOWN
	}

	/// <summary>
	/// Why a reward video is shown; carried by ZAdShowRewardVideoEvent.
	/// </summary>
	public enum ShowVideoReason
	{
		UNLOCK_IMAGE,
		FREE_BOOSTER,
		TURN_IMAGE
	}

	public enum SHOW_AD_RESULT
	{
		SAR_OK,
		SAR_NOAD,
		SAR_INTERNALERROR,
		SAR_CONDITIONNOTMATCH
	}

	private SHOW_AD_RESULT ShowInterstitial(bool bForceShow)
	{
		try
		{
			if (!bForceShow && !IsInterstitialEnabled())
			{
				Debug.LogWarning("ZAdLogic:ShowInterstitial, interstitial is not enabled");
				return SHOW_AD_RESULT.SAR_CONDITIONNOTMATCH;
			}
			if (Singleton<ZInterAdManager>.Instance.ShowAd())
			{
				Debug.Log("ZAdLogic:ShowInterstitial, Show Ad succeed");
				return SHOW_AD_RESULT.SAR_OK;
			}

			return SHOW_AD_RESULT.SAR_NOAD;
		}
		catch
		{
			return SHOW_AD_RESULT.SAR_INTERNALERROR;
		}
	}

	private SHOW_AD_RESULT ShowBanner(bool bForceShow)
	{
		try
		{
			if (!bForceShow && !IsBannerEnabled())
			{
				return SHOW_AD_RESULT.SAR_CONDITIONNOTMATCH;
			}
			if (!Singleton<ZBannerAdManager>.Instance.IsBannerShowing())
			{
				if (Singleton<ZBannerAdManager>.Instance.Show())
				{
					return SHOW_AD_RESULT.SAR_OK;
				}
			}
			return SHOW_AD_RESULT.SAR_NOAD;
		}
		catch
		{
			return SHOW_AD_RESULT.SAR_INTERNALERROR;
		}
	}

	public bool HideBanner(bool bForceShow)
	{
		if (!bForceShow && !IsBannerEnabled())
		{
			Debug.Log("Banner is not yet enabled, check current play times");
			return false;
		}
		return Singleton<ZBannerAdManager>.Instance.Hide();
	}

	public SHOW_AD_RESULT ShowRewardVideo(bool bForceShow)
	{
		try
		{
			if (!bForceShow)
			{
				if (!IsRewardAdVisible())
				{
					Debug.LogError("Reward video is not yet enabled, check purchase to remove ad flag");
					return SHOW_AD_RESULT.SAR_CONDITIONNOTMATCH;
				}
			}
			ZRewardAdManager rewardAdManager = Singleton<ZRewardAdManager>.Instance;
			if (!rewardAdManager.IsReady())
			{
				Debug.LogError("ZAdLogic:ShowRewardVideo, Reward Video is not yet ready");
				rewardAdManager.LoadReward();
				return SHOW_AD_RESULT.SAR_NOAD;
			}

			Debug.Log("ZAdLogic:ShowRewardVideo, Show Rewarded");
			if (rewardAdManager.ShowRewarded())
				return SHOW_AD_RESULT.SAR_OK;

			return SHOW_AD_RESULT.SAR_NOAD;
		}
		catch
		{
			return SHOW_AD_RESULT.SAR_INTERNALERROR;
		}
	}

	private bool CheckDialogConflictWhenShowGuidePurchaseToRemoveAd()
	{
		string[] blockingDialogNames = new string[]
		{
			"Main_Facebook_Reward_Dialog",
			"Main_Vip_Upgrade_Card_Dialog",
			"Main_Notification_Permission_Dialog",
			"Main_Rating_A_Dialog",
			"Main_Facebook_Guide_Dialog",
			"Main_Friends_Push_Dialog"
		};
		for (int i = 0; i < blockingDialogNames.Length; ++i)
		{
			if (Singleton<ZUIManager>.Instance.FindDialogByName(blockingDialogNames[i]))
			{
				Debug.Log("Check dialog conflict when showing show guide to purchase to remove ad, find dialog: " + blockingDialogNames[i]);
				return false;
			}
		}
		return true;
	}

	private void ShowGuidePurchaseToRemoveAd()
	{
        if (!ZAdLogic.ShouldGuideUserToPurchaseToRemoveAd())
        {
            Debug.LogError("Not need to guide user to see the purchase to remove ad dialog.");
            return;
        }
        if (!this.CheckDialogConflictWhenShowGuidePurchaseToRemoveAd())
        {
            Debug.Log("Not able to show guide purchase to remove ad dialog due to dialog config.");
            return;
        }
        ZAdLogic.RecordShowGuidePurchaseToRemoveAdTime();
    }

	void Update()
	{
		Singleton<ZInterAdManager>.Instance.Update();
		Singleton<ZRewardAdManager>.Instance.Update();
	}

	public static string GenerateDebugAdInfo()
	{
		string info = "interstitial:\n" + Singleton<ZInterAdManager>.Instance.GenerateDebugAdInfo() +
			"banner:\n" + Singleton<ZBannerAdManager>.Instance.GenerateDebugAdInfo() +
			"rewardvideo:\n" + Singleton<ZRewardAdManager>.Instance.GenerateDebugAdInfo();
		return info;
	}

	public static void EnableAdChannel(string partner, bool enable)
	{
		Singleton<ZInterAdManager>.Instance.SetAdPartnerEnable(partner, enable);
		Singleton<ZRewardAdManager>.Instance.SetAdPartnerEnable(partner, enable);
	}
}
