/*
 * An extension picks the new-user type column for the running platform, and ZHolidayLogic opens
 * the holiday dialog for the event id carried by each OpenHoliday event.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using SuperScrollView;

public static class GameConfigTableEntryExtension
{
    public static int GetNewUserType(this ZTableGameConfig.Entry entry)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            return entry.NewUserTypeAndroid;
        }
        return entry.NewUserType;
    }
}


// Event listeners
public class ZHolidayLogic : ZLogicBase
{
    protected override void registerEvents()
    {
        ZGameEventComponent ec = GetEventComp();
        ec.Listen<GameEvents.OpenHoliday>(delegate (GameEvents.OpenHoliday evt)
        {
            ZMainHolidayEventDialog dlg = ZMainHolidayEventDialog.ShowDialog();
            dlg.SetData(evt.eventId);
            var data = Singleton<ZGameRuntime>.Instance.userData.festivalEvent;
            // The unlock cooldown starts only when the opened event is the one stored in the
            // user's festival data.
            if (data.eventId == evt.eventId)
            {
                data.StartImageUnlockCd();
            }
        });
    }
}
