using UnityEngine;

/// <summary>
/// Turns a rewarded ad that finished with a reward into what it was shown for (a level unlock, a
/// free booster or a turned holiday picture).
/// </summary>
public class ZUserDataLogic : ZLogicBase
{
    protected override void registerEvents()
    {
        ZGameEventComponent com = GetEventComp();

        com.Listen<GameEvents.ZRewardAdFinishWithReward>(delegate(GameEvents.ZRewardAdFinishWithReward evt) {
            // For a picture unlock the event's data holds the picture id as a boxed int. When it is
            // null, nothing is unlocked.
            if (evt.reason == ZAdLogic.ShowVideoReason.UNLOCK_IMAGE && evt.data != null)
            {
                int pic = (int)evt.data;
                // The level is unlocked before the level is entered, so the entry sees the level
                // as available.
                Singleton<ZGameRuntime>.Instance.userData.UnlockVideoLevel(pic);
                com.Send(GameEvents.VideoLevelUnlocked.Create(pic));
                com.Send(GameEvents.EnterLevel.Create(pic));
            }
            else if (evt.reason == ZAdLogic.ShowVideoReason.FREE_BOOSTER && evt.data != null)
            {
                // A booster video gives one of that booster and counts against the day's videos.
                Singleton<ZGameRuntime>.Instance.userData.paintData.AddRvBoosterUsed((string)evt.data);
                com.Send(GameEvents.PaintAddBooster.Create((string)evt.data, 1));
            }
            else if (evt.reason == ZAdLogic.ShowVideoReason.TURN_IMAGE && evt.data != null)
            {
                // A holiday picture's video opens it in the event and turns its cover.
                Singleton<ZGameRuntime>.Instance.userData.festivalEvent.OpenImage((int)evt.data);
                com.Send(GameEvents.VideoLevelTurned.Create((int)evt.data));
            }
        });
    }
}
