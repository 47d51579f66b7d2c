/*
 * Gathers ad settings into static readonly fields: cache and reload limits, ad config server
 * addresses for the debug, alpha and prod environments, and per-platform app ids for Unity Ads,
 * AdMob and Vungle. All of these are copied from ZGameConfig when the class initializes. The
 * remaining fields are fixed key strings for data stored on the device.
 */
using UnityEngine;

public class ZAdConstant {
    /// <summary>
    /// ZBannerAdManager compares this with the seconds elapsed since its last LoadAds to decide
    /// when to reload.
    /// </summary>
    public static readonly int CACHE_AD_OVERDUE_SECONDS = ZGameConfig.CACHE_AD_OVERDUE_SECONDS;
    public static readonly int AD_RELOAD_COUNT_LIMIT = ZGameConfig.AD_RELOAD_COUNT_LIMIT;

    public static readonly string AD_CONFIG_API_SERVER_DEBUG = ZGameConfig.AD_CONFIG_API_SERVER_DEBUG;
    public static readonly string AD_CONFIG_API_SERVER_ALPHA = ZGameConfig.AD_CONFIG_API_SERVER_ALPHA;
    public static readonly string AD_CONFIG_API_SERVER_PROD = ZGameConfig.AD_CONFIG_API_SERVER_PROD;

    public static readonly string AD_REMOTE_CONFIG_STORAGE_KEY = "ad.remoteconfig"; // store ad config on device

    public static readonly string AD_REMOVED_BY_PURCHASED = "ad.removedbypurchase";
    public static readonly string AD_LAST_GUIDE_PURCHASE_TO_REMOVE_AD_TIME = "ad.guidepurchase.lastshowtime";

    public static readonly string UNITY_GAME_ID_IOS = ZGameConfig.UNITY_GAME_ID_IOS;
    public static readonly string UNITY_GAME_ID_ANDROID = ZGameConfig.UNITY_GAME_ID_ANDROID;

    public static readonly string ADMOB_APP_ID_IOS = ZGameConfig.ADMOB_APP_ID_IOS;
    public static readonly string ADMOB_APP_ID_ANDROID = ZGameConfig.ADMOB_APP_ID_ANDROID;

    public static readonly string VUNGLE_APP_ID_IOS = ZGameConfig.VUNGLE_APP_ID_IOS;
    public static readonly string VUNGLE_APP_ID_ANDROID = ZGameConfig.VUNGLE_APP_ID_ANDROID;
}
