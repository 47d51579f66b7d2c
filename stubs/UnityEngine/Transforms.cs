// Stand-in for Unity's Transform and RectTransform. Every GameObject's transform is a RectTransform
// (anchors, pivot, sizeDelta, anchoredPosition); positions are in screen pixels, the root canvas
// being the screen (Screen.width x Screen.height, lower-left corner at 0,0). Rotation is kept but
// not applied to positions (the game's UI does not rotate what it measures).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform _parent;
        [NonSerialized] internal readonly List<Transform> _children = new List<Transform>();

        public Vector3 localScale = Vector3.one;
        public Quaternion localRotation = Quaternion.identity;
        internal float _localZ;

        public Transform parent
        {
            get { return _parent; }
            set { SetParent(value, true); }
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t._parent != null) t = t._parent;
                return t;
            }
        }

        public int childCount { get { return _children.Count; } }
        public Transform GetChild(int index) { return _children[index]; }
        public IEnumerator GetEnumerator() { return _children.ToArray().GetEnumerator(); }

        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == _parent) return;
            Vector3 world = position;
            bool wasActive = gameObject.activeInHierarchy;
            if (_parent != null) _parent._children.Remove(this);
            else EngineLoop.Roots.Remove(gameObject);
            _parent = p;
            if (p != null)
            {
                p._children.Add(this);
                if (p.gameObject._isAsset) gameObject._isAsset = true;
            }
            else if (!gameObject._isAsset) EngineLoop.Roots.Add(gameObject);
            if (worldPositionStays) position = world;
            bool isActive = gameObject.activeInHierarchy;
            if (wasActive != isActive) EngineLoop.ActivationChanged(gameObject, isActive);
        }

        /// <summary>
        /// Root transforms give 0 here, while Unity returns the object's index among the scene's
        /// root objects.
        /// </summary>
        public int GetSiblingIndex() { return _parent == null ? 0 : _parent._children.IndexOf(this); }

        public void SetSiblingIndex(int index)
        {
            // A root transform stays where it is in this stub, while Unity reorders it among the
            // scene's root objects.
            if (_parent == null) return;
            _parent._children.Remove(this);
            index = Math.Max(0, Math.Min(index, _parent._children.Count));
            _parent._children.Insert(index, this);
        }

        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }
        public void SetAsFirstSibling() { SetSiblingIndex(0); }

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                Transform next = null;
                foreach (Transform c in t._children) if (c.name == part) { next = c; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }

        public Transform FindChild(string path) { return Find(path); }

        public bool IsChildOf(Transform p)
        {
            for (Transform t = this; t != null; t = t._parent) if (t == p) return true;
            return false;
        }

        internal IEnumerable<Transform> SelfAndDescendants()
        {
            yield return this;
            foreach (Transform c in _children.ToArray())
                foreach (Transform d in c.SelfAndDescendants()) yield return d;
        }

        public Vector3 lossyScale
        {
            get
            {
                Vector3 s = localScale;
                for (Transform t = _parent; t != null; t = t._parent)
                    s = new Vector3(s.x * t.localScale.x, s.y * t.localScale.y, s.z * t.localScale.z);
                return s;
            }
        }

        public Vector3 localEulerAngles
        {
            get { return localRotation.eulerAngles; }
            set { localRotation = Quaternion.Euler(value); }
        }

        public Quaternion rotation
        {
            // Unity combines the ancestors' rotations into the world rotation and undoes them on
            // set. This stub reads and writes only localRotation, so it matches Unity only when no
            // ancestor is rotated; eulerAngles below does the same.
            get { return localRotation; }
            set { localRotation = value; }
        }

        public Vector3 eulerAngles
        {
            get { return localRotation.eulerAngles; }
            set { localRotation = Quaternion.Euler(value); }
        }

        public virtual Vector3 localPosition { get; set; }

        public Vector3 position
        {
            get { return _parent == null ? localPosition : _parent.TransformPoint(localPosition); }
            set { localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 s = localScale;
            // Unity rotates the scaled point by localRotation before adding localPosition. Here
            // only scale and offset are applied, so TransformVector, GetWorldCorners and
            // ScreenRect ignore rotation too.
            Vector3 local = new Vector3(p.x * s.x, p.y * s.y, p.z * s.z) + localPosition;
            return _parent == null ? local : _parent.TransformPoint(local);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 inParent = _parent == null ? p : _parent.InverseTransformPoint(p);
            Vector3 d = inParent - localPosition;
            Vector3 s = localScale;
            return new Vector3(s.x == 0 ? 0 : d.x / s.x, s.y == 0 ? 0 : d.y / s.y, s.z == 0 ? 0 : d.z / s.z);
        }

        public Vector3 TransformVector(Vector3 v) { return TransformPoint(v) - TransformPoint(Vector3.zero); }
        public Vector3 InverseTransformVector(Vector3 v) { return InverseTransformPoint(v) - InverseTransformPoint(Vector3.zero); }

        /// <summary>
        /// Unity's Translate moves along the object's own rotated axes by world-space distance.
        /// This stub adds v straight to localPosition, so ancestors' scale multiplies the move and
        /// rotation is ignored.
        /// </summary>
        public void Translate(Vector3 v) { localPosition += v; }
    }

    public partial class RectTransform : Transform
    {
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta = Vector2.zero;
        public Vector2 anchoredPosition = Vector2.zero;

        public enum Axis { Horizontal = 0, Vertical = 1 }
        public enum Edge { Left = 0, Right = 1, Top = 2, Bottom = 3 }

        /// <summary>The root canvas stands for the screen.</summary>
        private bool IsScreen { get { return _parent == null && gameObject != null && gameObject.GetComponent<Canvas>() != null; } }

        private Rect ParentRect
        {
            get
            {
                RectTransform p = _parent as RectTransform;
                return p == null ? new Rect(0, 0, 0, 0) : p.rect;
            }
        }

        public Rect rect
        {
            get
            {
                Vector2 size = Size;
                return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
            }
        }

        private Vector2 Size
        {
            get
            {
                if (IsScreen) return new Vector2(Screen.width, Screen.height);
                Rect pr = ParentRect;
                return new Vector2(pr.width * (anchorMax.x - anchorMin.x) + sizeDelta.x,
                                   pr.height * (anchorMax.y - anchorMin.y) + sizeDelta.y);
            }
        }

        /// <summary>Where the anchors put the pivot before anchoredPosition, in the parent's space.</summary>
        private Vector2 AnchorReference
        {
            get
            {
                if (IsScreen) return new Vector2(Screen.width * pivot.x, Screen.height * pivot.y);
                Rect pr = ParentRect;
                Vector2 size = Size;
                float minX = pr.x + pr.width * anchorMin.x, maxX = pr.x + pr.width * anchorMax.x;
                float minY = pr.y + pr.height * anchorMin.y, maxY = pr.y + pr.height * anchorMax.y;
                // With stretched anchors the rect grows by sizeDelta around the anchor box, split by the pivot.
                float x = minX + (maxX - minX) * pivot.x;
                float y = minY + (maxY - minY) * pivot.y;
                return new Vector2(x, y);
            }
        }

        public override Vector3 localPosition
        {
            get
            {
                Vector2 a = AnchorReference + (IsScreen ? Vector2.zero : anchoredPosition);
                return new Vector3(a.x, a.y, _localZ);
            }
            set
            {
                _localZ = value.z;
                if (IsScreen) return;
                Vector2 a = AnchorReference;
                anchoredPosition = new Vector2(value.x - a.x, value.y - a.y);
            }
        }

        public Vector3 anchoredPosition3D
        {
            get { return new Vector3(anchoredPosition.x, anchoredPosition.y, _localZ); }
            set { anchoredPosition = new Vector2(value.x, value.y); _localZ = value.z; }
        }

        public Vector2 offsetMin
        {
            get { return anchoredPosition - new Vector2(sizeDelta.x * pivot.x, sizeDelta.y * pivot.y); }
            set
            {
                Vector2 d = value - offsetMin;
                sizeDelta -= d;
                anchoredPosition += new Vector2(d.x * (1 - pivot.x), d.y * (1 - pivot.y));
            }
        }

        public Vector2 offsetMax
        {
            get { return anchoredPosition + new Vector2(sizeDelta.x * (1 - pivot.x), sizeDelta.y * (1 - pivot.y)); }
            set
            {
                Vector2 d = value - offsetMax;
                sizeDelta += d;
                anchoredPosition += new Vector2(d.x * pivot.x, d.y * pivot.y);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            Rect pr = ParentRect;
            if (axis == Axis.Horizontal) sizeDelta = new Vector2(size - pr.width * (anchorMax.x - anchorMin.x), sizeDelta.y);
            else sizeDelta = new Vector2(sizeDelta.x, size - pr.height * (anchorMax.y - anchorMin.y));
        }

        /// <summary>Corners in world space (screen pixels): bottom-left, top-left, top-right, bottom-right.</summary>
        public void GetWorldCorners(Vector3[] corners)
        {
            Rect r = rect;
            corners[0] = TransformPoint(new Vector3(r.xMin, r.yMin, 0));
            corners[1] = TransformPoint(new Vector3(r.xMin, r.yMax, 0));
            corners[2] = TransformPoint(new Vector3(r.xMax, r.yMax, 0));
            corners[3] = TransformPoint(new Vector3(r.xMax, r.yMin, 0));
        }

        public void GetLocalCorners(Vector3[] corners)
        {
            Rect r = rect;
            corners[0] = new Vector3(r.xMin, r.yMin, 0);
            corners[1] = new Vector3(r.xMin, r.yMax, 0);
            corners[2] = new Vector3(r.xMax, r.yMax, 0);
            corners[3] = new Vector3(r.xMax, r.yMin, 0);
        }

        /// <summary>The rectangle this object covers on screen, in pixels.</summary>
        public Rect ScreenRect
        {
            get
            {
                Vector3[] c = new Vector3[4];
                GetWorldCorners(c);
                return Rect.MinMaxRect(Math.Min(c[0].x, c[2].x), Math.Min(c[0].y, c[2].y), Math.Max(c[0].x, c[2].x), Math.Max(c[0].y, c[2].y));
            }
        }
    }
}
