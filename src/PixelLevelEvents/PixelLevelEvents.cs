/*
 * Declares two payload-free event types, both built on ZGameEventBase.
 */
namespace PixelLevelEvents
{
    public class LevelFinishTips : ZGameEventBase<LevelFinishTips>
    {
    }

    public class LevelBadModify : ZGameEventBase<LevelBadModify>
    {
    }
}
