/*
 * Runs the home-screen feature carousel. On subscription-status or event-in-duration events it
 * rebuilds the page list (festival page if an image event is current, video page if a video
 * feature level exists, import page always), reusing existing page objects by type and destroying
 * leftovers. Pages slide horizontally by tweening `content`: the next page is placed one window
 * width further along and `content` moves to bring it into view. Update advances automatically
 * every `_switchTime` seconds, a drag past 20 pixels moves one page either way, and `_dots`
 * mirrors the page count with the current page marked.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;
using System.Collections.Generic;

public class ZHomeFeatures : ZComponentBase, IBeginDragHandler, IEndDragHandler, IDragHandler
{
	
	private List<ZFeatureViewItem> _featurePages;

	/// <summary>
	/// Seconds between automatic page advances; Start replaces the default of 5 with the config
	/// value.
	/// </summary>
	private float _switchTime = 5;
	private Vector2 _windowSize = Vector2.zero;

	private List<GameObject> _dots;

	public float SmoothTime = 1.5f;

	public GameObject dian;

	/// <summary>
	/// Indexed by (int)FeatureType in CreateItemFromCache, so the array order must match the enum
	/// values.
	/// </summary>
	public ZFeatureViewItem[] itemProtos;
	public RectTransform content;
	private Vector2 DragPosition = Vector2.zero;

	private float increment;
    private bool mIsDraging;
	private bool mIsMoving;
    private int currentIndex;
    /// <summary>
    /// Absolute slot along `content`, not wrapped to the page count: it keeps growing or shrinking
    /// as pages cycle, and each next page is placed at that slot.
    /// </summary>
    private int positionIndex;
    private int pageCount;
	private int enablePageCount;
    

	void Start ()
	{
	    _switchTime = ZTableManager.Instance.GetGameConfigByID(1).WindowCycle;

		_windowSize = GetComponent<RectTransform>().rect.size;
		_featurePages = new List<ZFeatureViewItem>();

		// Prototypes are hidden, so instantiated pages start inactive until InitUI or
		// PrepareForMove shows them.
		foreach (var proto in itemProtos)
		    proto.gameObject.SetActive(false);
        
		_dots = new List<GameObject>();
		_dots.Add(dian);

        GetEventComp().Listen<GameEvents.IAP_SubscriptionStatus>(evt =>
        {
            UpdateFeature();
        });
       
        GetEventComp().Listen<GameEvents.Events_InDuration>(evt =>
        {
            UpdateFeature();
        });
    }

	
	/// <summary>
	/// Creates the item from cache.
	/// </summary>
	/// <returns>The item from cache.</returns>
	/// <param name="caches">Caches.</param>
	/// <param name="type">Type.</param>
	ZFeatureViewItem CreateItemFromCache(ZFeatureViewItem[] caches, ZFeatureViewItem.FeatureType type)
	{
		for (int i = 0; i < caches.Length; i++)
		{
			var item = caches[i];
			// A reused item's slot is set to null so the later CleanCache call does not destroy
			// it.
			if (item != null && item.type == type)
			{ 
				caches[i] = null;
				return item;
			}
		}

		// No reusable item of this type, so a new one is cloned under `content` and given this
		// window as its owner.
		GameObject proto = itemProtos[(int)type].gameObject;
		var go = Instantiate(proto, proto.transform.position, Quaternion.identity, content.transform) as GameObject;
		var comp = go.GetComponent<ZFeatureViewItem>();
		comp.SetFeatureWindow(this);
		return comp;
	}

	/// <summary>
	/// Cleans the cache.
	/// </summary>
	/// <param name="caches">Caches.</param>
	void CleanCache(ZFeatureViewItem[] caches)
	{
		for (int i = 0; i < caches.Length; i++)
		{
			var item = caches[i];
			if (item != null)
			{ 
				Destroy(item.gameObject);
			}
		}
	}

	/// <summary>
	/// Updates the feature.
	/// </summary>
	void UpdateFeature()
	{
		// The old pages are copied out first so items of a type still wanted can be reused and the
		// rest destroyed afterwards.
		var oldList = _featurePages.ToArray();
		_featurePages.Clear();

		var imageEvent = ZGameRuntime.Instance.GetLogic<ZEventLogic>().GetEventsCollection().GetCurrentImageEvent();
		if (imageEvent != null)
		{
			var item = CreateItemFromCache(oldList, ZFeatureViewItem.FeatureType.FESTIVAL) as ZFeatureFestival;
			item.Init(imageEvent.id);
			_featurePages.Add(item);
		}

		bool visible = ZImageListManager.Instance.HasVideoFeatureLevel();

		if (visible)
		{
			var item = CreateItemFromCache(oldList, ZFeatureViewItem.FeatureType.VIDEO_IMAGE) as ZFeatureVideoImage;
			_featurePages.Add(item);
		}

		{
			var item = CreateItemFromCache(oldList, ZFeatureViewItem.FeatureType.PIC_IMPORT) as ZFeatureImport;
			_featurePages.Add(item);
		}

		CleanCache(oldList);

		// The import page is added unconditionally, so pageCount is at least 1 here.
		pageCount = _featurePages.Count;
		// create/cleanup the pages
		InitUI(_featurePages);

		// update the selected dot
		SetDianVisible(0);
	}

	/// <summary>
	/// Inits the UI.
	/// </summary>
	/// <param name="pages">Pages.</param>
	void InitUI(List<ZFeatureViewItem> pages)
	{
		// dots
		while (_dots.Count < pageCount)
		{
			// Dots are grown by cloning the first dot under the same parent.
			GameObject newObj = Instantiate(_dots[0], Vector3.zero, Quaternion.identity, _dots[0].transform.parent) as GameObject;
			_dots.Add(newObj);
		}
		
		while (_dots.Count > pageCount)
		{
			// Extra dots are removed from the front, so the original `dian` object itself can be
			// destroyed.
			Destroy(_dots[0]);
			_dots.RemoveAt(0);
		}
		

		currentIndex = 0;
		positionIndex = 0;

		// Killing without completing means a running slide's OnComplete never fires, which is why
		// mIsMoving is reset at the end.
		DOTween.Kill(content, false);
		content.anchoredPosition = Vector2.zero;
		for(var i=0; i<pages.Count; ++i)
		{
			pages[i].gameObject.SetActive(currentIndex == i);
            pages[i].GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
		}
        
		mIsMoving = false;
	}

	void PrepareForMove(bool moveLeft, int nextIndex)
	{
        RectTransform nextRT = _featurePages[nextIndex].GetComponent<RectTransform>();
        
        if(moveLeft)
		{
			positionIndex++;
		}
		else
		{
			positionIndex--;
		}

		// Example: window width 600 and positionIndex 2 place the page at x = 1200, and the slide
		// then moves `content` to x = -1200.
		nextRT.anchoredPosition = new Vector2(positionIndex * _windowSize.x, 0);
        nextRT.gameObject.SetActive(true);		
	}

	// Update is called once per frame
	void Update () {
		// Auto-advance pauses during a drag and when there is nothing to cycle to.
		if (mIsDraging || pageCount <= 1)
			return;

		increment += Time.deltaTime;
		if (increment > _switchTime)
		{
			// Subtracting keeps the overshoot, so the timer does not drift.
			increment -= _switchTime;
			MoveLeft();
		}
	}

	void MoveLeft()
	{
		// Ignores requests while a slide tween is running; the tween's OnComplete clears the flag.
		if (mIsMoving)
		    return;
		
		var nextindex = currentIndex + 1;
		// Wraps forward: with 3 pages, index 2 goes to 0.
		if (nextindex >= _featurePages.Count)
		    nextindex = 0;

		mIsMoving = true;
		currentIndex = nextindex;
		PrepareForMove(true, nextindex);
		SetDianVisible(currentIndex);

		var t = content.DOLocalMoveX(positionIndex * _windowSize.x * -1, SmoothTime, true);
		t.Play().OnComplete(() => {
			mIsMoving = false;
		});

	}

	void MoveRight()
	{
		if (mIsMoving)
		    return;

		var nextindex = currentIndex - 1;
		// Wraps backward: index 0 goes to the last page.
		if (nextindex < 0)
		    nextindex = _featurePages.Count - 1;

		mIsMoving = true;
		currentIndex = nextindex;
		PrepareForMove(false, currentIndex);
		SetDianVisible(currentIndex);

		var t = content.DOLocalMoveX(positionIndex * _windowSize.x * -1, SmoothTime, true);
		t.Play().OnComplete(() => {
			mIsMoving = false;
		});
	}

	void SetDianVisible(int idx)
	{
		for(int i=0; i<_featurePages.Count; ++i)
		{
			// With a single page both markers are hidden. This loop relies on InitUI having made
			// `_dots` at least as long as the page list.
			_dots[i].transform.Find ("yes").gameObject.SetActive(pageCount > 1 && idx == i);
			_dots[i].transform.Find ("no").gameObject.SetActive(pageCount > 1);
		}

		// Any page change restarts the auto-advance timer.
		increment = 0;
	}

    public virtual void OnBeginDrag(PointerEventData eventData)
    {
        if (eventData.button != PointerEventData.InputButton.Left)
            return;
        
        DragPosition = eventData.position;
        mIsDraging = true;
    }

    public virtual void OnEndDrag(PointerEventData eventData)
    {
        if (eventData.button != PointerEventData.InputButton.Left)
            return;
        if (mIsDraging) {
			CheckMove(eventData);
            mIsDraging = false;
        }
    }

    public virtual void OnDrag(PointerEventData eventData)
    {
        if (eventData.button != PointerEventData.InputButton.Left)
            return;
        
        if (mIsDraging && CheckMove(eventData))
        {
            // Clearing the flag as soon as a swipe triggers moves one page per drag and lets
            // OnEndDrag skip a second check.
            mIsDraging = false;
        }
    }

    private bool CheckMove(PointerEventData eventData)
    {
        if (pageCount > 1)
        {
			var deltaX = eventData.position.x - DragPosition.x;
            // Pointer moved left more than 20 pixels (e.g. 500 to 470 gives -30), so the next page
            // slides in from the right.
            if (deltaX < -20)
            {
                MoveLeft();
                increment = 0;
                return true;
            }
            if (deltaX > 20)
            {
                MoveRight();
                increment = 0;
                return true;
            }
        }
        return false;
    }

    public void ResetAutoScroll()
    {
        // Lets pages restart the auto-advance timer; the video page calls this after each refresh.
        increment = 0;
    }
}
