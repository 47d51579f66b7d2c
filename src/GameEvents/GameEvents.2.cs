/*
 * Declares the messages that parts of the game pass to each other through the event component.
 * Each class derives from ZGameEventBase parameterised with itself. A sender builds an event and
 * hands it to the component's Send, and handlers register by type with Listen, as ZUserDataLogic
 * and ZShareLogic do. Classes without fields act as pure signals. Classes with data add static
 * Create overloads that first take an instance from the base's parameterless Create and then copy
 * their arguments into public fields. Some FlyGameObject overloads also instantiate an effect
 * prefab and wrap the finish callback so that instance is destroyed before the caller is notified.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;

namespace GameEvents
{
    //——————————————————
    //——————启动状态机——————
    //——————————————————
    //当Unity场景初始化完成后，启动主状态机
    public class GameStart : ZGameEventBase<GameStart>
    { }

    //由各状态切换到Home状态的事件
    public class GameToHome : ZGameEventBase<GameToHome>
    {
        /// <summary>
        /// Page for Home to open on arrival; it is null whenever Create is called without a page
        /// name.
        /// </summary>
        public string pageName;
        /// <summary>
        /// Whether an ad should pop once Home is reached; false unless the caller asks for it.
        /// </summary>
        public bool popAdAtHome;

        /// <summary>
        /// Both parameters have defaults, so GameToHome.Create() with no arguments gives an event
        /// with a null page and no ad.
        /// </summary>
        public static GameToHome Create(string pageName = null, bool popAdAtHome = false)
        {
            // This call is qualified with the base type because both parameters of this method
            // have defaults. By C# overload rules an unqualified Create() would bind to this
            // method itself and recurse without end. The other events here can write plain
            // Create() because their own overloads need at least one argument.
            GameToHome evt = ZGameEventBase<GameToHome>.Create();
            evt.pageName = pageName;
            evt.popAdAtHome = popAdAtHome;
            return evt;
        }
    }

    //手动进入Home - Shop Page 需要先进行初始化小菜单操作
    //所以提供专用事件
    public class GameToHomeBuyGold : ZGameEventBase<GameToHomeBuyGold>
    {}

    //当玩家请求进入Quit状态时，发出确认提示
    public class GameAskForQuit : ZGameEventBase<GameAskForQuit>
    { }

    //当玩家点击提示框的确认按钮时
    public class GameQuit : ZGameEventBase<GameQuit>
    { }

    //——————————————————
    //—————环境相关——————
    //——————————————————
    /// <summary>
    /// 显示强制更新对话框
    /// </summary>
    public class GameForceUpdate : ZGameEventBase<GameForceUpdate>
    {
        /// <summary>
        /// Link for the forced-update dialog, stored exactly as given with no check of its form.
        /// </summary>
        public string url;

        public static GameForceUpdate Create(string url)
        {
            GameForceUpdate evt = Create();
            evt.url = url;
            return evt;
        }
    }

    /// <summary>
    /// 点击列表中图片时，发送这个事件。
    /// 这个事件由main接收，main打开开始绘制的界面
    /// </summary>
    public class GameItemClicked : ZGameEventBase<GameItemClicked>
    {
        /// <summary>
        /// Public get and set, filled by Create with the list entry that was tapped.
        /// </summary>
        public ZImageListEntry ImageLevelEntry { get; set; }

        public static GameItemClicked Create(ZImageListEntry entry)
        {
            GameItemClicked evt = Create();
            evt.ImageLevelEntry = entry;
            return evt;
        }
    }

    /// <summary>
    /// 进入关卡的时候，根据图片id初始化用户当前图片
    /// 并生成必要的绘制组件
    /// </summary>
    public class EnterLevel : ZGameEventBase<EnterLevel>
    {
        /// <summary>
        /// Picture id the level starts with; ZUserDataLogic sends this event with the id it has
        /// just unlocked.
        /// </summary>
        public int levelId;

        public static EnterLevel Create(int id)
        {
            EnterLevel evt = Create();
            evt.levelId = id;
            return evt;
        }
    }

    /// <summary>
    /// Carries only the id of the painted picture that was added; no picture data travels with the
    /// event.
    /// </summary>
    public class PaintedImageAdded : ZGameEventBase<PaintedImageAdded>
    {
        public int imageId;

        public static PaintedImageAdded Create(int imageId)
        {
            PaintedImageAdded evt = Create();
            evt.imageId = imageId;
            return evt;
        }
    }

    public class RefreshImagePageItems : ZGameEventBase<RefreshImagePageItems> { }

    /// <summary>
    /// 已完成图片数量发生变化，当数量从>=3变为<3时，发送此事件，刷新界面顺序
    /// </summary>
    public class ReorderSameGroupImageItems : ZGameEventBase<ReorderSameGroupImageItems>
    {
        /// <summary>
        /// List whose items are to be put back in order.
        /// </summary>
        public ZImageLevelList ImageLevelList { get; set; }

        public int ReorderStartIndex { get; set; }

        /// <summary>
        /// Both values are copied as given; nothing here checks that the start index lies within
        /// the list.
        /// </summary>
        public static ReorderSameGroupImageItems Create(ZImageLevelList list, int index)
        {
            ReorderSameGroupImageItems evt = Create();
            evt.ImageLevelList = list;
            evt.ReorderStartIndex = index;
            return evt;
        }
    }

    /// <summary>
    /// 绘制关卡中，选择颜色笔刷的事件
    /// </summary>
    public class BrushSelected : ZGameEventBase<BrushSelected>
    {
        /// <summary>
        /// Held as a short, and Create takes the same type, so a caller holding an int palette
        /// index has to cast it.
        /// </summary>
        public short PalleteColorIdx { get; set; }

        public static BrushSelected Create(short palIdx)
        {
            BrushSelected evt = Create();
            evt.PalleteColorIdx = palIdx;
            return evt;
        }
    }

    //——————————————————
    //—————窗口显示——————
    //——————————————————
    /// <summary>
    /// 显示一个带输入的提示框
    /// </summary>
    public class PromptShowText : ZGameEventBase<PromptShowText>
    {
        public string text;
        /// <summary>
        /// Optional handler of the prompt layer's callback type; Create leaves it null when none is
        /// passed.
        /// </summary>
        public ZCommonPromptLayer.PromptUnit.Callback callback;
        public bool needContinue;

        /// <summary>
        /// Only text is required; callback and needContinue default to null and false, and all
        /// three are copied unchanged for the prompt layer to act on.
        /// </summary>
        public static PromptShowText Create(string text, ZCommonPromptLayer.PromptUnit.Callback callback = null, bool needContinue = false)
        {
            PromptShowText evt = Create();
            evt.text = text;
            evt.callback = callback;
            evt.needContinue = needContinue;
            return evt;
        }
    }

    /// <summary>
    /// 显示一个带输入的提示框
    /// </summary>
    public class PromptShowImage : ZGameEventBase<PromptShowImage>
    {
        /// <summary>
        /// Same fields and defaults as PromptShowText; only the event type differs, so listeners
        /// tell the two prompt kinds apart by which type they subscribe to.
        /// </summary>
        public string text;
        public ZCommonPromptLayer.PromptUnit.Callback callback;
        public bool needContinue;

        public static PromptShowImage Create(string text, ZCommonPromptLayer.PromptUnit.Callback callback = null, bool needContinue = false)
        {
            PromptShowImage evt = Create();
            evt.text = text;
            evt.callback = callback;
            evt.needContinue = needContinue;
            return evt;
        }
    }

    /// <summary>
    /// 显示一个不带输入的提示框
    /// 用在拼图界面的下方
    /// </summary>
    public class PromptShowTip : ZGameEventBase<PromptShowTip>
    {
        /// <summary>
        /// A tip carries text only: with no callback field, nothing can be answered back.
        /// </summary>
        public string text;

        public static PromptShowTip Create(string text)
        {
            PromptShowTip evt = Create();
            evt.text = text;
            return evt;
        }
    }

    /// <summary>
    /// 关闭提示面板的事件
    /// </summary>
    public class PromptFinish : ZGameEventBase<PromptFinish>    {    }

    //——————————————————
    //—————DEBUG——————
    //——————————————————
    public class DebugSetValue : ZGameEventBase<DebugSetValue>
    {
        public string key;
        public string value;

        /// <summary>
        /// Key and value both travel as strings; any parsing into a typed value is left to whoever
        /// handles the event.
        /// </summary>
        public static DebugSetValue Create(string key, string value)
        {
            DebugSetValue evt = Create();
            evt.key = key;
            evt.value = value;
            return evt;
        }
    }

    //——————————————————
    //—————公共——————
    //——————————————————
    //—————切换界面时，发送此事件
    public class DialogSwitch : ZGameEventBase<DialogSwitch>
    { }

    //——————————————————
    //—————FB相关——————
    //——————————————————
    /// <summary>
    /// 客户端玩家通过点击<扣费页面><签到页面><好评页面>等地方的FB按钮触发的事件。
    /// 触发此事件时，打开“FB登录栏”页面
    /// </summary>
    public class SocialManualLogin : ZGameEventBase<SocialManualLogin>
    {
        /// <summary>
        /// Held by reference and passed on with the login request; nothing in this event
        /// instantiates the template.
        /// </summary>
        public GameObject flyIconTemplate;
        public static SocialManualLogin Create(GameObject template)
        {
            SocialManualLogin evt = Create();
            evt.flyIconTemplate = template;
            return evt;
        }
    }

    /// <summary>
    /// 点击“FB登录栏”中“退出Fb登录”按钮时，触发此事件
    /// </summary>
    public class SocialLogout : ZGameEventBase<SocialLogout>
    { }

    /// <summary>
    /// Message request with a title and a body; its callback receives a list of strings.
    /// </summary>
    public class SocialSendMessage : ZGameEventBase<SocialSendMessage>
    {
        public Action<List<string>> callback;   //Uid[]
        public List<string> uids;                //Uid[]
        public string title;
        public string msg;

        /// <summary>
        /// This overload does not assign uids; only the four-argument overload below sets that
        /// field.
        /// </summary>
        public static SocialSendMessage Create(string title, string msg, Action<List<string>> callback)
        {
            SocialSendMessage evt = Create();
            evt.callback = callback;
            evt.title = title;
            evt.msg = msg;
            return evt;
        }

        /// <summary>
        /// Stores the uid list by reference, so later changes the caller makes to that list are
        /// visible to the listener.
        /// </summary>
        public static SocialSendMessage Create(string title, string msg, List<string> uids, Action<List<string>> callback)
        {
            SocialSendMessage evt = Create();
            evt.callback = callback;
            evt.title = title;
            evt.msg = msg;
            evt.uids = uids;
            return evt;
        }
    }

    //弹出简要引导页面
    public class SocialShowGuideDialog : ZGameEventBase<SocialShowGuideDialog>
    {}

    public class SendCoinToFriends : ZGameEventBase<SendCoinToFriends>
    {
        /// <summary>
        /// Array of friend uids, stored by reference as passed.
        /// </summary>
        public string[] uids;

        public static SendCoinToFriends Create(string[] uids)
        {
            SendCoinToFriends evt = Create();
            evt.uids = uids;
            return evt;
        }
    }

    public class ShowFriendBriefDialog : ZGameEventBase<ShowFriendBriefDialog>
    {
        /// <summary>
        /// One friend uid whose brief dialog should open.
        /// </summary>
        public string uid;

        public static ShowFriendBriefDialog Create(string uid)
        {
            ShowFriendBriefDialog evt = Create();
            evt.uid = uid;
            return evt;
        }
    }

    //——————————————————
    //—————用户金钱相关——————
    //——————————————————
    /// <summary>
    /// 需要进行同步动画时，将某个资源的同步动作暂停
    /// </summary>
    public class UserResSyncPause : ZGameEventBase<UserResSyncPause>
    {
        /// <summary>
        /// An array, so a single event can pause the sync of several resource kinds at once.
        /// </summary>
        public ZUserData.ItemType[] type;

        public static UserResSyncPause Create(ZUserData.ItemType[] type)
        {
            UserResSyncPause evt = Create();
            evt.type = type;
            return evt;
        }
    }

    /// <summary>
    /// 客户端不需要执行同步动画时，发送此事件通知金额同步界面
    /// </summary>
    public class UserResNotify : ZGameEventBase<UserResNotify>
    {
        /// <summary>
        /// A single resource kind, unlike the arrays used by the pause and animation events.
        /// </summary>
        public ZUserData.ItemType type;

        public static UserResNotify Create(ZUserData.ItemType type)
        {
            UserResNotify evt = Create();
            evt.type = type;
            return evt;
        }
    }

    public class SendInviteResultToServer : ZGameEventBase<SendInviteResultToServer>
    {
        /// <summary>
        /// Uid list for the server, stored by reference like the other list payloads in this file.
        /// </summary>
        public List<string> uids;

        public static SendInviteResultToServer Create(List<string> uids)
        {
            SendInviteResultToServer evt = Create();
            evt.uids = uids;
            return evt;
        }
    }

    /// <summary>
    /// 需要进行同步动画时，发送此事件通知金额同步界面
    /// 需要注意，如果在同步动画结束后需要回调，不可以使用此事件。
    /// 建议用于：客户端不需要回调的增加动画。
    /// </summary>
    public class UserResSyncAnim : ZGameEventBase<UserResSyncAnim>
    {
        public ZUserData.ItemType[] type;
        public bool notify;
        /// <summary>
        /// Animation description for the listener; which overload built the event decides whether
        /// it is a fresh object or one shared with the caller.
        /// </summary>
        public ILabelUpdateAnim animInfo;

        /// <summary>
        /// Builds the animation with new T(), so each event gets its own instance of the chosen
        /// ILabelUpdateAnim type. The new() constraint requires T to have a public parameterless
        /// constructor.
        /// </summary>
        public static UserResSyncAnim Create<T>(ZUserData.ItemType[] type, bool notify) where T : ILabelUpdateAnim, new()
        {
            UserResSyncAnim evt = Create();
            evt.type = type;
            evt.notify = notify;
            evt.animInfo = new T();
            return evt;
        }
        /// <summary>
        /// Takes an animation object the caller already built; note that notify comes last here,
        /// after anim, unlike the generic overload.
        /// </summary>
        public static UserResSyncAnim Create(ZUserData.ItemType[] type, ILabelUpdateAnim anim, bool notify)
        {
            UserResSyncAnim evt = Create();
            evt.type = type;
            evt.notify = notify;
            evt.animInfo = anim;
            return evt;
        }
    }

    //——————————————————
    //—————Unity UGUI 与 界面交互——————
    //——————————————————
    //接受其他物体产生的Event事件，首先接受PointerUp等研究模式事件
    //然后在触发研究模式事件的逻辑体中发送本事件
    public class UnityEvent : ZGameEventBase<UnityEvent>
    {
        public EventType eventType;
        public GameObject trigger;
        /// <summary>
        /// Held as the base BaseEventData type, so pointer details such as position need a cast to
        /// the concrete event data type.
        /// </summary>
        public BaseEventData data;

        /// <summary>
        /// Pointer kinds that can be forwarded; dragging is covered by BeginDrag and Drag only,
        /// with no end-drag kind listed.
        /// </summary>
        public enum EventType
        {
            PointerDown, //鼠标、触摸按下
            PointerUp, //鼠标、触摸抬起
            PointerClick, //鼠标、触摸单击
            BeginDrag,
            Drag,
        }

        public static UnityEvent Create(EventType tp, BaseEventData data, GameObject tg)
        {
            UnityEvent evt = Create();
            evt.eventType = tp;
            evt.trigger = tg;
            evt.data = data;
            return evt;
        }
    }

    /// <summary>
    /// 同步当前画家信息
    /// </summary>
    public class UserSyncCurAvatar : ZGameEventBase<UserSyncCurAvatar>
    { }

    /// <summary>
    /// 吸取：资源按钮<->替代显示的物体
    /// </summary>
    public class FlyGameObject : ZGameEventBase<FlyGameObject>
    {
        /// <summary>
        /// Object that moves. The overloads that instantiate a prefab set needClone to false
        /// because toFly is already a new instance they own.
        /// </summary>
        public GameObject toFly;
        /// <summary>
        /// Explicit target; only the overload taking two GameObjects sets it, and the others give a
        /// resource type instead.
        /// </summary>
        public GameObject flyTo;
        public ZUserData.ItemType type;
        public Action onFinish;
        /// <summary>
        /// Flight time; every overload sets it to 1 except the one taking dulationTime.
        /// </summary>
        public float dulation;
        /// <summary>
        /// Path shape; only the burst overload sets it (to Line), so the other overloads keep
        /// whatever the base Create leaves.
        /// </summary>
        public FlyCurveType curveType;
        public bool needClone;

        /// <summary>
        /// Flies an existing object identified by resource type rather than by a target object;
        /// flyTo is left unassigned and dulation is fixed at 1.
        /// </summary>
        public static FlyGameObject Create(GameObject toFlyGameObject, ZUserData.ItemType flyType, Action flyFinishedCallBack, bool needClone = true)
        {
            FlyGameObject evt = Create();
            evt.toFly = toFlyGameObject;
            evt.type = flyType;
            evt.dulation = 1;
            evt.onFinish = flyFinishedCallBack;
            evt.needClone = needClone;
            return evt;
        }

        /// <summary>
        /// Flies one object to another; duration, callback and needClone are optional and default
        /// to 1, null and true. type is not assigned here.
        /// </summary>
        public static FlyGameObject Create(GameObject toFlyGameObject, GameObject flyToGameObject,
            float dulationTime = 1, Action flyFinishedCallBack = null, bool needClone = true)
        {
            FlyGameObject evt = Create();
            evt.toFly = toFlyGameObject;
            evt.flyTo = flyToGameObject;
            evt.onFinish = flyFinishedCallBack;
            evt.dulation = dulationTime;
            evt.needClone = needClone;
            return evt;
        }

        /// <summary>
        /// Spawns a resource icon at the transform's position and rotation and flies it. GEM uses
        /// the gem prefab and every other type falls back to the coin prefab, so COIN and any third
        /// type look the same.
        /// </summary>
        public static FlyGameObject Create(ZUserData.ItemType flyType, Transform transform, long count, Action flyFinishedCallBack)
        {
            FlyGameObject evt = Create();
            GameObject bornPos = null;
            if (flyType == ZUserData.ItemType.GEM)
            {
                bornPos = Resources.Load<GameObject>("Prefab/Fly_Gem");
            }
            else
            {
                bornPos = Resources.Load<GameObject>("Prefab/Fly_Coin");
            }
            // Instantiated in world space with no parent; the instance, not the loaded prefab, is
            // what flies.
            GameObject icon = GameObject.Instantiate<GameObject>(bornPos, transform.position, transform.rotation);
            ZFlyResIcon ficon = icon.GetComponent<ZFlyResIcon>();
            // SetCount runs only when the prefab carries ZFlyResIcon; otherwise count is dropped.
            if (ficon != null)
            {
                ficon.SetCount(count);
            }
            evt.toFly = icon;
            evt.type = flyType;
            evt.dulation = 1;
            // The icon is already a fresh instance owned by this event, so it flies itself rather
            // than being copied.
            evt.needClone = false;
            // Destroys the icon before calling the caller's callback; the null check allows Create
            // to be called with no callback.
            evt.onFinish = delegate ()
            {
                GameObject.Destroy(icon);
                if (flyFinishedCallBack != null)
                {
                    flyFinishedCallBack();
                }
            };
            return evt;
        }

        /// <summary>
        /// Flies a burst effect in a straight line. GEM and COIN have their own prefab, and any
        /// other type uses the shine prefab.
        /// </summary>
        public static FlyGameObject Create(ZUserData.ItemType flyType, Transform bornPos, Action flyFinishedCallBack)
        {
            FlyGameObject evt = Create();
            GameObject playFx = null;
            if (flyType == ZUserData.ItemType.GEM)
            {
                playFx = Resources.Load<GameObject>("Prefab/many_zuanshi");
            }
            else if (flyType == ZUserData.ItemType.COIN)
            {
                playFx = Resources.Load<GameObject>("Prefab/many_jinbi");
            }
            else
            {
                playFx = Resources.Load<GameObject>("Prefab/many_shine");
            }
            // Spawned at bornPos and flown itself, like the icon overload, and its finish handler
            // likewise destroys it before notifying the caller.
            GameObject fx = GameObject.Instantiate<GameObject>(playFx, bornPos.position, bornPos.rotation);
            evt.toFly = fx;
            evt.type = flyType;
            evt.dulation = 1;
            evt.needClone = false;
            evt.onFinish = delegate ()
            {
                GameObject.Destroy(fx);
                if (flyFinishedCallBack != null)
                {
                    flyFinishedCallBack();
                }
            };
            evt.curveType = FlyCurveType.Line;
            return evt;
        }
    }

    //——————————————————
    //—————支付相关——————
    //——————————————————
    //选择钻石，进行钻石充值购买（填写地点场景）
    public class IAP_UpdateGemSlot : ZGameEventBase<IAP_UpdateGemSlot>
    {
        /// <summary>
        /// Place in the game where the gem purchase starts, kept as a free-form string.
        /// </summary>
        public string slot;

        public static IAP_UpdateGemSlot Create(string slot)
        {
            IAP_UpdateGemSlot evt = Create();
            evt.slot = slot;
            return evt;
        }
    }

    //选择商品，购买商品
    public class IAP_Purchase : ZGameEventBase<IAP_Purchase>
    {
        public int id;
        public ZPurchaseLogic.PurchaseCondition condition;

        /// <summary>
        /// When condition is omitted it defaults to ZPurchaseLogic.PurchaseCondition.COMMON.
        /// </summary>
        public static IAP_Purchase Create(int id, ZPurchaseLogic.PurchaseCondition condition = ZPurchaseLogic.PurchaseCondition.COMMON)
        {
            IAP_Purchase evt = Create();
            evt.id = id;
            evt.condition = condition;
            return evt;
        }
    }

    //设置当前购买的环境
    public class IAP_SetEnv : ZGameEventBase<IAP_SetEnv>
    {
        public string source;
        public int pic;

        /// <summary>
        /// Stores the source string and the int pic exactly as given.
        /// </summary>
        public static IAP_SetEnv Create(string source, int pic)
        {
            IAP_SetEnv evt = Create();
            evt.source = source;
            evt.pic = pic;
            return evt;
        }
    }

    //恢复购买
    public class IAP_RestorePurchase : ZGameEventBase<IAP_RestorePurchase>
    {}

    //调用unity的IAP管理初始化后，会收到此事件
    public class IAP_PurchaseInitialized : ZGameEventBase<IAP_PurchaseInitialized>
    { }

    //验证购买成功
    public class IAP_PurchaseVerified : ZGameEventBase<IAP_PurchaseVerified>
    {
        /// <summary>
        /// Id of the product whose purchase passed verification.
        /// </summary>
        public string productId;

        public static IAP_PurchaseVerified Create(string productId)
        {
            IAP_PurchaseVerified evt = Create();
            evt.productId = productId;
            return evt;
        }
    }

    //屏蔽底层购买事件（进行MATCH冷却中）
    public class NeedShowPurchase : ZGameEventBase<NeedShowPurchase>
    { }

    //验证购买失败
    public class IAP_PurchaseFailed : ZGameEventBase<IAP_PurchaseFailed>
    {
        public string productId;
        /// <summary>
        /// The reason is Unity IAP's PurchaseFailureReason enum, which is why this file imports
        /// UnityEngine.Purchasing.
        /// </summary>
        public PurchaseFailureReason reason;

        public static IAP_PurchaseFailed Create(string productId, PurchaseFailureReason reason)
        {
            IAP_PurchaseFailed evt = Create();
            evt.productId = productId;
            evt.reason = reason;
            return evt;
        }
    }

    //尝试弹出促销页面
    public class IAP_TryShowPurchaseWelcome : ZGameEventBase<IAP_TryShowPurchaseWelcome>
    {
        public bool debug;

        /// <summary>
        /// debug has no default here, so every caller has to state whether this is a debug request.
        /// </summary>
        public static IAP_TryShowPurchaseWelcome Create(bool debug)
        {
            IAP_TryShowPurchaseWelcome evt = Create();
            evt.debug = debug; 
            return evt;
        }
    }

    public class IAP_DebugComplete : ZGameEventBase<IAP_DebugComplete>    {    }

    //——————————————————
    //—————连线——————
    //——————————————————
    //断线
    public class NetDisconnect : ZGameEventBase<NetDisconnect>    {    }

    //重新连线
    public class NetReconnect : ZGameEventBase<NetReconnect>    {    }

    //——————————————————
    //—————Sim人操作——————
    //——————————————————
    //显示SimLine
    public class ShowSimLine : ZGameEventBase<ShowSimLine>
    {
        public bool needForcedHide;

        /// <summary>
        /// needForcedHide has no default, so every caller states it explicitly.
        /// </summary>
        public static ShowSimLine Create(bool needForcedHide)
        {
            ShowSimLine evt = Create();
            evt.needForcedHide = needForcedHide;
            return evt;
        }
    }

    //关闭SimLine
    public class MatchClose : ZGameEventBase<MatchClose>    {    }

    //——————————————————
    //—————Shop事件——————
    //——————————————————

    //显示购买钻石小界面
    public class ShowBuyGemsPanel : ZGameEventBase<ShowBuyGemsPanel>
    {
        public string slot;
        public bool showChargeInfoTextAnim;

        /// <summary>
        /// Only slot is required; showChargeInfoTextAnim defaults to false.
        /// </summary>
        public static ShowBuyGemsPanel Create(string slot, bool showChargeInfoTextAnim=false)
        {
            ShowBuyGemsPanel evt = Create();
            evt.slot = slot;
            evt.showChargeInfoTextAnim = showChargeInfoTextAnim;
            return evt;
        }
    }

    //显示购买金币小界面
    public class ShowBuyGoldPanel : ZGameEventBase<ShowBuyGoldPanel>
    {
        public bool isSkipTourDialog;

        /// <summary>
        /// isSkipTourDialog has no default and is copied unchanged.
        /// </summary>
        public static ShowBuyGoldPanel Create(bool isSkipTourDialog)
        {
            ShowBuyGoldPanel evt = Create();
            evt.isSkipTourDialog = isSkipTourDialog;
            return evt;
        }
    }

    //需要将Shop菜单切换为金币显示
    public class ShowShopPanel_GoldPage : ZGameEventBase<ShowShopPanel_GoldPage>    { }

    //需要将Shop菜单切换为俱乐部显示
    public class ShowShopPanel_ClubPage : ZGameEventBase<ShowShopPanel_ClubPage>    { }

    //需要将Shop菜单切换为球显示
    public class ShowShopPanel_BallPage : ZGameEventBase<ShowShopPanel_BallPage>    { }

    /// <summary>
    /// Signal with no payload, like the other shop page switches above it.
    /// </summary>
    public class ShowShopPanel_BoxPage : ZGameEventBase<ShowShopPanel_BoxPage>    {    }
}
