using System;

/// <summary>
/// Build constants. Server addresses come from settings (environment variables) and default to
/// loopback, where the stand-in servers run; the store, ad and tracking ids are placeholders.
/// </summary>
public static class ZGameConfig
{
    public static readonly string AppId = "com.example.pixelapp";
    public static readonly string DefaultLanguage = "EN";
    /// <summary>
    /// "alpha" or "beta" show debug ids and use the alpha ad-config server; "production" the
    /// production one; anything else the debug one.
    /// </summary>
    public static readonly string BuildEnv = Setting("ZGAME_BUILD_ENV", "production");
    public static readonly int BuildNumber = 1;

    /// <summary>
    /// Upper-case codes of the countries that get the privacy notice (EU, EEA and UK).
    /// </summary>
    public static readonly string[] EUR_COUNTRY = new string[]
    {
        "AT", "BE", "BG", "HR", "CY", "CZ", "DK", "EE", "FI", "FR", "DE", "GR", "HU", "IE", "IT",
        "LV", "LT", "LU", "MT", "NL", "PL", "PT", "RO", "SK", "SI", "ES", "SE", "IS", "LI", "NO", "GB",
    };

    public static readonly string ShareURL = "https://res.example/share";
    public static readonly string PrivacyPolicyUrl = "https://res.example/privacy/policy.html";
    public static readonly string TermsOfUsUrl = "https://res.example/privacy/terms.html";

    public static readonly string LoginServerAddress = Setting("ZGAME_LOGIN_URL", "http://127.0.0.1:8080/login");
    public static readonly string AD_CONFIG_API_SERVER_DEBUG = Setting("ZGAME_AD_CONFIG_URL", "http://127.0.0.1:8080/adconfig");
    public static readonly string AD_CONFIG_API_SERVER_ALPHA = AD_CONFIG_API_SERVER_DEBUG;
    public static readonly string AD_CONFIG_API_SERVER_PROD = AD_CONFIG_API_SERVER_DEBUG;
    /// <summary>
    /// Base address; the requests add "/verify" and "/infor".
    /// </summary>
    public static readonly string IAP_VERIFY_SERVER = Setting("ZGAME_IAP_VERIFY_URL", "http://127.0.0.1:8080/iap");
    public static readonly string GAME_NAME_FOR_IAP = "pixelapp";

    public static readonly int CACHE_AD_OVERDUE_SECONDS = 3600;
    public static readonly int AD_RELOAD_COUNT_LIMIT = 3;

    public static readonly string UNITY_GAME_ID_IOS = "0000000";
    public static readonly string UNITY_GAME_ID_ANDROID = "0000000";
    public static readonly string ADMOB_APP_ID_IOS = "ca-app-pub-0000000000000000~0000000000";
    public static readonly string ADMOB_APP_ID_ANDROID = "ca-app-pub-0000000000000000~0000000000";
    public static readonly string VUNGLE_APP_ID_IOS = "000000000000000000000000";
    public static readonly string VUNGLE_APP_ID_ANDROID = "000000000000000000000000";

    public static readonly string AdjustToken = "000000000000";
    public static readonly string AdjustPurchase = "000000";
    /// <summary>
    /// Empty: no store key is set up in this build.
    /// </summary>
    public static readonly string GooglePlayPublicKey = string.Empty;

    private static string Setting(string name, string defaultValue)
    {
        string value = Environment.GetEnvironmentVariable(name);
        return string.IsNullOrEmpty(value) ? defaultValue : value;
    }
}
