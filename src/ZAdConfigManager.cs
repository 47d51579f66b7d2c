/*
 * Holds the active ad configuration and refreshes it from two server sources. Init first tries a
 * saved config; if that fails, it builds one from the ad table, keeping only entries for the
 * current platform. It then starts a coroutine that POSTs app, country and platform details to a
 * server chosen by build environment. A reply that parses, is valid and differs from the local
 * config is kept as the mediation config and used to adjust the local eCPMs.
 * BuildConfigWithServerRsp reloads the table from an "ads" string, then replaces and saves the
 * config when it is valid and differs. Both paths announce changes through game events.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;


public class ZAdConfigManager : Singleton<ZAdConfigManager>
{
    /// <summary>
    /// The config handed out by GetActiveConfig: replaced by BuildConfigWithServerRsp and
    /// eCPM-adjusted by the fetch coroutine.
    /// </summary>
    private ZAdConfig m_LocalConfig;
    /// <summary>
    /// Stays null until a fetched reply passes parsing, validation and the inequality check; while
    /// null, BuildConfigWithServerRsp skips the eCPM adjustment.
    /// </summary>
    private ZAdConfig m_MediationServerConfig;
    private bool m_bInited = false;

    private abstract class ZAdConfigBuilder
    {
        public abstract ZAdConfig Build();
    }

    /// <summary>
    /// Lists fill as entries are added, so each Build uses a fresh builder, as both callers do.
    /// </summary>
    private class ZAdConfigTableBuilder : ZAdConfigBuilder
    {
        private System.Collections.Generic.List<ZAdUnit> bannerEntries = new System.Collections.Generic.List<ZAdUnit>();
        private System.Collections.Generic.List<ZAdUnit> interEntries = new System.Collections.Generic.List<ZAdUnit>();
        private System.Collections.Generic.List<ZAdUnit> rewardedVideoEntries = new System.Collections.Generic.List<ZAdUnit>();

        private string GetPlatformLowerStr()
        {
            return ZPlatformUtils.Instance.GetPlatform().ToLower();
        }

        /// <summary>
        /// Returns false when the platform differs (compared case-insensitively) or the ad type is
        /// unknown. For example, Platform "Android" matches platform "android", while AdType
        /// "native" is logged and skipped.
        /// </summary>
        private bool BuildFromEntry(ZTableAdConfig.Entry entry)
        {
            // 跳过非本平台的配置
            if ( entry.Platform.ToLower() != GetPlatformLowerStr() ) return false;
            switch (entry.AdType)
            {
                case "banner":
                    bannerEntries.Add(new ZAdUnit(entry.Partner, entry.Unit, entry.ReferenceEcpm) );
                    break;
                case "interstitial":
                    interEntries.Add(new ZAdUnit(entry.Partner, entry.Unit, entry.ReferenceEcpm) );
                    break;
                case "rewarded_video":
                    rewardedVideoEntries.Add(new ZAdUnit(entry.Partner, entry.Unit, entry.ReferenceEcpm));
                    break;
                default:
                    Debug.Log("Invalid entry ad type");
                    return false;
            }
            return true;
        }

        public override ZAdConfig Build()
        {
            // Reads the shared table, which is why BuildConfigWithServerRsp reloads that table
            // before rebuilding.
            ZTableAdConfig config = ZTableManager.Instance.GetAdConfig();
            foreach( ZTableAdConfig.Entry entry in config.entries )
            {
                BuildFromEntry(entry);
            }
            ZAdConfig adConfig = new ZAdConfig(interEntries, bannerEntries, rewardedVideoEntries);
            return adConfig;
        }
    }

    /// <summary>
    /// A repeat call returns false and does nothing. m_LocalConfig is set before the coroutine
    /// starts because the coroutine compares against it and adjusts it once the reply arrives.
    /// </summary>
    public bool Init()
    {
        if( m_bInited )
        {
            return false;
        }
        m_LocalConfig = new ZAdConfig();
        if( m_LocalConfig.LoadFromLocal()==false )
        {
            // Rebuild Config from builtin data entries
            m_LocalConfig = new ZAdConfigTableBuilder().Build();
        }

        StartCoroutine( _doFetchAdConfig() );
        m_bInited = true;
        return true;
    }

    /// <summary>
    /// If content is not a JSON object, the table is left unchanged and the config is rebuilt from
    /// the existing table. Exceptions are caught and only their message is logged.
    /// </summary>
    public void BuildConfigWithServerRsp(JSONObject content)
    {
        try
        {
            if (content.type == JSONObject.Type.OBJECT)
            {
                string final_ads_config = string.Empty;
                content.GetField(ref final_ads_config, "ads", null);
                // Turns two-character escapes into real characters, so the text a\nb becomes a,
                // newline, b before the table parses it.
                final_ads_config = final_ads_config.Replace("\\n", "\n");
                final_ads_config = final_ads_config.Replace("\\t", "\t");
                ZTableManager.Instance.GetAdConfig().LoadTable(final_ads_config);
            }

            ZAdConfig newConfig = new ZAdConfigTableBuilder().Build();
            // Identical placements mean there is nothing to save or announce.
            if (m_LocalConfig.CheckAllPlacementSame(newConfig))
            {
                Debug.Log("Local config is the same as server returned config, skip");
                return;
            }

            if ( !newConfig.IsValidConfig() )
            {
                Debug.LogError("Ad config from server is invalid, no valid placement info in it.");
                return;
            }

            // Override and save to local
            m_LocalConfig = newConfig; 
            Debug.Log(newConfig.ToJson().ToString());

            // Check if we have mediation server config, adjust ecpm by it
            if ( m_MediationServerConfig!=null )
            {
                Debug.Log("Mediation server config is valid, adjust ecpm by mediation server config");
                m_LocalConfig.AdjustEcpmsByConfig(m_MediationServerConfig);
            }

            if ( m_LocalConfig.SaveToLocal()==false ) Debug.LogError("Failed to save server ad config rsp to local config");

            // Send ZAdConfigReBuilt event
            GetEventComp().Send(GameEvents.ZAdConfigReBuilt.Create(m_LocalConfig));

        } catch (System.Exception e)
        {
            Debug.LogError(e.Message);
        }
    }

    public ZAdConfig GetActiveConfig()
    {
        return m_LocalConfig;
    }

    /// <summary>
    /// Produces {debug, content:{data:{appId, countryCode}, deployPlatform, unityVersion, version}}
    /// as a JSON string.
    /// </summary>
    string _genFetchAdConfigInput()
    {
        JSONObject root = new JSONObject();
        root.SetField("debug", true);

        JSONObject content = new JSONObject();
        JSONObject data = new JSONObject();
        data.SetField("appId", Application.identifier);
        data.SetField("countryCode", ZPlatformUtils.Instance.GetCountryCode());
        content.SetField("data", data);

        content.SetField("deployPlatform", ZPlatformUtils.Instance.GetPlatform().ToLower());
        content.SetField("unityVersion", Application.unityVersion);
        content.SetField("version", Application.version);
        root.SetField("content", content);

        root.SetField("debug", true);

        return root.ToString();
    }


    /// <summary>
    /// The body is sent as UTF-8 JSON, and the response is buffered so downloadHandler.text can be
    /// read afterwards.
    /// </summary>
    UnityWebRequest CreateUnityWebRequest(string url, string param)
    {
        UnityWebRequest UWR = new UnityWebRequest(url, "POST");

        byte[] postData = System.Text.Encoding.UTF8.GetBytes(param);
        UploadHandlerRaw upHandler = new UploadHandlerRaw(postData);
        upHandler.contentType = "application/json; charset=UTF-8";
        UWR.uploadHandler = upHandler;

        // Buffer the response in memory
        UWR.downloadHandler = new DownloadHandlerBuffer();
        return UWR;
    }

    private IEnumerator _doFetchAdConfig()
    {
        string param = _genFetchAdConfigInput();
        Debug.Log(param);
        string AdConfigApiServer = "";
        // Alpha and beta share one server, production has its own, and any other BuildEnv value
        // goes to the debug server.
        if (ZGameConfig.BuildEnv == "alpha" || ZGameConfig.BuildEnv == "beta")
        {
            AdConfigApiServer = ZAdConstant.AD_CONFIG_API_SERVER_ALPHA;
        }
        else if (ZGameConfig.BuildEnv == "production")
        {
            AdConfigApiServer = ZAdConstant.AD_CONFIG_API_SERVER_PROD;
        }
        else
        {
            AdConfigApiServer = ZAdConstant.AD_CONFIG_API_SERVER_DEBUG;
        }

        Debug.Log("Fetching Ad Config from server:" + AdConfigApiServer);
        using UnityWebRequest www = CreateUnityWebRequest(AdConfigApiServer, param);
        yield return www.Send();

        if (www.isNetworkError || www.isHttpError)
        {
            Debug.LogError("Failed to fetch server response" + www.error);
        }
        else
        {
            // A parse failure, an invalid config or equality with the local config each end the
            // coroutine with no state changed.
            ZAdConfig newConfig = new ZAdConfig();
            if( newConfig.LoadFromStr(www.downloadHandler.text)==false )
            {
                Debug.LogError("Failed to load remote config from server response");
                yield break;
            }

            if ( newConfig.IsValidConfig()==false )
            {
                Debug.LogError("Server return a invalid config");
                yield break;
            }

            // 如果相同，直接返回
            if ( m_LocalConfig.Equals(newConfig) )
            {
                yield break;
            }

            // Kept even when no eCPM changes, so later BuildConfigWithServerRsp calls can apply
            // it.
            m_MediationServerConfig = newConfig;

            // Update local ad ecpm to keep same as mediation server config
            int adjustCount = m_LocalConfig.AdjustEcpmsByConfig(m_MediationServerConfig);
            Debug.Log(string.Format("Adjusted Ecpms for {0} configs", adjustCount));

            if (adjustCount > 0)
            {
                // Send ZAdConfigAdjusted event Event
                GetEventComp().Send(GameEvents.ZAdConfigAdjusted.Create(m_LocalConfig));
            }
        }
    }
}
