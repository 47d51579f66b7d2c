/*
 * Declares game event message types, each deriving from ZGameEventBase with itself as the type
 * argument. Five carry no data. VideoLevelTurned, OpenHoliday, ImportImageOpen, ImportImage,
 * GuideSwitchMode and ImportImageSave add public fields and a static Create overload. Each
 * overload gets an instance from the base class's parameterless Create and fills the fields before
 * returning it.
 */
using UnityEngine;

namespace GameEvents
{
    public class AfterEnterPaint : ZGameEventBase<AfterEnterPaint>
    {
    }

    public class TryShowRate : ZGameEventBase<TryShowRate>
    {
    }

    public class VideoLevelTurned : ZGameEventBase<VideoLevelTurned>
    {
        public int id;
        public static VideoLevelTurned Create(int id)
        {
            // The parameterless Create comes from ZGameEventBase; this overload only sets the
            // payload on the instance it returns.
            VideoLevelTurned evt = Create();
            evt.id = id;
            return evt;
        }
    }

    public class RefreshFeatureVideoImage : ZGameEventBase<RefreshFeatureVideoImage>
    {
    }

    public class OpenHoliday : ZGameEventBase<OpenHoliday>
    {
        public int eventId;
        public static OpenHoliday Create(int eventId)
        {
            OpenHoliday evt = Create();
            evt.eventId = eventId;
            return evt;
        }
    }

    public class DebugIAPWelcome : ZGameEventBase<DebugIAPWelcome>
    {
    }

    public class ImportImageOpen : ZGameEventBase<ImportImageOpen>
    {
        /// <summary>
        /// The transform is stored as given, with no null check.
        /// </summary>
        public RectTransform sourceRt;

        public static ImportImageOpen Create(RectTransform sourceRt)
        {
            ImportImageOpen evt = Create();
            evt.sourceRt = sourceRt;
            return evt;
        }
    }

    public class ImportImage : ZGameEventBase<ImportImage>
    {
        public RectTransform sourceRt;

        public static ImportImage Create(RectTransform sourceRt)
        {
            ImportImage evt = Create();
            evt.sourceRt = sourceRt;
            return evt;
        }
    }

    public class GuideSwitchMode : ZGameEventBase<GuideSwitchMode>
    {
        public bool on;

        public static GuideSwitchMode Create(bool on)
        {
            GuideSwitchMode evt = Create();
            evt.on = on;
            return evt;
        }
    }

    public class ImportImageSave : ZGameEventBase<ImportImageSave>
    {
        public Texture2D texture2D;
        public bool enterPaint;

        /// <summary>
        /// Both values are set on the same instance, so a receiver reads the texture and the flag
        /// together.
        /// </summary>
        public static ImportImageSave Create(Texture2D texture2D, bool enterPaint)
        {
            ImportImageSave evt = Create();
            evt.texture2D = texture2D;
            evt.enterPaint = enterPaint;
            return evt;
        }
    }
    public class RecordMainContentPosition : ZGameEventBase<RecordMainContentPosition> { }
}
