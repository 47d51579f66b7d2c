/// <summary>
/// Keys for local storage. Changing a value orphans whatever was saved under the old key.
/// </summary>
public static class ZLocalStorageDef
{
    //最后一次推送时间 Local_LastNotifyCDTime
    public static readonly string LastNotifyCDTime = "Local_LastNotifyCDTime";

    //系统推送开关 Local_SystemNotify
    public static readonly string SystemNotify = "Local_SystemNotify";

    //最后一次登录时间 Local_LastLoginTime
    public static readonly string LastLoginTime = "Local_LastLoginTime";

    // ios 首次启动请求 Local_IOSFirstRequest
    public static readonly string IOSFirstRequest = "Local_IOSFirstRequest";

}
