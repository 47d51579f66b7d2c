/*
 * Declares event types, created through ZGameEventBase, that request saving a video, saving an
 * image, or sharing an image natively or to Instagram; only ZSaveVideo carries data.
 */
namespace GameEvents
{
   public class ZSaveVideo : ZGameEventBase<ZSaveVideo>
    {
        public ZShareLogic.VideoIntent intent;
        /// <summary>
        /// Takes an instance from the base Create() and attaches the video intent.
        /// </summary>
        public static ZSaveVideo Create(ZShareLogic.VideoIntent intent)
        {
            ZSaveVideo evt = Create();
            evt.intent = intent;
            return evt;
        }
    }

    //图片保存
    public class ZSaveImage : ZGameEventBase<ZSaveImage> 
    {

    }
    //原生分享
    public class ZNativeShareImage : ZGameEventBase<ZNativeShareImage>
    {

    }
    //Instagram分享
    public class ZInstagemShareImage : ZGameEventBase<ZInstagemShareImage>
    {

    }
}
