using UnityEngine;

/// <summary>
/// Turns a rewarded ad that finished with a reward into what it was shown for (a level unlock).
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
        });
    }
}
