// Stand-in for Unity's UI package (UnityEngine.UI): the graphics (Text, Image, RawImage), the
// selectables (Button, Slider, Scrollbar, InputField, Dropdown), the layout groups the game uses
// (HorizontalLayoutGroup, GridLayoutGroup), plus CanvasGroup, RectTransformUtility, TextAnchor and
// ICanvasRaycastFilter from UnityEngine. Only the members the game calls; nothing is drawn.
// ScrollRect is in ScrollRect.cs, the event system in EventSystems.cs.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    /// <summary>Lets a component veto a pointer hit on its object and the objects under it.</summary>
    public interface ICanvasRaycastFilter
    {
        bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
    }

    public class CanvasGroup : Behaviour, ICanvasRaycastFilter
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;

        public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera) { return blocksRaycasts; }
    }

    /// <summary>UI world space is screen pixels here, so the camera never changes the answer.</summary>
    public static class RectTransformUtility
    {
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            if (rect == null) return false;
            Vector3 local = rect.InverseTransformPoint(new Vector3(screenPoint.x, screenPoint.y, 0));
            Rect r = rect.rect;
            return local.x >= r.xMin && local.x <= r.xMax && local.y >= r.yMin && local.y <= r.yMax;
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 local = rect.InverseTransformPoint(new Vector3(screenPoint.x, screenPoint.y, 0));
            localPoint = new Vector2(local.x, local.y);
            return true;
        }
    }
}

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private Material m_Material;

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }

        /// <summary>The material set on this graphic, or a material of its own (Unity's default UI material).</summary>
        public virtual Material material
        {
            get { return m_Material != null ? m_Material : (m_Material = new Material(Shader.Find("UI/Default"))); }
            set { m_Material = value; }
        }

        public Canvas canvas { get { return GetComponentInParent<Canvas>(); } }
    }

    public class Text : Graphic
    {
        [SerializeField] private string m_Text = "";
        [SerializeField] private Font m_Font;

        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
        public Font font { get { return m_Font; } set { m_Font = value; } }
    }

    public class Image : Graphic
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private float m_FillAmount = 1f;
        [NonSerialized] private Sprite m_OverrideSprite;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }

        /// <summary>Shown instead of sprite while set; reading it gives the sprite shown.</summary>
        public Sprite overrideSprite
        {
            get { return m_OverrideSprite != null ? m_OverrideSprite : m_Sprite; }
            set { m_OverrideSprite = value; }
        }

        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }

        /// <summary>Sizes the rect to the shown sprite's pixels (one pixel a unit).</summary>
        public void SetNativeSize()
        {
            Sprite s = overrideSprite;
            if (s == null) return;
            RectTransform rt = (RectTransform)transform;
            rt.anchorMax = rt.anchorMin;
            rt.sizeDelta = s.rect.size;
        }
    }

    public class RawImage : Graphic
    {
        [SerializeField] private Texture m_Texture;

        public Texture texture { get { return m_Texture; } set { m_Texture = value; } }
    }

    /// <summary>Base of the controls: interactable, and the graphic that shows its state.</summary>
    public class Selectable : UIBehaviour
    {
        [SerializeField] private bool m_Interactable = true;
        public Graphic targetGraphic;

        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }

        /// <summary>The target graphic as an Image; unset, the Image on the same object (as the editor fills it in).</summary>
        public Image image { get { return targetGraphic as Image ?? GetComponent<Image>(); } }

        /// <summary>Interactable, and no CanvasGroup above says otherwise.</summary>
        public virtual bool IsInteractable()
        {
            if (!m_Interactable) return false;
            for (Transform t = transform; t != null; t = t.parent)
                foreach (CanvasGroup g in t.gameObject.GetComponents<CanvasGroup>())
                    if (g.enabled && !g.interactable) return false;
            return true;
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            if (!IsActive() || !IsInteractable()) return;
            m_OnClick.Invoke();
        }
    }

    /// <summary>A horizontal slider, left = minValue; a press or drag sets the value from the pointer's x.</summary>
    public class Slider : Selectable, IPointerDownHandler, IDragHandler
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }

        [SerializeField] private float m_MinValue;
        [SerializeField] private float m_MaxValue = 1f;
        [SerializeField] private float m_Value;
        [SerializeField] private SliderEvent m_OnValueChanged = new SliderEvent();

        public float minValue { get { return m_MinValue; } set { m_MinValue = value; Set(m_Value); } }
        public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; Set(m_Value); } }
        public float value { get { return m_Value; } set { Set(value); } }
        public SliderEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        private void Set(float v)
        {
            v = Mathf.Clamp(v, Mathf.Min(m_MinValue, m_MaxValue), Mathf.Max(m_MinValue, m_MaxValue));
            if (v == m_Value) return;
            m_Value = v;
            if (!gameObject._isAsset) m_OnValueChanged.Invoke(v);
        }

        public virtual void OnPointerDown(PointerEventData eventData) { FollowPointer(eventData); }
        public virtual void OnDrag(PointerEventData eventData) { FollowPointer(eventData); }

        private void FollowPointer(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable()) return;
            RectTransform rt = (RectTransform)transform;
            Vector2 local;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(rt, eventData.position, null, out local);
            Rect r = rt.rect;
            float t = r.width > 0 ? Mathf.Clamp01((local.x - r.xMin) / r.width) : 0f;
            Set(Mathf.Lerp(m_MinValue, m_MaxValue, t));
        }
    }

    public class Scrollbar : Selectable
    {
        [SerializeField] private float m_Value;

        public float value { get { return m_Value; } set { m_Value = Mathf.Clamp01(value); } }
    }

    public class InputField : Selectable
    {
        [SerializeField] private string m_Text = "";

        public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
    }

    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            public string text;
        }

        public List<OptionData> options = new List<OptionData>();

        public void ClearOptions() { options.Clear(); }
    }

    /// <summary>
    /// Lays out the active children after each frame's LateUpdate calls (and when enabled). Children
    /// keep their own size (a grid gives them cellSize); they are anchored top-left and placed from
    /// the padded area's corner, the whole block aligned by childAlignment.
    /// </summary>
    public abstract class LayoutGroup : UIBehaviour
    {
        public RectOffset padding = new RectOffset();
        public TextAnchor childAlignment = TextAnchor.UpperLeft;

        private void OnEnable() { Arrange(); }
        private void LateUpdate() { Arrange(); }

        internal void Arrange()
        {
            List<RectTransform> children = new List<RectTransform>();
            foreach (Transform c in transform)
                if (c.gameObject.activeSelf && c is RectTransform rt) children.Add(rt);
            if (children.Count == 0) return;
            Rect area = ((RectTransform)transform).rect;
            Arrange(children, area.width - padding.horizontal, area.height - padding.vertical);
        }

        protected abstract void Arrange(List<RectTransform> children, float width, float height);

        protected float AlignX { get { return (int)childAlignment % 3 * 0.5f; } }
        protected float AlignY { get { return (int)childAlignment / 3 * 0.5f; } }

        /// <summary>Puts a child of this size with its top-left corner at (x, y) below the parent's top-left.</summary>
        protected static void Place(RectTransform child, float x, float y, Vector2 size)
        {
            child.anchorMin = child.anchorMax = new Vector2(0, 1);
            child.sizeDelta = size;
            child.anchoredPosition = new Vector2(x + size.x * child.pivot.x, -(y + size.y * (1 - child.pivot.y)));
        }
    }

    public class HorizontalLayoutGroup : LayoutGroup
    {
        public float spacing;

        protected override void Arrange(List<RectTransform> children, float width, float height)
        {
            List<Vector2> sizes = children.ConvertAll(c => c.rect.size);
            float total = spacing * (children.Count - 1);
            foreach (Vector2 s in sizes) total += s.x;
            float x = padding.left + (width - total) * AlignX;
            for (int i = 0; i < children.Count; i++)
            {
                Place(children[i], x, padding.top + (height - sizes[i].y) * AlignY, sizes[i]);
                x += sizes[i].x + spacing;
            }
        }
    }

    /// <summary>Fills rows left to right, top to bottom, as many cells a row as fit the width.</summary>
    public class GridLayoutGroup : LayoutGroup
    {
        public Vector2 cellSize = new Vector2(100, 100);
        public Vector2 spacing = Vector2.zero;

        protected override void Arrange(List<RectTransform> children, float width, float height)
        {
            int n = children.Count;
            int cols = Math.Max(1, (int)Math.Floor((width + spacing.x + 0.001f) / (cellSize.x + spacing.x)));
            cols = Math.Min(cols, n);
            int rows = (n + cols - 1) / cols;
            float blockW = cols * cellSize.x + (cols - 1) * spacing.x;
            float blockH = rows * cellSize.y + (rows - 1) * spacing.y;
            float x0 = padding.left + (width - blockW) * AlignX;
            float y0 = padding.top + (height - blockH) * AlignY;
            for (int i = 0; i < n; i++)
                Place(children[i], x0 + i % cols * (cellSize.x + spacing.x), y0 + i / cols * (cellSize.y + spacing.y), cellSize);
        }
    }
}
