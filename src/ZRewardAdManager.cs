/*
 * Coordinates several reward ad channels, one per ad partner, and relays their loaded, closed and
 * rewarded callbacks to subscribers of its own events. Init rebuilds the channel list from ad
 * units, ordered by their comparison, then preloads ads, and AdjustAdUnitPositions can later
 * reorder channels by eCPM. Showing picks among enabled, ready channels, normally the first in
 * that order. Init must run before LoadReward does anything, and Dispose tears the channels down.
 */
using UnityEngine;
using GoogleMobileAds.Api;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine.UI;

/// <summary>
/// Payload for a granted reward, made of a reward type name and an amount.
/// </summary>
public class ZRewardAdResult : EventArgs
{
    public string type;
    public double amount;
}

public class ZRewardAdManager : Singleton<ZRewardAdManager>, IZRewardAdCallback, IDisposable
{
    bool m_bInited = false;
    /// <summary>
    /// Keyed by partner name, it keeps at most one channel per partner, while m_adChannels holds
    /// the same channels in show priority order.
    /// </summary>
    Dictionary<string, ZRewardAdChannelBase> m_adChannelsMap = new Dictionary<string, ZRewardAdChannelBase>();
    List<ZRewardAdChannelBase> m_adChannels = new List<ZRewardAdChannelBase>();

    public event EventHandler<EventArgs> OnAdLoaded;
    public event EventHandler<EventArgs> OnAdClosed;
    public event EventHandler<ZRewardAdResult> OnAdRewarded;

    public void OnRewardAdLoaded(object sender, EventArgs e)
    {
        if (OnAdLoaded != null)
        {
            OnAdLoaded(sender, e);
        }
    }

    public void OnRewardAdClosed(object sender, EventArgs e)
    {
        if (OnAdClosed != null)
        {
            OnAdClosed(sender, e);
        }
    }

    public void OnRewardAdRewarded(object sender, ZRewardAdResult e)
    {
        if (OnAdRewarded != null)
        {
            OnAdRewarded(sender, e);
        }
    }

    public void Dispose()
    {
        m_adChannelsMap.Clear();

        foreach (var c in m_adChannels)
        {
            c.Dispose();
        }

        m_adChannels.Clear();
    }

    public string GenerateDebugAdInfo()
    {
        StringBuilder sb = new StringBuilder();
        foreach (var a in m_adChannels)
        {
            // Each line gives the enabled flag (1 or 0), the ad unit's string form and the load
            // state, for example 1:unit:Loaded.
            sb.AppendLine((a.Enabled == false ? "0" : "1") + ":" + a.GetAdUnit() + ":" +
                (a.IsReady() == false ? "unLoaded" : "Loaded"));
        }

        return sb.ToString();
    }

    public void SetAdPartnerEnable(string partner, bool enable)
    {
        foreach (var c in m_adChannels)
        {
            // Partner names match regardless of case, and the lowercase word all switches every
            // channel.
            if (c.GetAdUnit().adPartner.ToLower() == partner.ToLower() || partner == "all")
            {
                c.Enabled = enable;
            }
        }
    }

    ZRewardAdChannelBase CreateRewardAdChannel(ZAdUnit unit)
    {
        if (m_adChannelsMap.ContainsKey(unit.adPartner))
        {
            Debug.LogError("Can not create same reward ad channel again");
            return null;
        }

        switch (unit.adPartner)
        {
            case "admob":
                return new ZRewardAdChannelAdmob();
            case "unity":
                return new ZRewardAdChannelUnity();
            case "vungle":
                return new ZRewardAdChannelVungle();
            default:
                break;
        }

        return null;
    }

