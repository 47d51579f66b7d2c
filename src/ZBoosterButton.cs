/*
 * Drives one booster slot in the paint screen. Init binds the slot to a booster id from the
 * booster table and loads its icons. UpdateBooster shows the owned count, a grey background or a
 * video badge, based on the user's count and subscription state. OnSelect either switches the
 * paint operation to this booster or opens the subscription dialog. OnSelect never sets the
 * highlight itself; the highlight follows PaintOperationChanged events heard in Start, so it turns
 * on only when the operation is BOOSTER with this button's id.
 */
using UnityEngine;
using UnityEngine.UI;

public class ZBoosterButton : ZComponentBase
{
    public GameObject countObj;
    public Text countLabel;
    public GameObject videoObj;
    public Image iconImg;
    public Image selecetdImg;
    public Image countGreyBg;
    public string boosterId { get; private set; }

    private ZBoosterGroup _group;
    private bool _selected;

    /// <summary>
    /// Booster, subscription and rewarded-ad events all refresh the slot. boosterId is read when an
    /// event arrives, so Init has to have run before any of these fire.
    /// </summary>
    void Start()
    {
        ZGameEventComponent gameEvents = GetEventComp();
        gameEvents.Listen<GameEvents.PaintBoosterChanged>((GameEvents.PaintBoosterChanged evt) => { 
            UpdateBooster(); 
        });
        gameEvents.Listen<GameEvents.IAP_SubscriptionStatus>((GameEvents.IAP_SubscriptionStatus evt) =>
        {
            UpdateBooster();
        });
        gameEvents.Listen<GameEvents.ZRewardAdLoaded>((GameEvents.ZRewardAdLoaded evt) =>
        {
            UpdateBooster();
        });
        gameEvents.Listen<GameEvents.PaintOperationChanged>((GameEvents.PaintOperationChanged evt) =>
        {
            SetSelected(evt.operation == ZPaintOperation.BOOSTER && evt.booster == boosterId);
        });
    }

    /// <summary>
    /// The icon loads from "Icons/&lt;Icon&gt;" and the highlight from the same path plus
    /// "_selected". UpdateBooster runs before SetSelected(false), so the slot starts with current
    /// counts and no highlight.
    /// </summary>
    public void Init(string boosterId, ZBoosterGroup group)
    {
        this.boosterId = boosterId;
        _group = group;
        ZTableBooster.Entry boosterEntry = ZTableManager.Instance.GetBoosterByID(boosterId);
        GameUtils.SetResourceByPath(iconImg, "Icons/" + boosterEntry.Icon, true);
        GameUtils.SetResourceByPath(selecetdImg, "Icons/" + boosterEntry.Icon + "_selected", true);
        UpdateBooster();
        SetSelected(false);
    }

    public void SetSelected(bool value)
    {
        _selected = value;
        selecetdImg.gameObject.SetActive(value);
    }

    /// <summary>
    /// A tap on the already selected slot does something only once the slot can no longer be used;
    /// it then opens the subscription dialog. A tap on an unselected, usable slot sends the
    /// operation change. On the first use of each booster id it also shows a guide, whose text is
    /// set only for bucket and bomb.
    /// </summary>
    public void OnSelect()
    {
        if (_selected)
        {
            if (!CanUse())
            {
                ZMainBoosterSubscriptionDialog dialog = Singleton<ZUIManager>.Instance.PushDialog("Main_Booster_Subscription_Dialog") as ZMainBoosterSubscriptionDialog;
                dialog.Init(boosterId);
            }

        }
        else
        {
            if (CanUse())
            {
                GetEventComp().Send(GameEvents.PaintOperationChanged.Booster(boosterId, true));
                if (GameUtils.CheckKeyOnce("booster.guide."+ boosterId))
                {
                    ZNewUserGuideDialog dialog = Singleton<ZUIManager>.Instance.PushDialog("Main_New_User_Guide") as ZNewUserGuideDialog;
                    if (boosterId == "bucket")
                    {
                        dialog.desc.text = Singleton<ZLocalizationManager>.Instance.Translate("TID_CODE_GUIDE_BOOSTER1");
                    }
                    else if (boosterId == "bomb")
                    {
                        dialog.desc.text = Singleton<ZLocalizationManager>.Instance.Translate("TID_CODE_GUIDE_BOOSTER2");
                    }
                }
            }
            else
            {
                ZMainBoosterSubscriptionDialog dialog = Singleton<ZUIManager>.Instance.PushDialog("Main_Booster_Subscription_Dialog") as ZMainBoosterSubscriptionDialog;
                dialog.Init(boosterId);
            }
        }
    }

    /// <summary>
    /// The slot is usable with at least one booster or an active subscription. For example, count 0
    /// with an active subscription gives true.
    /// </summary>
    private bool CanUse()
    {
        int count = Singleton<ZGameRuntime>.Instance.userData.paintData.GetBoosterCount(boosterId);
        bool isActive = Singleton<ZGameRuntime>.Instance.userSubscriptionData.HasActiveSubscription();
        return count > 0 || isActive;
    }

    private bool CanWatchVideo()
    {
        return ZPaintHelper.CanWatchBoosterVideo(boosterId);
    }

    public void UpdateBooster()
    {
        int count = Singleton<ZGameRuntime>.Instance.userData.paintData.GetBoosterCount(boosterId);
        // A negative count leaves the previous label text in place but still turns on the grey
        // background below.
        if (count >= 0)
        {
            countLabel.text = count.ToString();
        }
        countGreyBg.gameObject.SetActive(count <= 0);
        bool isActive = Singleton<ZGameRuntime>.Instance.userSubscriptionData.HasActiveSubscription();
        // An active subscription hides both badges. Otherwise the count shows, plus the video
        // badge, but only when the count is 0 or less and CanWatchVideo allows it.
        if (isActive)
        {
            countObj.SetActive(false);
            videoObj.SetActive(false);
        }
        else if (count > 0)
        {
            countObj.SetActive(true);
            videoObj.SetActive(false);
        }
        else
        {
            countObj.SetActive(true);
            videoObj.SetActive(CanWatchVideo());
        }
    }
}
