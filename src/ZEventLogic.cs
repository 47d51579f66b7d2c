/*
 * Keeps the user's festival progress matched to whichever event table entry is running today. It
 * owns one ZEventCollection, exposes it as the Events_InDuration property, and rechecks it about
 * once a second and on every Events_Check. When the date changes, it notifies property listeners
 * and re-seeds the festival data. A subscription status event unlocks every image of the stored
 * event.
 */
using UnityEngine;

public class ZEventLogic : ZLogicBase
{
    private ZEventCollection _eventCollection;
    /// <summary>
    /// Starts far above the one-second threshold, so the first Update checks at once.
    /// </summary>
    private float _checkDuration = 10000f;

    protected override void registerEvents()
    {
        _eventCollection = new ZEventCollection();
        var ec = GetEventComp();

        ec.DefineProperty<GameEvents.Events_InDuration>(delegate ()
        {
            return GameEvents.Events_InDuration.Create(_eventCollection);
        });

        ec.Listen<GameEvents.Events_Check>(delegate (GameEvents.Events_Check e)
        {
            CheckEvents();
        });

        ec.Listen<GameEvents.IAP_SubscriptionStatus>(delegate (GameEvents.IAP_SubscriptionStatus e)
        {
            UpdateImageUnlock();
        });

        // 尝试激活活动
        CheckActivity();
    }

    public ZEventCollection GetEventsCollection()
    {
        return _eventCollection;
    }

    private void Update()
    {
        _checkDuration += Time.deltaTime;
        // Accumulates frame time and runs CheckEvents only once more than one second has passed.
        if (_checkDuration <= 1)
        {
            return;
        }
        _checkDuration = 0;

        CheckEvents();
    }

    private void CheckEvents()
    {
        if (_eventCollection.CheckNextDay())
        {
            GetEventComp().NotifyProperty<GameEvents.Events_InDuration>();
            CheckActivity();
        }
    }

    private void CheckActivity()
    {
        var ev = _eventCollection.GetInDurationEvent();
        var userFestivalEvent = Singleton<ZGameRuntime>.Instance.userData.festivalEvent;
        if (ev != null)
        {
            // Festival data is reset only when the running event differs from the stored one, so
            // progress in the same event survives restarts and repeated checks.
            if (userFestivalEvent.eventId != ev.id)
            {
                userFestivalEvent.InitEvent(ev.id);
                if(ev.config.IsImageEvent == 1)
                {
                    ZImageLevelList imgList = Singleton<ZImageListManager>.Instance.GetImageEventList(ev.config.ImagePicSource);
                    // 如果订阅则全部解锁，否则只解锁4张
                    var status = Singleton<ZGameRuntime>.Instance.userSubscriptionData.HasActiveSubscription();
                    if (status)
                    {
                        userFestivalEvent.UnlockAllImage();
                    }
                    else
                    {
                        userFestivalEvent.UnlockImage(4);
                    }
                    
                    // Opens up to the first 3 images, or fewer if the list is shorter.
                    int showCount = Mathf.Min(3, imgList.ImageListEntries.Count);
                    for (int i = 0; i < showCount; ++i)
                    {
                        userFestivalEvent.OpenImage(imgList.GetItemDataByIndex(i).imageId);
                    }
                }
            }
        }
        else
        {
            // With no running event, the stored event id is set to 0, which UpdateImageUnlock
            // treats as having nothing to unlock.
            userFestivalEvent.InitEvent(0);
        }
    }

    private void UpdateImageUnlock()
    {
        ZUserFestivalEventData userFestivalData = Singleton<ZGameRuntime>.Instance.userData.festivalEvent;
        if (userFestivalData.eventId != 0)
        {
            ZTableEvent.Entry entry = ZTableManager.Instance.GetEventByID(userFestivalData.eventId);
            var status = Singleton<ZGameRuntime>.Instance.userSubscriptionData.HasActiveSubscription();
            if (status) // 如果订阅了那么所有解锁
            {
                // The event is sent only when something was actually still locked, so repeated
                // status events do not repeat it.
                if (!userFestivalData.IsAllImageUnlocked())
                {
                    userFestivalData.UnlockAllImage();
                    GetEventComp().Send(GameEvents.Events_AllImageUnlocked.Create());
                }
            }
        }
    }
}
