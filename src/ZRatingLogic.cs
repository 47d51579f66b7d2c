/*
 * Decides when to show the app-rating dialog after a level is finished. A new build, or no stored
 * build, always shows it. Otherwise the dialog needs a stored "not rated" state and a cooldown
 * that has run out. Build number and last show time are kept in PlayerPrefs under keys that begin
 * with the user id. PushRatingDialog writes both, so each later check depends on the last time the
 * dialog was shown.
 */
using UnityEngine;

public class ZRatingLogic : ZLogicBase
{
    /// <summary>
    /// Set only when the RateApp event arrives. They live only in memory, and HaveRated reads
    /// PlayerPrefs instead.
    /// </summary>
    private bool rateApp;

    //评星时间
    private long rateAppTime;
    
    protected override void registerEvents()
    {
        
        ZGameEventComponent comp = GetEventComp();

        comp.Listen<PixelLevelEvents.LevelFinished>((evt) =>
        {
            
            // The new-build check comes first, so a build change shows the dialog even to a user
            // who has already rated.
            if (evt.finished)
            {
                //如果是玩家第一次更新则弹rating窗口
                if (VersionUpdate())
                {
                    PushRatingDialog();
                }
                else if (!HaveRated() && RatingTimeCdPass())
                {
                    PushRatingDialog();
                }
             }
        });

        comp.Listen<GameEvents.RateApp>((evt)=>
        {
            rateApp = true;
            Debug.LogError("rateApp = "+ rateApp);
            rateAppTime = ZTimeUtils.ServerTime;
        });

    }

    private bool VersionUpdate()
    {
        string key = Singleton<ZGameRuntime>.Instance.userData.GetUserId() + "Rating_LastVersion";
        if (PlayerPrefs.HasKey(key))
        {
            int version = PlayerPrefs.GetInt(key);
            // With no stored build, for example on the first finished level, this returns true and
            // the dialog is shown.
            return ZGameConfig.BuildNumber != version;
        }
        else
        {
            return true;
        }
    }

    private bool RatingTimeCdPass()
    {
        string key = Singleton<ZGameRuntime>.Instance.userData.GetUserId() + "Rating_LastTime";
        if (PlayerPrefs.HasKey(key))
        {
            // The time is stored as a string because a long does not fit PlayerPrefs integers.
            // With a last time of 1000 and a ShowRateCd of 86400, the dialog is allowed again once
            // the server time reaches 87400, in ServerTime's unit.
            long lastRatingtime = long.Parse(PlayerPrefs.GetString(key));
            long nowTime = ZTimeUtils.ServerTime;
            int configTime = ZTableManager.Instance.GetGameConfigByID(1).ShowRateCd;
            //时间差大于等于配置时间
            return nowTime >= lastRatingtime + configTime;
        }
        else
        {
            return true;
        }
    }

    private bool HaveRated()
    {
        string key = Singleton<ZGameRuntime>.Instance.userData.GetUserId() + "Rating_HaveRated";
        if (PlayerPrefs.HasKey(key))
        {
            int value = PlayerPrefs.GetInt(key);
            return value > 0;
        }
        else
        {
            return false;
        }
    }

    private void PushRatingDialog()
    {
        //----------Debug-------------//
        string tKey = "Rating";
        string tKey1 = Singleton<ZGameRuntime>.Instance.userData.GetUserId() + "Rating_LastTime";
        string tKey2 = PlayerPrefs.GetString(tKey1, "-1");
        string tKey3 = ZTimeUtils.ServerTime.ToString();
        string tKey4 = ZTableManager.Instance.GetGameConfigByID(1).ShowRateCd.ToString();
        // The debug text is built before the keys below are written, so it shows the state from
        // before this showing.
        string value = "VersionUpdate = " + VersionUpdate() + "  HaveRated = " + HaveRated() + " RatingTimeCdPass =" + RatingTimeCdPass() + " lastRatingtime = " + tKey2 + "  nowTime = " + tKey3 + "  configTime = " + tKey4;
        GetEventComp().Send(GameEvents.DebugSetValue.Create(tKey, value));
       
        string key = Singleton<ZGameRuntime>.Instance.userData.GetUserId() + "Rating_LastTime";
        // The same server-time string shown in the debug text is stored, so the cooldown starts
        // from this moment.
        PlayerPrefs.SetString(key, tKey3);
        
        //记录评分弹出时的Buildnumber
        key = Singleton<ZGameRuntime>.Instance.userData.GetUserId() + "Rating_LastVersion";
        PlayerPrefs.SetInt(key, ZGameConfig.BuildNumber);
        
        Singleton<ZUIManager>.Instance.PushDialog("Main_Rating_A_Dialog");
    }

    private void OnApplicationFocus(bool hasFocus)
    {
    }   
}
