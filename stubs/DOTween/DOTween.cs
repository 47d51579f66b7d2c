// Stand-in for the DOTween plug-in (DG.Tweening): tweens and sequences that really run over the
// engine's frames (ticked from EngineLoop.Updated) and call OnPlay/OnComplete. Only what the game
// calls: DOTween.Sequence/Kill, Append/AppendInterval/Join, SetId/SetDelay/SetEase, Play, Kill,
// and the DOScale/DOLocalMoveX/DOLocalMoveY/DOMove/DOPath, Image.DOColor/DOFade, Text.DOText shortcuts.
// Start values are taken when a tween starts (after its delay, or when its sequence reaches it).
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Only three eases exist in this stub, where DOTween has many; Evaluate treats every ease
    /// other than Linear and OutSine as OutQuad, t * (2 - t).
    /// </summary>
    public enum Ease { Linear, OutQuad, OutSine }

    public enum PathType { Linear }

    public enum PathMode { Full3D }

    public enum ScrambleMode { None, Numerals }

    public abstract class Tween
    {
        internal object target;
        internal object id;
        internal float delay;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onPlay, onComplete;
        internal bool nested, started, completed, killed;
        private float _position;

        internal abstract float Duration { get; }
        internal float Span { get { return delay + Duration; } }

        /// <summary>Moves the tween to a time from its creation (delay included).</summary>
        internal void GoTo(float position)
        {
            if (killed) return;
            _position = Math.Min(position, Span);
            if (_position < delay && Span > 0) return;
            if (!started)
            {
                started = true;
                Startup();
                if (onPlay != null) EngineLoop.Guard(() => onPlay());
            }
            Apply(_position - delay);
            if (_position >= Span && !completed)
            {
                completed = true;
                if (onComplete != null) EngineLoop.Guard(() => onComplete());
            }
        }

        internal void Advance(float dt) { GoTo(_position + dt); }

        internal virtual bool TargetGone { get { return false; } }
        protected virtual void Startup() { }
        protected abstract void Apply(float time);

        public void Kill(bool complete = false)
        {
            if (killed) return;
            if (complete && !completed) GoTo(Span);
            killed = true;
        }
    }

    public sealed class Tweener : Tween
    {
        private readonly float _duration;
        private readonly Func<Action<float>> _startup;
        private Action<float> _set;

        /// <summary>startup reads the start value and returns the setter for an eased 0..1 progress.</summary>
        internal Tweener(object target, float duration, Func<Action<float>> startup)
        {
            this.target = target;
            _duration = Math.Max(0f, duration);
            _startup = startup;
            TweenRunner.Add(this);
        }

        internal override float Duration { get { return _duration; } }

        internal override bool TargetGone { get { return target is UnityEngine.Object o && o == null; } }

        protected override void Startup() { if (!TargetGone) _set = _startup(); }

        protected override void Apply(float time)
        {
            if (_set == null || TargetGone) return;
            float t = _duration <= 0 ? 1f : Mathf.Clamp01(time / _duration);
            _set(Evaluate(ease, t));
        }

        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.OutSine: return (float)Math.Sin(t * Math.PI / 2);
                default: return t * (2f - t);
            }
        }
    }

    public sealed class Sequence : Tween
    {
        private readonly List<(float start, Tween tween)> _items = new List<(float, Tween)>();
        private float _duration, _lastStart;

        internal Sequence() { TweenRunner.Add(this); }

        internal override float Duration { get { return _duration; } }

        private Sequence Insert(float start, Tween t)
        {
            t.nested = true;
            _items.Add((start, t));
            _duration = Math.Max(_duration, start + t.Span);
            _lastStart = start;
            return this;
        }

        public Sequence Append(Tween t) { return Insert(_duration, t); }

        public Sequence Join(Tween t) { return Insert(_lastStart, t); }

        public Sequence AppendInterval(float interval)
        {
            _lastStart = _duration;
            _duration += interval;
            return this;
        }

        /// <summary>
        /// A sequence's own ease is never used here: each child gets the sequence's raw time,
        /// whereas in DOTween SetEase on a Sequence eases its whole timeline.
        /// </summary>
        protected override void Apply(float time)
        {
            foreach (var (start, tween) in _items.ToArray())
                if (time >= start) tween.GoTo(time - start);
        }
    }

    public static class DOTween
    {
        public static Sequence Sequence() { return new Sequence(); }

        /// <summary>Kills the running tweens whose target or id is the given object; returns how many.</summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            int count = 0;
            foreach (Tween t in TweenRunner.Running())
            {
                if (t.killed || !(Equals(t.target, targetOrId) || Equals(t.id, targetOrId))) continue;
                t.Kill(complete);
                count++;
            }
            return count;
        }
    }

    /// <summary>Ticks the top-level tweens once a frame, after the Update calls.</summary>
    internal static class TweenRunner
    {
        private static readonly List<Tween> _tweens = new List<Tween>();
        private static bool _hooked;

        internal static void Add(Tween t)
        {
            if (!_hooked)
            {
                _hooked = true;
                EngineLoop.Updated += Tick;
            }
            _tweens.Add(t);
        }

        internal static Tween[] Running()
        {
            _tweens.RemoveAll(t => t.killed || t.nested);
            return _tweens.ToArray();
        }

        private static void Tick()
        {
            foreach (Tween t in Running())
            {
                if (t.killed) continue;
                if (t.TargetGone) { t.killed = true; continue; }
                t.Advance(Time.deltaTime);
                if (t.completed) t.killed = true;
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetId<T>(this T t, object id) where T : Tween { t.id = id; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T OnPlay<T>(this T t, TweenCallback action) where T : Tween { t.onPlay = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        /// <summary>Tweens play on their own once created; Play only hands the tween back.</summary>
        public static T Play<T>(this T t) where T : Tween { return t; }
    }

    public static class ShortcutExtensions
    {
        private static Action<float> Lerp(Vector3 from, Vector3 to, Action<Vector3> set)
        {
            return p => set(Vector3.LerpUnclamped(from, to, p));
        }

        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration)
        {
            return new Tweener(t, duration, () => Lerp(t.localScale, endValue, v => t.localScale = v));
        }

        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration, bool snapping = false)
        {
            return new Tweener(t, duration, () => Lerp(t.position, endValue, v => t.position = Snap(v, snapping)));
        }

        public static Tweener DOLocalMoveX(this Transform t, float endValue, float duration, bool snapping = false)
        {
            return new Tweener(t, duration, () =>
            {
                float from = t.localPosition.x;
                return p =>
                {
                    Vector3 v = t.localPosition;
                    v.x = Mathf.LerpUnclamped(from, endValue, p);
                    t.localPosition = Snap(v, snapping);
                };
            });
        }

        public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration, bool snapping = false)
        {
            return new Tweener(t, duration, () =>
            {
                float from = t.localPosition.y;
                return p =>
                {
                    Vector3 v = t.localPosition;
                    v.y = Mathf.LerpUnclamped(from, endValue, p);
                    t.localPosition = Snap(v, snapping);
                };
            });
        }

        /// <summary>Moves along straight lines from the current position through the waypoints at an even speed.</summary>
        public static Tweener DOPath(this Transform t, Vector3[] path, float duration, PathType pathType = PathType.Linear,
            PathMode pathMode = PathMode.Full3D, int resolution = 10)
        {
            Vector3[] waypoints = (Vector3[])path.Clone();
            return new Tweener(t, duration, () =>
            {
                List<Vector3> points = new List<Vector3> { t.position };
                points.AddRange(waypoints);
                float[] lengths = new float[points.Count];
                for (int i = 1; i < points.Count; i++) lengths[i] = lengths[i - 1] + (points[i] - points[i - 1]).magnitude;
                float total = lengths[lengths.Length - 1];
                return p =>
                {
                    float d = Mathf.Clamp01(p) * total;
                    int i = 1;
                    while (i < points.Count - 1 && lengths[i] < d) i++;
                    float seg = lengths[i] - lengths[i - 1];
                    t.position = total <= 0 ? points[points.Count - 1]
                        : Vector3.Lerp(points[i - 1], points[i], seg <= 0 ? 1f : (d - lengths[i - 1]) / seg);
                };
            });
        }

        public static Tweener DOColor(this Image image, Color endValue, float duration)
        {
            return new Tweener(image, duration, () =>
            {
                Color from = image.color;
                return p => image.color = from + (endValue - from) * p;
            });
        }

        public static Tweener DOFade(this Image image, float endValue, float duration)
        {
            return new Tweener(image, duration, () =>
            {
                float from = image.color.a;
                return p =>
                {
                    Color c = image.color;
                    c.a = Mathf.LerpUnclamped(from, endValue, p);
                    image.color = c;
                };
            });
        }

        /// <summary>Reveals endValue a character at a time; with a scramble mode the rest shows random characters of that kind.</summary>
        public static Tweener DOText(this Text text, string endValue, float duration, bool richTextEnabled = true,
            ScrambleMode scrambleMode = ScrambleMode.None, string scrambleChars = null)
        {
            // richTextEnabled is ignored in this stub, so rich-text tags in endValue are revealed
            // one character at a time like plain text, unlike DOTween, which treats them as tags
            // when the flag is set.
            endValue = endValue ?? "";
            return new Tweener(text, duration, () =>
            {
                string from = text.text ?? "";
                System.Random random = new System.Random(endValue.Length);
                return p =>
                {
                    int shown = Math.Min(endValue.Length, (int)Math.Round(endValue.Length * Mathf.Clamp01(p)));
                    StringBuilder sb = new StringBuilder(endValue, 0, shown, endValue.Length);
                    if (scrambleMode == ScrambleMode.Numerals || scrambleChars != null)
                    {
                        string chars = scrambleChars ?? "0123456789";
                        for (int i = shown; i < endValue.Length; i++) sb.Append(chars[random.Next(chars.Length)]);
                    }
                    else if (from.Length > shown) sb.Append(from, shown, from.Length - shown);
                    text.text = sb.ToString();
                };
            });
        }

        private static Vector3 Snap(Vector3 v, bool snapping)
        {
            return snapping ? new Vector3((float)Math.Round(v.x), (float)Math.Round(v.y), (float)Math.Round(v.z)) : v;
        }
    }
}
