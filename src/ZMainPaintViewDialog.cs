/*
 * Drives a zoomable pixel-painting screen: a ScrollRect's content is scaled by pinch gestures,
 * tap-triggered auto-zoom and timed snap-backs, and ZGameScene is told about taps, drags and a
 * redraw alpha so it can paint cells and follow the content's shape. Awake subscribes to level,
 * brush, banner and raw pointer events. InitWithId must then load the level, derive the zoom
 * limits from its width and size the content before the per-frame code is meaningful. Each frame
 * Update disables scrolling during multi-touch, auto-zoom or magnifier mode, then advances the
 * long-press magnifier, the animated zoom, pinch handling and particle scale, and LateUpdate
 * copies the content's final shape to the scene. Leaving the screen logs tracking events, restores
 * the status bar and hides the scene.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ZMainPaintViewDialog : ZGameDialogBase
{
    public RectTransform buttonBorder;

    /// <summary>
    /// Initialised with the level in InitWithId, and moved up by the ad offset while a banner
    /// shows.
    /// </summary>
    public ZMainPaintOperationPanel opPanel;
    /// <summary>
    /// Its content's localScale.x is the zoom level read throughout this class; scrolling is
    /// switched off while pinching, auto-zooming or in magnifier mode.
    /// </summary>
    public ScrollRect scroll;

    /// <summary>
    /// Shown only while the zoom is at most NearMinScale, like okBtn.
    /// </summary>
    public GameObject backBtn;

    public GameObject okBtn;

    /// <summary>
    /// Shown at full size while brush 0 (the eraser) is selected and at 0.82 otherwise.
    /// </summary>
    public RectTransform eraseBtn;

    /// <summary>
    /// Restarted at the centre of each tile a tap paints, tinted with the current brush colour; its
    /// scale tracks the inverse of the zoom.
    /// </summary>
    public ParticleSystem particle;

    public RectTransform eraserTipParticle;

    public RectTransform tishiTran;

    public RectTransform kuangTran;

    /// <summary>
    /// Follows the pointer in magnifier mode.
    /// </summary>
    public GameObject theMagnifyingGlass;

    /// <summary>
    /// When its world y reaches the screen height, the magnifier view is placed beside the pointer
    /// instead of above it.
    /// </summary>
    public RectTransform magnifyingGlassTopBorder;

    public RectTransform magnifyingGlassContent;

    public RectTransform magnifyingGlassView;
    private const float eraserPosy = 16.8f;

    /// <summary>
    /// ApplyScale measures how far the zoom anchor drifts in this parent's space.
    /// </summary>
    private RectTransform mScrollContentParent;

    /// <summary>
    /// Viewport size in canvas units: anchor span times canvas size.
    /// </summary>
    private Vector2 mScrollSize;

    private ZPixelLevel mPixelLevel;

    private int mImageId;

    /// <summary>
    /// Realtime at init; the session length logged on close is measured from it.
    /// </summary>
    private float mPaintStartTime;

    /// <summary>
    /// True while an animated zoom toward mTargetScale runs; pointer events other than pointer up
    /// and pinch handling are ignored meanwhile.
    /// </summary>
    private bool mAdjustingScale;

    private float mTargetScale;

    /// <summary>
    /// Drives the per-frame lerp factor deltaTime / mAdjustTime, so smaller values zoom faster.
    /// </summary>
    private float mAdjustTime;

    /// <summary>
    /// Screen point kept fixed while the animated zoom runs.
    /// </summary>
    private Vector2 mAdjustCenter;

    private const float MinScale = 1f;

    /// <summary>
    /// Width * 0.08: the zoom a tap jumps to from the zoomed-out view, and the zoom at which
    /// AlphaFromScale reaches 0.
    /// </summary>
    private float AutoScale;

    /// <summary>
    /// Width * 0.125; a pinch may exceed it by AdjustScale.y before snapping back.
    /// </summary>
    private float MaxScale;

    /// <summary>
    /// x is how far a pinch may go below 1 (set to -0.25, so down to 0.75); y is how far it may go
    /// above MaxScale.
    /// </summary>
    private Vector2 AdjustScale;
    /// <summary>
    /// True from pointer down until pointer up, a fast drag, a second touch or an application
    /// pause.
    /// </summary>
    private bool mIsRecordingPointerDown;

    private bool mIsMagnifyingGlassMode;

    private float mPointerDownTimeCounter;

    private const float SECONDS_BEFORE_MAGNIFYING_GLASS_SHOWUP = 0.3f;

    /// <summary>
    /// Panel position and viewport size without a banner; HandleBanner derives both layouts from
    /// these.
    /// </summary>
    private Vector2 mPostionWithoutBanner;

    private Vector2 mScrollSizeWithoutBanner;

    /// <summary>
    /// Ad height converted into the panel's local space, kept only as a vertical offset.
    /// </summary>
    private Vector2 mAdOffset;

    /// <summary>
    /// Set once the magnifier's appear animation ends; only then does OnMagnifyingGlassMove offset
    /// the view.
    /// </summary>
    private bool adjustMagnifyingGlassPos;
    /// <summary>
    /// Taps that were not swallowed by auto-zoom; drives the second guide and is logged on close.
    /// </summary>
    private int clickCount = 0;

    private PixelIndex eraserIndex;

    /// <summary>
    /// At or below 1.05 the view counts as zoomed out: back and OK are shown and a tap auto-zooms
    /// instead of painting.
    /// </summary>
    private float NearMinScale = 1.05f;

    /// <summary>
    /// PlayerPrefs counter of painting sessions, raised on the first painting tap of each session.
    /// </summary>
    private string PAINT_TIMES_KEY = "paint.times";

    private float LastLocalScale;

    private ZPaintController mPaintController = new ZPaintController();

    /// <summary>
    /// Shows the eraser tip over the cell the level manager reports for the eraser, or hides it
    /// when finish is false or the manager returns -1.
    /// </summary>
    private void SetEraserTip(bool finish, PixelIndex index)
    {
        if (!finish)
        {
            eraserTipParticle.gameObject.SetActive(false);
            return;
        }
        // A placement happens when the tip was hidden, or when the given index equals the last
        // placed cell; otherwise a visible tip stays where it is.
        bool cancreate = false;
        if (!eraserTipParticle.gameObject.activeInHierarchy)
        {
            eraserTipParticle.gameObject.SetActive(true);
            cancreate = true;
        }
        else if (eraserIndex.x.Equals(index.x) && eraserIndex.y.Equals(index.y))
        {
            cancreate = true;
        }
        if (!cancreate)
        {
            return;
        }

        int orig_index = Singleton<ZPixelLevelManager>.Instance.GetEraserBrushIndex(mPixelLevel);
        if (orig_index == -1)
        {
            eraserTipParticle.gameObject.SetActive(false);
            return;
        }
        int x;
        int y;
        Singleton<ZPixelLevelManager>.Instance.PaintDataIndexToCoordinate(this.mPixelLevel, orig_index, out x, out y);
        this.eraserIndex = new PixelIndex(x, y);
        // CenterOfTile gives a world position; converting it into content space keeps the tip on
        // its cell as the content scales and scrolls.
        Vector2 vector = Singleton<ZGameScene>.Instance.CenterOfTile(this.eraserIndex);
        this.eraserTipParticle.localPosition = this.scroll.content.InverseTransformPoint(vector);
    }

    private void SetParticleScale()
    {
        // Changes of 0.01 or less either way keep the particle as it is.
        if (Mathf.Abs(scroll.content.localScale.x - LastLocalScale) <= 0.01f)
        {
            return;
        }
        LastLocalScale = scroll.content.localScale.x;
        // Halving the inverse zoom keeps the burst's on-screen size steady: at zoom 4 the particle
        // scale is 1 / 4 / 2 = 0.125.
        float scale = 1 / scroll.content.localScale.x;
        scale /= 2;
        particle.transform.localScale = new Vector3(scale, scale, 1);
    }

    private void Awake()
    {
        isIgnoreMask = true;
        // On an iPhone X layout the operation panel is raised to anchored y 42.
        if (IsIphoneX())
        {
            var posOp = opPanel.GetComponent<RectTransform>();
            posOp.anchoredPosition = new Vector2(0, 42f);
        }
        var evtComp = GetEventComp();
        evtComp.Listen<PixelLevelEvents.LevelEraserTip>(evt =>
                {
                });
        // Level-finished and not-started events restyle the OK button through SetOK.
        evtComp.Listen<PixelLevelEvents.LevelFinished>(evt =>
                {
                    this.SetOK(evt.finished, true);
                });
        evtComp.Listen<PixelLevelEvents.LevelNOStart>(evt =>
                {
                    this.SetOK(evt.Enable, false);
                });
        // Stores the brush, redraws fully and rebroadcasts the choice as PaintOperationChanged;
        // brush 0 is the eraser, so the erase button grows for it.
        evtComp.Listen<GameEvents.BrushSelected>(evt =>
                {
                    mPixelLevel.CurrentBrush = evt.PalleteColorIdx;
                    Singleton<ZGameScene>.Instance.Redraw(AlphaFromScale(), true);
                    GetEventComp().Send(GameEvents.PaintOperationChanged.Paletee(evt.PalleteColorIdx));
                    if (mPixelLevel.CurrentBrush == 0)
                    {
                        eraseBtn.localScale = Vector3.one;
                    }
                    else
                    {
                        eraseBtn.localScale = Vector3.one * 0.82f;
                    }
                });
        // Keeps mPaintController on the latest choice: a booster name for booster operations, the
        // brush for anything else, which UseBooster checks on each tap.
        evtComp.Listen<GameEvents.PaintOperationChanged>(evt =>
                {
                    if (evt.operation == ZPaintOperation.BOOSTER)
                    {
                        mPaintController.CurrentBooster = evt.booster;
                    }
                    else
                    {
                        mPaintController.CurrentBrush = evt.brush;
                    }
                });
        evtComp.Listen<GameEvents.BannerState>(evt =>
                {
                    HandleBanner(evt.show);
                });
        // Pointer up from the scroll view ends the long press even during auto-zoom, so the
        // magnifier cannot stay open; other events are ignored while auto-zoom runs.
        evtComp.Listen<GameEvents.UnityEvent>
                (
                 evt =>
                 {
                     if (evt.trigger != scroll.gameObject)
                         return;
                     if (evt.eventType == GameEvents.UnityEvent.EventType.PointerUp)
                     {
                         this.EndRecordPointerDown();
                     }
                     if (mAdjustingScale)
                     {
                         return;
                     }
                     switch (evt.eventType)
                     {
                         case GameEvents.UnityEvent.EventType.PointerDown:
                             this.BeginRecordPointerDown();
                             break;
                         case GameEvents.UnityEvent.EventType.BeginDrag:
                         case GameEvents.UnityEvent.EventType.Drag:
                             // In magnifier mode a drag paints under the finger; otherwise a drag
                             // delta over 6 pixels cancels the long press so scrolling does not
                             // open the magnifier.
                             PointerEventData data = evt.data as PointerEventData;
                             if (mIsMagnifyingGlassMode)
                             {
                                 this.OnMagnifyingGlassMove(data.position);
                             }
                             else if (data.delta.magnitude > 6)
                             {
                                 this.EndRecordPointerDown();
                             }
                             break;
                         case GameEvents.UnityEvent.EventType.PointerClick:
                             PointerEventData cdata = evt.data as PointerEventData;
                             if (cdata.dragging)
                             {
                                 return;
                             }
                             // A tap while zoomed out only starts auto-zoom around it; otherwise
                             // the booster is tried first and ClickOn runs only if UseBooster
                             // returns false.
                             if (!CheckAutoScale(cdata.position))
                             {
                                 var color_index = Singleton<ZGameScene>.Instance.GetPixelIndexByScreenPos(cdata.position);
                                 bool showParticle = UseBooster(color_index) || Singleton<ZGameScene>.Instance.ClickOn(color_index, cdata.position, AlphaFromScale());
                                 if (showParticle)
                                 {
                                     var vector = Singleton<ZGameScene>.Instance.CenterOfTile(color_index);
                                     particle.GetComponent<RectTransform>().anchoredPosition = scroll.content.InverseTransformPoint(vector);
                                     var color = mPixelLevel.ColorOfCurrentBrush();
                                     var mainModule = particle.main;
                                     mainModule.startColor = new ParticleSystem.MinMaxGradient(color);
                                     // Switching the particle object off and on restarts its
                                     // playback at the new position.
                                     particle.gameObject.SetActive(false);
                                     particle.gameObject.SetActive(true);
                                 }
                                 clickCount++;
                                 // Once the tap count passes Guide2TapNums the second guide is
                                 // requested; its PlayerPrefs flag lets it open only once.
                                 if (clickCount > ZTableUtil.GameConfig().Guide2TapNums)
                                 {
                                     this.CheckNewUserGuide(1);
                                 }
                                 // On the first counted tap of this session the stored counter is
                                 // raised; start_color events are logged only for counts up to 35,
                                 // but the counter keeps growing.
                                 if (clickCount == 1)
                                 {
                                     Singleton<ZTrackingManager>.Instance.LogFreshUserEvent("first_paint");
                                     var count = PlayerPrefs.GetInt(PAINT_TIMES_KEY, 0);
                                     ++count;
                                     if (count <= 35)
                                     {
                                         Singleton<ZTrackingManager>.Instance.LogFreshLevelEvent("start_color_" + count);
                                     }
                                     PlayerPrefs.SetInt(PAINT_TIMES_KEY, count);
                                 }
                             }
                             break;

                     }
                     return;
                 }
                );
        particle.gameObject.SetActive(false);
    }

    /// <summary>
    /// With a booster selected that may still be used, paints the cells ZPixelPickUtil picks from
    /// the index with their own colours instead of the brush, and uses one booster up if any was
    /// painted.
    /// </summary>
    private bool UseBooster(PixelIndex index)
    {
        string booster = mPaintController.CurrentBooster;
        // Rejected when the operation is not a booster, the index lies outside the level, or no
        // booster is left and no subscription is active; false lets the tap fall through to an
        // ordinary click.
        if (mPaintController.operation != ZPaintOperation.BOOSTER || !index.Valid(mPixelLevel)
            || (Singleton<ZGameRuntime>.Instance.userData.paintData.GetBoosterCount(booster) <= 0
                && !Singleton<ZGameRuntime>.Instance.userSubscriptionData.HasActiveSubscription()))
        {
            return false;
        }
        List<PixelIndex> cells = new List<PixelIndex>();
        if (booster == "bucket")
        {
            // The bucket pick returns rings of cells; they are flattened in order.
            foreach (PixelIndex[] ring in ZPixelPickUtil.GetBucketPixels(mPixelLevel, index))
            {
                cells.AddRange(ring);
            }
        }
        else
        {
            // Any other booster name uses the bomb pick with arguments 2 and 1.
            cells = ZPixelPickUtil.GetBombPixels(mPixelLevel, index, 2, 1);
        }
        // CurrentBrush is switched to each cell's own brush so UserPaint applies that cell's
        // colour, then restored after the loop.
        short brush = mPixelLevel.CurrentBrush;
        bool painted = false;
        foreach (PixelIndex cell in cells)
        {
            mPixelLevel.CurrentBrush = mPixelLevel.GetBrush(cell);
            // Cells with brush 0, or already painted with their own brush, are skipped.
            if (mPixelLevel.CurrentBrush != 0 && Singleton<ZPixelLevelManager>.Instance.GetUserPaintColor(mPixelLevel, cell.x, cell.y) != mPixelLevel.CurrentBrush)
            {
                painted |= Singleton<ZPixelLevelManager>.Instance.UserPaint(mPixelLevel, cell.x, cell.y);
            }
        }
        mPixelLevel.CurrentBrush = brush;
        Singleton<ZGameScene>.Instance.Redraw(AlphaFromScale(), true);
        if (painted)
        {
            GetEventComp().Send(GameEvents.PaintUseBooster.Create(booster));
        }
        // Returns true even when nothing changed, so the tap still shows the particle and is not
        // handled as a click.
        return true;
    }

    /// <summary>
    /// When zoomed out to at most NearMinScale, starts an animated zoom to AutoScale centred on pos
    /// and returns true so the caller skips painting.
    /// </summary>
    private bool CheckAutoScale(Vector2 pos)
    {
        if (scroll.content.localScale.x <= NearMinScale)
        {
            mTargetScale = AutoScale;
            mAdjustCenter = pos;
            mAdjustingScale = true;
            mAdjustTime = 0.25f;
            return true;
        }
        return false;
    }
    /// <summary>
    /// Starts the long-press timer that UpdateMagnifyingGlass advances each frame.
    /// </summary>
    private void BeginRecordPointerDown()
    {
        mPointerDownTimeCounter = 0;
        mIsRecordingPointerDown = true;
        mIsMagnifyingGlassMode = false;
    }

    /// <summary>
    /// Hides both the UI magnifier and the scene's glass and clears all long-press state; with
    /// nothing recorded it just hides them again.
    /// </summary>
    private void EndRecordPointerDown()
    {
        theMagnifyingGlass.SetActive(false);
        adjustMagnifyingGlassPos = false;
        Singleton<ZGameScene>.Instance.glass.Visible(false);
        mIsRecordingPointerDown = false;
        mIsMagnifyingGlassMode = false;
        mPointerDownTimeCounter = 0.0f;
    }

    //放大镜
    private void UpdateMagnifyingGlass()
    {
        if (!mIsRecordingPointerDown)
        {
            return;
        }
        // A second finger means a pinch, so the long press is abandoned.
        if (Input.touchCount > 1)
        {
            this.EndRecordPointerDown();
        }
        if (mIsMagnifyingGlassMode)
        {
            return;
        }
        mPointerDownTimeCounter += Time.deltaTime;
        // After more than 0.3 s held, magnifier mode begins: the view is reactivated after a 0.01
        // s delay at zero scale and grown by an appear animation chosen by whether its top border
        // reaches the screen top.
        if (mPointerDownTimeCounter > SECONDS_BEFORE_MAGNIFYING_GLASS_SHOWUP)
        {
            mIsMagnifyingGlassMode = true;
            mPointerDownTimeCounter = 0;
            theMagnifyingGlass.SetActive(true);
            magnifyingGlassView.gameObject.SetActive(false);
            GameUtils.Delay(this, 0.01f, () =>
            {
                magnifyingGlassView.gameObject.SetActive(true);
                magnifyingGlassView.localScale = new Vector3(0, 0, 1);

                if (magnifyingGlassTopBorder.transform.position.y >= Screen.height)
                {
                    GameUtils.PlayObjectAnimation(this, magnifyingGlassView.gameObject, "Magnifier_appear2", () =>
                    { adjustMagnifyingGlassPos = true; });
                }
                else
                {
                    GameUtils.PlayObjectAnimation(this, magnifyingGlassView.gameObject, "Magnifier_appear", () =>
                    { adjustMagnifyingGlassPos = true; });
                }
            });
            Singleton<ZGameScene>.Instance.glass.Visible(true);
            // Input.mousePosition gives the pointer here; the first magnified paint and an
            // auto-zoom check happen at once.
            this.OnMagnifyingGlassMove(Input.mousePosition);
            CheckAutoScale(Input.mousePosition);
        }
    }

    /// <summary>
    /// Only the recording flag is cleared on pause, so the timer does not resume after returning.
    /// </summary>
    private void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            this.mIsRecordingPointerDown = false;
        }
    }

    /// <summary>
    /// Moves the magnifier to pos and paints the cell under it via PaintOn; after the appear
    /// animation the view sits 150 units left when its top border reaches the screen top, otherwise
    /// 150 units up.
    /// </summary>
    private void OnMagnifyingGlassMove(Vector2 pos)
    {
        if (adjustMagnifyingGlassPos)
        {
            if (magnifyingGlassTopBorder.transform.position.y >= Screen.height)
            {
                magnifyingGlassView.localPosition = new Vector3(-150f, 0f, 0f);
            }
            else
            {
                magnifyingGlassView.localPosition = new Vector3(0, 150f, 0f);
            }
        }

        theMagnifyingGlass.transform.position = pos;
        PixelIndex color_index = Singleton<ZGameScene>.Instance.GetPixelIndexByScreenPos(pos);
        Singleton<ZGameScene>.Instance.PaintOn(color_index, pos, AlphaFromScale());
    }

    /// <summary>
    /// Zooms while keeping the content point under center at the same place: it notes center in
    /// parent and content space, rescales, maps the old content point back to parent space and
    /// shifts anchoredPosition by the drift.
    /// </summary>
    private void ApplyScale(float scale, Vector2 center)
    {
        Vector2 content_point = mScrollContentParent.InverseTransformPoint(center);
        var last_local_point = scroll.content.InverseTransformPoint(center);
        scroll.content.localScale = new Vector3(scale, scale, 1.0f);
        var center_point = scroll.content.TransformPoint(last_local_point);
        Vector2 center_local_point = mScrollContentParent.InverseTransformPoint(center_point);
        var add_pos = center_local_point - content_point;
        var nextPos = scroll.content.anchoredPosition - add_pos;
        scroll.content.anchoredPosition = nextPos;
    }

    private void UpdateGesture()
    {
        if (mAdjustingScale || mIsMagnifyingGlassMode)
        {
            return;
        }
        float current = scroll.content.localScale.x;
        // 设置定点放大
        if (Input.touchCount == 2)
        {
            var pan1 = Input.GetTouch(0);
            var pan2 = Input.GetTouch(1);

            // Previous touch positions come from subtracting deltaPosition; both pairs use the
            // current content transform, so their distance ratio is the change in finger spread.
            Vector2 last1 = scroll.content.InverseTransformPoint(pan1.position - pan1.deltaPosition);
            Vector2 last2 = scroll.content.InverseTransformPoint(pan2.position - pan2.deltaPosition);
            Vector2 cur1 = scroll.content.InverseTransformPoint(pan1.position);
            Vector2 cur2 = scroll.content.InverseTransformPoint(pan2.position);
            float lastDist = (last1 - last2).magnitude;
            float currentDist = (cur1 - cur2).magnitude;
            // Clamping the previous distance avoids dividing by zero when both touches were on the
            // same point.
            if (lastDist < 0.000001f)
            {
                lastDist = 0.000001f;
            }
            float ratio = currentDist / lastDist;
            var center = (pan1.position + pan2.position) / 2;
            // The pinch result is clamped to [1 + AdjustScale.x, MaxScale + AdjustScale.y]; for a
            // 100-wide level that is 0.75 to 17.5, and on release it snaps back into [1, 12.5].
            var target_value = Mathf.Min(Mathf.Max(current * ratio, 1 + AdjustScale.x), MaxScale + AdjustScale.y);
            ApplyScale(target_value, center);
            mAdjustCenter = center;
            Singleton<ZGameScene>.Instance.Redraw(AlphaFromScale(), false);
        }
        else
        {
            // Without two touches, an overshoot outside [MinScale, MaxScale] starts a quick 0.1
            // animated return around the last pinch centre.
            if (current < MinScale)
            {
                this.mTargetScale = MinScale;
                this.mAdjustTime = 0.1f;
                mAdjustingScale = true;
            }
            if (current > MaxScale)
            {
                this.mTargetScale = MaxScale;
                this.mAdjustTime = 0.1f;
                mAdjustingScale = true;
            }
        }
    }

    private bool okState = false;

    private void UpdateScrollContent()
    {
        float scale;
        var rt_pos = scroll.content.localScale;
        scale = rt_pos.x;
        // okState makes SetOkBtnState run once each time the zoomed-out state is entered.
        backBtn.SetActive(scale <= NearMinScale);
        okBtn.SetActive(scale <= NearMinScale);
        if (scale <= NearMinScale)
        {
            if (!okState)
            {
                this.SetOkBtnState();
                okState = true;
            }
        }
        else
        {
            okState = false;
        }
        if (mAdjustingScale)
        {
            if (Mathf.Abs(mTargetScale - scale) > 0.05f)
            {
                // Each frame covers deltaTime / mAdjustTime of the remaining gap; at 60 fps with
                // mAdjustTime 0.25 that is about 0.067 of it.
                var alpha = Time.deltaTime * (1 / mAdjustTime);
                this.ApplyScale(Mathf.Lerp(scroll.content.localScale.x, mTargetScale, alpha), mAdjustCenter);
            }
            else
            {
                // Within 0.05 of the target the scale snaps to it and the animation ends.
                this.ApplyScale(mTargetScale, mAdjustCenter);
                mAdjustingScale = false;
                // Ending below NearMinScale also resets the scroll to normalized position 0 on
                // both axes.
                if (mTargetScale < NearMinScale)
                {
                    scroll.verticalNormalizedPosition = 0;
                    scroll.horizontalNormalizedPosition = 0;
                }
            }
            Singleton<ZGameScene>.Instance.Redraw(AlphaFromScale(), false);
        }
    }

    private void Update()
    {
        // Scrolling is decided from last frame's flags before the magnifier timer, animated zoom,
        // pinch and particle scale run in that order.
        scroll.enabled = Input.touchCount <= 1 && !mAdjustingScale && !mIsMagnifyingGlassMode;
        UpdateMagnifyingGlass();
        this.UpdateScrollContent();
        UpdateGesture();
        SetParticleScale();
    }

    /// <summary>
    /// Loads or creates the level for imageId and prepares the view; returns false when the level
    /// cannot be created or no operation panel is bound.
    /// </summary>
    public bool InitWithId(int imageId)
    {
        mImageId = imageId;
        mPixelLevel = Singleton<ZPixelLevelManager>.Instance.GetOrCreatePixelLevelById(imageId);
        if (mPixelLevel == null)
        {
            Debug.LogError("Failed to init PaintViewDialog, create pixel level for image " + imageId + " failed");
            return false;
        }

        if (opPanel == null)
        {
            Debug.LogError("Failed to init PaintViewDialog, no operation panel gameObject binded");
            return false;
        }

        eraseBtn.localScale = Vector3.one * 0.82f;

        mPixelLevel.ResetDynamicData();
        Canvas canvas = Singleton<ZGameRuntime>.Instance.canvas;

        // For a 100-cell-wide level: AutoScale 8, MaxScale 12.5, pinch range 0.75 to 17.5.
        AutoScale = mPixelLevel.Width * 0.08f;
        MaxScale = mPixelLevel.Width * 0.125f;
        AdjustScale.x = -0.25f;
        AdjustScale.y = mPixelLevel.Width * 0.05f;

        Vector2 canvasSize = canvas.GetComponent<RectTransform>().sizeDelta;
        RectTransform scrollRectTransfrom = scroll.GetComponent<RectTransform>();
        var vsize = scrollRectTransfrom.anchorMax - scrollRectTransfrom.anchorMin;
        // The content becomes a square whose side is the smaller canvas dimension.
        var asize = Mathf.Min(canvasSize.x, canvasSize.y);
        scroll.content.sizeDelta = new Vector2(asize, asize);
        mTargetScale = asize;
        mAdjustCenter = scroll.transform.position;
        mScrollContentParent = scroll.content.parent.GetComponent<RectTransform>();
        scroll.content.GetComponent<Image>().enabled = false;

        mScrollSize = new Vector2(vsize.x * canvasSize.x, vsize.y * canvasSize.y);

        // The scene is activated and initialised before CopyShape and the glass viewport setup use
        // it.
        Singleton<ZGameScene>.Instance.gameObject.SetActive(true);
        Singleton<ZGameScene>.Instance.Init(mPixelLevel);

        Singleton<ZGameScene>.Instance.CopyShape(scroll.content);
        Singleton<ZGameScene>.Instance.glass.UpdateViewport(magnifyingGlassContent);

        opPanel.Init(mPixelLevel);

        theMagnifyingGlass.SetActive(false);
        Singleton<ZGameScene>.Instance.glass.Visible(false);

        // handle ad banner layout

        var opPanelTran = opPanel.GetComponent<RectTransform>();
        // Originals are recorded so HandleBanner can set either layout from them instead of adding
        // offsets repeatedly.
        mPostionWithoutBanner = opPanelTran.anchoredPosition;
        mScrollSizeWithoutBanner = scroll.viewport.sizeDelta;
        mAdOffset = new Vector2(0, ZPlatformUtils.Instance.ConvertAdSize(42));
        mAdOffset = opPanelTran.InverseTransformPoint(mAdOffset);
        mAdOffset.x = 0;

        if (Singleton<ZBannerAdManager>.Instance.IsBannerShowing())
        {
            HandleBanner(true);
        }
        GetEventComp().Send(GameEvents.ZAdShowInterEvent.Create(ZAdLogic.INTER_SLOT_LEVEL_START));
        CheckNewUserGuide(0);
        StatusBarManager.Show(false);
        this.mPaintStartTime = Time.realtimeSinceStartup;
        if (mPixelLevel.LevelFinished())
        {
        }
        this.SetOkBtnState();
        Singleton<ZTrackingManager>.Instance.LogFreshUserEvent("enter_paint");
        return true;
    }

    /// <summary>
    /// A finished level plays the OK animation and a not-started level greys the button; a level in
    /// progress is left unchanged.
    /// </summary>
    private void SetOkBtnState()
    {
        if (mPixelLevel.LevelFinished())
        {
            this.SetOK(true, true);
        }
        else if (mPixelLevel.LevelNoStart())
        {
            this.SetOK(true, false);
        }
    }

    /// <summary>
    /// After half a second, places the eraser tip with NonePixelIndex, so a tip already visible
    /// moves only if eraserIndex equals that index.
    /// </summary>
    private IEnumerator DelaySetEraserTip()
    {
        yield return new WaitForSeconds(0.5f);
        this.SetEraserTip(true, PixelIndex.NonePixelIndex());
    }

    /// <summary>
    /// Uses the values stored in InitWithId: showing raises the panel by mAdOffset and shrinks the
    /// viewport by it; hiding restores both, so repeated calls do not accumulate.
    /// </summary>
    private void HandleBanner(bool show)
    {
        var rt_ops = opPanel.GetComponent<RectTransform>();
        if (show)
        {
            rt_ops.anchoredPosition = mPostionWithoutBanner + mAdOffset;
            scroll.viewport.sizeDelta = mScrollSizeWithoutBanner - mAdOffset;
        }
        else
        {
            rt_ops.anchoredPosition = mPostionWithoutBanner;
            scroll.viewport.sizeDelta = mScrollSizeWithoutBanner;
        }
    }

    /// <summary>
    /// Timing 0 offers the first guide on entry, any other value the second; each opens only while
    /// its own PlayerPrefs flag is still 0.
    /// </summary>
    private void CheckNewUserGuide(int timing)
    {
        if (timing == 0)
        {
            var type = PlayerPrefs.GetInt("new_user_a", 0);
            if (type == 0)
            {
                var dialog = Singleton<ZUIManager>.Instance.PushDialog("Main_New_User_Guide") as ZNewUserGuideDialog;
                dialog.Init("TID_CODE_GUIDE_1", 1);
                PlayerPrefs.SetInt("new_user_a", 1);
                Singleton<ZTrackingManager>.Instance.LogFreshUserEvent("open_guide_1");
            }
        }
        else
        {
            var type = PlayerPrefs.GetInt("new_user_b", 0);
            if (type == 0)
            {
                var dialog = Singleton<ZUIManager>.Instance.PushDialog("Main_New_User_Guide") as ZNewUserGuideDialog;
                dialog.Init("TID_CODE_GUIDE_2", 2);
                PlayerPrefs.SetInt("new_user_b", 1);
            }
        }
    }

    protected override bool HasBannerAd()
    {
        return true;
    }

    /// <summary>
    /// Maps zoom to a value that falls as the view zooms in: 1 at scale 1 or less, 0 at AutoScale
    /// or more; with AutoScale 8, scale 4.5 gives (8 - 4.5) / 7 = 0.5.
    /// </summary>
    private float AlphaFromScale()
    {
        float s = this.scroll.content.localScale.x;
        return Mathf.Max(AutoScale - Math.Max(s, 1), 0) / (AutoScale - 1);
    }
    /// <summary>
    /// Runs after this frame's zoom and scroll changes, so the scene copies the content's final
    /// rect.
    /// </summary>
    private void LateUpdate()
    {
        Singleton<ZGameScene>.Instance.CopyShape(this.scroll.content);
    }

    /// <summary>
    /// Goes through the same BrushSelected event as palette picks, so the Awake handler updates the
    /// level and the button size.
    /// </summary>
    public void OnEraseButtonClicked()
    {
        GetEventComp().Send(GameEvents.BrushSelected.Create(0));
    }

    /// <summary>
    /// Shared close path: logs end_color for counts up to 35 and a play record with whole seconds
    /// spent, tap count and finished state.
    /// </summary>
    private void _closeThisView()
    {
        StatusBarManager.Show(true);
        Singleton<ZGameScene>.Instance.gameObject.SetActive(false);
        this.eraserTipParticle.gameObject.SetActive(false);
        {
            var count = PlayerPrefs.GetInt(PAINT_TIMES_KEY, 0);
            if (count <= 35)
            {
                Singleton<ZTrackingManager>.Instance.LogFreshLevelEvent("end_color_" + count);
            }
        }
        {
            ZTableImage.Entry entry = ZTableManager.Instance.GetImageByID(mImageId);
            if (entry != null)
                Singleton<ZTrackingManager>.Instance.LogPlayLevel(entry, (int)(Time.realtimeSinceStartup - mPaintStartTime), clickCount, mPixelLevel.LevelFinished());
        }
        Singleton<ZGameRuntime>.Instance.userData.TryPaint();
        CloseDialog();
    }

    public void OnBack()
    {
        // The preview is refreshed and list refresh and interstitial events are sent before
        // closing.
        mPixelLevel.RefreshPreviewTexture();
        this.GetEventComp().Send(PixelLevelEvents.RefreshLevelItem.Create());
        this.GetEventComp().Send(GameEvents.RefreshImagePageItems.Create());
        GetEventComp().Send(GameEvents.ZAdShowInterEvent.Create(ZAdLogic.INTER_SLOT_BACK_TO_MENU));
        _closeThisView();
    }

    public void OnOK()
    {
        // Does nothing while no cell has been painted.
        if (mPixelLevel.LevelNoStart())
        {
            return;
        }
        this.PopPaintFinish();
    }

    /// <summary>
    /// Hides this dialog and plays the scene's history under the finish dialog; the first callback
    /// resumes painting with a full redraw, the second returns to the menu through OnBack.
    /// </summary>
    private void PopPaintFinish()
    {
        this.gameObject.SetActive(false);
        Singleton<ZGameScene>.Instance.PlayHistory();
        var dialog = Singleton<ZUIManager>.Instance.PushDialog("Main_PaintFinish_Dialog") as ZMainPaintFinishDialog;
        dialog.Init(mPixelLevel.LevelFinished(), () =>
        {
            this.gameObject.SetActive(true);
            Singleton<ZGameScene>.Instance.StopPlayHistory();
            Singleton<ZGameScene>.Instance.Redraw(AlphaFromScale(), true);
            Singleton<ZGameScene>.Instance.ChangeisIncrement = false;
        }, () =>
        {
            this.gameObject.SetActive(true);
            this.OnBack();
        });
    }

    /// <summary>
    /// Disabled stops the animation and colours the button green; enabled with isOk plays "OK" from
    /// its start; enabled without it greys the button.
    /// </summary>
    private void SetOK(bool enabled, bool isOk)
    {
        if (enabled)
        {
            this.okBtn.GetComponent<Animation>().enabled = true;
            if (isOk)
            {
                this.okBtn.GetComponent<Animation>().Rewind();
                this.okBtn.GetComponent<Animation>().Play("OK");
            }
            else
            {
                this.okBtn.GetComponent<Image>().color = new Color(0.61f, 0.61f, 0.61f);
            }
        }
        else
        {
            this.okBtn.GetComponent<Animation>().enabled = false;
            this.okBtn.GetComponent<Image>().color = new Color(0.02745098f, 0.85882354f, 0f);
        }
    }
    private static ZEventListenerForEvent<PixelLevelEvents.LevelEraserTip>.EventDelegate ace;
}
