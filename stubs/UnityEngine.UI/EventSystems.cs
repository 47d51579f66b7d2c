// Stand-in for Unity's event system (UnityEngine.EventSystems): event data, the pointer handler
// interfaces, ExecuteEvents (handlers on an object, or on the first object up its parents that has
// one), EventSystem.current, and PointerInput: the host's way
// to press, tap, drag and hold on an object, sending the events in the order Unity's input module
// sends them.
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public int pointerId { get; set; }
        public Vector2 position { get; set; }
        /// <summary>Movement since the previous event of this gesture.</summary>
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public InputButton button { get; set; }
        public bool dragging { get; set; }
        public bool eligibleForClick { get; set; }
        public int clickCount { get; set; }
        /// <summary>The object that took the press (or would take the click).</summary>
        public GameObject pointerPress { get; set; }
        /// <summary>The object that takes the drag events.</summary>
        public GameObject pointerDrag { get; set; }
    }

    /// <summary>The scene's event system; one is made on first use if the scene has none.</summary>
    public class EventSystem : UIBehaviour
    {
        private static EventSystem s_Current;

        public static EventSystem current
        {
            get
            {
                if (s_Current == null)
                {
                    GameObject go = new GameObject("EventSystem");
                    DontDestroyOnLoad(go);
                    s_Current = go.AddComponent<EventSystem>();
                }
                return s_Current;
            }
        }

        private void OnEnable() { if (s_Current == null) s_Current = this; }
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static EventFunction<IPointerDownHandler> pointerDownHandler { get; } = (h, d) => h.OnPointerDown((PointerEventData)d);
        public static EventFunction<IPointerUpHandler> pointerUpHandler { get; } = (h, d) => h.OnPointerUp((PointerEventData)d);
        public static EventFunction<IPointerClickHandler> pointerClickHandler { get; } = (h, d) => h.OnPointerClick((PointerEventData)d);
        public static EventFunction<IBeginDragHandler> beginDragHandler { get; } = (h, d) => h.OnBeginDrag((PointerEventData)d);
        public static EventFunction<IDragHandler> dragHandler { get; } = (h, d) => h.OnDrag((PointerEventData)d);
        public static EventFunction<IEndDragHandler> endDragHandler { get; } = (h, d) => h.OnEndDrag((PointerEventData)d);

        /// <summary>The components of an active object that take T: live, and enabled if they are behaviours.</summary>
        private static List<T> Handlers<T>(GameObject go) where T : IEventSystemHandler
        {
            List<T> list = new List<T>();
            if (go == null || !go.activeInHierarchy) return list;
            foreach (Component c in go.GetComponents<Component>())
                if (c is T h && (!(c is Behaviour b) || b.isActiveAndEnabled)) list.Add(h);
            return list;
        }

        /// <summary>Sends the event to every handler of T on the target; false if it has none.</summary>
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            List<T> handlers = Handlers<T>(target);
            foreach (T h in handlers) EngineLoop.Guard(() => functor(h, eventData));
            return handlers.Count > 0;
        }

        /// <summary>Sends the event to the first object from root up its parents that takes it; returns that object.</summary>
        public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
        {
            for (Transform t = root == null ? null : root.transform; t != null; t = t.parent)
                if (Execute(t.gameObject, eventData, callbackFunction)) return t.gameObject;
            return null;
        }

        public static bool CanHandleEvent<T>(GameObject go) where T : IEventSystemHandler { return Handlers<T>(go).Count > 0; }

        public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
        {
            for (Transform t = root == null ? null : root.transform; t != null; t = t.parent)
                if (CanHandleEvent<T>(t.gameObject)) return t.gameObject;
            return null;
        }
    }

    /// <summary>
    /// The host's pointer: each call is one finger gesture on an object, sent as Unity's input module
    /// sends it (press to the first IPointerDownHandler up from the object, drags to the first
    /// IDragHandler, click to the pressed object if it still holds the press), with frames run while
    /// the finger is down. Input's touch 0 and mouse follow the finger, so code polling Input sees it.
    /// A target that is inactive, or under a Selectable that is not interactable, gets nothing and
    /// the call returns false. A CanvasGroup with blocksRaycasts off (or any ICanvasRaycastFilter
    /// saying no) on the target or above lets the press fall through to that object's parent.
    /// Otherwise the call returns true when some handler took an event.
    /// </summary>
    public static class PointerInput
    {
        /// <summary>Press and release at the centre of the target's rectangle on screen.</summary>
        public static bool Click(GameObject target)
        {
            if (target == null) return false;
            Rect r = ((RectTransform)target.transform).ScreenRect;
            return Tap(target, r.center);
        }

        /// <summary>Press at a screen point, a frame, release and click, a frame.</summary>
        public static bool Tap(GameObject target, Vector2 screenPos)
        {
            Gesture g = Gesture.Begin(target, screenPos);
            if (g == null) return false;
            EngineLoop.Frame();
            return g.End(true);
        }

        /// <summary>Press at from (held still for holdSeconds, if given), move to to in steps (a frame after each),
        /// release: begin-drag on the first move, a drag each step, then pointer-up, click (if the press and the
        /// drag are one object, as Unity does; the data says dragging) and end-drag.</summary>
        public static bool Drag(GameObject target, Vector2 from, Vector2 to, int steps, float holdSeconds = 0)
        {
            Gesture g = Gesture.Begin(target, from);
            if (g == null) return false;
            EngineLoop.Frame();
            for (int i = (int)Math.Ceiling(holdSeconds / EngineLoop.FrameTime - 1e-3); i > 0; i--)
            {
                g.Feed(TouchPhase.Stationary);
                EngineLoop.Frame();
            }
            steps = Math.Max(1, steps);
            for (int i = 1; i <= steps; i++)
            {
                g.Move(Vector2.Lerp(from, to, (float)i / steps));
                EngineLoop.Frame();
            }
            return g.End(true);
        }

        /// <summary>Press at a point, run frames for that many seconds, release with no click, a frame.</summary>
        public static bool Hold(GameObject target, Vector2 pos, float seconds)
        {
            Gesture g = Gesture.Begin(target, pos);
            if (g == null) return false;
            int frames = Math.Max(1, (int)Math.Ceiling(seconds / EngineLoop.FrameTime - 1e-3));
            for (int i = 0; i < frames; i++)
            {
                EngineLoop.Frame();
                g.Feed(TouchPhase.Stationary);
            }
            return g.End(false);
        }

        /// <summary>The object a press on target at pos lands on, or null.</summary>
        private static GameObject Hit(GameObject target, Vector2 pos)
        {
            if (target == null || !target.activeInHierarchy) return null;
            GameObject go = target;
            while (go != null)
            {
                Transform refused = Refuser(go.transform, pos);
                if (refused == null) break;
                go = refused.parent == null ? null : refused.parent.gameObject;
            }
            if (go == null) return null;
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                Selectable s = t.GetComponent<Selectable>();
                if (s != null && s.isActiveAndEnabled) return s.IsInteractable() ? go : null;
            }
            return go;
        }

        /// <summary>The nearest object from t up whose raycast filter turns the point away.</summary>
        internal static Transform Refuser(Transform t, Vector2 pos)
        {
            for (; t != null; t = t.parent)
                foreach (Component c in t.gameObject.GetComponents<Component>())
                    if (c is ICanvasRaycastFilter f && (!(c is Behaviour b) || b.isActiveAndEnabled) && !f.IsRaycastLocationValid(pos, null))
                        return t;
            return null;
        }

        private sealed class Gesture
        {
            private GameObject _over;
            private PointerEventData _data;
            private bool _delivered;

            internal static Gesture Begin(GameObject target, Vector2 pos)
            {
                GameObject over = Hit(target, pos);
                if (over == null) return null;
                Gesture g = new Gesture { _over = over };
                g._data = new PointerEventData(EventSystem.current)
                {
                    pointerId = 0, position = pos, pressPosition = pos, delta = Vector2.zero,
                    button = PointerEventData.InputButton.Left, eligibleForClick = true, clickCount = 1,
                };
                g.Feed(TouchPhase.Began);
                GameObject pressed = ExecuteEvents.ExecuteHierarchy(over, g._data, ExecuteEvents.pointerDownHandler);
                g._delivered = pressed != null;
                g._data.pointerPress = pressed ?? ExecuteEvents.GetEventHandler<IPointerClickHandler>(over);
                g._data.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(over);
                return g;
            }

            internal void Move(Vector2 pos)
            {
                PointerEventData d = _data;
                d.delta = pos - d.position;
                d.position = pos;
                Feed(TouchPhase.Moved);
                if (d.pointerDrag == null || d.delta == Vector2.zero) return;
                if (!d.dragging)
                {
                    _delivered |= ExecuteEvents.Execute(d.pointerDrag, d, ExecuteEvents.beginDragHandler);
                    d.dragging = true;
                }
                if (d.pointerPress != null && d.pointerPress != d.pointerDrag)
                {
                    ExecuteEvents.Execute(d.pointerPress, d, ExecuteEvents.pointerUpHandler);
                    d.eligibleForClick = false;
                    d.pointerPress = null;
                }
                _delivered |= ExecuteEvents.Execute(d.pointerDrag, d, ExecuteEvents.dragHandler);
            }

            internal void Feed(TouchPhase phase)
            {
                Vector2 pos = _data.position;
                Input.FeedTouches(new Touch { fingerId = 0, position = pos, deltaPosition = phase == TouchPhase.Moved ? _data.delta : Vector2.zero, phase = phase, tapCount = 1 });
                Input.FeedMouse(pos, phase != TouchPhase.Ended, phase == TouchPhase.Began, phase == TouchPhase.Ended);
            }

            internal bool End(bool click)
            {
                PointerEventData d = _data;
                d.delta = Vector2.zero;
                Feed(TouchPhase.Ended);
                if (d.pointerPress != null) _delivered |= ExecuteEvents.Execute(d.pointerPress, d, ExecuteEvents.pointerUpHandler);
                if (click && d.eligibleForClick && d.pointerPress != null && d.pointerPress == ExecuteEvents.GetEventHandler<IPointerClickHandler>(_over))
                    _delivered |= ExecuteEvents.Execute(d.pointerPress, d, ExecuteEvents.pointerClickHandler);
                if (d.pointerDrag != null && d.dragging) ExecuteEvents.Execute(d.pointerDrag, d, ExecuteEvents.endDragHandler);
                d.dragging = false;
                d.pointerPress = null;
                d.pointerDrag = null;
                EngineLoop.Frame();
                Input.FeedTouches();
                Input.FeedMouse(d.position, false, false, false);
                return _delivered;
            }
        }
    }
}
