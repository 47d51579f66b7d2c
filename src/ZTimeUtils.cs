/*
 * Converts between the device clock, a server clock and counts of seconds. SyncServerTime stores
 * the difference between a given server timestamp and the device's UTC seconds since the epoch,
 * and ServerTime adds that offset back; before any sync the offset is zero. The Local helpers
 * measure from localStart, the epoch converted to device local time.
 */
using System;

public static class ZTimeUtils
{
    static DateTime epochStart = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
    /// <summary>
    /// Computed once when the class loads, so a later time zone change is not reflected here.
    /// </summary>
    static DateTime localStart = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1)); //ローカル1970年からの秒数
    private const int One_Hour_Second = 60 * 60;
    private const int One_Day_Second = One_Hour_Second * 24;
    private static long m_ServerTimeOffset;


    public static DateTime LocalNow()
    {
        return DateTime.Now;
    }

    public static void SyncServerTime(long time)
    {
        // Example: server sends 1000 while device UTC seconds are 990, so the offset is 10 and
        // ServerTime later reads device seconds plus 10.
        m_ServerTimeOffset = time - (long)DateTime.UtcNow.Subtract(epochStart).TotalSeconds;
    }

    /// <summary>
    /// Seconds since the UTC epoch on the device clock, moved by the offset SyncServerTime found to
    /// the server's clock (none before a sync); the device time zone does not change it.
    /// </summary>
    public static long ServerTime
    {
        get
        {
            var timeSpan = DateTime.UtcNow.Subtract(epochStart);

            return (long)timeSpan.TotalSeconds + m_ServerTimeOffset;
        }
    }

    public static DateTime ServerDateTime
    {
        get
        {
            return GameUtils.TimeStampToDateTime(ServerTime);
        }
    }
    public static int GetUTCAfterDayHourTime(int day = 1, int hour = 0, int minute = 0, int second = 0)
    {
        var currentAfterDayTime = System.DateTime.UtcNow.AddDays(day);
        // Keeps only the date part of the shifted time; with defaults, called at 15:00 UTC, it
        // gives the timestamp of the next UTC midnight.
        var resetTime = new System.DateTime(currentAfterDayTime.Year, currentAfterDayTime.Month, currentAfterDayTime.Day, hour, minute, second, System.DateTimeKind.Utc);

        return (int)(resetTime - epochStart).TotalSeconds;
    }
    public static int GetLocalAfterDayHourTime(int day=1,int hour=0,int minute=0,int second=0)
    {
        var currentAfterDayTime = System.DateTime.Now.AddDays(day);  //今日+1 now+1day
        var resetTime = new System.DateTime(
            currentAfterDayTime.Year, currentAfterDayTime.Month, currentAfterDayTime.Day,
             hour, minute, second, System.DateTimeKind.Local);//明日の0時 tomorrow 00:00

        // Example: with defaults, it returns tomorrow's local midnight as seconds after
        // localStart, truncated to int.
        return (int)(resetTime - localStart).TotalSeconds;
    }

    public static int GetLocalNowTime()
    {
        return (int)(System.DateTime.Now - localStart).TotalSeconds; //現在時間
    }

    public static DateTime TimeStampToLocalTime(int timeStamp)
    {
        // Recomputed on each call, so unlike localStart it follows the current time zone.
        DateTime dtStart = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
        DateTime localTime = dtStart.AddSeconds(timeStamp);
        return localTime;
    }



}
