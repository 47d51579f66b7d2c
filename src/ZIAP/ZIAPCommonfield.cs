/*
 * Fixes the game id, user id, group, store code and server address at construction, and builds the
 * JSON body that reports this user and device to the purchase server. MakeUserProperties reads
 * device and tracking data from platform and tracking singletons on each call, so every result
 * reflects their current values.
 */
using UnityEngine;

namespace ZIAP
{
    public class ZIAPCommonField
    {
        public ZIAPCommonField(string gameId, string userId, int group, string iapServer)
        {
            this.userId = userId;
            this.gameId = gameId;
            this.group = group;
            this.iapServer = iapServer;

            store = 100;
            store = 1;
        }

        public string userId { get; private set; }
        public string gameId { get; private set; }
        public int group { get; private set; }
        public int store { get; private set; }
        public string iapServer { get; private set; }

        public JSONObject MakeUserProperties()
        {
            JSONObject result = new JSONObject();
            JSONObject properties = new JSONObject();
            properties.SetField("user_id", userId);
            properties.SetField("deploy_platform", ZPlatformUtils.Instance.GetDeployPlatform());
            properties.SetField("group_id", group.ToString());
            properties.SetField("device_id", ZPlatformUtils.Instance.GetUUID());
            properties.SetField("game_version", Application.version);
            properties.SetField("language", ZPlatformUtils.Instance.GetSystemLanguage());
            properties.SetField("nation", ZPlatformUtils.Instance.GetCountryCode());
            // The "o" format gives round-trip ISO 8601 text: the local value carries its offset,
            // and the UTC value ends in Z.
            properties.SetField("client_time", System.DateTime.Now.ToLocalTime().ToString("o"));
            properties.SetField("client_utc_time", System.DateTime.Now.ToUniversalTime().ToString("o"));
            // gps_adid and android_id are set empty here and set again below with real values,
            // while idfv and idfa stay empty.
            properties.SetField("idfv", string.Empty);
            properties.SetField("idfa", string.Empty);
            properties.SetField("gps_adid", string.Empty);
            properties.SetField("android_id", string.Empty);

            properties.SetField("adjust_id", com.adjust.sdk.Adjust.getAdid());
            properties.SetField("gps_adid", ZTrackingProviderAdjust.GPS_ADID);
            properties.SetField("android_id", Singleton<ZTrackingManager>.Instance.GetAndroidId());

            properties.SetField("mnc", string.Empty);
            properties.SetField("mcc", string.Empty);

            // The result nests the properties beside the project id, as in {"project": gameId,
            // "user_properties": {...}}.
            result.SetField("project", gameId);
            result.SetField("user_properties", properties);
            return result;
        }
    }
}
