/*
 * Drives a purchase-terms info panel that opens and closes from vertical drags. Awake fills the
 * text from the one-week product's localized price and free days, sets the link labels, and stops
 * the scroll view from taking raycasts. A left-button drag of more than 30 units up calls OnShow
 * and more than 30 down calls OnHide. Each plays an animation whose callback switches scrolling
 * and raycast blocking, and isDisplaying stops a state from replaying. InitContent sizes the
 * scroll view once, after the first open.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using ZIAP;

public class ZIapInfoScroll : ZComponentBase, IBeginDragHandler, IEndDragHandler, IDragHandler
{

	public Text _infoTitle;
	public Text _infoContent;
	public Text _terms;
	public Text _policy;
	public ScrollRect _scrollRect;
	public RectTransform _root;
	public string _openAnimName;
	public string _closeAnimName;
	/// <summary>
	/// Gates raycasts on the scroll view: off while the panel is closed, on once the open
	/// animation's callback runs.
	/// </summary>
	private CanvasGroup _canvasGroup;
	/// <summary>
	/// Pointer position at the start of the current left-button drag; CheckScroll measures vertical
	/// movement from here.
	/// </summary>
	private Vector2 DragPosition = Vector2.zero;
	private bool _contentInited = false;
	private bool isDisplaying = false;

	private void Awake()
    {
		// Price and free days both come from the one-week product, so the text follows that
		// product's store and table data.
		string priceAndCurrency = Singleton<ZIAP.ZIAPManager>.Instance.GetLocalizedPriceById(ZPurchaseLogic.PRODUCT_UNLIMITACCESS_1WEEK_ID);
		var result = ZTableManager.Instance.GetIapStoreByID(ZPurchaseLogic.PRODUCT_UNLIMITACCESS_1WEEK_ID);

		int FreeDays = result.GetFreeDays();
        // Both platform texts get the price as format argument 0 and the free days as argument 1.
        if (Application.platform == RuntimePlatform.Android)
		{
			_infoContent.text = string.Format(Singleton<ZLocalizationManager>.Instance.Translate("TID_CODE_PURCHASE_HELP_DESC_NEW_ANDROID"), priceAndCurrency, FreeDays);
		}
        else
		{
			_infoContent.text = string.Format(Singleton<ZLocalizationManager>.Instance.Translate("TID_CODE_PURCHASE_HELP_DESC_NEW_IOS"), priceAndCurrency, FreeDays);
		}
			
		_terms.text = ZGameConfig.TermsOfUsUrl;
		_policy.text = ZGameConfig.PrivacyPolicyUrl;
		_canvasGroup = _scrollRect.gameObject.GetComponent<CanvasGroup>();
		// Reuses an existing CanvasGroup or adds one, so OnShow and OnHide always have a component
		// to toggle.
		if (_canvasGroup == null)
		{
			_canvasGroup = _scrollRect.gameObject.AddComponent<CanvasGroup>();
		}
		_canvasGroup.blocksRaycasts = false;
	}

	public void OnShow()
	{
		// OnDrag can call this on every event of an upward drag, so repeat calls while open return
		// here.
		if (isDisplaying)
			return;

        float offsetHeight = Singleton<ZGameRuntime>.Instance.canvas.GetComponent<RectTransform>().rect.height;

		// isDisplaying is set as the animation starts, so drags during the animation do not start
		// it again.
		isDisplaying = true;
		// Content sizing, scrolling and raycasts are enabled only inside the callback passed to
		// PlayAnimation.
		PlayAnimation(_openAnimName, () =>
		{
			InitContent();
			_scrollRect.vertical = true;
			_canvasGroup.blocksRaycasts = true;
		});
	}

	/// <summary>
	/// Sets the scroll view height once, from its top edge down to this panel's bottom, less 10
	/// units.
	/// </summary>
	private void InitContent()
    {
		if (_contentInited)
			return;

		// init content height
		RectTransform rect = _scrollRect.GetComponent<RectTransform>();
		Vector3[] vec = new Vector3[4];
		rect.GetWorldCorners(vec);
		// GetWorldCorners fills bottom-left, top-left, top-right, bottom-right, so vec[2] is the
		// top-right; moving it into this transform's space makes its y comparable with this
		// panel's rect.
		Vector2 _local = transform.InverseTransformPoint(vec[2]);
		// E.g. a top at y 400 and a panel bottom at -600 give offsetY 1000 and a height of 990.
		float offsetY = _local.y - GetComponent<RectTransform>().rect.min.y;
		rect.sizeDelta = new Vector2(rect.sizeDelta.x, offsetY - 10);
		_contentInited = true;
	}

	/// <summary>
	/// Closing turns scrolling off, snaps the view to the top (normalized 1) and stops raycasts, so
	/// the next open starts at the top.
	/// </summary>
	public void OnHide()
	{
		if (!isDisplaying)
			return;

		isDisplaying = false;
		PlayAnimation(_closeAnimName, () =>
		{
			_scrollRect.vertical = false;
			_scrollRect.verticalNormalizedPosition = 1;
			_canvasGroup.blocksRaycasts = false;
		});
	}

	public void OnPrivacyPolicy()
    {
		Application.OpenURL(ZGameConfig.PrivacyPolicyUrl);
	}

	public void OnTermsAndService()
    {
		Application.OpenURL(ZGameConfig.TermsOfUsUrl);
	}

	public virtual void OnBeginDrag(PointerEventData eventData)
	{
		// Only left-button drags count; other buttons neither set the start point nor trigger show
		// or hide.
		if (eventData.button != PointerEventData.InputButton.Left)
			return;

		DragPosition = eventData.position;
	}

	public virtual void OnEndDrag(PointerEventData eventData)
	{
		if (eventData.button != PointerEventData.InputButton.Left)
			return;

		// Runs the same check once more with the final pointer position.
		CheckScroll(eventData);
	}

	public virtual void OnDrag(PointerEventData eventData)
	{
		if (eventData.button != PointerEventData.InputButton.Left)
			return;

		CheckScroll(eventData);
	}

	/// <summary>
	/// E.g. start y 100: now 140 gives +40 and OnShow, now 60 gives -40 and OnHide, now 120 does
	/// nothing.
	/// </summary>
	private void CheckScroll(PointerEventData eventData)
	{
		Vector2 drag = eventData.position;
		if (drag.y - DragPosition.y > 30)
		{
			OnShow();
		}
		else if (eventData.position.y - DragPosition.y < -30)
		{
			OnHide();
		}
	}
}
