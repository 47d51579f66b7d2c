/*
 * Event types for asking to show a rewarded video and for a video that finished with a reward.
 * Each carries an untyped data payload and a ZAdLogic.ShowVideoReason. The static Create overloads
 * fill these on an instance taken from the base class's parameterless Create.
 */
namespace GameEvents
{
    public class ZAdShowRewardVideoEvent : ZGameEventBase< ZAdShowRewardVideoEvent>
    {
        public bool ForceShow { get; set;}
        public object data = null;
        public ZAdLogic.ShowVideoReason reason;

        public ZAdShowRewardVideoEvent()
        {
            ForceShow = false;
        }

        /// <summary>
        /// The short form defaults the reason to UNLOCK_IMAGE, so only image-unlock callers should
        /// use it.
        /// </summary>
        public static ZAdShowRewardVideoEvent Create(bool bForceShow, object data)
        {
            return Create(bForceShow, ZAdLogic.ShowVideoReason.UNLOCK_IMAGE, data);
        }

        public static ZAdShowRewardVideoEvent Create(bool bForceShow, ZAdLogic.ShowVideoReason reason, object data)
        {
            ZAdShowRewardVideoEvent evt = Create();
            evt.ForceShow = bForceShow;
            evt.reason = reason;
            evt.data = data;
            return evt;
        }
    }

    public class ZRewardAdFinishWithReward : ZGameEventBase<ZRewardAdFinishWithReward>
    {
        public object data = null;
        public ZAdLogic.ShowVideoReason reason;
        /// <summary>
        /// Takes the payload before the reason, the reverse of the show-request factory's order.
        /// </summary>
        public static ZRewardAdFinishWithReward Create(object data, ZAdLogic.ShowVideoReason reason)
        {
            ZRewardAdFinishWithReward evt = Create();
            evt.data = data;
            evt.reason = reason;
            return evt;
        }
    }

}