    public bool Init(List<ZAdUnit> adUnit)
    {
        Debug.Log(string.Format("ZRewardAdManager, Init with {0} reward ad channels", adUnit.Count));


        // Dispose first clears and disposes any channels from an earlier Init, so calling Init
        // again replaces the channels rather than adding to them.
        Dispose();
        //sort first
        adUnit.Sort((x, y) =>
        {
            // Swapping the arguments sorts in descending order, so units that compare highest come
            // first. When two units share a partner, the higher one wins, because later duplicates
            // are skipped below.
            return y.CompareTo(x);
        });

        foreach (var au in adUnit)
        {
            if (m_adChannelsMap.ContainsKey(au.adPartner))
            {
                continue;
            }

            ZRewardAdChannelBase channel = CreateRewardAdChannel(au);
            if (channel == null)
            {
                Debug.LogError("Failed to create reward ad channel for unit: " + au.ToString());
                continue;
            }

            if (!channel.Init(au, this))
            {
                Debug.LogError("Failed to initialize reward ad channel for unit: " + au.ToString());
                continue;
            }

            m_adChannelsMap[au.adPartner] = channel;
            m_adChannels.Add(channel);

            Debug.Log(string.Format("ZRewardAdManager:Init, init reward ad channel {0} succeed.", au.adPartner));

        }

        // The manager is marked initialized even when no channel succeeded, and IsReady then stays
        // false because the list is empty.
        m_bInited = true;

        //preload ad
        LoadReward();

        Debug.Log("ZRewardAdManager:Init, Load rewarded Video");
        return true;
    }

    public bool AdjustAdUnitPositions(List<ZAdUnit> adUnits)
    {
        bool orderChanged = false;
        foreach (var au in adUnits)
        {
            if (m_adChannelsMap.ContainsKey(au.adPartner))
            {
                // Only partners that already have a channel are updated; unknown partners in the
                // list are ignored and get no new channel.
                m_adChannelsMap[au.adPartner].UpdateAdUnit(au);
                orderChanged = true;
            }
        }

        if( orderChanged)
        {
            m_adChannels.Sort((x, y) =>
            {
                // Sorting descends by adECPM, so the highest-paying channel is tried first by
                // FindReady and ShowRewarded.
                return y.GetAdUnit().adECPM.CompareTo(x.GetAdUnit().adECPM);
            });

            foreach( var c in m_adChannels)
            {
                Debug.Log(string.Format("adjusted ad units {0}:{1}", c.GetAdUnit().adUnitId, c.GetAdUnit().adECPM));
            }
        }

        return true;
    }

    public void OnApplicationPause(bool paused)
    {
        foreach (var c in m_adChannels)
        {
            c.OnApplicationPause(paused);
        }
    }

    public void LoadReward()
    {
        if (!m_bInited)
        {
            Debug.Log("ZRewardAdManager:LoadReward, Not yet initialized");
            return;
        }

        foreach (var c in m_adChannels)
        {
            // Channels already holding an ad are not reloaded, while disabled channels still load.
            if (c.IsReady())
            {
                continue;
            }
            c.Load();
        }
    }

    public void Update()
    {
        foreach (var c in m_adChannels)
        {
            c.Update();
        }
    }

    public bool IsReady()
    {
        return m_bInited && FindReady() != null;
    }

    ZRewardAdChannelBase FindReady()
    {
        foreach (var c in m_adChannels)
        {
            if (c.Enabled && c.IsReady())
            {
                return c;
            }
        }

        return null;
    }

    List<ZRewardAdChannelBase> CollectReadyChannels()
    {
        List<ZRewardAdChannelBase> result = new List<ZRewardAdChannelBase>();
        foreach (var c in m_adChannels)
        {
            if (c.Enabled && c.IsReady())
            {
                result.Add(c);
            }
        }

        return result;
    }

    public bool ShowRewarded()
    {
        var channels = CollectReadyChannels();
        if (channels.Count == 0)
        {
            Debug.LogError("ZRewardAdManager:ShowRewarded, failed to show rewarded, because ad is not ready");
            // A failed show also triggers a reload, so a later attempt may find an ad.
            LoadReward();
            return false;
        }

        int showIndex = 0;
        // Range with ints excludes 100, so check runs from 0 to 99 and the random branch is taken
        // about once in 100 calls. With three ready channels, a check of 0 picks index 0, 1 or 2,
        // and any other check shows the first ready channel.
        int check = UnityEngine.Random.Range(0, 100);
        if (check == 0)
        {
            showIndex = UnityEngine.Random.Range(0, channels.Count);
        }

        Debug.Log(string.Format("Show Ad Index: {0}, in {1} ad channels", showIndex, channels.Count));

        var readyChannel = channels[showIndex];
        return readyChannel.Show();
    }
}
