/*
 * Tracks the player's store subscriptions and keeps them in their own file under the app's
 * persistent data path. Each record is built from a server JSON object or read back from that
 * file. A record uses its auto-renew flag, active flag and expiry time to decide whether it still
 * counts as active. The collection merges single records by transaction id, replaces everything
 * from a server array and answers queries over active records. After each successful save or load
 * it sends an IAP_SubscriptionStatus event carrying the active product ids.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

[Serializable]
public class ZUserSubscriptionRecord
{
    public ZUserSubscriptionRecord()
    {
    }

    /// <summary>
    /// product_id, original_transaction_id and expire_time must be present. expire_time arrives as
    /// a string, and int.Parse throws if it is not a whole number. The other three fields are
    /// optional and default to false or empty.
    /// </summary>
    public ZUserSubscriptionRecord(JSONObject data)
    {
        productId = data["product_id"].str;
        transactionId = data["original_transaction_id"].str;
        expireTime = int.Parse(data["expire_time"].str);
        if (data.HasField("auto_renewing"))
        {
            autoRenewing = data["auto_renewing"].b;
        }
        else
        {
            autoRenewing = false;
        }
        if (data.HasField("is_active"))
        {
            isActive = data["is_active"].b;
        }
        else
        {
            isActive = false;
        }

        if (data.HasField("environment"))
        {
            environment = data["environment"].str;
        }
        else
        {
            environment = string.Empty;
        }
    }

    public string productId { get; private set; }
    public string transactionId { get; private set; }
    public int expireTime { get; private set; }
    public bool autoRenewing { get; private set; }
    public string environment { get; private set; }
    bool isActive;

    public bool isValid
    {
        // A record made with the parameterless constructor has no product id, so it is not valid
        // until it is loaded.
        get { return !string.IsNullOrEmpty(productId); }
    }


    public bool isSubscriptionActive()
    {
        if (autoRenewing) return true;
        // As Apple subscription validate verification time is inconsistent with Client time, so when `isActive` is false, we will not revoke subscription immediately
        // we revoke subscription only when expire_time is passed and `autoRenewing` is false.
        if (isActive && expireTime > GameUtils.GetUnixTimeStamp()) return true;
        return false;
    }

    /// <summary>
    /// Returns the expiry only for a record that is active now but will lapse, meaning one that
    /// does not auto-renew. Otherwise it returns 0, meaning no change is scheduled.
    /// </summary>
    public int GetNextRefreshTime()
    {
        if (!autoRenewing && isActive && expireTime > GameUtils.GetUnixTimeStamp())
        {
            return expireTime;
        }
        return 0;
    }


    /// <summary>
    /// The active flag and the environment are left out.
    /// </summary>
    public override string ToString()
    {
        return String.Format(
            "product_id: {0} transaction_id: {1} expire_time: {2} auto_renewing: {3}",
            productId, transactionId, expireTime, autoRenewing);
    }

    /// <summary>
    /// Copies all six fields, including the private active flag, so an existing record can be
    /// updated in place.
    /// </summary>
    public void Clone(ZUserSubscriptionRecord data)
    {
        productId = data.productId;
        transactionId = data.transactionId;
        expireTime = data.expireTime;
        autoRenewing = data.autoRenewing;
        isActive = data.isActive;
        environment = data.environment;
    }

    /// <summary>
    /// The field order must match LoadFromStream exactly.
    /// </summary>
    public bool SaveToStream(BinaryWriter bw)
    {
        bw.Write(productId);
        bw.Write(transactionId);
        bw.Write(expireTime);
        bw.Write(autoRenewing);
        bw.Write(isActive);
        bw.Write(environment);
        return true;
    }

    public bool LoadFromStream(BinaryReader br, int version)
    {
        productId = br.ReadString();
        transactionId = br.ReadString();
        expireTime = br.ReadInt32();
        autoRenewing = br.ReadBoolean();
        isActive = br.ReadBoolean();
        environment = br.ReadString();
        return true;
    }
}

[Serializable]
public class ZUserSubscriptionData
{
    /// <summary>
    /// Written as the first int of the file.
    /// </summary>
    public static readonly int DATA_VERSION = 1;

    List<ZUserSubscriptionRecord> _subscriptions = new List<ZUserSubscriptionRecord>();

    public ZUserSubscriptionData()
    {
    }

    /// <summary>
    /// Only an active record is stored and saved. If its transaction id is already held, that
    /// record is updated; otherwise the new one is appended. An inactive record changes nothing and
    /// does not remove an existing match.
    /// </summary>
    public void InsertRecord(JSONObject data)
    {
        ZUserSubscriptionRecord record = new ZUserSubscriptionRecord(data);
        if (record.isSubscriptionActive())
        {
            bool found = false;
            foreach (var item in _subscriptions)
            {
                if (item.transactionId == record.transactionId)
                {
                    item.Clone(record);
                    found = true;
                    break;
                }
            }
            if (!found)
            {
                _subscriptions.Add(record);
            }

            Save();
        }
    }

    public void UpdateAll(JSONObject data)
    {
        // In the editor, records tagged with the Editor environment survive the refresh; on other
        // platforms the whole list is emptied.
        if (UnityEngine.Application.isEditor)
        {
            int count = _subscriptions.Count;
            // Walking backwards keeps the remaining indexes valid while removing.
            for (int i = count - 1; i >= 0; --i)
            {
                if (_subscriptions[i].environment != "Editor")
                {
                    _subscriptions.RemoveAt(i);
                }
            }
        }
        else
        {
            _subscriptions.Clear();
        }
        
        // Null or non-array data still leaves the list cleared and saved. Records added here skip
        // the active check that InsertRecord and Load apply.
        if (data != null && data.IsArray)
        {
            for (int i = 0, count = data.Count; i < count; ++i)
            {
                var item = data[i];
                var record = new ZUserSubscriptionRecord(item);
                _subscriptions.Add(record);
            }
        }
        
        Save();
    }

    public bool HasActiveSubscription()
    {
        foreach (var item in _subscriptions)
        {
            if (item.isSubscriptionActive())
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// These records still count as active in isSubscriptionActive, because auto-renewing takes
    /// precedence over expiry.
    /// </summary>
    public bool HasExpiredRenewingSubscription()
    {
        foreach (var item in _subscriptions)
        {
            if (item.autoRenewing && item.expireTime < GameUtils.GetUnixTimeStamp())
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// A product with several active transactions appears once per record.
    /// </summary>
    public string[] GetActiveSubscriptions()
    {
        List<string> result = new List<string>();
        foreach (var item in _subscriptions)
        {
            if (item.isSubscriptionActive())
            {
                result.Add(item.productId);
            }
        }
        return result.ToArray();

    }

    /// <summary>
    /// Returns the earliest positive refresh time across records, or 0 if there is none: values
    /// 1700, 0 and 1500 give 1500.
    /// </summary>
    public int GetNextRefreshTime()
    {
        int result = 0;
        foreach (var item in _subscriptions)
        {
            var t = item.GetNextRefreshTime();
            if (t > 0)
            {
                if (result == 0 || t < result)
                {
                    result = t;
                }
            }
        }
        return result;
    }


    public bool IsSubscriptionActive(string productId)
    {
        foreach (var item in _subscriptions)
        {
            if (item.productId == productId && item.isSubscriptionActive())
                return true;
        }
        return false;
    }

    public string USER_SUBSCRIPTION_DATA_FILE_NAME
    {
        get { return Application.persistentDataPath + "/user_subscription_data"; }
    }

    public override string ToString()
    {
        string result = string.Empty;
        foreach (var item in _subscriptions)
        {
            if (item.isSubscriptionActive())
                result += item.ToString() + "\n";
        }
        return result;
    }

    public bool Save()
    {

        try
        {
            // File.Create replaces any earlier file, so the file holds only the current list.
            using (FileStream file = File.Create(USER_SUBSCRIPTION_DATA_FILE_NAME))
            {
                BinaryWriter bw = new BinaryWriter(file);
                bw.Write(DATA_VERSION);
                int count = _subscriptions.Count;
                bw.Write(count);
                for (int i = 0; i < count; ++i)
                {
                    _subscriptions[i].SaveToStream(bw);
                }
            }
            // The status event goes out only after the write succeeds; a failure is logged and
            // returns false without sending it.
            ZEventManager.Instance.Send(GameEvents.IAP_SubscriptionStatus.Create(GetActiveSubscriptions()));
            return true;
        }
        catch (System.Exception ex)
        {
            UnityEngine.Debug.LogError("Failed to save subscription data: " + ex.Message);
        }
        return false;
    }

    public bool Load()
    {
        try
        {
            UnityEngine.Debug.Log("Load user subscription data from file: " + USER_SUBSCRIPTION_DATA_FILE_NAME);
            // A missing file throws here, which is logged, and the method returns false with the
            // list untouched.
            using (FileStream file = File.Open(USER_SUBSCRIPTION_DATA_FILE_NAME, FileMode.Open))
            {
                BinaryReader br = new BinaryReader(file);
                int version = br.ReadInt32();
                int count = br.ReadInt32();
                // The list is cleared only after the header is read, so a later read error leaves
                // it partly filled.
                _subscriptions.Clear();
                for (int i = 0; i < count; ++i)
                {
                    ZUserSubscriptionRecord record = new ZUserSubscriptionRecord();
                    if (!record.LoadFromStream(br, version))
                    {
                        continue;
                    }

                    // Records that are no longer active are dropped on load, so the next save
                    // leaves them out of the file.
                    if (record.isSubscriptionActive())
                    {
                        _subscriptions.Add(record);
                    }
                }
            }
            ZEventManager.Instance.Send(GameEvents.IAP_SubscriptionStatus.Create(GetActiveSubscriptions()));
            return true;
        }
        catch (System.Exception ex)
        {
            UnityEngine.Debug.LogError("Failed to load subscription data: " + ex.Message);
        }
        return false;
    }
}
