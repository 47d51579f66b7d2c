/*
 * Posts JSON request bodies to three endpoints of the purchase server and passes each reply's
 * success flag and message to the caller's callback. The base address is read from
 * ZIAPManager.Instance.commonField on every request, so ZIAPManager.Initialize must run first. A
 * null callback is allowed, and the reply is then dropped.
 */
using UnityEngine;
using System;
using UnityEngine.Networking;

namespace ZIAP
{
    public class ZIAPNetwork : ZHttpManagerBase<ZIAPNetwork>
    {
        public string IAP_VERIFY_SERVER
        {
            get
            {
                // Read on each access, so a later Initialize with a new commonField changes where
                // later requests go.
                return ZIAPManager.Instance.commonField.iapServer;
            }
        }

        public void SetUserProperties(JSONObject data, Action<bool, string> response)
        {
            MakeHTTPRequest(IAP_VERIFY_SERVER + "/set_user_properties", data.ToString(), (success, message) =>
            {
                if (response != null)
                    response(success, message);
            });
        }

        public void GetSubscriptionState(string userId, Action<bool, string> response)
        {
            JSONObject data = new JSONObject();
            // The request body is just {"user_id": userId}.
            data.SetField("user_id", userId);
            MakeHTTPRequest(IAP_VERIFY_SERVER + "/get_subscription_status", data.ToString(), (success, message) =>
               {
                   if (response != null)
                       response(success, message);
               });
        }

        /// <summary>
        /// Sends the caller-built data unchanged to the verify endpoint.
        /// </summary>
        public void VerifySubscription(JSONObject data, Action<bool, string> response)
        {
            MakeHTTPRequest(IAP_VERIFY_SERVER + "/verify", data.ToString(), (success, message) =>
            {
                if (response != null)
                    response(success, message);
            });
        }

        public ZIAPNetwork() { }
    }
}
