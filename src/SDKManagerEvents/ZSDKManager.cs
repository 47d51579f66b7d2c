/*
 * Turns device callbacks, each arriving as one string, into game events sent through the event
 * component. Five handlers wrap the string in an SDKManagerCB whose CBType matches the handler's
 * own name, so listeners tell replies apart by type. The two save handlers drop the string and
 * send PromptFinish instead.
 */
using UnityEngine;

namespace SDKManagerEvents
{
    /// <summary>
    /// Which device reply an SDKManagerCB carries.
    /// </summary>
    public enum CBType
    {
        ZenSDK_RequestIosNotificationAuthorization,
        ZenSDK_GetNotificationSettings,
        ZenSDK_NativeShareDone,
        ZenSDK_MakeVideoDone,
        ZenSDK_ReadImageDone,
    }

    /// <summary>
    /// Event payload that pairs the reply kind with the raw reply string; Create fills both fields
    /// on an instance from the base Create.
    /// </summary>
    public class SDKManagerCB : ZGameEventBase<SDKManagerCB>
    {
        public CBType cbType;
        public string cbStr;

        public static SDKManagerCB Create(CBType cbType, string cbStr)
        {
            SDKManagerCB m = ZGameEventBase<SDKManagerCB>.Create();
            m.cbType = cbType;
            m.cbStr = cbStr;
            return m;
        }
    }
}

public class ZSDKManager : Singleton<ZSDKManager>
{
    private ZGameEventComponent m_Ec;

    // Use this for initialization
    void Start()
    {
        // m_Ec is assigned only here, so the handlers that send through m_Ec depend on Start
        // having run first; the two save handlers fetch the component on each call instead.
        m_Ec = GetEventComp();
    }

    public void ZenSDK_RequestIosNotificationAuthorization(string param)
    {
        Debug.Log("[IOS NOTIFY] request cb " + param);
        m_Ec.Send((ZGameEvent) SDKManagerEvents.SDKManagerCB.Create(SDKManagerEvents.CBType.ZenSDK_RequestIosNotificationAuthorization, param));
    }

    public void ZenSDK_GetNotificationSettings(string param)
    {
        Debug.Log("[IOS NOTIFY] get cb " + param);
        m_Ec.Send((ZGameEvent) SDKManagerEvents.SDKManagerCB.Create(SDKManagerEvents.CBType.ZenSDK_GetNotificationSettings, param));
    }

    public void ZenSDK_NativeShareDone(string param)
    {
        Debug.Log("[NativeShare] get cb " + param);
        m_Ec.Send((ZGameEvent)SDKManagerEvents.SDKManagerCB.Create(SDKManagerEvents.CBType.ZenSDK_NativeShareDone, param));
    }

    public void ZenSDK_SaveImageDone(string success)
    {
        Debug.Log("[SaveImageDone] get cb " + success);
        // The success string is only logged; listeners get a bare PromptFinish, the same event the
        // video save sends.
        GetEventComp().Send((ZGameEvent)ZGameEventBase<GameEvents.PromptFinish>.Create());
    }

    public void ZenSDK_SaveVideoDone(string success)
    {
        Debug.Log("[SaveVideoDone] get cb " + success);
        GetEventComp().Send((ZGameEvent)ZGameEventBase<GameEvents.PromptFinish>.Create());
    }

    public void ZenSDK_MakeVideoDone(string param)
    {
        Debug.Log("[MakeVideoDone] get cb " + param);
        m_Ec.Send((ZGameEvent)SDKManagerEvents.SDKManagerCB.Create(SDKManagerEvents.CBType.ZenSDK_MakeVideoDone, param));
    }

    /// <summary>
    /// "0" when the gallery picture was written to the path given to ReadGalleryImage.
    /// </summary>
    public void ZenSDK_ReadImageDone(string param)
    {
        Debug.Log("[ReadImageDone] get cb " + param);
        m_Ec.Send((ZGameEvent)SDKManagerEvents.SDKManagerCB.Create(SDKManagerEvents.CBType.ZenSDK_ReadImageDone, param));
    }
}
