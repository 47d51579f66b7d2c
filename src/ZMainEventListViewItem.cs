/*
 * Shows one cell of an event image list. SetItemData binds an image entry, loads the event's cover
 * prefab over it, and shows the preview, the purchase mark and, in alpha or beta builds, debug
 * ids. The cover's state follows the entry: open, waiting to open (with or without video),
 * counting down, or locked. Update polls the countdown once per second until the entry unlocks,
 * while event listeners refresh the mark and lock state or play the open animation. Init must be
 * called to hook up taps, which route to the game item, an open action, or a dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using SuperScrollView;

public class ZMainEventListViewItem : ZComponentBase {

    public RawImage mIcon;
    public Image mNeedPurchaseIcon;
	public Text levelId;
	public Text orderId;

    public RectTransform mContent;

	public RectTransform mCoveryRoot;

	private ZImageLevelList     mImageLevelList = null;
	private ZImageListEntry     mImageLevelEntry = null;
    /// <summary>
    /// -1 until SetItemData supplies the entry's index in mImageLevelList.
    /// </summary>
    private int mItemDataIndex = -1;
	private ZEventImageCover mImageCovery = null;

	/// <summary>
	/// While false, Update polls the cooldown every second; it becomes true once the entry is
	/// unlocked.
	/// </summary>
	private bool finishCD = false;
	private float delta = 0.0f;
    
    /// <summary>
    /// Mask edge length used when the level is 40 or fewer cells wide or tall; see
    /// SetRawImageMaskSize.
    /// </summary>
    private float imageWigth = 210;
    /// <summary>
    /// Scale applied to mContent in SetItemData; set by SetMaskImageWigth.
    /// </summary>
    private float ipadScale = 1f;

	void Start () 
	{
		GetEventComp().Listen<GameEvents.IAP_SubscriptionStatus>(evt => {
            UpdatePurchaseRelatedIcons();     
            CheckLockState();
		});

		GetEventComp().Listen<GameEvents.VideoLevelTurned>(evt => {
		    if (mImageLevelEntry == null)
		    {
		        Debug.LogError("VideoLevelTurned mImageLevelEntry is null");
		        return; 
		    } 
			if (evt.id == mImageLevelEntry.imageId) {
				// Delayed 0.8 s before the cover's open animation plays for the matching image.
				PlayTurnedAnim(0.8f);
			}
		});

        GetEventComp().Listen<GameEvents.Events_AllImageUnlocked>(evt => {
            CheckLockState();
        });
    }


    public void Init()
	{
        ClickEventListener.Get(mNeedPurchaseIcon.gameObject).SetClickEventHandler(OnNeedPurchaseClicked);
        ClickEventListener.Get(gameObject).SetClickEventHandler(OnItemClicked);
    }

    void OnNeedPurchaseClicked(GameObject obj)
    {
        var item = mImageLevelList.GetItemDataByIndex(mItemDataIndex);
        if (item == null)
		    return;

		if(ZGameRuntime.Instance.userSubscriptionData.HasActiveSubscription())
		{
		    return;
		}
		else
		{
            int pictRule = ZTableManager.Instance.GetGameConfigByID(1).PicPurchaseGuide;
            // A config value of 1 turns off the purchase prompt from this icon.
            if (pictRule == 1)
            {
                return;
            }
            
            var dialog = ZGameRuntime.Instance.ShowPromptPurchaseDialog() as ZMainPromptPurchase;
			dialog.InitByEvent();
        }
    }


	void UpdatePurchaseRelatedIcons()
	{
		if( mImageLevelEntry != null  && mNeedPurchaseIcon != null)
        {
			mNeedPurchaseIcon.gameObject.SetActive(mImageLevelEntry.IsNeedShowPurchaseMark);
		}
	}

	void OnItemClicked(GameObject obj)
	{
		// Unlocked and opened goes to the game. Unlocked but not opened opens at once for
		// subscribers, or shows the turn dialog otherwise. Locked shows the lock dialog.
		if (mImageLevelEntry.UnLocked) {
            if (mImageLevelEntry.Opened)
            {
                Debug.Log("Item" + mImageLevelEntry.imageId + " clicked  " + mItemDataIndex);
                GetEventComp().Send(GameEvents.GameItemClicked.Create(mImageLevelEntry));
            }
			else if (ZGameRuntime.Instance.userSubscriptionData.HasActiveSubscription()) {
				PlayTurnedAnim();
				ZGameRuntime.Instance.userData.festivalEvent.OpenImage(mImageLevelEntry.imageId);
			} else {
				var dlg = ZUIManager.Instance.PushDialog("Main_Holiday_Event_Turn_Dialog") as ZMainHolidayEventTurnDialog;
				dlg.Init(mImageLevelEntry);
			}
		} else {
			ZUIManager.Instance.PushDialog("Main_Holiday_Event_Lock_Dialog");
		}
	}

	public void SetItemData(ZImageLevelList imageLevelList, ZImageListEntry imageLevelEntry, int itemIndex, int eventId)
	{
		// Rebinding the same image is skipped, keeping the current cover and state.
		if ( mImageLevelEntry != null && mImageLevelEntry.imageId == imageLevelEntry.imageId )
			return;

		ZTableEvent.Entry eventEntry = ZTableManager.Instance.GetEventByID(eventId);

		if (mImageCovery != null) {
			// A cover that has been used is discarded and reloaded; an unused one is reused.
			if (mImageCovery.hasUsed) {
				Destroy (mImageCovery.gameObject);
				mImageCovery = null;
			}
		}
		if (mImageCovery == null) {
			GameObject coveryProto = Resources.Load<GameObject> (eventEntry.LockResource);
			// If the event's LockResource fails to load, the item has no cover and the cover-state
			// methods return early.
			if (coveryProto != null) {
				GameObject coveryObject = Object.Instantiate<GameObject> (coveryProto, Vector3.zero, Quaternion.identity, mCoveryRoot);
				coveryObject.GetComponent<RectTransform> ().anchoredPosition = Vector2.zero;
				mImageCovery = coveryObject.GetComponent<ZEventImageCover> ();
			}
		}

		mImageLevelList = imageLevelList;
		mImageLevelEntry = imageLevelEntry;
		mItemDataIndex = itemIndex;

        if(mContent != null )
        {
            mContent.transform.localScale = new Vector3(ipadScale, ipadScale, 1);
        }


        ZPixelLevel level = ZPixelLevelManager.Instance.GetOrCreatePixelLevelById(imageLevelEntry.imageId);

		// Debug labels with level id and order appear only in alpha and beta builds.
		if (ZGameConfig.BuildEnv == "alpha" || ZGameConfig.BuildEnv == "beta") {
			levelId.text = level.LevelId;
			orderId.text = imageLevelEntry.GetOrder().ToString();
			levelId.gameObject.SetActive (true);
			orderId.gameObject.SetActive (true);
		} else {
			levelId.gameObject.SetActive (false);
			orderId.gameObject.SetActive (false);
		}


        if (level != null && level.IsValid())
        {
			mIcon.texture = level.GetPreviewTexture();
            SetRawImageMaskSize(level);
        }
		
		UpdatePurchaseRelatedIcons ();
		CheckLockState ();
		// Polling runs only while the entry is still locked.
		finishCD = mImageLevelEntry.UnLocked;
	}

    void SetRawImageMaskSize(ZPixelLevel level)
    {
        int width;
        // Width and height are each clamped to 40..90 cells.
        if (level.Width < 40)
        {
            width = 40;
        }
        else if (level.Width > 90)
        {
            width = 90;
        }
        else
        {
            width = level.Width;
        }

        int height;
        if (level.Height < 40)
        {
            height = 40;
        }
        else if (level.Height > 90)
        {
            height = 90;
        }
        else
        {
            height = level.Height;
        }

        // Integer division: width 65 gives 78*25/50 = 39, so 210 + 39 = 249; width 40 gives 210
        // and width 90 gives 288.
        float imageX = imageWigth + (78 * (width - 40))/50 ;
        float imageY = imageWigth + (78 * (height - 40))/50 ;
        mIcon.transform.parent.GetComponent<RectTransform>().sizeDelta = new Vector2(imageX, imageY);
    }

    public void SetMaskImageWigth(float wigth)
    {
        // Example: 300 gives scale 1 and 450 gives 1.5.
        ipadScale = wigth / 300;
    }


    void Update()
    {
        if (finishCD)
            return;

        delta += Time.deltaTime;
        if (delta > 1.0f)
        {
            delta = 0.0f;
			CheckCDTime ();
        }
    }

	void CheckCDTime()
	{
        if (mImageCovery == null)
            return;

        // Once unlocked, the cover shows the waiting state matching subscription status and
        // polling stops.
        if (mImageLevelEntry.UnLocked)
        {
			if (ZGameRuntime.Instance.userSubscriptionData.HasActiveSubscription ()) {
				mImageCovery.SetState (ZEventImageCover.CoverState.WAITING_FOR_OPEN);
			} else {
				mImageCovery.SetState (ZEventImageCover.CoverState.WAITING_FOR_OPEN_WITH_VIDEO);
			}
			finishCD = true;
        }
        else if (mImageLevelEntry.CDTime > 0)
        {
			mImageCovery.SetState (ZEventImageCover.CoverState.COUNTING_DOWN);
			mImageCovery.SetCDTime(GetFormattedTimeHMS(mImageLevelEntry.CDTime));
        }
	}

	void CheckLockState()
	{
        if (mImageLevelEntry == null || mImageCovery == null)
            return;

        if (mImageLevelEntry.UnLocked)
        {
			if (mImageLevelEntry.Opened) {
				mImageCovery.SetState (ZEventImageCover.CoverState.OPEN);
			} else if (ZGameRuntime.Instance.userSubscriptionData.HasActiveSubscription ()) {
				mImageCovery.SetState (ZEventImageCover.CoverState.WAITING_FOR_OPEN);
			} else {
				mImageCovery.SetState (ZEventImageCover.CoverState.WAITING_FOR_OPEN_WITH_VIDEO);
			}
        }
        else if (mImageLevelEntry.CDTime > 0)
		{
			mImageCovery.SetState (ZEventImageCover.CoverState.COUNTING_DOWN);
			mImageCovery.SetCDTime(GetFormattedTimeHMS(mImageLevelEntry.CDTime));
			// Restarts polling so Update keeps refreshing the countdown.
			finishCD = false;
        }
        else
        {
			mImageCovery.SetState (ZEventImageCover.CoverState.LOCKED);
        }
	}

	void PlayTurnedAnim(float delay = 0.0f)
	{
		if (mImageCovery != null) {
			if (delay > 0.0f) {
				// Uses GameUtils.Delay so the open animation can wait for another effect first.
				GameUtils.Delay (this, delay, () => {
					mImageCovery.PlayOpen ();
				});	
			}
			else
				mImageCovery.PlayOpen ();
		}
	}

	/// <summary>
	/// Formats seconds as zero-padded HH:MM:SS; example: 3725 splits into 1 h, 2 min, 5 s and gives
	/// "01:02:05". Hours are not wrapped at 24.
	/// </summary>
	private string GetFormattedTimeHMS(int time)
	{

		// hours
		int hour = time / 3600;

		// the return time
		string strHout = hour < 10 ? "0" + hour : hour.ToString ();

		// minutes
		int minute = (time - hour * 3600) / 60;

		// the return time
		string strMinute = minute < 10 ? "0" + minute : minute.ToString ();

		// seconds
		int second = time - hour * 3600 - minute * 60;

		// the return time
		string strSecond = second < 10 ? "0" + second : second.ToString ();

		return string.Format("{0}:{1}:{2}", strHout, strMinute, strSecond);
	}
}
