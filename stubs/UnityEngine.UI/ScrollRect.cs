// Stand-in for Unity's UI ScrollRect (UnityEngine.UI): content dragged inside a viewport on the
// enabled axes, kept inside the viewport (clamped, no elastic overshoot), with inertia after a
// drag, normalized positions as Unity computes them (0 = bottom/left, 1 = top/right) and
// onValueChanged when the content moves. SuperScrollView's LoopListView2 builds on these members.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Unity's ScrollRect also scrolls on the mouse wheel (IScrollHandler) and drives optional
    /// scrollbars; this stub has neither.
    /// </summary>
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

        /// <summary>
        /// Unity exposes this as the settable decelerationRate (same default) and lets inertia be
        /// switched off; here both are fixed.
        /// </summary>
        private const float DecelerationRate = 0.135f;

        public RectTransform content;
        public bool horizontal = true;
        public bool vertical = true;
        [SerializeField] private RectTransform m_Viewport;
        [SerializeField] private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        [NonSerialized] private Vector2 m_Velocity;
        [NonSerialized] private bool m_Dragging;
        [NonSerialized] private Vector2 m_PointerStart, m_ContentStart, m_PrevPosition;
        [NonSerialized] private Rect m_NotifiedContent, m_NotifiedView;
        [NonSerialized] private bool m_Tracking;

        /// <summary>The viewport; unset, the scroll rect's own transform.</summary>
        public RectTransform viewport
        {
            get { return m_Viewport != null ? m_Viewport : (RectTransform)transform; }
            set { m_Viewport = value; }
        }

        public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        /// <summary>Content units per second, as Unity keeps it: built up while dragging, decaying after.</summary>
        public Vector2 velocity { get { return m_Velocity; } set { m_Velocity = value; } }

        public void StopMovement() { m_Velocity = Vector2.zero; }

        public float horizontalNormalizedPosition
        {
            get { return GetNormalized(0); }
            set { SetNormalized(0, value); }
        }

        public float verticalNormalizedPosition
        {
            get { return GetNormalized(1); }
            set { SetNormalized(1, value); }
        }

        public Vector2 normalizedPosition
        {
            get { return new Vector2(GetNormalized(0), GetNormalized(1)); }
            set { SetNormalized(0, value.x); SetNormalized(1, value.y); }
        }

        /// <summary>
        /// Unity's ScrollRect zeroes velocity when a press may start a drag
        /// (OnInitializePotentialDrag); this stub has no such handler, so a fling's velocity
        /// carries into a new drag and only fades through the blend in LateUpdate.
        /// </summary>
        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || content == null) return;
            m_PointerStart = eventData.pressPosition;
            m_ContentStart = content.anchoredPosition;
            m_Dragging = true;
        }

        /// <summary>Content follows the pointer from where it was pressed, on the enabled axes, within bounds.</summary>
        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!m_Dragging || eventData.button != PointerEventData.InputButton.Left || !IsActive() || content == null) return;
            Vector2 moved = ToContentSpace(eventData.position - m_PointerStart, null);
            Vector2 pos = content.anchoredPosition;
            if (horizontal) pos.x = m_ContentStart.x + moved.x;
            if (vertical) pos.y = m_ContentStart.y + moved.y;
            content.anchoredPosition = pos;
            KeepInBounds();
            // Unity raises onValueChanged only from LateUpdate; this stub already raises it here,
            // inside the drag event.
            NotifyIfMoved();
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            m_Dragging = false;
        }

        /// <summary>
        /// Unity's OnDisable also clears the dragging flag; here a drag cut short by disabling
        /// stays flagged, so LateUpdate keeps treating the content as dragged after re-enabling
        /// until a left-button OnEndDrag arrives.
        /// </summary>
        private void OnDisable()
        {
            m_Velocity = Vector2.zero;
            m_Tracking = false;
        }

        private void LateUpdate()
        {
            if (content == null) return;
            float dt = Time.unscaledDeltaTime;
            if (!m_Tracking)
            {
                m_PrevPosition = content.anchoredPosition;
                NotifyIfMoved();
            }
            if (m_Dragging)
            {
                Vector2 now = (content.anchoredPosition - m_PrevPosition) / dt;
                m_Velocity = Vector2.Lerp(m_Velocity, now, dt * 10);
            }
            else
            {
                Vector2 pos = content.anchoredPosition;
                for (int axis = 0; axis < 2; axis++)
                {
                    float v = m_Velocity[axis] * Mathf.Pow(DecelerationRate, dt);
                    if (Mathf.Abs(v) < 1) v = 0;
                    m_Velocity[axis] = v;
                    if (axis == 0 ? horizontal : vertical) pos[axis] += v * dt;
                }
                content.anchoredPosition = pos;
                Vector2 pushed = KeepInBounds();
                if (pushed.x != 0) m_Velocity.x = 0;
                if (pushed.y != 0) m_Velocity.y = 0;
            }
            m_PrevPosition = content.anchoredPosition;
            NotifyIfMoved();
        }

        /// <summary>The content's rectangle in viewport space; a side shorter than the viewport counts as
        /// the viewport's length, placed by the content's pivot (as Unity's bounds do).</summary>
        private Rect ContentBounds()
        {
            RectTransform view = viewport;
            Vector3[] c = new Vector3[4];
            content.GetWorldCorners(c);
            Vector3 a = view.InverseTransformPoint(c[0]), b = view.InverseTransformPoint(c[2]);
            float xMin = Math.Min(a.x, b.x), xMax = Math.Max(a.x, b.x), yMin = Math.Min(a.y, b.y), yMax = Math.Max(a.y, b.y);
            Rect vr = view.rect;
            if (xMax - xMin < vr.width)
            {
                float excess = vr.width - (xMax - xMin);
                xMin -= excess * content.pivot.x;
                xMax = xMin + vr.width;
            }
            if (yMax - yMin < vr.height)
            {
                float excess = vr.height - (yMax - yMin);
                yMin -= excess * content.pivot.y;
                yMax = yMin + vr.height;
            }
            return Rect.MinMaxRect(xMin, yMin, xMax, yMax);
        }

        private float GetNormalized(int axis)
        {
            if (content == null) return 0f;
            Rect view = viewport.rect, c = ContentBounds();
            float viewMin = axis == 0 ? view.xMin : view.yMin, contentMin = axis == 0 ? c.xMin : c.yMin;
            float hidden = axis == 0 ? c.width - view.width : c.height - view.height;
            if (hidden <= 0.001f) return viewMin > contentMin ? 1f : 0f;
            return (viewMin - contentMin) / hidden;
        }

        private void SetNormalized(int axis, float value)
        {
            if (content == null) return;
            Rect view = viewport.rect, c = ContentBounds();
            float viewMin = axis == 0 ? view.xMin : view.yMin, contentMin = axis == 0 ? c.xMin : c.yMin;
            float hidden = axis == 0 ? c.width - view.width : c.height - view.height;
            float shift = viewMin - value * hidden - contentMin;
            if (Mathf.Abs(shift) <= 0.01f) return;
            Vector2 inView = axis == 0 ? new Vector2(shift, 0) : new Vector2(0, shift);
            content.anchoredPosition += ToContentSpace(inView, viewport);
            m_Velocity[axis] = 0;
        }

        /// <summary>Moves the content back inside the viewport on the enabled axes; returns the push in viewport space.</summary>
        private Vector2 KeepInBounds()
        {
            Rect view = viewport.rect, c = ContentBounds();
            Vector2 push = Vector2.zero;
            if (horizontal)
            {
                if (c.xMin > view.xMin) push.x = view.xMin - c.xMin;
                else if (c.xMax < view.xMax) push.x = view.xMax - c.xMax;
            }
            if (vertical)
            {
                if (c.yMin > view.yMin) push.y = view.yMin - c.yMin;
                else if (c.yMax < view.yMax) push.y = view.yMax - c.yMax;
            }
            if (push != Vector2.zero) content.anchoredPosition += ToContentSpace(push, viewport);
            return push;
        }

        /// <summary>A vector in the space of `from` (screen pixels when null) as a move of the content's anchoredPosition.</summary>
        private Vector2 ToContentSpace(Vector2 v, Transform from)
        {
            Vector3 world = from == null ? new Vector3(v.x, v.y, 0) : from.TransformVector(new Vector3(v.x, v.y, 0));
            Transform p = content.parent;
            Vector3 local = p == null ? world : p.InverseTransformVector(world);
            return new Vector2(local.x, local.y);
        }

        private void NotifyIfMoved()
        {
            Rect c = ContentBounds(), view = viewport.rect;
            if (m_Tracking && c.Equals(m_NotifiedContent) && view.Equals(m_NotifiedView)) return;
            m_NotifiedContent = c;
            m_NotifiedView = view;
            if (m_Tracking) m_OnValueChanged.Invoke(normalizedPosition);
            m_Tracking = true;
        }
    }
}
