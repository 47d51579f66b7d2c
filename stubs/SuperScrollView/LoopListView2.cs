// Stand-in for the SuperScrollView plug-in's LoopListView2 (with LoopListViewItem2, ItemPrefabConfData,
// LoopListViewInitParam): a list on a ScrollRect's object that lays its items one after another
// along the arrange axis inside the ScrollRect's content, creates the items that overlap the
// viewport through the game's onGetItemByIndex callback, and pools (deactivates) those that leave
// it. Snapping moves the content so an item's centre meets the viewport's centre. Checked every
// frame (EngineLoop.Updated) and whenever the ScrollRect reports a change.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SuperScrollView
{
    /// <summary>
    /// The plug-in also offers BottomToTop and RightToLeft. This stub has only these two, and lays
    /// out every value but TopToBottom as a horizontal row running from the left edge.
    /// </summary>
    public enum ListItemArrangeType { TopToBottom, LeftToRight }

    /// <summary>
    /// The plug-in names four corners (LeftBottom, LeftTop, RightTop, RightBottom). This stub has
    /// only LeftTop.
    /// </summary>
    public enum ItemCornerEnum { LeftTop }

    /// <summary>One item prototype: the prefab file names mItemPrefab by its path; the name of that object is the prefab name.</summary>
    [Serializable]
    public class ItemPrefabConfData
    {
        public GameObject mItemPrefab;
        public float mPadding;
        /// <summary>
        /// Nothing in this stub reads this. The plug-in builds this many pooled copies of the
        /// prefab when the list is initialised, whereas here copies are made only on demand in
        /// NewListViewItem.
        /// </summary>
        public int mInitCreateCount;
        public float mStartPosOffset;
    }

    /// <summary>
    /// The plug-in's parameter also carries recycle and creation distances and snap smoothing
    /// settings. This stub keeps only the snap speed threshold, and it takes that value only when a
    /// parameter object is passed to InitListView.
    /// </summary>
    public class LoopListViewInitParam
    {
        public float mSnapVecThreshold = 145f;

        public static LoopListViewInitParam CopyDefaultInitParam() { return new LoopListViewInitParam(); }
    }

    public class LoopListViewItem2 : MonoBehaviour
    {
        [field: NonSerialized] public bool IsInitHandlerCalled { get; set; }
        /// <summary>
        /// The plug-in exposes ItemIndex publicly, so game code can read an item's index. Here it
        /// is internal and visible only to this stub; an item that is not shown keeps the last
        /// index it had, or -1 if it was never shown.
        /// </summary>
        [field: NonSerialized] internal int ItemIndex { get; set; } = -1;
        [field: NonSerialized] internal string ItemPrefabName { get; set; }
    }

    public class LoopListView2 : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public List<ItemPrefabConfData> mItemPrefabDataList = new List<ItemPrefabConfData>();
        public ListItemArrangeType mArrangeType = ListItemArrangeType.TopToBottom;
        /// <summary>When set, the list settles on the item nearest the viewport's centre once a drag ends.</summary>
        public bool mItemSnapEnable;

        public Action<PointerEventData> mOnBeginDragAction, mOnDragingAction, mOnEndDragAction;
        public Action<LoopListView2, LoopListViewItem2> mOnSnapNearestChanged;
        /// <summary>Answer true when an outer list takes the drag; this list's content then stays put.</summary>
        public Func<PointerEventData, bool> mOnParentBeginDragAction, mOnParentDragAction, mOnParentEndDragAction;

        [NonSerialized] private ScrollRect _scrollRect;
        [NonSerialized] private Func<LoopListView2, int, LoopListViewItem2> _onGetItem;
        [NonSerialized] private int _count;
        [NonSerialized] private bool _inited, _updating, _listening, _dragging, _parentDragging, _holdOnce;
        [NonSerialized] private float _snapVecThreshold = 145f;
        [NonSerialized] private int _snapTarget = -1, _nearest = -1, _requesting = -1;
        [NonSerialized] private Vector2 _heldPos, _lastPos, _lastSize;
        [NonSerialized] private List<float> _sizes = new List<float>();
        [NonSerialized] private SortedDictionary<int, LoopListViewItem2> _shown = new SortedDictionary<int, LoopListViewItem2>();
        [NonSerialized] private Dictionary<string, List<LoopListViewItem2>> _pools = new Dictionary<string, List<LoopListViewItem2>>();

        private static readonly List<LoopListView2> _views = new List<LoopListView2>();
        private static bool _hooked;

        public ScrollRect ScrollRect
        {
            get
            {
                if (_scrollRect == null) _scrollRect = GetComponent<ScrollRect>();
                return _scrollRect;
            }
        }

        private bool Vertical { get { return mArrangeType == ListItemArrangeType.TopToBottom; } }
        private RectTransform Content { get { return ScrollRect.content; } }
        private RectTransform Viewport { get { return ScrollRect.viewport != null ? ScrollRect.viewport : (RectTransform)ScrollRect.transform; } }

        void Awake()
        {
            // The prototypes only serve as models for Instantiate; they never run themselves.
            foreach (ItemPrefabConfData conf in mItemPrefabDataList)
                if (conf.mItemPrefab != null && conf.mItemPrefab.activeSelf && !conf.mItemPrefab._isAsset) conf.mItemPrefab.SetActive(false);
        }

        void OnDestroy() { _views.Remove(this); }

        public void InitListView(int itemTotalCount, Func<LoopListView2, int, LoopListViewItem2> onGetItemByIndex, LoopListViewInitParam initParam = null)
        {
            Awake();
            _onGetItem = onGetItemByIndex;
            if (initParam != null) _snapVecThreshold = initParam.mSnapVecThreshold;
            if (!_hooked)
            {
                _hooked = true;
                EngineLoop.Updated += TickAll;
            }
            if (!_views.Contains(this)) _views.Add(this);
            if (!_listening)
            {
                _listening = true;
                ScrollRect.onValueChanged.AddListener(v => { if (_inited && !_updating) UpdateShown(); });
            }
            _inited = true;
            _count = Math.Max(0, itemTotalCount);
            RecycleAll(i => true);
            _sizes.Clear();
            MoveViewTo(0f);
            UpdateShown();
        }

        public ItemPrefabConfData GetItemPrefabConfData(string prefabName)
        {
            foreach (ItemPrefabConfData conf in mItemPrefabDataList)
                if (conf.mItemPrefab != null && conf.mItemPrefab.name == prefabName) return conf;
            return null;
        }

        /// <summary>A pooled item of that prototype (the one last shown at the index asked for, if any) or a new copy under the content.</summary>
        public LoopListViewItem2 NewListViewItem(string prefabName)
        {
            ItemPrefabConfData conf = GetItemPrefabConfData(prefabName);
            if (conf == null)
            {
                Debug.LogError("LoopListView2: no item prefab named " + prefabName);
                return null;
            }
            if (_pools.TryGetValue(prefabName, out List<LoopListViewItem2> pool)) pool.RemoveAll(p => p == null);
            if (pool != null && pool.Count > 0)
            {
                LoopListViewItem2 pooled = pool.FirstOrDefault(p => p.ItemIndex == _requesting) ?? pool[pool.Count - 1];
                pool.Remove(pooled);
                if (!pooled.gameObject.activeSelf) pooled.gameObject.SetActive(true);
                return pooled;
            }
            GameObject go = Instantiate(conf.mItemPrefab, Content, false);
            go.SetActive(true);
            LoopListViewItem2 item = go.GetComponent<LoopListViewItem2>() ?? go.AddComponent<LoopListViewItem2>();
            item.ItemPrefabName = prefabName;
            return item;
        }

        public void SetListItemCount(int itemCount, bool resetPos = true)
        {
            _count = Math.Max(0, itemCount);
            RecycleAll(i => i >= _count);
            if (_sizes.Count > _count) _sizes.RemoveRange(_count, _sizes.Count - _count);
            if (resetPos) MoveViewTo(0f);
            UpdateShown();
        }

        /// <summary>Asks the game again for every item shown.</summary>
        public void RefreshAllShownItem()
        {
            if (!_inited) return;
            int[] indexes = _shown.Keys.ToArray();
            RecycleAll(i => true);
            foreach (int i in indexes) if (i < _count) Fetch(i);
            UpdateShown();
        }

        public LoopListViewItem2 GetShownItemByItemIndex(int index)
        {
            return _shown.TryGetValue(index, out LoopListViewItem2 item) ? item : null;
        }

        /// <summary>Scrolls so the item's leading edge sits offset pixels inside the viewport's leading edge.</summary>
        public void MovePanelToItemIndex(int itemIndex, float offset)
        {
            if (_count == 0) return;
            itemIndex = Mathf.Clamp(itemIndex, 0, _count - 1);
            EnsureSizes();
            ScrollRect.StopMovement();
            float max = Math.Max(0f, TotalSize() - ViewSize());
            MoveViewTo(Mathf.Clamp(PosOf(itemIndex) - offset, 0f, max));
            UpdateShown();
        }

        /// <summary>The index of the item whose centre is nearest the viewport's centre (-1 for an empty list).</summary>
        public int CurSnapNearestItemIndex
        {
            get
            {
                if (!_inited || _count == 0) return -1;
                EnsureSizes();
                (float start, float end) = ViewRange();
                float centre = (start + end) / 2, pos = 0, best = float.MaxValue;
                int nearest = 0;
                for (int i = 0; i < _count; i++)
                {
                    float d = Math.Abs(pos + ItemLength(i) / 2 - centre);
                    if (d < best) { best = d; nearest = i; }
                    pos += _sizes[i];
                }
                return nearest;
            }
        }

        public void SetSnapTargetItemIndex(int itemIndex)
        {
            if (_count == 0) return;
            _snapTarget = Mathf.Clamp(itemIndex, 0, _count - 1);
        }

        public void ClearSnapData() { _snapTarget = -1; }

        /// <summary>
        /// Unlike the plug-in, which returns the requested corner, this stub ignores the corner
        /// argument. It always returns the item's top-left world corner (index 1 of
        /// GetWorldCorners) converted into the viewport's local space.
        /// </summary>
        public Vector3 GetItemCornerPosInViewPort(LoopListViewItem2 item, ItemCornerEnum corner = ItemCornerEnum.LeftTop)
        {
            Vector3[] corners = new Vector3[4];
            ((RectTransform)item.transform).GetWorldCorners(corners);
            return Viewport.InverseTransformPoint(corners[1]);
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            _dragging = true;
            _snapTarget = -1;
            _heldPos = Content.anchoredPosition;
            _parentDragging = mOnParentBeginDragAction != null && mOnParentBeginDragAction(eventData);
            if (_parentDragging) Hold();
            mOnBeginDragAction?.Invoke(eventData);
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (mOnParentDragAction != null && mOnParentDragAction(eventData)) _parentDragging = true;
            if (_parentDragging) Hold();
            mOnDragingAction?.Invoke(eventData);
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            _dragging = false;
            if (mOnParentEndDragAction != null && mOnParentEndDragAction(eventData)) _parentDragging = true;
            if (_parentDragging)
            {
                Hold();
                _holdOnce = true;
            }
            _parentDragging = false;
            mOnEndDragAction?.Invoke(eventData);
        }

        /// <summary>Keeps the content where the drag began while an outer list has the drag.</summary>
        private void Hold()
        {
            Content.anchoredPosition = _heldPos;
            ScrollRect.StopMovement();
        }

        private static void TickAll()
        {
            foreach (LoopListView2 view in _views.ToArray())
                if (view.IsAlive && view._inited && view.isActiveAndEnabled && view.ScrollRect != null && view.Content != null)
                    EngineLoop.Guard(view.Tick);
        }

        private void Tick()
        {
            if (_parentDragging || _holdOnce)
            {
                Hold();
                _holdOnce = false;
            }
            else if (!_dragging) Snap();
            if (Content.anchoredPosition != _lastPos || Viewport.rect.size != _lastSize) UpdateShown();
            int nearest = CurSnapNearestItemIndex;
            if (nearest != _nearest)
            {
                _nearest = nearest;
                mOnSnapNearestChanged?.Invoke(this, GetShownItemByItemIndex(nearest));
            }
        }

        /// <summary>Eases the content toward the snap target (or, with mItemSnapEnable and a slow enough scroll, the nearest item).</summary>
        private void Snap()
        {
            int target = _snapTarget;
            if (target < 0 && mItemSnapEnable && _count > 0)
            {
                Vector2 v = ScrollRect.velocity;
                if (Math.Abs(Vertical ? v.y : v.x) < _snapVecThreshold) target = CurSnapNearestItemIndex;
            }
            if (target < 0 || target >= _count) return;
            EnsureSizes();
            (float start, float end) = ViewRange();
            float aim = PosOf(target) + ItemLength(target) / 2 - (end - start) / 2;
            float diff = aim - start;
            if (Math.Abs(diff) < 0.01f)
            {
                if (target == _snapTarget) _snapTarget = -1;
                return;
            }
            ScrollRect.StopMovement();
            float step = Math.Abs(diff) < 0.5f ? diff : diff * 0.25f;
            MoveViewTo(start + step);
            if (Math.Abs(diff - step) < 0.01f && target == _snapTarget) _snapTarget = -1;
        }

        // ---- layout: distances run along the arrange axis from the content's leading edge ----

        private (float start, float end) ViewRange()
        {
            Vector3[] c = new Vector3[4];
            Viewport.GetWorldCorners(c);
            Vector3 a = Content.InverseTransformPoint(c[1]), b = Content.InverseTransformPoint(c[3]);
            Rect r = Content.rect;
            return Vertical ? (r.yMax - a.y, r.yMax - b.y) : (a.x - r.xMin, b.x - r.xMin);
        }

        private float ViewSize() { return Vertical ? Viewport.rect.height : Viewport.rect.width; }

        private void MoveViewTo(float distance)
        {
            float d = distance - ViewRange().start;
            Content.anchoredPosition += Vertical ? new Vector2(0, d) : new Vector2(-d, 0);
        }

        private float Padding(LoopListViewItem2 item)
        {
            ItemPrefabConfData conf = GetItemPrefabConfData(item.ItemPrefabName);
            return conf == null ? 0f : conf.mPadding;
        }

        private float Measure(LoopListViewItem2 item)
        {
            Rect r = ((RectTransform)item.transform).rect;
            return Vertical ? r.height : r.width;
        }

        /// <summary>Sizes of items not yet made are guessed from the first prototype.</summary>
        private void EnsureSizes()
        {
            if (_sizes.Count >= _count) return;
            float guess = 100f;
            ItemPrefabConfData first = mItemPrefabDataList.FirstOrDefault(c => c.mItemPrefab != null);
            if (first != null)
            {
                Rect r = ((RectTransform)first.mItemPrefab.transform).rect;
                float s = Vertical ? r.height : r.width;
                if (s >= 1f) guess = s + first.mPadding;
            }
            while (_sizes.Count < _count) _sizes.Add(guess);
        }

        private float ItemLength(int index)
        {
            return _shown.TryGetValue(index, out LoopListViewItem2 item) ? Measure(item) : _sizes[index];
        }

        private float PosOf(int index)
        {
            float pos = 0;
            for (int i = 0; i < index; i++) pos += _sizes[i];
            return pos;
        }

        private float TotalSize() { return PosOf(_count); }

        private void Fetch(int index)
        {
            _requesting = index;
            LoopListViewItem2 item;
            try { item = _onGetItem(this, index); }
            finally { _requesting = -1; }
            if (item == null) return;
            item.ItemIndex = index;
            _shown[index] = item;
        }

        private void RecycleAll(Func<int, bool> which)
        {
            foreach (KeyValuePair<int, LoopListViewItem2> pair in _shown.ToArray())
            {
                if (!which(pair.Key)) continue;
                _shown.Remove(pair.Key);
                LoopListViewItem2 item = pair.Value;
                if (item == null) continue;
                if (!_pools.TryGetValue(item.ItemPrefabName, out List<LoopListViewItem2> pool))
                    _pools[item.ItemPrefabName] = pool = new List<LoopListViewItem2>();
                pool.Add(item);
            }
        }

        /// <summary>Shows exactly the items that overlap the viewport, then lays them out and sizes the content.</summary>
        private void UpdateShown()
        {
            if (_updating || !_inited) return;
            _updating = true;
            try
            {
                for (int pass = 0; pass < 3; pass++)
                {
                    EnsureSizes();
                    (float start, float end) = ViewRange();
                    HashSet<int> wanted = new HashSet<int>();
                    float pos = 0;
                    for (int i = 0; i < _count && pos < end; i++)
                    {
                        if (pos + _sizes[i] > start) wanted.Add(i);
                        pos += _sizes[i];
                    }
                    RecycleAll(i => !wanted.Contains(i));
                    foreach (int i in wanted.OrderBy(i => i))
                        if (!_shown.ContainsKey(i)) Fetch(i);
                    bool changed = false;
                    foreach (KeyValuePair<int, LoopListViewItem2> pair in _shown)
                    {
                        float size = Measure(pair.Value) + Padding(pair.Value);
                        if (Math.Abs(_sizes[pair.Key] - size) > 0.01f) { _sizes[pair.Key] = size; changed = true; }
                    }
                    Layout();
                    if (!changed) break;
                }
                foreach (List<LoopListViewItem2> pool in _pools.Values)
                    foreach (LoopListViewItem2 item in pool)
                        if (item != null && item.gameObject.activeSelf) item.gameObject.SetActive(false);
                _lastPos = Content.anchoredPosition;
                _lastSize = Viewport.rect.size;
            }
            finally { _updating = false; }
        }

        private void Layout()
        {
            Content.SetSizeWithCurrentAnchors(Vertical ? RectTransform.Axis.Vertical : RectTransform.Axis.Horizontal, TotalSize());
            float pos = 0;
            int next = 0;
            foreach (KeyValuePair<int, LoopListViewItem2> pair in _shown)
            {
                for (; next < pair.Key; next++) pos += _sizes[next];
                RectTransform rt = (RectTransform)pair.Value.transform;
                ItemPrefabConfData conf = GetItemPrefabConfData(pair.Value.ItemPrefabName);
                float cross = conf == null ? 0f : conf.mStartPosOffset;
                Rect r = rt.rect;
                if (Vertical)
                {
                    rt.anchorMin = new Vector2(rt.anchorMin.x, 1);
                    rt.anchorMax = new Vector2(rt.anchorMax.x, 1);
                    rt.pivot = new Vector2(rt.pivot.x, 1);
                    rt.sizeDelta = new Vector2(rt.sizeDelta.x, r.height);
                    rt.anchoredPosition = new Vector2(cross, -pos);
                }
                else
                {
                    rt.anchorMin = new Vector2(0, rt.anchorMin.y);
                    rt.anchorMax = new Vector2(0, rt.anchorMax.y);
                    rt.pivot = new Vector2(0, rt.pivot.y);
                    rt.sizeDelta = new Vector2(r.width, rt.sizeDelta.y);
                    rt.anchoredPosition = new Vector2(pos, -cross);
                }
            }
        }
    }
}
